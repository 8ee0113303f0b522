/*
 * An AppKit toolbar view whose single toggle button fills it, except for a 1-point inset on the
 * left, at a fixed width. The constructor builds the layout, then attaches bindings that link the
 * button's checked state to the view model's IsRunning and localize its two titles, then calls
 * Invalidate on the view model. The bindings are collected in one CompositeDisposable that Dispose
 * releases.
 */
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.Services.Definitions;
using Velbebex.ViewModels.Toolbars;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
    public class CapturePlaybackToolbarView : NSView
    {
        private readonly CapturePlaybackToolbarViewModel viewModel;
        /// <summary>
        /// Width constant for the view itself; if PropertiesPanelWidth were 300, the view would be
        /// 301 points wide.
        /// </summary>
        private readonly float width = TopLevelDimensions.PropertiesPanelWidth + 1;
        private ThemedButtonHost button;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public CapturePlaybackToolbarView(CapturePlaybackToolbarViewModel viewModel)
        {
            this.viewModel = viewModel;

            this.CreateLayout();
            this.CreateBindings();
            // Runs after CreateBindings, so anything Invalidate raises reaches bindings that are
            // already attached.
            this.viewModel.Invalidate();
        }

        /// <summary>
        /// The empty override does not call base, so mouse-up events end here.
        /// </summary>
        public override void MouseUp(NSEvent theEvent)
        {
        }

        private void CreateLayout()
        {
            this.button = new ThemedButtonHost(this.viewModel.Toggle);
            this.AddSubview(this.button);

            // Turns off autoresizing masks for every subview (here only the button) so only the
            // explicit constraints below position it.
            NSView[] others = this.Subviews;
            for (int i=0; i<others.Length; i=i+1)
            {
                others[i].TranslatesAutoresizingMaskIntoConstraints = false;
            }

           
            // The left constraint has a constant of 1, so with the view at PropertiesPanelWidth +
            // 1 the button ends up exactly PropertiesPanelWidth wide.
            this.AddConstraints(new[] {
                NSLayoutConstraint.Create(
                    this.button,
                    NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    this, 
                    NSLayoutAttribute.Top, 
                    1.0f, 
                    0.0f),
                NSLayoutConstraint.Create(
                    this.button,
                    NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Bottom,
                    1.0f,
                    0.0f),
                NSLayoutConstraint.Create(
                    this.button,
                    NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Left,
                    1.0f,
                    1.0f),
                NSLayoutConstraint.Create(
                    this.button,
                    NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Right,
                    1.0f,
                    0.0f),
                NSLayoutConstraint.Create(
                    this,
                    NSLayoutAttribute.Width,
                    NSLayoutRelation.Equal,
                    1.0f,
                    constant: this.width)
            });
        }

        private void CreateBindings()
        {
            this.disposables.Add(this.button.AttachPropertyUp<bool>(() => this.button.IsChecked, this.viewModel, () => this.viewModel.IsRunning));

            this.disposables.Add(this.button.Localize(() => this.button.UncheckedTitle, "CommonTerms.Stopped"));
            this.disposables.Add(this.button.Localize(() => this.button.CheckedTitle, "CommonTerms.Running"));
        }

        /// <summary>
        /// Reads only values[0] and casts it to bool: false gives the stopped label key, true the
        /// running one.
        /// </summary>
        private static string GetStateLabelKey(object[] values)
        {
            if (!(bool)values[0])
            {
                return "CommonTerms.StoppedLabel";
            }
            return "CommonTerms.RunningLabel";
        }
        #region IDispose

        protected override void Dispose(bool disposing)
        {
            // The bindings are released only on explicit disposal, not from a finalizer.
            if (disposing)
            {
                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
