/*
 * Shows a themed button whose title follows the selected item of an autocomplete list view model
 * and, on click, opens a popover listing that model's items. With no selection the title comes
 * from a localisation key through a subscription held in a serial slot, and a selection replaces
 * it with the item's name. Every subscription, the click handler and the latest popover are
 * gathered in one composite that the button disposes.
 */
namespace SerialDecodingViews;

using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

public class AutoCompleteButton : ThemedButton3
{
    /// <summary>
    /// Owns everything the button must release: the localisation slot, the click detach action, the
    /// selection watch and the current popover.
    /// </summary>
    private readonly CompositeDisposable _subscription;
    /// <summary>
    /// Holds at most one localisation subscription; assigning a new value disposes the old one.
    /// </summary>
    private readonly SerialDisposable _localisation = new SerialDisposable();

    private AutoCompleteListBoxViewModelBase _strings;
    private Localizer _localizer;
    private string _localisationKeyName;

    private AutoCompleteListPopover _autocomplite;
    private readonly bool _hasText;
    private readonly bool _useAutocomplete;
    private readonly bool _allowCustom;
    private readonly int _popupWidth;

    public AutoCompleteButton(AutoCompleteListBoxViewModelBase strings, bool hasText = false, bool useAutocomplete = false, bool allowCustom = false, int popupWidth = 240) : this(strings, string.Empty, hasText, useAutocomplete, allowCustom, popupWidth)
    {
    }

    public AutoCompleteButton(AutoCompleteListBoxViewModelBase strings, string localisationKeyName, bool hasText = false, bool useAutocomplete = false, bool allowCustom = false, int popupWidth = 240)
    {
        _subscription = new CompositeDisposable();
        _subscription.Add(_localisation);
        _popupWidth = popupWidth;
        _strings = strings;
        _localisationKeyName = localisationKeyName;
        _hasText = hasText;
        _useAutocomplete = useAutocomplete;
        _allowCustom = allowCustom;
        _localizer = VelbebexIoC.Default.Resolve<Localizer>();

        // Starts with the selected item's name if one exists, otherwise the localised text for the
        // key.
        if (_strings.SelectedItem == null)
        {
            _localisation.Disposable = CocoaLocalisationExtensions.Localize(this, _localisationKeyName);
        }
        else
        {
            Title = _strings.SelectedItem.Name;
        }

        TruncatesTail = true;
        ImagePosition = NSCellImagePosition.ImageTrailing;
        IconName = "IconsImages.General_Down_Arrow_40x40";
        ImageSize = new CGSize(19, 19);
        LineBreakMode = NSLineBreakMode.TruncatingTail;
        TextPadding = (float) AppFonts.SystemFontExtraSmall.PointSize;
        IsCompact = true;
        Initialize();
        SubscribeSelection();
    }
    
    private void Initialize()
    {
        Clicked += HandleActivated;
        _subscription.Add(Disposable.Create(DetachClicked));
    }

    private void SubscribeSelection()
    {
        // The subscription returned by AttachMethodUp goes into the composite, so disposing the
        // button stops selection callbacks.
        _subscription.Add(_strings.AttachMethodUp(() => _strings.SelectedItem, HandleSelectionChanges));
    }

    private void HandleActivated(object sender, EventArgs e)
    {
        // A new popover is made on every click; the previous one is released first and the current
        // one is freed when the button is disposed.
        if (_autocomplite != null)
        {
            // Remove on a composite also disposes the popover it removes.
            _subscription.Remove(_autocomplite);
        }
        _autocomplite = new AutoCompleteListPopover(_strings, _hasText, _useAutocomplete, _allowCustom, _popupWidth);
        _subscription.Add(_autocomplite);
        // Anchors the popover to the button's full bounds on its lower-Y edge.
        _autocomplite.Show(Bounds, this, NSRectEdge.MinYEdge);
    }

    private void HandleSelectionChanges(AutoCompleteListBoxListItem selectedItem)
    {
        Recalculate();
    }
    
    /// <summary>
    /// Each switch back to no selection replaces the single localisation subscription, which lives
    /// until a selection is made or disposal.
    /// </summary>
    void Recalculate()
    {
        // Drops the previous localisation first so it can no longer overwrite the Title set below.
        _localisation.Disposable = null;
        if (_strings.SelectedItem == null)
        {
            if (!string.IsNullOrEmpty(_localisationKeyName))
            {
                _localisation.Disposable = CocoaLocalisationExtensions.Localize(this, _localisationKeyName);
            }
            else
            {
                // Without a key there is nothing to localise, so the title is cleared.
                Title = string.Empty;
            }
        }
        else
        {
            Title = _strings.SelectedItem.Name;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Releases the localisation, the click handler, the selection watch and the last
            // popover in one call.
            _subscription.Dispose();
        }
        base.Dispose(disposing);
    }
    
    private void DetachClicked()
    {
        Clicked -= HandleActivated;
    }
}
