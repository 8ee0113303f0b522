/*
 * Draws a themed separator line that acts as a resize handle, sized by auto layout: one side is
 * the settable thickness, the other a fixed 500 points, switched by orientation. The constructor
 * must build the constraints and separator before positioning them, and a theme-change
 * subscription recolours the line on the main scheduler. Hovering pushes a resize cursor once and
 * leaving pops it, tracked by a flag so pushes and pops stay paired.
 */
namespace SerialDecodingViews;

using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AppKit;
using Velbebex.Interfaces.Drawing;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;

public class ResizeHandleControl : NSControl
{
    private readonly CompositeDisposable _subscription;
    private readonly ISynchronizer _synchronizer;
    private readonly ThemeArgs _theme;
    private double _thickness;
    private NSLayoutConstraint _widthConstraint;
    private NSLayoutConstraint _heightConstraint;
    private NSView _lineSeparator;
    /// <summary>
    /// True while this control has a cursor pushed on CursorManager; guards against double pushes
    /// and unmatched pops.
    /// </summary>
    private bool _isMouseHover;

    private bool _isHorizontal;

    public bool IsHorizontal
    {
        get => _isHorizontal;
        set
        {
            _isHorizontal = value;
            SetPosition();
        }
    }

    public double Thickness
    {
        get => _thickness;
        set
        {
            _thickness = value;
            SetPosition();
        }
    }

    public ResizeHandleControl(ThemeArgs theme) : base()
    {
        _subscription = new CompositeDisposable();
        _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();

        TranslatesAutoresizingMaskIntoConstraints = false;

        _theme = theme;
        // BuildConstraints must run first: Setup pins _lineSeparator and SetPosition writes the
        // two constraints it creates.
        BuildConstraints();
        Setup();
        SetPosition();

        // ObserveOn moves theme notifications onto the main scheduler before the layer colour is
        // touched.
        _subscription.Add(Theme.ThemeChanged.ObserveOn(_synchronizer.MainScheduler).Subscribe(OnThemeChanged));
    }
    
    private void OnThemeChanged(Theme obj)
    {
        // Re-applies the ThemeArgs stored at construction, so the colour is converted again under
        // the new theme.
        ApplyTheme(_theme);
    }

    public void BuildConstraints()
    {
        // The starting constants come from the default image size but are overwritten by
        // SetPosition at the end of the constructor.
        _widthConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Width,
            NSLayoutRelation.Equal, 1, (nfloat) ButtonDimensions.DefaultImageSize.Width);
        _heightConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height,
            NSLayoutRelation.Equal, 1, (nfloat) ButtonDimensions.DefaultImageSize.Height);

        AddConstraints(new[] { _widthConstraint, _heightConstraint });

        _lineSeparator = new NSView
        {
            TranslatesAutoresizingMaskIntoConstraints = false,
            WantsLayer = true
        };

        ApplyTheme(_theme);

        AddSubview(_lineSeparator);

        // The constraints and the separator are disposed together with the control.
        _subscription.Add(_widthConstraint);
        _subscription.Add(_heightConstraint);
        _subscription.Add(_lineSeparator);
    }

    private void ApplyTheme(ThemeArgs theme)
    {
        _lineSeparator.Layer.BackgroundColor = ThemeColorExtensions.ToCGColor(theme);
    }
    
    private void Setup()
    {
        // Pins the separator to all four edges, so it fills the control and takes its size from
        // the two constraints.
        AddConstraints(new[]
        {
            NSLayoutConstraint.Create(_lineSeparator, NSLayoutAttribute.Left,
                NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
            NSLayoutConstraint.Create(_lineSeparator, NSLayoutAttribute.Top,
                NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
            NSLayoutConstraint.Create(_lineSeparator, NSLayoutAttribute.Right,
                NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
            NSLayoutConstraint.Create(_lineSeparator, NSLayoutAttribute.Bottom,
                NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
        });
    }

    public override void MouseEntered(NSEvent theEvent)
    {
        if (!Enabled || _isMouseHover) return;

        // Hit-tests the window content at the pointer; when the topmost view there is a docking or
        // layer-backed view, the event goes to the base class and no cursor is pushed.
        NSView view = theEvent.Window.ContentView.HitTest(theEvent.LocationInWindow);

        if (view is DockingView || view is LayerBackedView)
        {
            base.MouseEntered(theEvent);
            return;
        }

        _isMouseHover = true;
        SetCursor();
    }

    public override void MouseExited(NSEvent theEvent)
    {
        if(!_isMouseHover) return;
        if (Enabled)
        {
            CursorManager.PopCursor();
            _isMouseHover = false;
        }
    }

    private void SetCursor()
    {
        if (_isHorizontal)
        {
            CursorManager.PushCursor(Cursors.SizeWE);
            return;
        }

        CursorManager.PushCursor(Cursors.Grabbing);
    }

    private void SetPosition()
    {
        // For example, horizontal with Thickness 4 gives 500 by 4 and vertical gives 4 by 500;
        // before Thickness is set it is 0.
        double width = _isHorizontal ? 500d : Thickness;
        double height = _isHorizontal ? Thickness : 500d;

        _heightConstraint.Constant = (nfloat) height;
        _widthConstraint.Constant = (nfloat) width;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _subscription.Dispose();
        }
        base.Dispose(disposing);
    }
}
