/*
 * Builds a small options panel with a "Layout" caption above a button that runs the view model's
 * OnePerViewport command. The constructor refreshes the view model, creates both controls, then
 * binds and localizes them and lays them out with constraints. Every subview, binding and
 * localization handle goes into one CompositeDisposable, which Dispose releases.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.Common.Types;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Viewports.ViewsOptionsPanel;

namespace SerialDecodingViews
{
	public class LayoutViewsView : NSView
	{
		readonly LayoutViewsViewModel _viewModel;
		/// <summary>
		/// Owns the two subviews plus the handles returned by Localize and BindCommand, so a single
		/// Dispose call tears all of them down.
		/// </summary>
		readonly CompositeDisposable _disposables = new CompositeDisposable ();
		ThemedTextField2 _label;
		ThemedButton3 _onePerViewport;

		public LayoutViewsView (LayoutViewsViewModel viewModel)
		{
			_viewModel = viewModel;

			_viewModel.Invalidate ();

			// Lets an enclosing view position this panel with its own constraints instead of an
			// autoresizing mask.
			TranslatesAutoresizingMaskIntoConstraints = false;

			{
				_label = new ThemedTextField2()
				{
					TranslatesAutoresizingMaskIntoConstraints = false,
					Enabled = true,
					Editable = false,
					Bezeled = false,
					Bordered = false,
					DrawsBackground = false,
					Alignment = NSTextAlignment.Left,
					Font = AppFonts.SystemFontMedium,
					StringValue = "Layout"
				};

				AddSubview (_label);

				_disposables.Add (_label);
			}

			{
				_onePerViewport = new ThemedButton3() { TranslatesAutoresizingMaskIntoConstraints = false, Font = AppFonts.SystemFontMedium, Title = "Scope per Ch" };

				AddSubview (_onePerViewport);

				_disposables.Add (_onePerViewport);
			}

			// The literal texts set above are only initial values. These calls attach the
			// localized captions and the command binding once both controls are already in the
			// view.
			_disposables.Add (_label.Localize("Viewports.LayoutSection"));
			_disposables.Add (_onePerViewport.BindCommand (_viewModel.OnePerViewport));
			_disposables.Add (_onePerViewport.Localize("Viewports.ScopePerChannel"));

			{
				// The constraints fix the panel's height completely: 17 for the label, then the
				// LeadingInset gap, then 22 for the button, which reaches the bottom edge. The
				// button spans only from the left edge to the horizontal centre, so it takes the
				// left half of the width.
				AddConstraints (new []
				{
					NSLayoutConstraint.Create (_label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 0.0f),
					NSLayoutConstraint.Create (_label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0.0f),
					NSLayoutConstraint.Create (_label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0.0f),
					NSLayoutConstraint.Create (_label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 17.0f),

					NSLayoutConstraint.Create (_onePerViewport, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _label, NSLayoutAttribute.Bottom, 1.0f, SpacingMetrics.LeadingInset),
					NSLayoutConstraint.Create (_onePerViewport, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0.0f),
					NSLayoutConstraint.Create (_onePerViewport, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX, 1.0f, 0.0f),
					NSLayoutConstraint.Create (_onePerViewport, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0.0f),
					NSLayoutConstraint.Create (_onePerViewport, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 22.0f)

				});
			}
		}

		protected override void Dispose (bool disposing)
		{
			// Only the managed teardown path releases the disposables, while the base NSView
			// cleanup runs in both cases.
			if (disposing)
				_disposables.Dispose ();

			base.Dispose (disposing);
		}
	}
}
