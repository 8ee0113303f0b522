/*
 * Builds a tile that puts a favourite star beside a larger tool button and wires both to a
 * MoreToolsViewModelBase. The constructor runs InitSubviews, InitConstraints and RegisterToUpdates
 * in that order, because the later two use the buttons the first one creates. It then calls
 * Invalidate on the view model. Clicking the tool button executes PressButton, and the star is
 * bound to PressFavourite. Both buttons and every subscription go into one CompositeDisposable,
 * which is released on Dispose.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.ViewModels.MoreTools;

namespace SerialDecodingViews {
  public class MoreToolsItemView : NSView {
    /// <summary>
    /// Holds both buttons and all three subscriptions, so a single Dispose call tears down the
    /// whole tile.
    /// </summary>
    private readonly CompositeDisposable _stackViewDisposables = new CompositeDisposable ();
    private readonly MoreToolsViewModelBase _viewModel;
    private readonly string _titleKey;
    private readonly string _imageKey;
    private InfoButtonView _toolButton;
    private ToolbarStarItem _favouriteButton;

    public MoreToolsItemView (MoreToolsViewModelBase viewModel, string titleKey, string imageKey) {
      _viewModel = viewModel;
      _titleKey = titleKey;
      _imageKey = imageKey;

      InitSubviews ();
      InitConstraints ();
      RegisterToUpdates ();
      // Called only after RegisterToUpdates has subscribed to the view model.
      _viewModel.Invalidate ();
    }

    private void InitSubviews () {
      // Turning this off means the explicit constraints below are the only thing that sizes and
      // places the view.
      TranslatesAutoresizingMaskIntoConstraints = false;

      _favouriteButton = new ToolbarStarItem ();
      AddSubview (_favouriteButton);
      _toolButton = new InfoButtonView (_titleKey, _imageKey, "IconsImages.BetaIcon_216x136", ConstantTable.a (57), ConstantTable.a (37));
      AddSubview (_toolButton);

      _stackViewDisposables.Add (_favouriteButton);
      _stackViewDisposables.Add (_toolButton);
    }

    private void InitConstraints () {
      // The star runs from the left edge to the tool button's left edge, and the tool button runs
      // to the right edge. The tool button's width and height are both set to the same
      // ConstantTable value, so it is square. It spans top to bottom, so the tile's height equals
      // that value and the star stretches to match.
      AddConstraints (new[] {
        NSLayoutConstraint.Create(_favouriteButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0),
        NSLayoutConstraint.Create(_favouriteButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0),
        NSLayoutConstraint.Create(_favouriteButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _toolButton, NSLayoutAttribute.Left, 1f, 0),
        NSLayoutConstraint.Create(_favouriteButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0),

        NSLayoutConstraint.Create(_toolButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0),
        NSLayoutConstraint.Create(_toolButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _favouriteButton, NSLayoutAttribute.Right, 1f, 0),
        NSLayoutConstraint.Create(_toolButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0),
        NSLayoutConstraint.Create(_toolButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0),
        NSLayoutConstraint.Create(_toolButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, ConstantTable.a (67)),
        NSLayoutConstraint.Create(_toolButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, ConstantTable.a (67)),
      });
    }

    private void RegisterToUpdates () {
      // SetEnabled is passed to BindCommand as the enabled-state callback, and the next line sets
      // the star's initial enabled state directly.
      _stackViewDisposables.Add (CommandBindingExtensions.BindCommand (_favouriteButton, _viewModel.PressFavourite, _favouriteButton.SetEnabled));
      _favouriteButton.SetEnabled (_viewModel.PressFavourite.CanExecute (null));
      // Keeps the star's IsSelected in step with IsFavourite, so a filled star reflects the
      // favourite state.
      _stackViewDisposables.Add (_favouriteButton.AttachPropertyUp (_viewModel, () => _favouriteButton.IsSelected, () => _viewModel.IsFavourite));
      // Set once from CanExecute; nothing in this class updates it afterwards.
      _toolButton.IsButtonEnabled = _viewModel.PressButton.CanExecute (null);
      // Subscribing attaches a handler to Clicked, and disposing the subscription detaches it.
      // Each click executes PressButton with a null parameter.
      _stackViewDisposables.Add (Observable.FromEventPattern<EventHandler, EventArgs> (BringAttentionToStackView, TellStackViewToStopBringingAttentionAway).Subscribe (TellStackViewToPressButton));
    }

    /// <summary>
    /// True means the tool button's image is shown; the getter and setter map straight onto
    /// ShowsImage.
    /// </summary>
    public bool IsChecked {
      get => _toolButton.ShowsImage;
      set => _toolButton.ShowsImage = value;
    }

    private void BringAttentionToStackView (EventHandler eventHandler) {
      _toolButton.Clicked += eventHandler;
    }

    private void TellStackViewToStopBringingAttentionAway (EventHandler eventHandler) {
      _toolButton.Clicked -= eventHandler;
    }

    private void TellStackViewToPressButton (EventPattern<EventArgs> _) {
      _viewModel.PressButton.Execute (null);
    }

    protected override void Dispose (bool disposing) {
      // Only the managed disposal path releases the composite; base.Dispose runs in both cases.
      if (disposing) {
        _stackViewDisposables.Dispose ();
      }

      base.Dispose (disposing);
    }
  }
}
