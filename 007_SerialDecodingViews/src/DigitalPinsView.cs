/*
 * Shows a localized title above a one-column table of the view model's DigitalPins items, stacked
 * top to bottom and filling this view's width. The constructor builds the subviews first and
 * attaches bindings second. Every created view and binding goes into one disposable bag that
 * Dispose releases.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.DigitalChannels.DigitalPin;

namespace SerialDecodingViews
{
	public class DigitalPinsView : NSView
	{
		private readonly DigitalPinsViewModel viewModel;

		/// <summary>
		/// Holds the title field, the table and the localization binding, so all three are released
		/// together when the view is disposed with disposing true.
		/// </summary>
		private readonly CompositeDisposable disposables = new CompositeDisposable();

		private ThemedTextField2 titleField;

		public DigitalPinsView(DigitalPinsViewModel viewModel)
		{
			this.viewModel = viewModel;
			this.CreateLayout();
			// Must follow CreateLayout, because CreateBindings uses titleField, which stays null
			// until the layout step creates it.
			this.CreateBindings();
		}

		private void CreateLayout()
		{
			this.titleField = new ThemedTextField2
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				Font = AppFonts.SystemFont,
				StringValue = "Layout"
			};
			this.disposables.Add(this.titleField);
			// IntercellSpacing is 56 points between columns and 8 between rows, so with 22-point
			// rows each row step is 22 + 8 = 30 points.
			DataTableView<DigitalPinsItemViewModel> pinsTable = new DataTableView<DigitalPinsItemViewModel>(this.viewModel.DigitalPins, null, false)
			{
				TargetColumnCount = 1,
				TranslatesAutoresizingMaskIntoConstraints = false,
				RowHeight = 22f,
				IntercellSpacing = new CoreGraphics.CGSize(56f, 8f)
			};
			this.disposables.Add(pinsTable);
			base.AddSubview(this.titleField);
			base.AddSubview(pinsTable);
			// The title is pinned to the top and both sides. The table starts 1 point below the
			// title and fills the rest, so the title's height comes from its own content.
			this.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(this.titleField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
				NSLayoutConstraint.Create(this.titleField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f),
				NSLayoutConstraint.Create(this.titleField, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),
				NSLayoutConstraint.Create(pinsTable, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
				NSLayoutConstraint.Create(pinsTable, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.titleField, NSLayoutAttribute.Bottom, 1f, 1f),
				NSLayoutConstraint.Create(pinsTable, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),
				NSLayoutConstraint.Create(pinsTable, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f)
			});
		}

		private void CreateBindings()
		{
			this.disposables.Add(this.titleField.Localize("DigitalPorts.EnableDigitalPin"));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
