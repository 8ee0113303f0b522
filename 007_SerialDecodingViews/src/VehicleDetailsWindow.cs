/*
 * Builds and runs a window that shows a vehicle-details properties panel above OK and Cancel
 * buttons, all laid out with Auto Layout and wired to commands on a VehicleDetailsViewModel. The
 * constructor runs a fixed pipeline: it creates the views, puts them in the content view,
 * constrains them, and then binds the buttons. Each later step reads fields set by an earlier one.
 * Every binding, localization and child view that needs cleanup goes into one CompositeDisposable,
 * which Dispose releases as a group.
 */
namespace SerialDecodingViews
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Reactive.Disposables;
  using AppKit;
  using Foundation;
  using Velbebex.MVVM.Cocoa;
  using Velbebex.Services.Themes;
  using Velbebex.ViewModels.VehicleDetails;
  using Velbebex.ViewModels.VehicleDetails.Properties;

  [SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
  public class VehicleDetailsWindow : NSWindow
  {
    private ThemedButton3 Cancel;
    private ThemedButton3 OK;
    private
      VehicleDetailsPropertiesView
      VehicleDetailsPropertiesView;

    private VehicleDetailsPropertiesViewModel VehicleDetailsPropertiesVm;
    /// <summary>
    /// Source of the OK and Cancel commands and of the properties view model that BuildUI hands to
    /// the child view.
    /// </summary>
    private readonly VehicleDetailsViewModel _vm;
    /// <summary>
    /// Holds the button localizations, the command bindings and the properties view, so one Dispose
    /// call releases them all.
    /// </summary>
    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    /// <summary>
    /// The order matters: BuildUI sets the fields that the other three steps dereference, and
    /// constraints can only relate views once they share the content view.
    /// </summary>
    public VehicleDetailsWindow(VehicleDetailsViewModel vm)
    {
      _vm = vm;
      BuildUI();
      AddSubviews();
      AddConstraints();
      BindView();
    }

    private void BindView()
    {
      Binding();
      // Asks the window to take first responder status once the buttons are bound.
      BecomeFirstResponder();
    }

    private void Binding()
    {
      OK.Enabled = true;
      ControlFactory.LocalizeButton(this.OK, "CommonTerms.OK", _disposable);
      // The returned binding is added to the composite so the button stops driving the command
      // when the window is disposed.
      _disposable.Add(CommandBindingExtensions.BindCommand(this.OK, _vm.OK));
      ControlFactory.LocalizeButton(this.Cancel, "CommonTerms.Cancel", _disposable);
      _disposable.Add(CommandBindingExtensions.BindCommand(this.Cancel, _vm.Cancel));
    }

    /// <summary>
    /// Only the properties view is added here explicitly.
    /// </summary>
    private void AddSubviews()
    {
      ContentView.AddSubview(VehicleDetailsPropertiesView);

      // The loop covers every subview the content view holds at this point, including any that
      // were added while the controls were built.
      var subviews = ContentView.Subviews;
      for (int i = 0; i < subviews.Length; i++)
      {
        // Turning off autoresizing-mask translation stops generated frame constraints from
        // conflicting with the explicit ones added next.
        subviews[i].TranslatesAutoresizingMaskIntoConstraints = false;
      }
    }

    /// <summary>
    /// The content view's height comes from its parts: LeadingInset, the properties view,
    /// LeadingInset, a button of LightBoxButtonHeight, then LeadingInset again. Its width is fixed
    /// at 600. The properties view's right edge sits Column3Offset minus 2 BaseUnit inside the
    /// window. Cancel's right edge sits one BaseUnit further in. OK starts one CaptionHeight to the
    /// right of the properties view's left edge.
    /// </summary>
    private void AddConstraints()
    {
      var view = this.ContentView;
      view.AddConstraints(new[]
      {
        NSLayoutConstraint.Create(
          this.ContentView,
          NSLayoutAttribute.Width,
          NSLayoutRelation.Equal,
          (nfloat)1,
          600),

        NSLayoutConstraint.Create(
          this.VehicleDetailsPropertiesView,
          NSLayoutAttribute.Left,
          NSLayoutRelation.Equal,
          this.ContentView,
          NSLayoutAttribute.Left,
          1,
          SpacingMetrics.CaptionHeight),

        NSLayoutConstraint.Create(
          this.VehicleDetailsPropertiesView,
          NSLayoutAttribute.Top,
          NSLayoutRelation.Equal,
          this.ContentView,
          NSLayoutAttribute.Top,
          1,
          SpacingMetrics.LeadingInset),

        NSLayoutConstraint.Create(
          this.VehicleDetailsPropertiesView,
          NSLayoutAttribute.Right,
          NSLayoutRelation.Equal,
          this.ContentView,
          NSLayoutAttribute.Right,
          1,
          -SpacingMetrics.Column3Offset + (nfloat)(2 * SpacingMetrics.BaseUnit)),

        NSLayoutConstraint.Create(
          this.Cancel, NSLayoutAttribute.Height, NSLayoutRelation.Equal,
          (nfloat)1, (nfloat)ButtonDimensions.LightBoxButtonHeight),

        NSLayoutConstraint.Create(
          this.Cancel, NSLayoutAttribute.Width, NSLayoutRelation.Equal,
          (nfloat)1, (nfloat)ButtonDimensions.LightBoxButtonWidth),

        NSLayoutConstraint.Create(
          this.Cancel,
          NSLayoutAttribute.Top,
          NSLayoutRelation.Equal,
          this.VehicleDetailsPropertiesView,
          NSLayoutAttribute.Bottom,
          1,
          SpacingMetrics.LeadingInset),

        NSLayoutConstraint.Create(
          this.Cancel,
          NSLayoutAttribute.Right,
          NSLayoutRelation.Equal,
          this.ContentView,
          NSLayoutAttribute.Right,
          1,
          -(SpacingMetrics.Column3Offset - (nfloat)SpacingMetrics.BaseUnit)),

        NSLayoutConstraint.Create(
          this.Cancel,
          NSLayoutAttribute.Bottom,
          NSLayoutRelation.Equal,
          this.ContentView,
          NSLayoutAttribute.Bottom,
          1,
          -SpacingMetrics.LeadingInset),

        NSLayoutConstraint.Create(
          this.OK, NSLayoutAttribute.Height, NSLayoutRelation.Equal,
          (nfloat)1, (nfloat)ButtonDimensions.LightBoxButtonHeight),

        NSLayoutConstraint.Create(
          this.OK, NSLayoutAttribute.Width, NSLayoutRelation.Equal,
          (nfloat)1, (nfloat)ButtonDimensions.LightBoxButtonWidth),

        NSLayoutConstraint.Create(
          OK, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
          this.VehicleDetailsPropertiesView,
          NSLayoutAttribute.Bottom, 1,
          SpacingMetrics.LeadingInset),

        NSLayoutConstraint.Create(
          OK, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
          this.ContentView, NSLayoutAttribute.Left, 1,
          2 * SpacingMetrics.CaptionHeight),

        NSLayoutConstraint.Create(
          this.OK, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
          this.ContentView, NSLayoutAttribute.Bottom, 1,
          -SpacingMetrics.LeadingInset),
      });
    }

    private void BuildUI()
    {
      // The window's content view is replaced with a themed view, so AddSubviews and
      // AddConstraints work inside this view.
      this.ContentView = new ThemedView()
      {
        TranslatesAutoresizingMaskIntoConstraints = false,
        BackgroundTheme = Theme.WindowBackground(),
      };

      // Both buttons are built against the content view with the same height argument.
      // AddConstraints later fixes their size to the light-box dimensions.
      this.OK = ControlFactory.MakeControl<ThemedButton3>(
        this._disposable,
        this.ContentView,
        ButtonDimensions.TallButtonHeight,
        false);

      this.Cancel = ControlFactory.MakeControl<ThemedButton3>(
        this._disposable,
        this.ContentView,
        ButtonDimensions.TallButtonHeight,
        false);

      this.VehicleDetailsPropertiesVm = this._vm.VehicleDetailsPropertiesVm;

      // This is the main view for all the custom properties views
      this.VehicleDetailsPropertiesView = new
        VehicleDetailsPropertiesView(this.VehicleDetailsPropertiesVm);
      // The properties view is owned by the composite, so it is disposed together with the window.
      this._disposable.Add(this.VehicleDetailsPropertiesView);
    }

    protected override void Dispose(bool disposing)
    {
      // The composite is released only on explicit disposal, not on the finalizer path.
      if (disposing)
        _disposable.Dispose();

      base.Dispose(disposing);
    }
  }
}
