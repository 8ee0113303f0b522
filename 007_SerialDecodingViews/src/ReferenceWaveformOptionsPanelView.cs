/*
 * Builds a themed options panel that shows the view for the panel view model's reference waveform
 * inside a vertically scrolling stack, with a localized title. The constructor builds the view
 * tree, binds the title, then calls Invalidate on the view model. Every created view and the title
 * binding go into one CompositeDisposable, which is released when the panel is disposed.
 */
using AppKit;
using System.Reactive.Disposables;

using Velbebex.ViewModels.OptionsPanel;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;

namespace SerialDecodingViews
{
	public class ReferenceWaveformOptionsPanelView : ThemedTextView
	{
		readonly ReferenceWaveformOptionsPanelViewModel instance;

		/// <summary>
		/// Holds the stack, child view, scroll view and title binding, so one Dispose call releases
		/// them all.
		/// </summary>
		readonly CompositeDisposable bindingEvents = new CompositeDisposable();

		readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

		NSView ReferenceWaveformView;


		public ReferenceWaveformOptionsPanelView(ReferenceWaveformOptionsPanelViewModel viewModel)
		{
			instance = viewModel;
			CreateView();

            SetupLocalisation();

			// Runs last, after the views and binding exist, so any refreshed view model state has
			// a view to show in.
			instance.Invalidate();
		}

		private void CreateView()
		{
			var sb = new ThemedStackView();

			sb.Orientation = NSUserInterfaceLayoutOrientation.Vertical;
			bindingEvents.Add(sb);

			// The view locator picks the view from the child view model's runtime type, not its
			// declared type.
			ReferenceWaveformView = viewLocator.CreateView(instance.ReferenceWaveformViewModel.GetType(), instance.ReferenceWaveformViewModel) as ResizableView;

			sb.AddArrangedSubview(ReferenceWaveformView);
			bindingEvents.Add(ReferenceWaveformView);

            // Pins the child view to all four edges of the stack so it fills the stack completely.
            sb.AddConstraints(new[] {
			NSLayoutConstraint.Create(ReferenceWaveformView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, sb, NSLayoutAttribute.Top, 1.0f, 0f),
			NSLayoutConstraint.Create(ReferenceWaveformView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, sb, NSLayoutAttribute.Left, 1.0f, 0f),
			NSLayoutConstraint.Create(ReferenceWaveformView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, sb, NSLayoutAttribute.Right, 1.0f, 0f),
			NSLayoutConstraint.Create(ReferenceWaveformView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, sb, NSLayoutAttribute.Bottom, 1.0f, 0f),
			});

            var scrollViewB = new ThemedScrollView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Theme = ThemeArgs.ContentBase,
                HasVerticalScroller = true,
                HasHorizontalScroller = false,
                AutohidesScrollers = true,
                DocumentView = sb
            };

            ContentView.AddSubview(scrollViewB);
			bindingEvents.Add(scrollViewB);

            // The scroll view fills the content view except for a left inset of CaptionWidth. The
            // stack is kept Column1Offset narrower than the scroll view, so its width follows the
            // panel and only the vertical scroller is used.
            ContentView.AddConstraints(new[] {
			NSLayoutConstraint.Create(scrollViewB, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1.0f, 0f),
			NSLayoutConstraint.Create(scrollViewB, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1.0f, 0f),
			NSLayoutConstraint.Create(scrollViewB, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1.0f, (int)SpacingMetrics.CaptionWidth),
			NSLayoutConstraint.Create(scrollViewB, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1.0f, 0f),
			NSLayoutConstraint.Create(sb, NSLayoutAttribute.Width, NSLayoutRelation.Equal, scrollViewB, NSLayoutAttribute.Width, 1.0f, -(int)SpacingMetrics.Column1Offset),
			});

			ViewLayoutHelpers.LayoutSubviewsRecursively(scrollViewB);
		}

        private void SetupLocalisation()
		{
			// The binding keeps TitleText in step with the text for this resource key.
			bindingEvents.Add(
				this.Localize(
					() => TitleText, "Toolbars.ReferenceWaveform.Label"));
		}


		protected override void Dispose(bool disposing)
		{
			// Owned views and bindings are released only on an explicit Dispose, not from a
			// finalizer.
			if (disposing)
			{
				bindingEvents.Dispose();
			}
			base.Dispose(disposing);
		}

	}
}
