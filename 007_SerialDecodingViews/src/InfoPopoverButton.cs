/*
 * Provides a small icon-only themed button that shows a transient popover with localized
 * explanatory text when clicked. The constructor styles the button, creates the text field, view
 * controller and popover chain, and fixes its size. It then wires the click handler and a
 * culture-change subscription. If a text is given, it also sets that text. The text is
 * re-localized from the stored label whenever the culture changes. Disposing closes the popover,
 * removes the click handler and releases the popover objects.
 */
using System;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Themes;

using AppKit;

using CoreGraphics;

using System.Reactive.Disposables;

namespace SerialDecodingViews
{
    public class InfoPopoverButton : ThemedButton3
    {
        /// <summary>
        /// Keeps the unlocalized value so it can be translated again after a culture change.
        /// </summary>
        private string label;

        private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        private NSPopover popover;
        private NSViewController viewController;
        
        private ThemedTextField2 textField;


        /// <summary>
        /// Init has to run first, since Setup and SetText use the popover and text field it
        /// creates. With a null text the popover stays empty until SetText is called.
        /// </summary>
        public InfoPopoverButton(string text = null, string iconName = "IconsImages.General_InfoButton_alpha_40x40") : base(new ThemedIconProvider2(iconName, 0, 0))
        {
            Init();
            SetUpAutolayout();
            Setup();
            if (text == null) return;
            SetText(text);
        }

        private void Init()
        {
            BorderWidth = 2;
            BorderTheme = (ThemeArgs)ConstantTable.a(193);
            HighlightedBorderTheme = (ThemeArgs)ConstantTable.a(193);
            BackgroundTheme = (ThemeArgs)ConstantTable.a(97);
            HighlightedBackgroundTheme = (ThemeArgs)ConstantTable.a(26);
            RoundedCornerRadius = 9;
            HighlightedIconState = (ThemedIconState)ConstantTable.a(1);
            NormalIconState = (ThemedIconState)ConstantTable.a(1);
            TranslatesAutoresizingMaskIntoConstraints = false;
            // Writes base.Title directly, because the overridden Title setter below discards any
            // value.
            base.Title = String.Empty; //Reset the button's title so only the image is displayed.
            ImageSize = new CGSize(ConstantTable.c(51), ConstantTable.c(51));

            textField = new ThemedTextField2
            {
                Font = AppFonts.SystemFontSmall,
                PreferredMaxLayoutWidth = ConstantTable.a(101)
            };
            disposables.Add(textField);

            viewController = new NSViewController();
            disposables.Add(viewController);

            // The text field is the whole popover content, so the popover's size is driven by the
            // measured text.
            viewController.View = textField;

            popover = new NSPopover
            {
                Animates = true,
                Behavior = NSPopoverBehavior.Transient //Closes the popover on loss of focus. (Clicking outside it.) so ignored clicks don't do annoying things.
            };
            disposables.Add(popover);

            popover.ContentViewController = viewController;
        }

        private void SetUpAutolayout()
        {
            var constraints = new[]
            {
                NSLayoutConstraint.Create(
                    this,
                    NSLayoutAttribute.Width,
                    NSLayoutRelation.Equal,
                    null,
                    NSLayoutAttribute.NoAttribute,
                    1,
                    ConstantTable.a(22)),
                NSLayoutConstraint.Create(
                    this,
                    NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal,
                    null,
                    NSLayoutAttribute.NoAttribute,
                    1,
                    ConstantTable.a(22))
            };
            AddConstraints(constraints);
        }

        private void Setup()
        {
            Clicked += OnActivated;
            disposables.Add(localizer.CultureChanged.Subscribe(OnCultureChanged));
        }

        private void Teardown()
        {
            Clicked -= OnActivated;
        }

        private void OnActivated(object sender, EventArgs e)
        {
            var cell = textField.Cell;
            // Measures the text field's cell inside a fixed rectangle and pads the result. For
            // example, a measured 120×30 becomes a 124×32 popover.
            var rect = cell.DrawingRectForBounds(new CGRect(ConstantTable.d(3), ConstantTable.d(3), ConstantTable.d(31), ConstantTable.d(32)));
            var s = cell.CellSizeForBounds(rect);

            popover.ContentSize = new CGSize(s.Width + 4, s.Height + 2);

            // Anchors the popover to the button's whole bounds, on the right edge.
            popover.Show(Bounds, this, NSRectEdge.MaxXEdge);
        }

        public void SetText(string value)
        {
            label = value;
            string localized = localizer.GetString(this.label);
            
            // If the lookup returns null or empty, the raw value is shown as it is.
            textField.StringValue = string.IsNullOrEmpty(localized) ? label : localized;

        }

        /// <summary>
        /// Gets or sets a value that controls how the button is drawn.
        /// Also sets the alpha value to indicate that it's disabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                //Modify the alpha.Value to nicely switch between enabled and disabled.
                AlphaValue = (value) ? ConstantTable.c(34) : ConstantTable.c(22);

            }
        }

        public override string Title
        {
            get { return base.Title; }
            set
            {
                //Kill any attempts to set the title.
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Closes any open popover before the objects behind it are disposed.
                popover.Close();
                Teardown();

                // This disposes the text field, the view controller and the popover, and ends the
                // culture subscription.
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private void OnCultureChanged(System.Globalization.CultureInfo obj)
        {
            // Re-runs the lookup with the stored label, so the text follows the new culture.
            SetText(label);
        }
    }
}
