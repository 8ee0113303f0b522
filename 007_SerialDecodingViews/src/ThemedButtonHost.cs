/*
 * Hosts a toggle button whose width follows the host's width plus a constant, and moves it between
 * the host's left and right edges as its checked state flips. The button's own State is the only
 * record of IsChecked, and every setter that changes the look goes through UpdateAppearance, which
 * swaps the installed edge constraint and reapplies themes, title and icon name. The host claims
 * clicks through HitTest and MouseUp and forwards them to the button with PerformClick. The
 * resulting Activated event refreshes the appearance and runs the optional command.
 */
using System;
using System.Windows.Input;
using AppKit;
using CoreGraphics;
using Foundation;

namespace SerialDecodingViews
{
    /// <summary>
    /// Toggle host that slides an inner button to the left edge when checked and the right edge
    /// when unchecked, swapping theme, title and icon name with the state.
    /// </summary>
    public class ThemedButtonHost : ThemedView
    {
        /// <summary>
        /// The inner toggle; its State backs IsChecked, so the host keeps no separate checked flag.
        /// </summary>
        readonly ThemedButton3 button;
        /// <summary>
        /// Installed by UpdateAppearance only when checked, and never at the same time as
        /// uncheckedConstraint.
        /// </summary>
        readonly NSLayoutConstraint checkedConstraint;
        readonly NSLayoutConstraint uncheckedConstraint;

        NSLayoutConstraint widthConstraint;
        /// <summary>
        /// Only uncheckedTheme gets a starting value in the constructor; checkedTheme keeps its
        /// default until CheckedTheme is assigned.
        /// </summary>
        Velbebex.Services.Themes.ThemeArgs checkedTheme;
        Velbebex.Services.Themes.ThemeArgs uncheckedTheme;
        string checkedTitle;
        string uncheckedTitle;
        string checkedIconName;
        string uncheckedIconName;
        /// <summary>
        /// Mirrors IsEnabled; MouseUp and UpdateAppearance read this flag rather than the button's
        /// Enabled.
        /// </summary>
        bool enabled;
        /// <summary>
        /// May be null, in which case a click only toggles the appearance.
        /// </summary>
        ICommand command;

        public ThemedButtonHost(ICommand command)
        {
            // Fields are written directly rather than through the properties, because the setters
            // call UpdateAppearance, which dereferences button, still null at this point.
            this.uncheckedTheme = (Velbebex.Services.Themes.ThemeArgs)ConstantTable.a(3);
            this.checkedTitle = "True";
            this.uncheckedTitle = "False";
            this.enabled = true;
            base.CornerRadius = (nfloat)IndicatorStyle.DefaultSpacing;

            base.BorderWidth = 1;
            base.BorderTheme = (Velbebex.Services.Themes.ThemeArgs)ConstantTable.a(94);
            this.command = command;

            this.button = new ThemedButton3
            {
                BorderWidth = (nfloat)0,
                Title = "Null",
                TranslatesAutoresizingMaskIntoConstraints = false,
                RoundedCornerRadius = (nfloat)IndicatorStyle.CornerRadiusSmall,
                TextTheme = (Velbebex.Services.Themes.ThemeArgs)ConstantTable.a(18),
                HighlightedTextTheme = (Velbebex.Services.Themes.ThemeArgs)ConstantTable.a(18),
                BackgroundTheme = (Velbebex.Services.Themes.ThemeArgs)ConstantTable.a(20),
                HighlightedBackgroundTheme = (Velbebex.Services.Themes.ThemeArgs)ConstantTable.a(20),
                PressedDuration = ConstantTable.d(3),
                NormalDuration = ConstantTable.d(3),
                Font = AppFonts.SystemFont
            };

            this.checkedConstraint = NSLayoutConstraint.Create(this.button, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0);
            this.uncheckedConstraint = NSLayoutConstraint.Create(this.button, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0);
            // Button width follows the host width plus a constant; WidthInset stores that constant
            // negated, so WidthInset 10 makes the button 10 points narrower than the host.
            this.widthConstraint = NSLayoutConstraint.Create(this.button, NSLayoutAttribute.Width, NSLayoutRelation.Equal, this, NSLayoutAttribute.Width, 1, ConstantTable.a(154));

            // The button must be a subview before constraints that relate it to the host are
            // added.
            AddSubview(this.button);
            this.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.button, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this.button, (NSLayoutAttribute)ConstantTable.a(6), NSLayoutRelation.Equal, this, (NSLayoutAttribute)ConstantTable.a(6), 1, 0),
                this.widthConstraint,
            });

            // Sets the first look from the button's current State and installs one edge
            // constraint; it runs before Activated is hooked up, so no command fires here.
            this.UpdateAppearance(this.IsChecked);

            this.button.Activated += this.OnButtonActivated;
            this.button.SetButtonType(NSButtonType.Toggle);
        }

        /// <summary>
        /// HitTest sends every hit to the host, so clicks reach the button here. The release point
        /// is converted from window to host coordinates, and the button is clicked only if the
        /// point lies inside Bounds and the host is enabled.
        /// </summary>
        public override void MouseUp(NSEvent theEvent)
        {
            if (this.enabled && this.IsMouseInRect(this.ConvertPointFromView(theEvent.LocationInWindow, null), this.Bounds))
            {
                // On a toggle button this flips State and raises Activated, which leads into
                // OnButtonActivated.
                this.button.PerformClick(this);
            }

            base.MouseUp(theEvent);
        }

        public override bool MouseDownCanMoveWindow { get { return false; } }
        /// <summary>
        /// Any hit on the host or its subviews is reported as the host itself, so the inner button
        /// never receives mouse events directly.
        /// </summary>
        public override NSView HitTest(CGPoint aPoint) { return base.HitTest(aPoint) == null ? null : this; }
        
        /// <summary>
        /// Each theme, title and icon setter from here down stores its value and reapplies the
        /// appearance for the current state at once, so they can be set in any order.
        /// </summary>
        public Velbebex.Services.Themes.ThemeArgs CheckedTheme
        {
            get { return this.checkedTheme; }
            set
            {
                this.checkedTheme = value;
                this.UpdateAppearance(this.IsChecked);
            }
        }

        public Velbebex.Services.Themes.ThemeArgs UncheckedTheme
        {
            get { return this.uncheckedTheme; }
            set
            {
                this.uncheckedTheme = value;
                this.UpdateAppearance(this.IsChecked);
            }
        }

        public string CheckedTitle
        {
            get { return this.checkedTitle; }
            set
            {
                this.checkedTitle = value;
                this.UpdateAppearance(this.IsChecked);
            }
        }

        public string UncheckedTitle
        {
            get { return this.uncheckedTitle; }
            set
            {
                this.uncheckedTitle = value;
                this.UpdateAppearance(this.IsChecked);
            }
        }

        public string CheckedIconName
        {
            get { return this.checkedIconName; }
            set
            {
                this.checkedIconName = value;
                this.UpdateAppearance(this.IsChecked);
            }
        }

        public string UncheckedIconName
        {
            get { return this.uncheckedIconName; }
            set
            {
                this.uncheckedIconName = value;
                this.UpdateAppearance(this.IsChecked);
            }
        }

        public bool IsChecked
        {
            get { return this.button.State == NSCellStateValue.On; }
            set
            {
                // This setter never calls the command itself; only OnButtonActivated does.
                this.button.State = value ? NSCellStateValue.On : NSCellStateValue.Off;
                this.UpdateAppearance(this.IsChecked);
            }
        }

        public int WidthInset
        {
            // The int cast truncates a fractional constant: a constant of -10.5 reads back as
            // WidthInset 10.
            get { return (int)-this.widthConstraint.Constant; }
            set { this.widthConstraint.Constant = -value; }
        }

        public bool IsEnabled
        {
            get { return this.enabled; }
            set
            {
                // The flag also gates MouseUp, so a disabled host ignores clicks even though
                // HitTest still claims them.
                this.enabled = value;
                this.button.Enabled = value;
                if (!value)
                {
                    base.BackgroundTheme = (Velbebex.Services.Themes.ThemeArgs)ConstantTable.a(23);
                }

                this.UpdateAppearance(this.IsChecked);
            }
        }

        /// <summary>
        /// Runs after the button has toggled, so IsChecked already reports the new state; the
        /// command receives null as its parameter.
        /// </summary>
        void OnButtonActivated
        (
            object sender,
            EventArgs e
        )
        {
            this.UpdateAppearance(this.IsChecked);
            this.command?.Execute(null);
        }

        void UpdateAppearance
        (
            bool isChecked
        )
        {
            // Both edge constraints are removed first so only one is active; pinning left and
            // right together would conflict with widthConstraint whenever its constant is nonzero.
            this.RemoveConstraints(new[]
            {
                this.checkedConstraint,
                this.uncheckedConstraint,
            });

            if (isChecked)
            {
                this.AddConstraint(this.checkedConstraint);
                base.BackgroundTheme = this.CheckedTheme;
                base.BorderTheme = this.CheckedTheme;
                this.button.TextTheme = this.CheckedTheme;
                this.button.HighlightedTextTheme = this.CheckedTheme;
                this.button.Title = this.CheckedTitle;
                this.button.IconName = this.checkedIconName;
            }
            else
            {
                // Unlike the checked branch, HighlightedTextTheme is not reassigned here, so it keeps its
                // previous value.
                this.AddConstraint(this.uncheckedConstraint);
                base.BackgroundTheme = this.UncheckedTheme;
                base.BorderTheme = this.UncheckedTheme;
                this.button.TextTheme = this.UncheckedTheme;
                this.button.Title = this.UncheckedTitle;
                this.button.IconName = this.uncheckedIconName;
            }

            // Runs after the state branch, so the disabled themes override whichever state themes
            // were just set, while position, title and icon still follow the checked state.
            if (!this.enabled)
            {
                this.button.TextTheme = (Velbebex.Services.Themes.ThemeArgs)ConstantTable.a(21);
                this.button.HighlightedTextTheme = (Velbebex.Services.Themes.ThemeArgs)ConstantTable.a(21);
                base.BackgroundTheme = (Velbebex.Services.Themes.ThemeArgs)ConstantTable.a(33);
                base.BorderTheme = (Velbebex.Services.Themes.ThemeArgs)ConstantTable.a(33);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is detached before the button is disposed, so the button no longer
                // holds a delegate back to this host.
                this.button.Activated -= this.OnButtonActivated;
                this.button.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
