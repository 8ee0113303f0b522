/*
 * Shows a digital group pin as one compact, themed button that fills a fixed-height strip. The
 * constructor builds the button and its constraints, binds it to the view model, and then calls
 * Invalidate. After that, clicks toggle inclusion, the title follows the name, and the colors
 * follow the included state. Disposal releases the bindings and the button together.
 */
namespace SerialDecodingViews
{
    using AppKit;

    using Velbebex.MVVM.Base;
    using Velbebex.MVVM.Cocoa.Binding;
    using Velbebex.Services.Themes;
    using Velbebex.ViewModels.DigitalChannels.Groups;

    using System.Reactive.Disposables;

    public class GroupTogglePinView : NSView
    {
        private readonly GroupTogglePinViewModel _vm;
        private ThemedButton3 _name;
        private readonly CompositeDisposable _bindings = new CompositeDisposable();

        public GroupTogglePinView(GroupTogglePinViewModel vm)
        {
            _vm = vm;

            Init();
            Binders();
            // Called after Binders so the Included and Name subscriptions are already attached to
            // whatever this triggers.
            _vm.Invalidate();
        }

        private void Init()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            //name button
            _name = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = "",
                IsCompact = true,
                TextPadding = 4,
                TruncatesTail = true,
                LineBreakMode = NSLineBreakMode.TruncatingMiddle,
                Alignment = NSTextAlignment.Left,
            };
            // The button goes into the same CompositeDisposable as the bindings, so disposing the
            // view also disposes it.
            _bindings.Add(_name);
            AddSubview(_name);

            // The button is pinned to all four edges. The view gets a constant 22-point height
            // with no second item, so the button is always exactly 22 points tall and as wide as
            // this view.
            AddConstraints(new[] //name button
            {
                //vertical position
                NSLayoutConstraint.Create(_name, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Top,
                    1.0f, 0.0f),
                //horizontal position
                NSLayoutConstraint.Create(_name, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Left,
                    1.0f, 0.0f),
                NSLayoutConstraint.Create(_name, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Right,
                    1.0f, 0.0f),
                NSLayoutConstraint.Create(_name, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Bottom,
                    1.0f, 0.0f),
                //own height
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal,
                    1.0f, 22.0f),
            });
        }

        //bindings:
        private void Binders()
        {
            // A click on the button runs the view model's ToggleIncluded command.
            _bindings.Add(CommandBindingExtensions.BindCommand(_name, _vm.ToggleIncluded));
            // The button title is kept equal to the view model's Name.
            _bindings.Add(_name.AttachPropertyUp(_vm, () => _name.Title, () => _vm.Name));
            // Every change of Included is routed to OnIncludedChanged, which repaints the button.
            _bindings.Add(_vm.AttachMethodUp(() => _vm.Included, OnIncludedChanged));
        }

        //state:
        private void RedrawState(bool included)
        {
            // true selects the included shadow and icon themes. false selects the excluded ones.
            // Both the background and the text are set in either case.
            if (included)
            {
                _name.BackgroundTheme = ThemeArgs.IncludedShadow;
                _name.TextTheme = ThemeArgs.IncludedIcon;
            }
            else
            {
                _name.BackgroundTheme = ThemeArgs.ExcludedShadow;
                _name.TextTheme = ThemeArgs.ExcludedIcon;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _bindings.Dispose();
            }

            base.Dispose(disposing);
        }

        private void OnIncludedChanged(bool included)
        {
            RedrawState(included);
        }
    }
}
