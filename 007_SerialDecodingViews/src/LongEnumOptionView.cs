/*
 * Shows a long enum option through an auto-complete list box. The view locator builds that list
 * box's view from its view model's runtime type, and it is pinned to a fixed 22-point height.
 * LongEnumAutoCompleteView is the AutoCompleteButton used for the list-box view model.
 */
using AppKit;
using Foundation;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Controls;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace SerialDecodingViews
{
    internal sealed class LongEnumOptionView : AdvancedOptionViewBase
    {
        #region Controls

        private readonly NSView _autoCompleteListBox;
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

        #endregion

        #region Constructor

        public LongEnumOptionView(LongEnumAdvancedOptionViewModel viewModel) : base(viewModel)
        {
            /* Properties */
            TranslatesAutoresizingMaskIntoConstraints = false;
            // The located view must be an NSView. The cast yields null otherwise, and the next
            // line dereferences it.
            _autoCompleteListBox = _viewLocator.CreateView(viewModel.AutoCompleteListBoxViewModel.GetType(), viewModel.AutoCompleteListBoxViewModel) as NSView;
            // The width follows the container through the autoresizing mask, while the height is
            // fixed by the constraint below.
            _autoCompleteListBox.AutoresizingMask = NSViewResizingMask.WidthSizable;

            /* Constraints*/
            AddConstraint(NSLayoutConstraint.Create(_autoCompleteListBox,
                NSLayoutAttribute.Height,
                NSLayoutRelation.Equal,
                1.0f,
                22.0f));

            SetDisplayedView(_autoCompleteListBox);
        }

        #endregion
        #region Shutdown

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null-conditional call matches the cast above, which can leave the field
                // null.
                _autoCompleteListBox?.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }

    internal sealed class
        LongEnumAutoCompleteView : AutoCompleteButton
    {
        /// <summary>
        /// All three flags passed to the base constructor are false.
        /// </summary>
        public LongEnumAutoCompleteView(LongEnumAutoCompleteListBoxViewModel viewModel) : base(viewModel, false, false, false)
        {
        }
    }
}
