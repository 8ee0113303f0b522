/*
 * Builds a small panel with a localized capture-time label above a row of two buttons, Off and On,
 * both tied to one CaptureTimeVisibilityOptionViewModel. The constructor must run CreateView
 * before LocalizeLabel, because LocalizeLabel uses the text field that CreateView makes.
 * Invalidate on the view model is called only after every binding and the label exist. Each
 * disposable binding and the localization handle go into one CompositeDisposable, which is
 * released when the view is disposed.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.WaveformNavigator;

namespace SerialDecodingViews
{
    public class CaptureTimeOptionView : NSView
    {
        /// <summary>
        /// Collects the button row, both button bindings and the label localization so that Dispose
        /// can release them together.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        private CaptureTimeVisibilityOptionViewModel _viewModel;
        private ThemedTextField2 _textField;
        private BoundView<CaptureTimeVisibilityOptionViewModel> _stateButton;
        /// <summary>
        /// Starts true to match the text field, which is visible when it is created.
        /// </summary>
        private bool _captureTimeShown = true;
        /// <summary>
        /// Fixed width of the button row. The row and the label container are both pinned to this
        /// view's left and right edges, so this value also sets the whole view's width.
        /// </summary>
        private nfloat _width = 84;


        public bool CaptureTimeShown
        {
            get => _captureTimeShown;
            set
            {
                // Returning early on an equal value leaves the text field alone when nothing
                // changes. The setter assumes CreateView has already created _textField.
                if (_captureTimeShown == value)
                    return;

                _captureTimeShown = value;
                _textField.Hidden = !_captureTimeShown;
            }
        }


        public CaptureTimeOptionView(CaptureTimeVisibilityOptionViewModel captureTimeVisibilityOptionViewModel)
            : base()
        {
            _viewModel = captureTimeVisibilityOptionViewModel;

            CreateView();

            LocalizeLabel();

            _viewModel.Invalidate();
        }

        private void CreateView()
        {
            // The label sits in its own container so the container can keep a fixed 19-point
            // height while the label inside keeps to its bottom edge.
            var innerView = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            AddSubview(innerView);

            _textField = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium
            };

            innerView.AddSubview(_textField);

            // One bound container holds both buttons. It is disposable and goes into the bag along
            // with each button that Bind returns.
            _stateButton = new BoundView<CaptureTimeVisibilityOptionViewModel>(_viewModel, default(BindingMode), 3);

            _disposables.Add(_stateButton);

            // Each button runs its own command and reads its own boolean property from the view
            // model. The two calls differ in label key, command, property and the first three
            // boolean flags.
            var offButton = _stateButton.Bind(_viewModel.OffCommand, vm => vm.IsCaptureTimeOff, "CommonTerms.Off",
                null, null, null, true, true, false, -1, -1);
            offButton.TextAlignment = NSTextAlignment.Center;
            _disposables.Add(offButton);

            var onButton = _stateButton.Bind(_viewModel.OnCommand, vm => vm.IsCaptureTimeOn, "CommonTerms.On",
                null, null, null, true, false, true, -1, -1);
            onButton.TextAlignment = NSTextAlignment.Center;
            _disposables.Add(onButton);

            AddSubview(_stateButton);

            // The label is pinned to the container's left and bottom edges. Its top and right
            // edges are inequalities, so the text can be shorter or narrower than the 19-point box
            // without being stretched to fill it.
            innerView.AddConstraints(
               NSLayoutConstraint.Create(_textField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, innerView, NSLayoutAttribute.Left, 1, 0),
               NSLayoutConstraint.Create(_textField, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, innerView, NSLayoutAttribute.Top, 1, 0),
               NSLayoutConstraint.Create(_textField, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, innerView, NSLayoutAttribute.Bottom, 1, 0),
               NSLayoutConstraint.Create(_textField, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, innerView, NSLayoutAttribute.Right, 1, 0));

            // Stacks the parts vertically: the 19-point label container at the top, then a 5-point
            // gap, then the button row down to the bottom. The view's height is therefore 19 + 5 +
            // the row's own height.
            AddConstraints(
                NSLayoutConstraint.Create(innerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(innerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(innerView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(innerView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 19),

                NSLayoutConstraint.Create(_stateButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, innerView, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(_stateButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_stateButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_stateButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_stateButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, _width)
                );
        }


        private void LocalizeLabel()
        {
            _disposables.Add(_textField.Localize("CommonTerms.CaptureTime"));
        }



        //
        // Dispose of all the resources owned by this class.  These resources are:
        //	1.	Subscriptions to bindings.
        //

        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on an explicit dispose. A finalizer call, where
            // disposing is false, goes straight to the base class.
            if (disposing)
                _disposables.Dispose();

            base.Dispose(disposing);
        }

    }
}
