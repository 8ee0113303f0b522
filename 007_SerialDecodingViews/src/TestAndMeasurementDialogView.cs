/*
 * Builds a dialog panel that shows an image above a labelled, scrollable notes editor whose text
 * is kept in step with the view model's Notes in both directions. The constructor must call
 * InitializeSubviews, SetupLayout and SetupInputPropertyBindings in that order, because layout and
 * bindings both use the subviews created first. View model changes reach the text view through
 * NotesUpdated, and user edits go back through the TextDidChange event stream. The subviews, image
 * objects and binding subscriptions are collected in one CompositeDisposable, which Dispose
 * releases.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.SaveFileProcess;

namespace SerialDecodingViews
{
    public class TestAndMeasurementDialogView : ResizableView
    {
        public TestAndMeasurementDialogView(TestAndMeasurementDialogComponentViewModel dialog)
        {
            // Must be assigned before InitializeSubviews, which reads Notes and Image from it.
            _dialog = dialog;
            InitializeSubviews();
            SetupLayout();
            SetupInputPropertyBindings();
        }

        private void InitializeSubviews()
        {
            // Horizontal scrolling is off because the text view inside wraps to the visible width
            // (see WidthTracksTextView below).
            _notesEditor = new ThemedScrollView
            {
                HasVerticalScroller = true,
                HasHorizontalScroller = false,
                AutohidesScrollers = true,
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
                BorderType = NSBorderType.LineBorder,
                WantsLayer = true,
                Layer = new CoreAnimation.CALayer()
                {
                    BackgroundColor = ThemeColorExtensions.ToCGColor(ThemeArgs.TextBG),
                    BorderColor = ThemeColorExtensions.ToCGColor(ThemeArgs.Border),
                    BorderWidth = 1
                }
            };

            _notesLabel = new ThemedTextField2
            {
                Editable = false,
                Selectable = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium,
                FocusRingType = NSFocusRingType.None,
                AllowsEditingTextAttributes = false,
                UsesSingleLineMode = true
            };

            disposables.Add(_notesLabel);

            // The unbounded MaxSize lets the text view grow as text is added, so the scroll view
            // can scroll it. Seeding Value with the current Notes means existing notes show before
            // any binding fires.
            _notesView = new ThemedTextView2
            {
                MinSize = new CoreGraphics.CGSize(0, 0),
                MaxSize = new CoreGraphics.CGSize(float.MaxValue, float.MaxValue),
                VerticallyResizable = true,
                HorizontallyResizable = true,
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
                RichText = false,
                UsesFontPanel = false,
                AllowsImageEditing = false,
                Font = AppFonts.SystemFontMedium,
                Value = _dialog.Notes,
                Selectable = true,
                Editable = true
            };

            disposables.Add(_notesView);

            // Builds a CGImage from raw pixels at 8 bits per component and 32 bits per pixel, so
            // each row is Width * 4 bytes; a 200-pixel-wide image gives 800-byte rows. The pixel
            // data must therefore hold at least Width * Height * 4 bytes. CGBitmapFlags.Last
            // stores alpha as the last component of each pixel, without premultiplication.
            var dataProvider = new CoreGraphics.CGDataProvider(_dialog.Image.GetPixelData());
            var image = new CoreGraphics.CGImage(_dialog.Image.Width, _dialog.Image.Height, 8, 32, _dialog.Image.Width * 4,
                                                 CoreGraphics.CGColorSpace.CreateSrgb(), CoreGraphics.CGBitmapFlags.Last,
                                                 dataProvider, null, true, CoreGraphics.CGColorRenderingIntent.Perceptual);

            // The provider and the image stay alive until the view is disposed, because the
            // CachedIconImage draws from this image.
            disposables.Add(dataProvider);
            disposables.Add(image);

            _image = new CachedIconImage("", 0, 0)
            {
                Image = image
            };

            disposables.Add(_image);
            disposables.Add(_notesEditor);

            // Text wraps at the visible width instead of widening the text view.
            _notesView.TextContainer.WidthTracksTextView = true;
            _notesLabel.Cell.Scrollable = false;
        }

        private void SetupLayout()
        {
            AddSubview(_image);

            //------- setup the Notes input box scroller

            _notesEditor.DocumentView = _notesView;

            AddSubview(_notesEditor);
            AddSubview(_notesLabel);

            // This covers only the direct subviews, so the explicit constraints below position
            // them. The text view inside the scroll view keeps its autoresizing mask and follows
            // the scroll view's size.
            var subviews = Subviews;
            for (int i = 0; i < subviews.Length; i++)
            {
                subviews[i].TranslatesAutoresizingMaskIntoConstraints = false;
            }

            // The constraints stack the views top to bottom. The image is pinned to the top edge
            // and spans the full width. The label sits LeadingInset below the image. The editor is
            // pulled up LeadingInset over the label's bottom (a negative constant) and its bottom
            // is pinned to this view's bottom. The label and editor start Column4Offset from the
            // left, and the editor is inset by the same amount on the right.
            AddConstraints (new NSLayoutConstraint[]{
                NSLayoutConstraint.Create (_image, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create (_image, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0),
                NSLayoutConstraint.Create (_image, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create (_image, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, ConstantTable.a(117)),
                NSLayoutConstraint.Create (_image, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, ConstantTable.a(118)),

                NSLayoutConstraint.Create (_notesLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, SpacingMetrics.Column4Offset),
                NSLayoutConstraint.Create (_notesLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0),
                NSLayoutConstraint.Create (_notesLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _image, NSLayoutAttribute.Bottom, 1f, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create (_notesLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, ConstantTable.a(5)),

                NSLayoutConstraint.Create (_notesEditor, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, SpacingMetrics.Column4Offset),
                NSLayoutConstraint.Create (_notesEditor, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, -SpacingMetrics.Column4Offset),
                NSLayoutConstraint.Create (_notesEditor, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _notesLabel, NSLayoutAttribute.Bottom, 1f, -SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create (_notesEditor, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0),
                NSLayoutConstraint.Create (_notesEditor, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, ConstantTable.a(55))
            } );
        }
        

        #region Input bindings
        private void SetupInputPropertyBindings()
        {
            // Calls NotesUpdated when the view model's Notes changes. The returned registration is
            // held until Dispose.
            disposables.Add(_dialog.AttachMethodUp(() => _dialog.Notes, NotesUpdated));

            disposables.Add(_notesLabel.Localize("Toolbars.Notes.Label"));

            // FromEventPattern adds its handler to TextDidChange only while something is
            // subscribed, and removes it when that subscription is disposed.
            IObservable<EventPattern<EventArgs>> weakUiEvent = null;
            weakUiEvent = Observable.FromEventPattern<EventHandler, EventArgs>(h => _notesView.TextDidChange += h, h => _notesView.TextDidChange -= h);

            // Links the text view's Value to the view model's Notes, using each TextDidChange
            // event as the trigger.
            disposables.Add(_notesView.AttachPropertyDown(_dialog, () => _notesView.Value, weakUiEvent, () => _dialog.Notes));
        }
        #endregion

        private void NotesUpdated(string text)
        {
            // When the user types, the new text goes to Notes and comes back through here
            // unchanged. Skipping equal text avoids replacing the text the user is editing.
            if (string.Equals(_notesView.Value, text) == false)
            {
                _notesView.Value = text;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on an explicit Dispose, not when called from a
            // finalizer.
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// A single owner for the subviews, the image resources and the binding subscriptions, so
        /// one Dispose call releases them all.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        

        #region Members
        private readonly TestAndMeasurementDialogComponentViewModel _dialog;

        CachedIconImage _image;
        ThemedTextField2 _notesLabel;
        ThemedScrollView _notesEditor;
        ThemedTextView2 _notesView;
        #endregion
    }
}
