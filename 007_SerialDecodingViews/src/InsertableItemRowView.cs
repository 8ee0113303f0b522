/*
 * Lays out one row of insertable items by creating a view for each item view model and chaining
 * them left to right with a 4-point gap. Each view is found through the view locator from the IoC
 * container, using the item's runtime type. The class owns the views it creates and disposes them
 * once.
 */
using System.Linq;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections;
namespace SerialDecodingViews {
	public class InsertableItemRowView : NSView {
		readonly CompositeDisposable disposables = new CompositeDisposable();
		readonly InsertableItemRowViewModel viewModel;
		readonly IViewLocator viewLocator;
		bool disposed;
		[IoCConstructor]
		public InsertableItemRowView(InsertableItemRowViewModel viewModel) {
			this.viewModel = viewModel;
			viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
			CreateLayout();
		}
		void CreateLayout() {
			TranslatesAutoresizingMaskIntoConstraints = false;
			// Only horizontal spacing is constrained here: the first view gets no constraint from
			// this class, and each later view's left edge is placed 4 points after the previous
			// view's right edge.
			NSView previous = null;
			var views = viewModel.InsertableItems.Select(CreateItemView).ToArray();
			foreach(var view in views) {
				if(previous == null) {
					AddSubview(view);
					previous = view;
					continue;
				}
				AddSubview(view);
				PlaceAfter(previous, view);
				previous = view;
			}
		}
		void PlaceAfter(NSView previous, NSView next) {
			NSLayoutConstraint[] constraints = new[]{NSLayoutConstraint.Create (next, NSLayoutAttribute.Left, NSLayoutRelation.Equal, previous, NSLayoutAttribute.Right, 1, 4)};
			AddConstraints(constraints);
		}
		NSView CreateItemView(Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems.InsertableItemViewModel item) {
			// The view is chosen by the item's concrete type, so different item kinds can get
			// different views.
			var view = viewLocator.CreateView(item.GetType(), item) as NSView;
			disposables.Add(view);
			view.TranslatesAutoresizingMaskIntoConstraints = false;
			return view;
		}
		protected override void Dispose(bool disposing) {
			// The flag makes a repeated Dispose call do nothing.
			if(disposed) {
				return;
			}
			disposed = true;
			if(disposing) {
				disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
