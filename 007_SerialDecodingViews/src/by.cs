/*
 * Shows a year value and its range as an engineering range entry that fills a resizable view and
 * carries a rounded, highlighted border. The constructor creates the entry through the control
 * factory, styles its layer, and pins it to all four edges. Resources made for the entry are kept
 * in one CompositeDisposable, which Dispose releases.
 */
namespace SerialDecodingViews
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Reactive.Disposables;
  using AppKit;
  using Velbebex.MVVM.Cocoa;
  using Velbebex.Services.Themes;
  using Velbebex.ViewModels.VehicleDetails.Properties;

  [SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
  public class
    VehicleDetailsYearView : ResizableView
  {
    /// <summary>
    /// Given to the factory, which registers the entry's resources here for release in Dispose.
    /// </summary>
    private readonly CompositeDisposable _disposable;
    private NSView _rangeEntry;

    public VehicleDetailsYearView(
      VehicleDetailsYearViewModel vm)
    {
      this._disposable = new CompositeDisposable();

      // The selectors pick the Year and Range members from the view model, and the values are
      // formatted as plain engineering numbers, centred.
      _rangeEntry = ControlFactory.MakeEngineeringRangeView(
        vm,
        vmm => vmm.Year,
        vmm => vmm.Range,
        () => vm.Year,
        ValueConverters.FormatEngineeringNumberPlain,
        this._disposable,
        this,
        1,
        false,
        NSTextAlignment.Center);

      // The view must be layer-backed before its Layer is accessed to set the border and corner
      // radius.
      _rangeEntry.WantsLayer = true;
      _rangeEntry.Layer.BorderWidth = 1;
      _rangeEntry.Layer.CornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;
      _rangeEntry.Layer.BorderColor = ThemeColorExtensions.ToCGColor(Theme.Highlight4());
      AddConstraints();
    }

    private void AddConstraints()
    {
      var view = this;
      // Zero offsets on all four edges make the entry exactly fill this view, so it resizes with
      // it.
      this.AddConstraints(new[]
      {
        NSLayoutConstraint.Create(
          this._rangeEntry, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this,
          NSLayoutAttribute.Top,
          1,
          0),

        NSLayoutConstraint.Create(
          this._rangeEntry, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this,
          NSLayoutAttribute.Right,
          1,
          0),

        NSLayoutConstraint.Create(
          this._rangeEntry, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
          this,
          NSLayoutAttribute.Bottom,
          1,
          0),

        NSLayoutConstraint.Create(
          this._rangeEntry, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this,
          NSLayoutAttribute.Left,
          1,
          0),
      });
    }

    protected override void Dispose(bool disposing)
    {
      // Cleanup runs only on explicit disposal, not when called from a finalizer.
      if (disposing == true)
        this._disposable.Dispose();

      base.Dispose(disposing);
    }
  }
}
