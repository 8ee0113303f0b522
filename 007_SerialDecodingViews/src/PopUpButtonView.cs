/*
 * A themed macOS view holding one centered, icon-only button whose clicks are passed on as the
 * parameterless Clicked event. The constructor builds the button, adds it, pins its center to the
 * view's center with a fixed height, and gives the view its own height constraint, which the
 * Height property reads and writes.
 */
namespace SerialDecodingViews
{
  using AppKit;
  using CoreGraphics;
  using Foundation;
  using Velbebex.Services.Themes;
  using System;
  using System.Reactive.Disposables;

  public class PopUpButtonView : ThemedView, IDisposable
  {
    /// <summary>
    /// The getter casts the constraint's nfloat constant to int, so a fractional height such as
    /// 28.6 reads back as 28.
    /// </summary>
    public int Height
    {
      get => (int)heightConstraint.Constant;
      set => heightConstraint.Constant = value;
    }

    private readonly ThemedButton3 button;
    private NSLayoutConstraint buttonHeightContstraint, heightConstraint;
    /// <summary>
    /// Used only as the button's fixed height constant.
    /// </summary>
    private nfloat iconFontSize = 28;
    private readonly CompositeDisposable disposables = new CompositeDisposable();

    public event Action Clicked;

    public PopUpButtonView()
    {
      BackgroundTheme = ThemeArgs.Background2;

      button = new ThemedButton3
      {
        RoundedCornerRadius = (nfloat)IndicatorStyle.CornerRadiusSmall,
        BorderWidth = 0,
        IconName = "IconsImages.pop_up_alpha_16x16",
        Title = "",
        TranslatesAutoresizingMaskIntoConstraints = false,
        ImageSize = new CGSize(16, 16),
        BackgroundTheme = ThemeArgs.Transparent,
        HighlightedBackgroundTheme = ThemeArgs.SurfaceDefault,
        IconHighlighted = true
      };

      AddSubview(button);

      button.Clicked += Invoke_MenuButtonActivated;

      // No width constraint is added, so the button's width comes from its own sizing.
      buttonHeightContstraint = NSLayoutConstraint.Create(button, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, iconFontSize);

      // Covers the button added above, before the constraints that position it are applied.
      foreach (var sub in Subviews)
        sub.TranslatesAutoresizingMaskIntoConstraints = false;

      // The view starts at the same 28 as the button, so the button fills it vertically until
      // Height changes this height.
      heightConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 28);

      AddConstraints(new NSLayoutConstraint[]
      {
        NSLayoutConstraint.Create(button, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX, 1, 0),
        NSLayoutConstraint.Create(button, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1, 0),
        buttonHeightContstraint,
        heightConstraint
      });
    }

    /// <summary>
    /// Copying the event to a local keeps the null check and the call on the same delegate, and
    /// nothing is raised when there are no subscribers.
    /// </summary>
    private void Invoke_MenuButtonActivated(object sender, EventArgs e)
    {
      var x = Clicked;
      if (x is null) return;
      x();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        button.Activated -= Invoke_MenuButtonActivated;
        button.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
