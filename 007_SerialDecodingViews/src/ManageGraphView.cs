/*
 * An AppKit view that shows a non-editable title label stacked above a choice grid bound to a
 * graph-management view model. The constructor builds both subviews and their Auto Layout
 * constraints, binds the label's localized text, and only then calls Invalidate on the view model.
 * The label, the grid and the localization binding share one CompositeDisposable that is released
 * when the view is disposed.
 */
using AppKit;
using Foundation;
using Velbebex.MVVM.Cocoa;

namespace SerialDecodingViews
{
	public class ManageGraphView : AppKit.NSView
	{

		readonly Velbebex.ViewModels.Viewports.ViewsOptionsPanel.ManageGraphViewModel viewModel;

		readonly System.Reactive.Disposables.CompositeDisposable disposables = new System.Reactive.Disposables.CompositeDisposable();

		ThemedTextField2 titleLabel;

		ChoiceGridView choiceGrid;

		public ManageGraphView(Velbebex.ViewModels.Viewports.ViewsOptionsPanel.ManageGraphViewModel viewModel)
		{
			// The field must be set before BuildViews, because the grid's member lambda closes
			// over it.
			this.viewModel = viewModel;
			BuildViews();
			LocalizeViews();
			this.viewModel.Invalidate();
		}

		void BuildViews()
		{
			var root = this;

			// The view itself is laid out only by constraints, so its host must pin it with
			// constraints too.
			root.TranslatesAutoresizingMaskIntoConstraints = false;

			titleLabel = new ThemedTextField2() {
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				Font = AppFonts.SystemFont,
			};

			// The members are passed as a lambda, so the grid reads ViewportMembers afresh each
			// time it invokes it rather than a list captured here.
			this.choiceGrid = new ChoiceGridView (viewModel, () => viewModel.ViewportMembers, 3, null) {
				TranslatesAutoresizingMaskIntoConstraints = false,
			};

			// Both subviews join the disposables, so disposing this view disposes them as well.
			disposables.Add (titleLabel);

			disposables.Add (this.choiceGrid);

			AddSubview (titleLabel);

			root.AddSubview (this.choiceGrid);

			BuildConstraints();
		}

		void BuildConstraints()
		{
			{
			var root = this;

			// Vertical stack: label at the top with a fixed height of 17, grid starting 3 points
			// below it and stretching to the bottom, both spanning the full width.
			root.AddConstraints(new [] {

			NSLayoutConstraint.Create(titleLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, root, NSLayoutAttribute.Top, 1.0f, 0.0f),
			NSLayoutConstraint.Create(titleLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, root, NSLayoutAttribute.Left, 1.0f, 0.0f),
			NSLayoutConstraint.Create(titleLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, root, NSLayoutAttribute.Right, 1.0f, 0.0f),
			NSLayoutConstraint.Create(titleLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 17),
			NSLayoutConstraint.Create(this.choiceGrid, NSLayoutAttribute.Top, NSLayoutRelation.Equal, titleLabel, NSLayoutAttribute.Bottom, 1.0f, 3.0f),
			NSLayoutConstraint.Create(this.choiceGrid, NSLayoutAttribute.Left, NSLayoutRelation.Equal, root, NSLayoutAttribute.Left, 1.0f, 0.0f),
			NSLayoutConstraint.Create(this.choiceGrid, NSLayoutAttribute.Right, NSLayoutRelation.Equal, root, NSLayoutAttribute.Right, 1.0f, 0.0f),
			NSLayoutConstraint.Create(this.choiceGrid, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, root, NSLayoutAttribute.Bottom, 1.0f, 0.0f)});
			}
		}

		void LocalizeViews()
		{
			// Localize returns a disposable binding, kept so it ends together with the view.
			disposables.Add(titleLabel.Localize ("Viewports.Manage"));
		}

		protected override void Dispose(bool disposing)
		{
			// Owned resources are released only on explicit disposal, not on the finalizer path.
			if (disposing)
			{
				disposables.Dispose();
			}

			base.Dispose(disposing);
		}

	}
}
