/*
 * Shows one indicator view per channel status of a connect-detect view model, inside a stack view
 * whose orientation follows the frame's aspect. Child views come from the resolved view locator,
 * chosen by each status model's runtime type, and are kept in a composite disposable so they can
 * be released together. Any change to the status collection tears down and rebuilds every child
 * view. The first frame sizing sends the view model a single ratio request, and disposal releases
 * the stack view, the child views and the collection subscription.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.Common;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.ConnectDetect;
using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace SerialDecodingViews
{
  public class ConnectDetectView : NSView
  {
    private readonly ConnectDetectViewModel viewModel;

    private readonly CompositeDisposable disposables = new CompositeDisposable();

    /// <summary>
    /// Holds only the current channel indicator views, so a rebuild can dispose them without
    /// touching the stack view in the other container.
    /// </summary>
    private readonly CompositeDisposable channelViews = new CompositeDisposable();

    private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>( "VelbebexIoC.DefaultInstanceName" );

    private NSStackView stackView;

    private NSUserInterfaceLayoutOrientation orientation;

    /// <summary>
    /// Set on the first frame size change so the ratio request goes out only once per instance.
    /// </summary>
    private bool ratioRequested;

    public ConnectDetectView( ConnectDetectViewModel viewModel )
    {
      this.viewModel = viewModel;
      TranslatesAutoresizingMaskIntoConstraints = false;
      WantsLayer = true;
      Layer.BackgroundColor = ThemeColorExtensions.ToCGColor( ThemeArgs.ConnectDetectBackground );
      // The stack view must exist before channel views are added to it, and the subscription comes
      // after so the initial views aren't built twice.
      CreateStackView();
      AddChannelViews();
      Subscribe();
      ( (ViewModelBase)this.viewModel ).Invalidate();
    }

    private void CreateStackView()
    {
      stackView = new NSStackView
      {
        TranslatesAutoresizingMaskIntoConstraints = false,
        Orientation = GetOrientation(),
        Distribution = NSStackViewDistribution.EqualSpacing,
        Spacing = 14f,
        Alignment = NSLayoutAttribute.Top
      };
      AddSubview( stackView );
      // This later assignment replaces the EqualSpacing given in the initializer, so FillEqually
      // is the distribution in effect.
      stackView.Distribution = NSStackViewDistribution.FillEqually;
      disposables.Add( stackView );
      // The bottom and right constants are negative in the view's direction, so they act as
      // 75-point insets the way the top and left 14-point constants do.
      AddConstraints( new[] { NSLayoutConstraint.Create( stackView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 14f ), NSLayoutConstraint.Create( stackView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 14f ), NSLayoutConstraint.Create( stackView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, -75f ), NSLayoutConstraint.Create( stackView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, -75f ) } );
    }

    private void OnChannelStatusesChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      // Every event action, whether add, remove or reset, leads to a full rebuild. The loop walks
      // a copied list so the views can be detached while iterating.
      foreach ( NSView item in stackView.Views.ToList() )
      {
        stackView.RemoveArrangedSubview( item );
        item.RemoveFromSuperview();
      }
      // Clearing a CompositeDisposable disposes the removed views as well as dropping them.
      channelViews.Clear();
      AddChannelViews();
    }

    private void AddChannelViews()
    {
      foreach ( ConnectDetectChannelIndicatorViewModel channelStatus in viewModel.ChannelStatuses )
      {
        // If the located view isn't an NSView, the cast gives null, and that null is added to both
        // containers.
        NSView nSView = viewLocator.CreateView( channelStatus.GetType(), channelStatus ) as NSView;
        channelViews.Add( nSView );
        stackView.AddArrangedSubview( nSView );
      }
    }

    private NSUserInterfaceLayoutOrientation GetOrientation()
    {
      // Vertical only when strictly taller than wide, so a square frame stays horizontal; for
      // example, a 100×300 frame gives Vertical.
      return ( Frame.Width < Frame.Height ) ? NSUserInterfaceLayoutOrientation.Vertical : NSUserInterfaceLayoutOrientation.Horizontal;
    }

    public override void SetFrameSize( CGSize newSize )
    {
      base.SetFrameSize( newSize );
      if ( !ratioRequested )
      {
        // The ratio sent is the inverse of the current height; for example, a height of 200 gives
        // 0.005.
        double num = 1.0 / Frame.Height;
        ratioRequested = true;
        ( (UtilityViewportViewModelBase)viewModel ).RatioChangeRequest.Execute( num );
      }
      NSUserInterfaceLayoutOrientation nSUserInterfaceLayoutOrientation = GetOrientation();
      // Orientation is reassigned on the stack view only when the aspect actually changes.
      if ( nSUserInterfaceLayoutOrientation != orientation )
      {
        orientation = nSUserInterfaceLayoutOrientation;
        stackView.Orientation = orientation;
      }
    }

    private void Subscribe()
    {
      ( (INotifyCollectionChanged)viewModel.ChannelStatuses ).CollectionChanged += OnChannelStatusesChanged;
    }

    private void Unsubscribe()
    {
      ( (INotifyCollectionChanged)viewModel.ChannelStatuses ).CollectionChanged -= OnChannelStatusesChanged;
    }

    protected override void Dispose( bool disposing )
    {
      if ( disposing )
      {
        disposables.Dispose();
        channelViews.Dispose();
        // The handler is detached so the view model's collection no longer calls into this
        // disposed view.
        Unsubscribe();
      }
      base.Dispose( disposing );
    }
  }
}
