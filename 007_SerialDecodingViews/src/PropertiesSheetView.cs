/*
 * Builds a properties sheet with a fixed height. A scroll view at the top holds a vertically
 * scrolling stack of sections, and a tool panel sits below it; the view locator picks the tool
 * panel's view from its view model's runtime type. The constructor lays out the views first, then
 * binds them, and only then calls vm.Invalidate, so the views and bindings that call could affect
 * already exist. Visibility is tied to the view model, and three of its collections report changes
 * to one handler. Every subscription and every registered child is released in Dispose.
 */
using System;
using System.Collections.Specialized;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Linq.Expressions;
using Foundation;
using AppKit;
using Velbebex.ViewModels;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.SignalGenerator;
using Velbebex.ViewModels.DigitalChannels;
using Velbebex.ViewModels.SerialDecoding;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;

namespace SerialDecodingViews
{
	public partial class PropertiesSheetView : NSView
	{
		/// <summary>
		/// Static, so it is resolved once for the type and shared by every sheet and by the row
		/// factories built in SetupScrollView.
		/// </summary>
		static readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator> ("VelbebexIoC.DefaultInstanceName");
		readonly PropertiesSheetViewModel vm;

		/// <summary>
		/// Collects the visibility binding and the child views made in SetupScrollView, so that one
		/// Dispose call in Dispose ends all of them together.
		/// </summary>
		readonly CompositeDisposable _disposables = new CompositeDisposable ();

		ThemedScrollView scrollView;
		ResizableView docStack;
		DataTableView<ChannelOptionsViewModel> activeChannelsView;

		NSView signalGeneratorView;

		DataTableView<ReferenceWaveformOptionsViewModel> filtersList;

		DataTableView<MathsChannelOptionsViewModel> mathsChannelList;
		DataTableView<SerialDecoderGroupViewModel> serialDecoderList;

		DataTableView<DigitalPortGroupViewModel> digitalPortGroupList;
		DataTableView<DigitalGroupViewModel> digitalGroupList;

		public PropertiesSheetView (PropertiesSheetViewModel vm)
		{
			this.vm = vm;

			SetupView ();
			BindView ();
			vm.Invalidate ();
		}

		void BindView ()
		{
			// The binding's disposable is stored in _disposables, so the link is torn down with
			// the view and does not outlive it.
			_disposables.Add (this.AttachPropertyUp (vm, () => Visible, () => vm.Visible));

			((INotifyCollectionChanged)vm.SerialDecoderList).CollectionChanged += Decoders_CollectionChanged;

			((INotifyCollectionChanged)vm.ReferenceWaveformList).CollectionChanged += Decoders_CollectionChanged;

			((INotifyCollectionChanged)vm.MathsChannelList).CollectionChanged += Decoders_CollectionChanged;
		}

		void Decoders_CollectionChanged (object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action) {
			case NotifyCollectionChangedAction.Add:

				break;

			}
		}



		/// <summary>
		/// Inverts NSView.Hidden, giving the binding a property with the same sense as vm.Visible.
		/// </summary>
		bool Visible {
			get { return !Hidden; }
			set { Hidden = !value; }
		}

		void SetupView ()
		{
			// This must run first because it creates scrollView, which AddSubview and the
			// constraints below use; with scrollView still null those calls would fail.
			SetupScrollView ();

			TranslatesAutoresizingMaskIntoConstraints = false;

			// If the located object is not an NSView, the as cast yields null and the next line
			// throws.
			var toolPanel = viewLocator.CreateView (vm.ToolsPanelViewModel.GetType (), vm.ToolsPanelViewModel) as NSView;
			toolPanel.TranslatesAutoresizingMaskIntoConstraints = false;

			AddSubview (scrollView);
			AddSubview (toolPanel);

			// The sheet is fixed at 300 points tall, and the scroll view gets whatever the tool
			// panel and its 5-point gap leave. For example, a tool panel that settles at 60 points
			// leaves the scroll view 300 - 5 - 60 = 235. The tool panel is inset 73 points on the
			// left and 5 on the right, and is at least 200 wide.
			AddConstraints (new[] {
				NSLayoutConstraint.Create (scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0f),
				NSLayoutConstraint.Create (scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0f),
				NSLayoutConstraint.Create (scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0f),
				NSLayoutConstraint.Create (toolPanel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, scrollView, NSLayoutAttribute.Bottom, 1, 5f),
				NSLayoutConstraint.Create (toolPanel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 73f),
				NSLayoutConstraint.Create (toolPanel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, -5f),
				NSLayoutConstraint.Create (toolPanel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0f),
				NSLayoutConstraint.Create (toolPanel, NSLayoutAttribute.Width, NSLayoutRelation.GreaterThanOrEqual, 1, 200f),
				NSLayoutConstraint.Create (this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 300f)
			});
		}

		protected override void Dispose (bool disposing)
		{
			// Each handler keeps a reference to this view inside the view model's collections
			// until it is removed. Removing the handlers lets the view be released and stops
			// events from reaching a disposed view.
			if (disposing) {
				((INotifyCollectionChanged)vm.SerialDecoderList).CollectionChanged -= Decoders_CollectionChanged;
				((INotifyCollectionChanged)vm.ReferenceWaveformList).CollectionChanged -= Decoders_CollectionChanged;
				((INotifyCollectionChanged)vm.MathsChannelList).CollectionChanged -= Decoders_CollectionChanged;
				_disposables.Dispose ();
			}
			// Runs whether disposing is true or false; only the managed cleanup above depends on
			// the flag.
			base.Dispose (disposing);
		}
	}
}
