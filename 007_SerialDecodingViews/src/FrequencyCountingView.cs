/*
 * Builds a channel's frequency counting panel: a header row with a localized label and an info
 * button, a row holding an Off and an On button bound to the view model, and a ranges area filling
 * the rest. The constructor lays out the subviews first, then wires bindings to them, then calls
 * Invalidate on the view model. Watched IsSupported and IsAvailable values decide whether the
 * whole panel is hidden and whether the button row is active. Every created subview, localization
 * and property subscription is collected in one CompositeDisposable that is released when the view
 * is disposed with disposing set to true.
 */
using System;
using System.Linq.Expressions;
using AppKit;
using Foundation;
using System.Reactive.Disposables;
using CoreGraphics;
using Velbebex.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions;

namespace SerialDecodingViews
{
  public class FrequencyCountingView : NSView
  {
    private readonly ChannelFrequencyCountingViewModel viewModel;
    private ThemedTextField2 label;
    /// <summary>
    /// Button row sized for three columns; CreateBindings adds the two buttons to it.
    /// </summary>
    private BoundView<ChannelFrequencyCountingViewModel> buttons;
    /// <summary>
    /// Owns the label, info button, button row, ranges view, the label localization and both
    /// property subscriptions, so one Dispose call releases them all.
    /// </summary>
    private readonly CompositeDisposable disposables = new CompositeDisposable();
    /// <summary>
    /// Resolved from the IoC container by name when the instance is created; used only to build the
    /// ranges view.
    /// </summary>
    private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

    public FrequencyCountingView(ChannelFrequencyCountingViewModel viewModel)
    {
      this.viewModel = viewModel;
      // Must run before CreateBindings, which dereferences label and buttons assigned here;
      // reversing the order would throw a null reference.
      this.CreateLayout();
      this.CreateBindings();
      ((ViewModelBase) this.viewModel).Invalidate();
    }

    private void CreateLayout()
    {
      this.label = new ThemedTextField2()
      {
        PlaceholderString = "Frequency Counting",
        TranslatesAutoresizingMaskIntoConstraints = false,
        Enabled = true,
        Editable = false,
        Bezeled = false,
        Bordered = false,
        DrawsBackground = false,
        Alignment = NSTextAlignment.Left,
        Font = AppFonts.SystemFontMedium
      };
      this.disposables.Add((IDisposable) this.label);
      InfoPopoverButton infoButton = new InfoPopoverButton(this.viewModel.TooltipId, "IconsImages.General_InfoButton_alpha_40x40")
      {
        TranslatesAutoresizingMaskIntoConstraints = false
      };
      this.disposables.Add((IDisposable) infoButton);
      AppKit.NSView header = new AppKit.NSView()
      {
        TranslatesAutoresizingMaskIntoConstraints = false
      };
      header.AddSubview((AppKit.NSView) this.label);
      header.AddSubview((AppKit.NSView) infoButton);
      AddSubview(header);

      // Label is pinned to the header's bottom-left at a fixed 15-point height; the info button
      // sits 10 points to its right and spans the header top to bottom, so the button's own height
      // sets the header's height.
      header.AddConstraints(new AppKit.NSLayoutConstraint[]
      {
        AppKit.NSLayoutConstraint.Create((NSObject) this.label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, (NSObject) header, NSLayoutAttribute.Left, 1f, 0.0f),
        AppKit.NSLayoutConstraint.Create((NSObject) this.label, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, (NSObject) header, NSLayoutAttribute.Bottom, 1f, 0.0f),
        AppKit.NSLayoutConstraint.Create((NSObject) this.label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 15f),
        AppKit.NSLayoutConstraint.Create((NSObject) infoButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, (NSObject) this.label, NSLayoutAttribute.Right, 1f, 10f),
        AppKit.NSLayoutConstraint.Create((NSObject) infoButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, (NSObject) header, NSLayoutAttribute.Top, 1f, 0.0f),
        AppKit.NSLayoutConstraint.Create((NSObject) infoButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, (NSObject) header, NSLayoutAttribute.Bottom, 1f, 0.0f)
      });

      this.buttons = new BoundView<ChannelFrequencyCountingViewModel>(this.viewModel, default(BindingMode), 3);
      this.disposables.Add((IDisposable) this.buttons);
      AddSubview((AppKit.NSView) this.buttons);

      // With no RangesViewModel an empty placeholder is used, so the constraints below always have
      // a view to anchor to.
      AppKit.NSView ranges;
      if (this.viewModel.RangesViewModel == null)
      {
        ranges = new AppKit.NSView();
        ranges.TranslatesAutoresizingMaskIntoConstraints = false;
      }
      else
      {
        // The view locator picks the view from the runtime type of RangesViewModel and passes that
        // instance to it.
        ranges = this.viewLocator.CreateView(this.viewModel.RangesViewModel.GetType(), (object) this.viewModel.RangesViewModel) as AppKit.NSView;
      }
      this.disposables.Add((IDisposable) ranges);
      AddSubview(ranges);

      NSView nsView2 = this;
      // Stacks the children vertically at full width: header at the top, buttons 5 points below at
      // 22 high, ranges 15 points below the buttons and pinned to the bottom, so ranges takes
      // whatever height remains.
      nsView2.AddConstraints(new NSLayoutConstraint[]
      {
        NSLayoutConstraint.Create((NSObject) header, NSLayoutAttribute.Top, NSLayoutRelation.Equal, (NSObject) nsView2, NSLayoutAttribute.Top, 1f, 0.0f),
        NSLayoutConstraint.Create((NSObject) header, NSLayoutAttribute.Left, NSLayoutRelation.Equal, (NSObject) nsView2, NSLayoutAttribute.Left, 1f, 0.0f),
        NSLayoutConstraint.Create((NSObject) header, NSLayoutAttribute.Right, NSLayoutRelation.Equal, (NSObject) nsView2, NSLayoutAttribute.Right, 1f, 0.0f),
        NSLayoutConstraint.Create((NSObject) this.buttons, NSLayoutAttribute.Top, NSLayoutRelation.Equal, (NSObject) header, NSLayoutAttribute.Bottom, 1f, 5f),
        NSLayoutConstraint.Create((NSObject) this.buttons, NSLayoutAttribute.Left, NSLayoutRelation.Equal, (NSObject) nsView2, NSLayoutAttribute.Left, 1f, 0.0f),
        NSLayoutConstraint.Create((NSObject) this.buttons, NSLayoutAttribute.Right, NSLayoutRelation.Equal, (NSObject) nsView2, NSLayoutAttribute.Right, 1f, 0.0f),
        NSLayoutConstraint.Create((NSObject) this.buttons, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 22f),
        NSLayoutConstraint.Create((NSObject) ranges, NSLayoutAttribute.Top, NSLayoutRelation.Equal, (NSObject) this.buttons, NSLayoutAttribute.Bottom, 1f, 15f),
        NSLayoutConstraint.Create((NSObject) ranges, NSLayoutAttribute.Left, NSLayoutRelation.Equal, (NSObject) nsView2, NSLayoutAttribute.Left, 1f, 0.0f),
        NSLayoutConstraint.Create((NSObject) ranges, NSLayoutAttribute.Right, NSLayoutRelation.Equal, (NSObject) nsView2, NSLayoutAttribute.Right, 1f, 0.0f),
        NSLayoutConstraint.Create((NSObject) ranges, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, (NSObject) nsView2, NSLayoutAttribute.Bottom, 1f, 0.0f)
      });
    }

    private void CreateBindings()
    {
      this.disposables.Add((IDisposable) this.label.Localize("Toolbars.ChannelFrequencyCountingLabel"));
      // Off button runs the Disable command and reflects IsDisabled; the returned control's text
      // is centered.
      this.buttons.Bind(this.viewModel.Disable, (Expression<Func<ChannelFrequencyCountingViewModel, bool>>) (vm => vm.IsDisabled), "CommonTerms.Off", null, null, null, true, true, false, -1, -1).Alignment = NSTextAlignment.Center;
      this.buttons.Bind(this.viewModel.Enable, (Expression<Func<ChannelFrequencyCountingViewModel, bool>>) (vm => vm.IsEnabled), "CommonTerms.On", null, null, null, true, false, true, -1, -1).Alignment = NSTextAlignment.Center;
      // Routes IsSupported to SetSupported; the subscription is kept so disposal detaches it.
      this.disposables.Add(this.viewModel.AttachMethodUp<ChannelFrequencyCountingViewModel, bool>((Expression<Func<bool>>) (() => this.viewModel.IsSupported), new Action<bool>(this.SetSupported)));
      this.disposables.Add(this.viewModel.AttachMethodUp<ChannelFrequencyCountingViewModel, bool>((Expression<Func<bool>>) (() => this.viewModel.IsAvailable), new Action<bool>(this.SetAvailable)));
    }

    protected override void Dispose(bool disposing)
    {
      // Managed children are released only on explicit disposal, not on the finalizer path.
      if (disposing)
        this.disposables.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Unsupported hides the entire panel, header and ranges included.
    /// </summary>
    private void SetSupported(bool isSupported) => this.Hidden = !isSupported;

    /// <summary>
    /// Availability only toggles the button row; the header and ranges stay as they are.
    /// </summary>
    private void SetAvailable(bool isAvailable) => this.buttons.IsActive = isAvailable;
  }
}
