/*
 * Shows a short enum option as a collection grid bound to the view model's SelectedValue and
 * EnumChoices. The grid is created in the constructor, handed to the base view for display, and
 * disposed with this view.
 */
using System.Linq.Expressions;
using AppKit;
using Foundation;
using Velbebex.ViewModels.Controls;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace SerialDecodingViews
{
    internal sealed class ShortEnumOptionView : AdvancedOptionViewBase
    {
        #region Constructor

        /// <summary>
        /// Arguments are positional; default(BindingMode) passes the enum's zero value.
        /// </summary>
        public ShortEnumOptionView(ShortEnumAdvancedOptionViewModel viewModel) : base(viewModel)
        {
            /* Properties */
            TranslatesAutoresizingMaskIntoConstraints = false;

            /* Controls */
            _comboBox = new CollectionGridView<ShortEnumAdvancedOptionViewModel>(viewModel,
                viewmodel => viewmodel.SelectedValue,
                viewmodel => viewmodel.EnumChoices,
                null, null, default(BindingMode), true, 3, null, -1, -1);

            /* Control hierarchy */
            SetDisplayedView(_comboBox);
        }

        #endregion

        #region Controls

        private readonly CollectionGridView<ShortEnumAdvancedOptionViewModel> _comboBox;

        #endregion

        #region Shutdown

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The grid is disposed only on explicit disposal, before the base view releases
                // its own resources.
                _comboBox?.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
