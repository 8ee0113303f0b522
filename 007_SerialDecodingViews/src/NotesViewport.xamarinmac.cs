using System;
using System.Text;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;

using AppKit;
using Foundation;
using CoreGraphics;

using Velbebex.Helpers;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Notes;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;

namespace SerialDecodingViews
{
    public class NoteEditorView: NSView
    {
        public NoteEditorView(NotesViewModel viewModel)
        {
            this.notesViewModel = viewModel;

            var minimumText = String.Join("", Enumerable.Repeat("\n", 1)) + "H";
            var maximumText = String.Join("", Enumerable.Repeat("\n", 3)) + "H";

            this.MinimumHeight = getStringHeight(minimumText);
            this.MaximumHeight = getStringHeight(maximumText);

            this.Initialize();
            this.bindViewModel();

            this.notesViewModel.Invalidate();
        }

        private void Initialize()
        {
            this.WantsLayer = true;

            this.textView = new ThemedTextView2() {
                MinSize = new CGSize(0, 0),
                MaxSize = new CGSize(nfloat.MaxValue, nfloat.MaxValue),

                VerticallyResizable = true,
                HorizontallyResizable = true,
                AutoresizingMask = NSViewResizingMask.WidthSizable,

                RichText = false,
                UsesFontPanel = false,
                AllowsImageEditing = false,

                Font = AppFonts.SystemFont
            };
            this.disposables.Add(this.textView);

            this.TranslatesAutoresizingMaskIntoConstraints = false;
            this.Layer.BackgroundColor = ThemeColorExtensions.ToCGColor(ThemeArgs.PanelPrimary);

            this.textView.TextContainer.WidthTracksTextView = true;

            this.scrollView = new ThemedScrollView() {
                TranslatesAutoresizingMaskIntoConstraints = false,
                HasVerticalScroller = true,
                HasHorizontalScroller = false,
                AutohidesScrollers = true,
                AutoresizingMask = NSViewResizingMask.WidthSizable
            };

            this.scrollView.DocumentView = this.textView;
            this.disposables.Add(this.scrollView);

            this.AddSubview(scrollView);

            this.AddConstraints(new NSLayoutConstraint[] {
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 9.0f + 9.0f),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 8.0f + 9.0f + 9.0f + 9.0f)
            });
        }

        private void bindViewModel()
        {
            this.disposables.Add(this.notesViewModel.AttachMethodUp(
                () => this.notesViewModel.Notes,
                this.updateText));

            this.textView.TextDidChange += this.textView_TextDidChange;
        }

        private void textView_TextDidChange(object sender, EventArgs e)
        {
            // When value is changed - change notes text
            this.notesViewModel.Notes = this.textView.Value;

            this.calculateTextHeight();
        }

        private void updateText(string notes)
        {
            bool isTheSame = String.Equals(this.textView.Value, notes);

            if (isTheSame)
            {
                return;
            }

            this.textView.Value = notes;

            this.calculateTextHeight();
        }

        private void calculateTextHeight()
        {
            // Get text size
            var textHeight = getStringHeight(splitByLines(this.textView.Value, this.textView.Frame.Width-15));

            // 2*9 - border; 14 - approximately add extra space for correct wrapping fix
            var neededSize = (nfloat)Math.Max(Math.Min((double)textHeight, (double)MaximumHeight), (double)MinimumHeight) + (nfloat)(9.0 + 9.0) + (nfloat)14.0;

            // Now we calculate how much we need to change viewport
            var rect = this.Frame;

            nfloat oldHeight = rect.Height;
            if (Math.Abs((double)(neededSize - oldHeight)) < 0.5)
            {
                return;
            }

            double ratio = (double)neededSize / (double)oldHeight;

            this.notesViewModel.RatioChangeRequest.Execute(ratio);
        }

        private static nfloat getStringHeight(string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return 0;
            }

            var stringAttributes = new NSStringAttributes() {
                Font = AppFonts.SystemFont
            };

            var textSpaceSizeOnPaintNow = NSStringDrawing.StringSize(str, stringAttributes);

            return textSpaceSizeOnPaintNow.Height;
        }

        private static string splitByLines(string str, nfloat pixels)
        {
            if (pixels < 10)
            {
                return str;
            }

            var sb = new StringBuilder();
            var lines = str.Split('\n');

            var attribute = new NSStringAttributes() {
                Font = AppFonts.SystemFont
            };

            for (int i=0; i<lines.Length; i+=1)
            {
                var line = lines[i];
                var lineSize = NSStringDrawing.StringSize(line, attribute);

                if (lineSize.Width <= pixels)
                {
                    sb.AppendLine(line);
                }
                else
                {
                    double splittedWidth = 0.0;

                    while (splittedWidth < (double)(lineSize.Width - pixels))
                    {
                        sb.AppendLine("H");

                        splittedWidth += (double)pixels;
                    }
                }
            }

            sb.Append("H");

            return sb.ToString();
        }

        public override void SetFrameSize(CGSize newSize)
        {
            // change height
            var heightChanged = newSize.Height != this.Frame.Height;

            base.SetFrameSize(newSize);

            if (heightChanged)
            {
                calculateTextHeight();
            }
        }

        #region IDisposable

        /// <param name="disposing">
        ///   <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.textView.TextDidChange -= this.textView_TextDidChange;

                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion IDisposable

        #region Attributes

        private readonly NotesViewModel notesViewModel;

        private CompositeDisposable disposables = new CompositeDisposable();

        private ThemedTextView2 textView;
        private ThemedScrollView scrollView;

        private readonly nfloat MinimumHeight;
        private readonly nfloat MaximumHeight;

        #endregion Attributes
    }
}
