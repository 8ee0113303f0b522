/*
 * Shows one maths channel as a fixed-size clickable tile: a tinted icon and a single-line name sit
 * inside a transparent button, which is wrapped in a stepper view that fills this view. AddViews
 * builds the view tree and its constraints, and wires the button click to the view model's
 * ShowPanel command. BindViews then feeds the channel name into the label and the channel colour
 * into the icon tint. Both methods keep their subscriptions in one CompositeDisposable, which is
 * released when the view is disposed. AddViews must run before BindViews, because binding writes
 * to the label and icon that AddViews creates.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.MathsChannels;

namespace SerialDecodingViews
{
    public partial class MathsChannelView : NSView
    {
        /// <summary>
        /// Supplies the channel index, name, colour and the ShowPanel command.
        /// </summary>
        private readonly MathsChannelGroupViewModel viewModel;
        /// <summary>
        /// Holds the click subscription and both bindings so that Dispose can release them all at
        /// once.
        /// </summary>
        private readonly CompositeDisposable disposables;
        private StepperView stepperView;
        private EllipsizedLabel label;
        private CachedIconImage icon;
        /// <summary>
        /// Gap used between the button's left edge and the icon, between the icon and the label,
        /// and between the label and the button's right edge.
        /// </summary>
        private readonly float spacing;
        private readonly int width;
        private readonly int height;

        /// <summary>
        /// Reports the same fixed size that AddViews enforces with explicit width and height
        /// constraints.
        /// </summary>
        public override CGSize IntrinsicContentSize {
            get {
                return new CGSize(width, height);
            }
        }

        public int ChannelIndex {
            get { return viewModel.ChannelIndex; }
        }

        private void AddViews() {
            // Without this, autoresizing masks would be turned into constraints that conflict with
            // the explicit ones added below.
            TranslatesAutoresizingMaskIntoConstraints = false;
            // Middle truncation keeps both the start and the end of a long channel name visible.
            this.label = new EllipsizedLabel(AppFonts.SystemFontLarge, ConstantTable.c(14)) {
                Enabled = true, Editable = false, Bezeled = false, Bordered = false, DrawsBackground = false,
                Alignment = NSTextAlignment.Left, UsesSingleLineMode = true, Font = AppFonts.SystemFontLarge,
                TranslatesAutoresizingMaskIntoConstraints = false,
                TextColor = ThemeColorExtensions.ToNSColor(ThemeArgs.VerticalAxisText), TruncateEnabled = true,
                LineBreakMode = NSLineBreakMode.TruncatingMiddle
            };
            this.icon = new CachedIconImage("IconsImages.MathChannel_Sigma_alpha_80x80", UpDownGroupMetrics.SmallImageHeightAndWidth, UpDownGroupMetrics.SmallImageHeightAndWidth) {
                TranslatesAutoresizingMaskIntoConstraints = false, Tint = viewModel.Colour
            };
            NSButton button = new NSButton { TranslatesAutoresizingMaskIntoConstraints = false, Transparent = true };
            button.AddSubview(label);
            button.AddSubview(icon);
            // The subscription removes the Activated handler when it is disposed, so clicks stop
            // reaching ShowPanel after Dispose.
            disposables.Add(Observable.FromEventPattern(h => button.Activated += h, h => button.Activated -= h).Subscribe(e => ShowPanel()));
            // The icon is a square pinned one spacing from the left, and the label runs to one
            // spacing from the right, with both centred vertically. For example, in a button 200
            // wide with spacing 4 and a 16-point icon, the label spans x from 24 to 196, which is
            // 172 points.
            button.AddConstraints(new[] {
                NSLayoutConstraint.Create(icon, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, UpDownGroupMetrics.SmallImageHeightAndWidth),
                NSLayoutConstraint.Create(icon, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, button, NSLayoutAttribute.CenterY, 1f, 0f),
                NSLayoutConstraint.Create(icon, NSLayoutAttribute.Left, NSLayoutRelation.Equal, button, NSLayoutAttribute.Left, 1f, spacing),
                NSLayoutConstraint.Create(icon, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, UpDownGroupMetrics.SmallImageHeightAndWidth),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, icon, NSLayoutAttribute.Right, 1f, spacing),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, button, NSLayoutAttribute.CenterY, 1f, 0f),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, button, NSLayoutAttribute.Right, 1f, -spacing)
            });
            this.stepperView = new StepperView(button, false, false, false, true) {
                TranslatesAutoresizingMaskIntoConstraints = false, StepsOnScrollWheel = false
            };
            AddSubview(stepperView);
            // The stepper is pinned to all four edges, so the fixed width and height of this view
            // decide the stepper's size.
            AddConstraints(new[] {
                NSLayoutConstraint.Create(stepperView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(stepperView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(stepperView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0),
                NSLayoutConstraint.Create(stepperView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0),
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, width),
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, height)
            });
            ViewLayoutHelpers.LayoutSubviewsRecursively(this);
        }

        private void BindViews() {
            ControlFactory.BindTextBoxSimple(viewModel, label, () => viewModel.VirtualChannelName, disposables);
            // Ties the private Colour property to viewModel.Colour, so colour changes reach the
            // icon tint through the setter below.
            disposables.Add(this.AttachPropertyUp(viewModel, () => Colour, () => viewModel.Colour));
        }

        private void ShowPanel() {
            viewModel.ShowPanel.Execute(null);
        }

        /// <summary>
        /// Wraps the icon's nullable tint as a plain Color so that it can be bound.
        /// </summary>
        private Color Colour {
            get {
                return icon.Tint.Value;
            }

            set {
                icon.Tint = new Nullable<Color>(value);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Managed subscriptions are released only on explicit disposal, and never on the
            // finalizer path.
            if (disposing)
                disposables.Dispose();
            base.Dispose(disposing);
        }
    }
}
