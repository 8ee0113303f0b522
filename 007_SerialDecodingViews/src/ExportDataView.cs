/*
 * A button that runs the view model's export command, showing a fixed icon at its left and a
 * localized label. The constructor applies layout and appearance first, then creates the command
 * and localization bindings. It keeps those bindings in one disposable group and releases them
 * when the button is disposed.
 */
using System;
using AppKit;
using CoreGraphics;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.SerialDecoding.Table.Controls;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
  internal sealed class ExportDataView : ConstrainedButton
  {
    #region Fields (1)

    private readonly SerialDecodingExportDataViewModel _viewModel;
    /// <summary>
    /// Size at which the export icon is drawn; scaling is turned off, so the image is not resized
    /// to fit.
    /// </summary>
    private readonly CGSize _imageSize = new CGSize(20, 19);
    /// <summary>
    /// Holds both bindings made in SetBindings so that one Dispose call releases them together.
    /// </summary>
    private readonly CompositeDisposable _sub = new CompositeDisposable();
    #endregion Fields

    #region Constructors (1)

    public ExportDataView(SerialDecodingExportDataViewModel viewModel)
    {
      _viewModel = viewModel;
      SetLayout();
      SetBindings();
    }
    #endregion Constructors

    #region Methods (3)

    private void SetLayout()
    {
      TranslatesAutoresizingMaskIntoConstraints = false;
      ImageSize = _imageSize;
      TranslatesAutoresizingMaskIntoConstraints = false;
      // Width is fixed at 80 points and height is at least 45, so the label and icon share a
      // constant horizontal space.
      AddConstraints(new[]{
              NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 80),
              NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.GreaterThanOrEqual, 1, 45)
              });
      RoundedCornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;
      ImageScaling = NSImageScale.None;
      ImagePosition = NSCellImagePosition.ImageLeft;
      IconName = "IconsImages.SerialDecoding_Export_alpha_104x64";
    }

    private void SetBindings()
    {
      _sub.Add((IDisposable)CommandBindingExtensions.BindCommand(this, _viewModel.ExportCommand));
      _sub.Add(this.Localize(@"SerialDecoding.Export"));
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Only an explicit dispose releases the bindings; a finalizer pass skips them.
        _sub.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion Methods
  }
}
