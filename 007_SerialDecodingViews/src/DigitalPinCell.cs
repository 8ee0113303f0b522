/*
 * Builds the AppKit views for a digital pin entry. An outer view asks a view locator for the view
 * that matches the entry's enabled-state view model and pins it to its own edges. That inner view
 * is one compact themed button: it runs the view model's toggle command, shows the device name as
 * its title, and changes colours when the displayed flag changes. Each view gathers its subviews
 * and bindings in a CompositeDisposable and releases them when disposed with disposing set to
 * true.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.DigitalChannels.DigitalPin;

namespace SerialDecodingViews
{
    public class DigitalPinItemView : NSView
    {
        /// <summary>
        /// Resolved from the shared container when the instance is created, before the constructor
        /// body runs.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
        private readonly DigitalPinsItemViewModel _viewModel;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        public DigitalPinItemView(DigitalPinsItemViewModel viewModel)
        {
            _viewModel = viewModel;
            Initialise();
        }

        private void Initialise()
        {
            CreateContent();
            SetViews();
        }

        private void CreateContent()
        {
            
            // The view type is looked up from the runtime type of DigitalPinEnabled, and that same
            // object is the only constructor argument. If the locator returns null or something
            // that is not an NSView, nothing is added and this view stays empty.
            if (_viewLocator.CreateView(_viewModel.DigitalPinEnabled.GetType(), new object[] { _viewModel.DigitalPinEnabled }) is NSView view)
            {
                // Lets the constraints below, not the autoresizing mask, set the child's frame.
                view.TranslatesAutoresizingMaskIntoConstraints = false;
                // Registering the child here means it is disposed together with this view.
                _disposables.Add(view);
                AddSubview(view);                
                // Left, top and bottom edges match this view exactly, while the right edge is
                // pulled in by a tenth of the leading inset.
                AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, -SpacingMetrics.LeadingInset / (nfloat)10),
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                });
            }
        }

        

        /// <summary>
        /// Empty, but Initialise still calls it after CreateContent.
        /// </summary>
        private void SetViews()
        {
            
        }

        protected override void Dispose(bool disposing)
        {
            // When disposing is false, only the base cleanup runs and the subviews and bindings
            // are left untouched.
            if (disposing)
            {
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class DigitalPinEnabledView : NSView
    {
        private DigitalPinEnabledViewModel _viewModel;
        private ThemedButton3 _button;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        public DigitalPinEnabledView(DigitalPinEnabledViewModel viewModel)
        {
            _viewModel = viewModel;
            Initialise();
        }

        private void Initialise()
        {
            CreateContent();
            AddConstraints();
            SetViews();
            // Runs last, once the button exists and its bindings from SetViews are attached.
            _viewModel.Invalidate();
        }

        private void CreateContent()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;
            Add();            

            void Add()
            {
                // The title starts empty and is filled by the DeviceName binding in SetViews. Long
                // names are cut in the middle.
                _button = new ThemedButton3
                {
                    TranslatesAutoresizingMaskIntoConstraints = false,
                    Title = "",
                    IsCompact = true,
                    TextPadding = 4,
                    TruncatesTail = true,
                    LineBreakMode = NSLineBreakMode.TruncatingMiddle,
                };
                _disposables.Add(_button);
                AddSubview(_button);
            }
        }

        private void AddConstraints()
        {
            Add();

            void Add()
            {
                // The button fills this view on all four sides, and the last constraint fixes this
                // view's height at 22 points (multiplier 1, constant 22).
                this.AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(_button, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left,
                        1, 0),
                    NSLayoutConstraint.Create(_button, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top,
                        1, 0),
                    NSLayoutConstraint.Create(_button, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right,
                        1, 0),
                    NSLayoutConstraint.Create(_button, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom,
                        1, 0),
                    NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                });
            }
        }

        private void SetViews()
        {
            SetButton();

            void SetButton()
            {
                // Each binding returns a disposable that is kept here, so disposing this view
                // detaches the command and both property links.
                _disposables.Add(CommandBindingExtensions.BindCommand(_button, _viewModel.ToggleDisplayed));
                _disposables.Add(_button.AttachPropertyUp(_viewModel, () => _button.Title, () => _viewModel.DeviceName));
                // OnDisplayedChanged receives the new Displayed value each time it changes.
                _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.Displayed, OnDisplayedChanged));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        private void OnDisplayedChanged(bool displayed)
        {
            ForegroundColour(displayed);
        }

        /// <summary>
        /// True gives a white background and white text. False gives a palette 5 background with
        /// palette 2 text. The early return stops the second pair from overwriting the first.
        /// </summary>
        private void ForegroundColour(bool isWhite)
        {
            if (isWhite)
            {
                _button.BackgroundTheme = ThemeArgs.COLOR_PALETTE_WHITE;
                _button.TextTheme = ThemeArgs.COLOR_PALETTE_WHITE;
                return;
            }
            
            _button.BackgroundTheme = ThemeArgs.COLOR_PALETTE_5;
            _button.TextTheme = ThemeArgs.COLOR_PALETTE_2;
        }
    }
}
