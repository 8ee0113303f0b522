using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Linq.Expressions;
using Foundation;
using AppKit;
using Velbebex.ViewModels;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.SignalGenerator;
using Velbebex.ViewModels.MainWindow;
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
	partial class PropertiesSheetView
	{
		
	}
}
