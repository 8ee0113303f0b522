/*
 * Builds a vertically scrolling panel of formula-editor insert sections. Each entry in Sections
 * gets a view from the view locator resolved through the IoC container. Advanced sections are
 * grouped by title, and each distinct title's items are flattened into one MeasurementStack. All
 * of these views are stacked in a stack view that is the scroll view's document view, and each is
 * pinned to the stack's left and right edges. Every created child is registered in one
 * CompositeDisposable, which Dispose releases once, after detaching the stack's children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections;

namespace SerialDecodingViews
{
	public class InsertItemsView : NSView
	{
		private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

		private readonly SectionsContainerViewModel _viewModel;

		private readonly IViewLocator _viewLocator;

		private bool _isDisposed;

		private NSStackView _stackView;

		[IoCConstructor]
		public InsertItemsView(SectionsContainerViewModel viewModel)
		{
			// The locator must be set before ConfigureViews runs, because section views are
			// created through it while the constructor builds the layout.
			_viewLocator = VelbebexIoC.Default
				.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
			_viewModel = viewModel;
			ConfigureViews();
		}

		private void ConfigureViews()
		{
			TranslatesAutoresizingMaskIntoConstraints = false;
			var scrollView = new ThemedScrollView
			{ 
				TranslatesAutoresizingMaskIntoConstraints = false,
				Theme = ThemeArgs.FormulaEditor_ScrollView,
				HasVerticalScroller = true,
                HasHorizontalScroller = false,
				AutohidesScrollers = true
			};
			// Registering the scroll view here lets Dispose release it together with the section
			// views.
			_compositeDisposable.Add(scrollView);
			AddSubview(scrollView);

			_stackView = new ThemedStackView
			{
				Orientation = NSUserInterfaceLayoutOrientation.Vertical,
				Distribution = NSStackViewDistribution.Fill,
				Spacing = 5,
				Alignment = NSLayoutAttribute.Left,
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			// The stack's width is tied to this view's width below, so the content never overflows
			// sideways and only the vertical scroller is used.
			scrollView.DocumentView = _stackView;
			
			// Regular sections come first in the stack, in their view-model order, ahead of every
			// advanced group.
			foreach (var insertableItemsSectionView in _viewModel.Sections
						.Select(CreateInsertableItemsSectionView).ToList())
			{
				_stackView.AddArrangedSubview(insertableItemsSectionView);

				AddConstraint(NSLayoutConstraint.Create(insertableItemsSectionView, NSLayoutAttribute.Left,
					NSLayoutRelation.Equal, _stackView, NSLayoutAttribute.Left, 1.0f, 0.0f));

				AddConstraint(NSLayoutConstraint.Create(insertableItemsSectionView, NSLayoutAttribute.Right,
					NSLayoutRelation.Equal, _stackView, NSLayoutAttribute.Right, 1.0f, 0.0f));
			}

			// Distinct merges advanced sections that share a TitleResourceId, so three sections
			// with two titles produce two stacks.
			foreach (var sectionTitle in _viewModel.AdvancedSections
				.Select(sectionVm => sectionVm.TitleResourceId).Distinct().ToList())
			{
				AddAdvancedSectionItems(sectionTitle, _stackView);
			}

			// These set minimum heights of 106 points for the stack and 120 for the scroll view.
			_stackView.AddConstraint(NSLayoutConstraint.Create(_stackView, NSLayoutAttribute.Height,
				NSLayoutRelation.GreaterThanOrEqual, 1.0f, 106f));
			scrollView.AddConstraint(NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Height,
				NSLayoutRelation.GreaterThanOrEqual, 1.0f, 120f));
			_stackView.WidthAnchor.ConstraintEqualToAnchor(WidthAnchor).Active = true;
			AddConstraints(ConfigureScrollViewConstraints(scrollView));
		}

		private AppKit.NSView CreateInsertableItemsSectionView(InsertSectionViewModel sectionVm)
		{
			// The located view must be an InsertSectionView, because the lines below use the cast
			// result directly.
			var insertableItemsSectionView =
				_viewLocator.CreateView(sectionVm.GetType(), sectionVm) as InsertSectionView;

			_compositeDisposable.Add(insertableItemsSectionView);
			insertableItemsSectionView.TranslatesAutoresizingMaskIntoConstraints = false;
			
			return insertableItemsSectionView;
		}
		

		private void AddAdvancedSectionItems(
			string sectionTitleResourceId,
			NSStackView stackView)
		{
			// The title always comes from AdvancedSections, so a match is always found. Every
			// section with that title supplies items.
			var section = _viewModel.AdvancedSections.Where(
				vm => vm.TitleResourceId == sectionTitleResourceId)
				.SelectMany(vm => vm.Items)
				.SelectMany(vm => vm.InsertableItems);

			var accessibleItemsSection = new MeasurementStack(
					section,
					4,
					sectionTitleResourceId,
					5,
					false,
					4,
					"");

			// This view owns the stack it creates and releases it on Dispose.
			_compositeDisposable.Add(accessibleItemsSection);

			stackView.AddArrangedSubview(accessibleItemsSection);

			AddConstraint(NSLayoutConstraint.Create(accessibleItemsSection, NSLayoutAttribute.Left,
				NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Left, 1.0f, 0.0f));

			AddConstraint(NSLayoutConstraint.Create(accessibleItemsSection,
				NSLayoutAttribute.Right,
				NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Right, 1.0f, 0.0f));
		}

		private NSLayoutConstraint[] ConfigureScrollViewConstraints(NSView scrollView)
		{
			var constraints = new List<NSLayoutConstraint>();

			// These pin the scroll view to all four edges of this view. The bottom is written with
			// this view first, which is equivalent when the constant is 0.
			constraints.AddRange(new NSLayoutConstraint[]
			{
					NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Top,
						NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
					NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Left,
						NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
					NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Right,
						NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
					NSLayoutConstraint.Create(this, NSLayoutAttribute.Bottom,
						NSLayoutRelation.Equal, scrollView, NSLayoutAttribute.Bottom, 1, 0)
			});

			return constraints.ToArray();
		}

		protected override void Dispose(bool disposing)
		{
			// This guard turns repeated Dispose calls into no-ops.
			if (_isDisposed) { return; }
			_isDisposed = true;

			if (disposing)
			{
				// ToList takes a snapshot so that removing children does not change the collection
				// being enumerated.
				foreach (var childView in _stackView.Views.ToList())
				{
					_stackView.RemoveArrangedSubview(childView);
					childView.RemoveFromSuperview();
				}
				_compositeDisposable.Dispose();
			}

			// The base call runs on both the disposing and the finalizer path.
			base.Dispose(disposing);
		}
	}
}
