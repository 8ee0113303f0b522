/*
 * Builds a fixed-size tile for one serial decoder, showing its icon and virtual channel name
 * inside a transparent button that is wrapped by a DeleteButton. The label, image, delete button,
 * event unhooks and the name binding all go into one CompositeDisposable, which Dispose(true)
 * releases together. The constructor must run BuildLayout before AttachBindings, because the
 * binding uses the label that BuildLayout creates. Clicking the inner button opens the decoder
 * editor, and the delete control runs the view model's Delete command.
 */
using System;
using System.Reactive.Disposables;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.SerialDecoding;
using AppKit;
using CoreGraphics;

namespace SerialDecodingViews
{
    public class SerialDecoderGroupView : NSView
    {
        /// <summary>
        /// Owns every control, event unhook and binding that this view creates, so they are all
        /// released in one call from Dispose.
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();
        private readonly SerialDecoderGroupViewModel viewModel;
        private readonly float labelHorSpace = (float)SpacingMetrics.LeadingInset;
        private readonly int viewheight = (int)UpDownGroupMetrics.NormalHeight;
        private readonly int rightWidth = (int)UpDownGroupMetrics.NormalWidth;

        private DeleteButton deleteButton;
        private EllipsizedLabel label;
        private CachedIconImage imageView;

        /// <summary>
        /// Reads through to the view model each time, so it always matches the decoder this view
        /// was built for.
        /// </summary>
        public int ChannelIndex
        {
            get { return viewModel.ChannelIndex; }
        }

        public SerialDecoderGroupView(SerialDecoderGroupViewModel decoder)
        {
            viewModel = decoder;

            BuildLayout();
            AttachBindings();
            // Invalidate is called only after the bindings are attached.
            viewModel.Invalidate();
        }

        private void BuildLayout()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            // MaxWidth leaves room for the icon and one inset inside the tile width. For example,
            // a width of 120 with a 16-point icon and an 8-point inset leaves 96 for the name
            // before middle truncation starts.
            label = new EllipsizedLabel(AppFonts.SystemFontLarge, ConstantTable.GetSingle(14))
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                UsesSingleLineMode = true,
                Font = AppFonts.SystemFontLarge,
                TranslatesAutoresizingMaskIntoConstraints = false,
                TextColor = ThemeColorExtensions.ToNSColor(ThemeArgs.Black),
                TruncateEnabled = true,
                LineBreakMode = NSLineBreakMode.TruncatingMiddle,
                MaxWidth = (nfloat)(rightWidth - UpDownGroupMetrics.SmallImageHeightAndWidth - labelHorSpace)
            };

            // Sets the starting text directly, before any binding exists.
            label.StringValue = viewModel.VirtualChannelName;
            // The label is owned by the subscriptions, so it is disposed together with this view.
            subscriptions.Add(label);

            imageView = new CachedIconImage(viewModel.IconResourceId, UpDownGroupMetrics.SmallImageHeightAndWidth, UpDownGroupMetrics.SmallImageHeightAndWidth)
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            subscriptions.Add(imageView);

            // The transparent button holds the icon and the label, so a click anywhere on them
            // raises Activated.
            var button = new NSButton()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Transparent = true
            };
            button.AddSubview(label);
            button.AddSubview(imageView);
            button.Activated += ButtonActivated;
            // Unhooks the handler when subscriptions are disposed, so the button no longer calls
            // into this view afterwards.
            subscriptions.Add(Disposable.Create(() => { button.Activated -= ButtonActivated; }));

            // The icon is a fixed square, vertically centred and inset from the left edge. The
            // label starts one inset after the icon and ends one inset before the button's right
            // edge.
            button.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, (nfloat)UpDownGroupMetrics.SmallImageHeightAndWidth),
                NSLayoutConstraint.Create(imageView, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, button, NSLayoutAttribute.CenterY, 1f, 0.0f),
                NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, button, NSLayoutAttribute.Left, 1f, labelHorSpace),
                NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, (nfloat)UpDownGroupMetrics.SmallImageHeightAndWidth),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.Right, 1f, labelHorSpace),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, button, NSLayoutAttribute.CenterY, 1f, 0.0f),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, button, NSLayoutAttribute.Right, 1f, -labelHorSpace)
            });

            deleteButton = new DeleteButton(button, true, new CGSize(ConstantTable.GetSingle(8), ConstantTable.GetSingle(19)))
            {
                StepsOnScrollWheel = false,
                ButtonWidth = ConstantTable.GetInt32(24)
            };
            subscriptions.Add(deleteButton);
            // The delete action comes through the Clicked event.
            deleteButton.Clicked += DeleteClicked;
            // Same unhook pattern as the inner button, tied to the lifetime of the subscriptions.
            subscriptions.Add(Disposable.Create(() => { deleteButton.Clicked -= DeleteClicked; }));
            AddSubview(deleteButton);

            // The delete button fills this view on all four sides, and this view is pinned to
            // rightWidth by viewheight, the same size that IntrinsicContentSize reports.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(deleteButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0.0f),
                NSLayoutConstraint.Create(deleteButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0.0f),
                NSLayoutConstraint.Create(deleteButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0.0f),
                NSLayoutConstraint.Create(deleteButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0.0f),
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, (nfloat)rightWidth),
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, (nfloat)viewheight)
            });

            // Runs only after all subviews and constraints have been added.
            ViewLayoutHelpers.LayoutSubviewsRecursively(this);
        }

        private void AttachBindings()
        {
            // The returned binding is stored so that it is torn down along with the view.
            subscriptions.Add(label.AttachPropertyUp(viewModel, () => label.StringValue, () => viewModel.VirtualChannelName));
        }

        private void DeleteClicked(object sender, EventArgs e)
        {
            // When CanExecute returns false, the click is ignored without any feedback.
            var command = viewModel.Delete;
            if (command.CanExecute((object) null))
                command.Execute((object) null);
        }

        private void ButtonActivated(object sender, EventArgs e)
        {
            // Unlike DeleteClicked, this runs the command without checking CanExecute first.
            viewModel.ShowSerialDecoderEditor.Execute(null);
        }

        protected override void Dispose(bool disposing)
        {
            // Managed objects are released only on the explicit dispose path, not when called from
            // a finalizer.
            if (disposing)
                subscriptions.Dispose();
            base.Dispose(disposing);
        }

        public override CGSize IntrinsicContentSize => new CGSize(rightWidth, viewheight);
    }
}
