/*
 * Shows a toolbar group whose only visible content is a transparent button carrying a centered
 * "Sig Gen" label, wrapped in a ScrollButtons container. The group tracks the view model's
 * SignalGeneratorAvailable value. On each change it sets Hidden and rebuilds its constraints, so
 * the container's height is UpDownGroupDimensions.NormalHeight when available and 0 otherwise. The
 * constructor builds the views and constraints, then subscribes to availability changes and
 * connects the button to ShowPanel, then calls Invalidate. Every child view and subscription goes
 * into one CompositeDisposable, which is released on an explicit Dispose.
 */
using System;
using System.Reactive.Disposables;

using AppKit;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Definitions;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.SignalGenerator;

namespace SerialDecodingViews
{
    public class SignalGeneratorGroupView : NSView
    {
        private readonly SignalGeneratorGroupViewModel _viewModel;
        private ScrollButtons _mainView;
        private NSButton _button;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private ThemedTextField2 _label;

        public SignalGeneratorGroupView(SignalGeneratorGroupViewModel viewModel)
        {
            _viewModel = viewModel;
            // The subviews must exist before SetUpViewProperties attaches the handlers that touch
            // _button and the constraints.
            SetInitialState();
            SetUpViewProperties();
            _viewModel.Invalidate();
        }

        private void SetInitialState()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;
            InitialiseMainView();

            UpdateMainViewConstraints();
        }

        private void InitialiseMainView()
        {
            _label = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                UsesSingleLineMode = true,
                TextTheme = ThemeArgs.ToolbarFlatTextLabel,
                Font = AppFonts.SystemFont,
                LineBreakMode = NSLineBreakMode.TruncatingTail,
                TranslatesAutoresizingMaskIntoConstraints = false,
                StringValue = "Sig Gen"
            };

            // The label is both a subview of the button and owned through _disposables.
            _disposables.Add(_label);

            _button = new NSButton
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Transparent = true
            };

            // The label is positioned by center constraints held on the button itself, so removing
            // constraints on this view does not affect it.
            _button.AddSubview(_label);

            _button.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, _button, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _button, NSLayoutAttribute.CenterY, 1, 0)
            });

            // The transparent button becomes the content of the ScrollButtons container, which
            // also exposes LeftButton and RightButton; both are given a square bezel below.
            _mainView = new ScrollButtons(_button, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = (int)IndicatorStyle.DefaultSpacing,
                StepsOnScrollWheel = false
            };

            _disposables.Add(_mainView);
            _mainView.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            _mainView.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
            AddSubview(_mainView);
        }

        /// <summary>
        ///  Updates constraints used to layout children
        /// </summary>
        private void UpdateMainViewConstraints()
        {
            // Every constraint on this view is cleared first, so repeated calls from
            // SignalGeneratorVisibleChanged never stack two conflicting height constraints; any
            // other constraint added to this view would be lost too.
            RemoveConstraints(Constraints);

            // The container fills this view and has a fixed height of NormalHeight when
            // SignalGeneratorAvailable is true and 0 when it is false, which collapses the group.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_mainView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_mainView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_mainView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_mainView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_mainView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1,  (nfloat)(_viewModel.SignalGeneratorAvailable ? UpDownGroupDimensions.NormalHeight : 0))
            });

            UpdateConstraints();
        }

        private void SetUpViewProperties()
        {
            // SignalGeneratorVisibleChanged is attached to changes in SignalGeneratorAvailable,
            // and the returned subscription is kept for disposal.
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.SignalGeneratorAvailable, SignalGeneratorVisibleChanged));
            // Connects the button to the view model's ShowPanel, keeping the link so it ends with
            // this view.
            _disposables.Add(_button.AttachObserver(_viewModel.ShowPanel));
        }

        /// <summary>
        /// If isVisible is false, the view is hidden and its height constraint is rebuilt as 0; if
        /// true, it is shown at NormalHeight.
        /// </summary>
        private void SignalGeneratorVisibleChanged(bool isVisible)
        {
            Hidden = !isVisible;
            UpdateMainViewConstraints();
        }

        protected override void Dispose(bool disposing)
        {
            // Owned views and subscriptions are released only on the explicit-dispose path, before
            // the base class tears down the native view.
            if (disposing)
            {
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
