/*
 * Builds a 56-point square themed button for one probe hardware group, showing the localized group
 * name with a 32-point icon on its left. Clicking it runs the view model's SelectProbe command.
 * Its border, icon and background themes follow the view model's Selected flag. Both subscriptions
 * are kept together and released when the view is disposed.
 */
using AppKit;
using Velbebex.Helpers.Probes;
using Velbebex.ViewModels.ChannelOptions.Probes;
using Velbebex.Services.Themes;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;

namespace SerialDecodingViews
{
    public class ProbeParentButtonView : ThemedButton
    {
        private IntelligentX1ProbeParentButtonViewModel _viewModel;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public ProbeParentButtonView(IntelligentX1ProbeParentButtonViewModel viewModel) :
            base(HardwareGroupLocalizations.ToResourceString(viewModel.HardwareGroup), viewModel.IconResourceId)
        {
            // Without this, autoresizing-mask constraints would conflict with the fixed width and
            // height constraints added below.
            TranslatesAutoresizingMaskIntoConstraints = false;
            // The view model must be stored before AttachObservables runs, because that method
            // reads it.
            _viewModel = viewModel;
            SetConstraints();
            AttachObservables();
        }

        private void SetConstraints()
        {
            ImagePosition = NSCellImagePosition.ImageLeft;
            ImageWidth = 32;
            ImageHeight = 32;
            BorderWidth = 0;
            AddConstraints(
                NSLayoutConstraint.Create(this,
                    NSLayoutAttribute.Width,
                    NSLayoutRelation.Equal,
                    1,
                    56),
                NSLayoutConstraint.Create(this,
                    NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal,
                    1,
                    56)
            );
            Font = AppFonts.SystemFontExtraSmall;
        }

        private void AttachObservables()
        {
            _disposables.Add(this.BindCommand(_viewModel.SelectProbe));
            // Applies the current state once, so the button is themed correctly before any change
            // notification arrives.
            SetSelectionState(_viewModel.Selected);
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.Selected, SetSelectionState));
        }

        private void SetSelectionState(bool isSelected)
        {
            BorderTheme = (isSelected ? ThemeArgs.GroupButtonSelected : ThemeArgs.GroupButtonUnselected);
            IconTheme = (isSelected ? ThemeArgs.RevertToSelected : ThemeArgs.RevertToDeselected);
            BackgroundTheme = (isSelected ? ThemeArgs.GroupButtonSelected : ThemeArgs.GroupButtonUnselected);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only an explicit dispose releases the command binding and the Selected
                // subscription.
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
