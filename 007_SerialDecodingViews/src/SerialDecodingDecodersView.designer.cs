namespace SerialDecodingViews
{
	public class SerialDecodingDecodersView : AppKit.NSView
	{
		private readonly Velbebex.ViewModels.SerialDecoding.Wizard.Decoders.SerialDecodingDecodersViewModel _viewModel;
		private readonly System.Reactive.Disposables.CompositeDisposable _disposibles = new System.Reactive.Disposables.CompositeDisposable();
		private readonly Velbebex.MVVM.ViewLocation.IViewLocator _viewLocator = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.ViewLocation.IViewLocator>("VelbebexIoC.DefaultInstanceName");


		public SerialDecodingDecodersView(Velbebex.ViewModels.SerialDecoding.Wizard.Decoders.SerialDecodingDecodersViewModel viewModel)
		{
			_viewModel = viewModel;
			BuildLayout();
		}
		public void BuildLayout()
		{
			TranslatesAutoresizingMaskIntoConstraints = false;
			var decodersTableView = new DataTableView<Velbebex.ViewModels.SerialDecoding.Wizard.Decoders.SerialDecoderChoiceViewModel>(_viewModel.SerialDecoders, null, false)
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				ColumnWidth = 67,
				RowHeight = 67,
				TargetColumnCount = 12,
				IntercellSpacing = new CoreGraphics.CGSize(12, 12),
				ColumnAutoresizingStyle = AppKit.NSTableViewColumnAutoresizingStyle.None
			};
			_disposibles.Add(decodersTableView);
			decodersTableView.WantsLayer = true;
			AddSubview(decodersTableView);
			AddConstraints(new[]
			{
				AppKit.NSLayoutConstraint.Create(this, AppKit.NSLayoutAttribute.Width, AppKit.NSLayoutRelation.Equal, (nfloat)1, (nfloat)ViewSizes.DefaultSize.Width),
				AppKit.NSLayoutConstraint.Create(decodersTableView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, this, AppKit.NSLayoutAttribute.Left, 1, SpacingMetrics.TrailingInset),
				AppKit.NSLayoutConstraint.Create(decodersTableView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, this, AppKit.NSLayoutAttribute.Right, 1, SpacingMetrics.LeadingInset),
				AppKit.NSLayoutConstraint.Create(decodersTableView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, this, AppKit.NSLayoutAttribute.Top, 1, 0),
				AppKit.NSLayoutConstraint.Create(decodersTableView, AppKit.NSLayoutAttribute.Bottom, AppKit.NSLayoutRelation.Equal, this, AppKit.NSLayoutAttribute.Bottom, 1, 0),
			});


		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_disposibles.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
