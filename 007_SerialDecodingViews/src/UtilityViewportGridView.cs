/*
 * Hosts the view model's viewport grid as a single child that fills this view. The constructor
 * refreshes the view model and asks the view locator for a view matching the grid's runtime type.
 * It then pins that view to all four edges and keeps it in a CompositeDisposable so that Dispose
 * releases it together with this view.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace SerialDecodingViews
{
	public class UtilityViewportGridView : NSView
	{
		readonly UtilityViewportGridViewModel _viewModel;
		readonly CompositeDisposable _disposables = new CompositeDisposable ();
		/// <summary>
		/// Resolved once per instance when the field initialiser runs, which happens before the
		/// constructor body.
		/// </summary>
		readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator> ("VelbebexIoC.DefaultInstanceName");

		public UtilityViewportGridView (UtilityViewportGridViewModel viewModel)
		{
			_viewModel = viewModel;

			_viewModel.Invalidate ();

			{
				TranslatesAutoresizingMaskIntoConstraints = false;

				// GetType gives the runtime type rather than the declared one, so a subclass of
				// the grid view model can map to its own view.
				var viewport = _viewLocator.CreateView (_viewModel.ViewportGrid.GetType (), _viewModel.ViewportGrid) as ViewportGridView2;

				AddSubview (viewport);

				AddConstraints (new []
				{
					NSLayoutConstraint.Create (viewport, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 0.0f),
					NSLayoutConstraint.Create (viewport, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0.0f),
					NSLayoutConstraint.Create (viewport, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0.0f),
					NSLayoutConstraint.Create (viewport, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0.0f)
				});

				_disposables.Add (viewport);
			}

		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				_disposables.Dispose ();

			base.Dispose (disposing);
		}
	}
}
