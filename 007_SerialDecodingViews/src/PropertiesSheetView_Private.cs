/*
 * Builds the scrolling content of the sheet: seven sections stacked in a resizable document view,
 * which becomes the scroll view's document. Six of the sections are DataTableViews over view model
 * collections. Five of them get row factories from the static methods, each of which captures the
 * view locator in a closure. The signal generator section is one located view inside a padded
 * panel. SetupScrollView fills fields that PropertiesSheetView declares and registers its views in
 * _disposables, so it must run before anything reads scrollView.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Linq.Expressions;
using Foundation;
using AppKit;
using Velbebex.ViewModels;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.DigitalChannels;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.SerialDecoding;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.ViewModels.SignalGenerator;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;

namespace SerialDecodingViews
{
	partial class PropertiesSheetView
	{
		/// <summary>
		/// Rows show the nested VirtualChannelGroupViewModel rather than the row model itself, so
		/// the locator chooses the view from that nested object's runtime type.
		/// </summary>
		static Func<ReferenceWaveformOptionsViewModel, NSView> CreateReferenceWaveformView (IViewLocator locator)
		{
			return waveformViewModel => locator.CreateView (waveformViewModel.VirtualChannelGroupViewModel.GetType (), waveformViewModel.VirtualChannelGroupViewModel) as NSView;
		}

		/// <summary>
		/// Uses the same nested lookup as the reference waveform factory, here for maths channel
		/// rows.
		/// </summary>
		static Func<MathsChannelOptionsViewModel, NSView> CreateMathsChannelView (IViewLocator locator)
		{
			return mathsChannelViewModel => locator.CreateView (mathsChannelViewModel.VirtualChannelGroupViewModel.GetType (), mathsChannelViewModel.VirtualChannelGroupViewModel) as NSView;
		}

		/// <summary>
		/// Unlike the two virtual-channel factories, this locates the view from the row model's own
		/// runtime type, so a subclass resolves to the view registered for it.
		/// </summary>
		static Func<SerialDecoderGroupViewModel, NSView> CreateSerialDecoderView (IViewLocator locator)
		{
			return serialDecoderViewModel => locator.CreateView (serialDecoderViewModel.GetType (), serialDecoderViewModel) as NSView;
		}

		/// <summary>
		/// Looks up the view by the row model's own runtime type, like the serial decoder factory;
		/// a located object that is not an NSView comes back as null.
		/// </summary>
		static Func<DigitalPortGroupViewModel, NSView> CreateDigitalPortView (IViewLocator locator)
		{
			return portViewModel => locator.CreateView (portViewModel.GetType (), portViewModel) as NSView;
		}

		/// <summary>
		/// Same row-model lookup, here for digital group rows.
		/// </summary>
		static Func<DigitalGroupViewModel, NSView> CreateDigitalGroupView (IViewLocator locator)
		{
			return groupViewModel => locator.CreateView (groupViewModel.GetType (), groupViewModel) as NSView;
		}

		void SetupScrollView ()
		{
			// Scrolls vertically only, and autohiding hides the scroller while docStack fits. With
			// autoresizing translation turned off, the constraints in SetupView place it.
			scrollView = new ThemedScrollView () {
				HasVerticalScroller = true,
				HasHorizontalScroller = false,
				AutohidesScrollers = true,
				TranslatesAutoresizingMaskIntoConstraints = false,
			};

			_disposables.Add (scrollView);

			docStack = new ResizableView () {
				AutoresizingMask = NSViewResizingMask.WidthSizable,
				TranslatesAutoresizingMaskIntoConstraints = false
			};

			_disposables.Add (docStack);

			// This is the only table built without a row factory; the cast gives the null argument
			// a delegate type. Its rows use NormalHeight, while every other table uses
			// SmallHeight; all of them add 10 points of padding.
			activeChannelsView = new DataTableView<ChannelOptionsViewModel> (vm.ChannelList, (Func<ChannelOptionsViewModel, NSView>)null, false) {
				RowHeight = UpDownGroupMetrics.NormalHeight + 10,
				TranslatesAutoresizingMaskIntoConstraints = false
			};

			var signalGeneratorPanel = new NSView () { TranslatesAutoresizingMaskIntoConstraints = false };

			signalGeneratorView = viewLocator.CreateView<SignalGeneratorGroupViewModel> (vm.SignalGeneratorGroupViewModel) as NSView;

			_disposables.Add (signalGeneratorView);
			signalGeneratorPanel.AddSubview (signalGeneratorView);

			// The panel pads the located view by 1 point on the left, 11 on the right and 3 at top
			// and bottom. A 300-wide, 40-tall view therefore gives a 312 by 46 panel.
			signalGeneratorPanel.AddConstraints (new[] {
				NSLayoutConstraint.Create (signalGeneratorView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, signalGeneratorPanel, NSLayoutAttribute.Left, 1, 1),
				NSLayoutConstraint.Create (signalGeneratorView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, signalGeneratorPanel, NSLayoutAttribute.Right, 1, -11),
				NSLayoutConstraint.Create (signalGeneratorView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, signalGeneratorPanel, NSLayoutAttribute.Top, 1, 3),
				NSLayoutConstraint.Create (signalGeneratorView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, signalGeneratorPanel, NSLayoutAttribute.Bottom, 1, -3)
			});

			// Each remaining table gets rows of SmallHeight + 10 and a factory built around the
			// shared viewLocator.
			filtersList = new DataTableView<ReferenceWaveformOptionsViewModel> (vm.ReferenceWaveformList, CreateReferenceWaveformView (viewLocator), false) {
				RowHeight = UpDownGroupMetrics.SmallHeight + 10,
				TranslatesAutoresizingMaskIntoConstraints = false,
			};

			mathsChannelList = new DataTableView<MathsChannelOptionsViewModel> (vm.MathsChannelList, CreateMathsChannelView (viewLocator), false) {
				RowHeight = UpDownGroupMetrics.SmallHeight + 10,
				TranslatesAutoresizingMaskIntoConstraints = false
			};

			serialDecoderList = new DataTableView<SerialDecoderGroupViewModel> (vm.SerialDecoderList, CreateSerialDecoderView (viewLocator), false) {
				RowHeight = UpDownGroupMetrics.SmallHeight + 10,
				TranslatesAutoresizingMaskIntoConstraints = false
			};

			digitalPortGroupList = new DataTableView<DigitalPortGroupViewModel> (vm.DigitalPortsList, CreateDigitalPortView (viewLocator), false) {
				RowHeight = UpDownGroupMetrics.SmallHeight + 10,
				TranslatesAutoresizingMaskIntoConstraints = false
			};

			digitalGroupList = new DataTableView<DigitalGroupViewModel> (vm.DigitalGroupsList, CreateDigitalGroupView (viewLocator), false) {
				RowHeight = UpDownGroupMetrics.SmallHeight + 10,
				TranslatesAutoresizingMaskIntoConstraints = false
			};

			// Every table goes into _disposables, so each is disposed with the sheet.
			_disposables.Add (activeChannelsView);


			_disposables.Add (filtersList);

			_disposables.Add (mathsChannelList);
			_disposables.Add (serialDecoderList);

			_disposables.Add (digitalPortGroupList);
			_disposables.Add (digitalGroupList);

			// The views are added before the section constraints are built, because AppKit
			// constraints need both of their views in one hierarchy.
			docStack.AddSubview (activeChannelsView);
			docStack.AddSubview (signalGeneratorPanel);
			docStack.AddSubview (digitalPortGroupList);
			docStack.AddSubview (mathsChannelList);
			docStack.AddSubview (filtersList);
			docStack.AddSubview (serialDecoderList);
			docStack.AddSubview (digitalGroupList);

			// Lists the sections in the same order in which they were added above.
			ControlFactory.BuildSectionConstraints (docStack, new NSView[] {
				activeChannelsView,
				signalGeneratorPanel,
				digitalPortGroupList,
				mathsChannelList,
				filtersList,
				serialDecoderList,
				digitalGroupList
			}, true, 2);

			// The priority is 500, below the required 1000. When the sheet's fixed 300-point
			// height conflicts with this constraint, this one gives way. For example, an 800-point
			// docStack keeps whatever height the sheet leaves the scroll view and is scrolled
			// through instead.
			var height = NSLayoutConstraint.Create (scrollView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, docStack, NSLayoutAttribute.Height, 1, 0);
			height.Priority = 500f;

			// Setup constraints on the scroll view itself
			scrollView.AddConstraints (new[] {
				NSLayoutConstraint.Create (docStack, NSLayoutAttribute.Top, NSLayoutRelation.Equal, scrollView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create (docStack, NSLayoutAttribute.Left, NSLayoutRelation.Equal, scrollView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create (docStack, NSLayoutAttribute.Right, NSLayoutRelation.Equal, scrollView, NSLayoutAttribute.Right, 1, 0),
				height
			});

			// Assigned after the constraints exist. From here docStack is the scrolled content,
			// and because it is pinned on the left and right, its width follows the scroll view
			// and nothing scrolls horizontally.
			scrollView.DocumentView = docStack;
		}
	}
}
