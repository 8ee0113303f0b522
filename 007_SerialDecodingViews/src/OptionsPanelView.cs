/*
 * Hosts whichever content view matches the options view model's current option, and collapses to
 * zero height when there is none. The constructor takes the main window, adds a height constraint,
 * subscribes to window mouse-ups and CurrentOption changes, then calls Invalidate on the view
 * model. On each change the old content is removed and disposed on the main thread, then a new
 * view is located, added and pinned to all four edges. Dispose undoes both subscriptions.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;

namespace SerialDecodingViews
{
	public class OptionsPanelView : NSView
	{
		private readonly OptionsPanelViewModel optionsPanelViewModel;
		private readonly CompositeDisposable disposable = new CompositeDisposable();
		private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
		private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

		private NSLayoutConstraint optionsPanelViewHeightConstraint;
		private NSView currentOptionsPanelView;
		private readonly MainWindow2 mainGarraRioView;

		public OptionsPanelView(OptionsPanelViewModel optionsPanelViewModel)
		{
			this.optionsPanelViewModel = optionsPanelViewModel;

			// Must be set before SetupUi, which subscribes to this window's mouse-up event.
			mainGarraRioView = viewLocator.MainView as MainWindow2;

			SetupUi();

			SetupViewModelHandlers();

			optionsPanelViewModel.Invalidate();
		}

		private void SetupUi()
		{
			TranslatesAutoresizingMaskIntoConstraints = false;

			// Height with no second item and constant 0, so the panel starts collapsed;
			// OnOptionsPanelChanged later sets it to 0 or 350.
			optionsPanelViewHeightConstraint =
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 0);

			AddConstraints(new[] { optionsPanelViewHeightConstraint });

			mainGarraRioView.MouseUpNotified += HandleWindowMouseUp;
		}

		private void SetupViewModelHandlers()
		{
			disposable.Add(optionsPanelViewModel.AttachMethodUp(() => optionsPanelViewModel.CurrentOption, OnOptionsPanelChanged));
		}

		private void OnOptionsPanelChanged(ViewModelBase viewModel)
		{
			// Old content is torn down on the main thread, and Wait blocks until that finishes,
			// before any new content is built.
			if (currentOptionsPanelView != null)
				synchronizer.InvokeOnMainThreadAsync(HandleOptionsPanelChanged).Wait();

			if (viewModel == null)
			{
				optionsPanelViewHeightConstraint.Constant = 0;
			}
			else
			{
				var optionsPanelViewContent =
					viewLocator.IsRegistered(viewModel.GetType())
						? viewLocator.CreateView(viewModel.GetType(), viewModel) as NSView
						: null;

				// A view model with no registered view, or one whose created view is not an
				// NSView, gives null, so the height becomes 0 and nothing is added.
				optionsPanelViewHeightConstraint.Constant = optionsPanelViewContent == null ? 0 : 350;

				if (optionsPanelViewContent == null)
					return;

				currentOptionsPanelView = optionsPanelViewContent;

				AddSubview(currentOptionsPanelView);

				AddConstraints(new[]
				{
					NSLayoutConstraint.Create(currentOptionsPanelView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
					NSLayoutConstraint.Create(currentOptionsPanelView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
					NSLayoutConstraint.Create(currentOptionsPanelView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
					NSLayoutConstraint.Create(currentOptionsPanelView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
				});
			}
		}

		private void HandleWindowMouseUp(NSEvent theEvent)
		{
			// Only mouse-ups in the main window run Close; events from other windows are ignored.
			if (theEvent.Window == mainGarraRioView)
				optionsPanelViewModel.Close.Execute(null);
		}

		/// <summary>
		/// Left empty, so a mouse-up on this view does nothing here.
		/// </summary>
		public override void MouseUp(NSEvent theEvent)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				mainGarraRioView.MouseUpNotified -= HandleWindowMouseUp;

				disposable.Dispose();
			}

			base.Dispose(disposing);
		}

		private bool HandleOptionsPanelChanged()
		{
			// Clearing the field afterwards makes the next change skip teardown; the true result
			// only serves as the return value for the main-thread invoke.
			currentOptionsPanelView.RemoveFromSuperview();

			currentOptionsPanelView.Dispose();
			currentOptionsPanelView = null;

			return true;
		}
	}
}
