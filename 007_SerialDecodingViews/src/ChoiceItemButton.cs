/*
 * Renders one choice as a custom-drawn NSButton bound to a SynchronizedChoiceItemViewModelBase.
 * The view model's Name flows through OnNameChanged into Title. UpdateTitle then localizes it into
 * an EllipsizedLabel subview, which is used in place of the button's own title. Selection,
 * enablement, the pressed flag and theme changes all go through UpdateColors, which recolors the
 * label and requests a redraw. DrawRect then fills and strokes a path whose corners are rounded or
 * squared by the edge flags. The label and every binding and subscription share one
 * CompositeDisposable released by Dispose.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Base;

namespace SerialDecodingViews {
	public partial class ChoiceItemButton : NSButton {
		/// <summary>
		/// Outline shared by fill and stroke; DrawRect rebuilds it through CreatePath when it is
		/// null, flagged, or the bounds differ from pathBounds.
		/// </summary>
		private NSBezierPath path;

		private bool pathInvalid;

		private CGRect pathBounds;

		/// <summary>
		/// Edge flags fixed by the constructor; CreatePath reads them to decide which corners
		/// curve.
		/// </summary>
		protected bool hasLeadingBorder;

		protected bool isRounded;

		protected bool hasBottomEdge;

		protected bool hasTopEdge;

		protected bool hasRightEdge;

		protected bool hasLeftEdge;

		private readonly int itemIndex;

		internal int ItemIndex => itemIndex;

		/// <summary>
		/// Distance in points from each corner along the edges where a corner curve starts or ends.
		/// </summary>
		protected int verticalInset;

		protected int horizontalInset;

		private EllipsizedLabel label;

		private string title;

		private Func<string, string> titleKeySelector;

		private SynchronizedChoiceItemViewModelBase viewModel;

		private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");

		private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");

		private readonly CompositeDisposable disposables = new CompositeDisposable();

		private NSLayoutConstraint labelHeightConstraint;

		private NSLayoutConstraint widthConstraint;

		private int textPadding;

		/// <summary>
		/// isSelected and isEnabled follow the view model, acceptsHits is set by callers, and
		/// isPressed lasts from MouseDown to MouseUp.
		/// </summary>
		private bool isSelected;

		private bool isEnabled;

		private bool acceptsHits;

		private bool isPressed;

		private NSColor activeBorderColor;

		private ThemeArgs activeBorderTheme;

		private NSColor inactiveBorderColor;

		private ThemeArgs inactiveBorderTheme;

		private NSColor unselectedColor;

		private ThemeArgs unselectedTheme;

		private NSColor normalFillColor;

		private ThemeArgs normalFillTheme;

		private NSColor disabledFillColor;

		private ThemeArgs disabledFillTheme;

		private NSColor pressedFillColor;

		private ThemeArgs pressedFillTheme;

		private NSColor selectedFillColor;

		private ThemeArgs selectedFillTheme;

		private NSColor disabledSelectedFillColor;

		private ThemeArgs normalTextTheme;

		private ThemeArgs selectedTextTheme;

		private ThemeArgs disabledTextTheme;

		private ThemeArgs pressedTextTheme;

		private bool disposed;

		public ChoiceItemButton(SynchronizedChoiceItemViewModelBase viewModel, Func<string, string> titleKeySelector = null, bool leadingBorder = false, bool rounded = false, bool bottomEdge = false, bool topEdge = false, bool rightEdge = false, bool leftEdge = false, int index = 0)
		{
			verticalInset = IndicatorStyle.CornerRadiusLarge;
			horizontalInset = IndicatorStyle.CornerRadiusLarge;
			acceptsHits = true;
			// Fill and border colors are resolved from the theme once here; a theme change
			// re-resolves only the text color, in UpdateColors.
			activeBorderColor = ThemeColorExtensions.ToNSColor(ThemeArgs.Fill);
			activeBorderTheme = ThemeArgs.Fill;
			inactiveBorderColor = ThemeColorExtensions.ToNSColor(ThemeArgs.Outline);
			inactiveBorderTheme = ThemeArgs.Outline;
			unselectedColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ButtonUnselected);
			unselectedTheme = ThemeArgs.ButtonUnselected;
			normalFillColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ButtonSelected);
			normalFillTheme = ThemeArgs.ButtonSelected;
			disabledFillColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ButtonHover);
			disabledFillTheme = ThemeArgs.ButtonHover;
			pressedFillColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ButtonPressed);
			pressedFillTheme = ThemeArgs.ButtonPressed;
			selectedFillColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ButtonPressedSelected);
			selectedFillTheme = ThemeArgs.ButtonPressedSelected;
			disabledSelectedFillColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ButtonSelectedUnavailable);
			normalTextTheme = ThemeArgs.ButtonText;
			selectedTextTheme = ThemeArgs.ButtonUnavailable;
			disabledTextTheme = ThemeArgs.ButtonSelectedUnavailable;
			pressedTextTheme = ThemeArgs.ButtonUnselectedUnavailable;
			this.viewModel = viewModel;
			this.titleKeySelector = titleKeySelector;
			hasLeadingBorder = leadingBorder;
			isRounded = rounded;
			hasBottomEdge = bottomEdge;
			hasTopEdge = topEdge;
			hasRightEdge = rightEdge;
			hasLeftEdge = leftEdge;
			itemIndex = index;
			// Copied before SetUpLayout so its first UpdateColors already reflects the view
			// model's state.
			isSelected = viewModel.IsSelected;
			isEnabled = viewModel.IsEnabled;
			// Layout comes first because binding callbacks such as OnNameChanged write to the
			// label that SetUpLayout creates.
			SetUpLayout();
			BindViewModel();
			((ViewModelBase)viewModel).Invalidate();
		}

		private void SetUpLayout()
		{
			TranslatesAutoresizingMaskIntoConstraints = false;
			Bordered = false;
			// Set before labelHeightConstraint is built, so the label starts at 21 - 2 = 19 points
			// tall.
			TextPadding = 2;
			ImagePosition = NSCellImagePosition.NoImage;
			label = new EllipsizedLabel(AppFonts.SystemFontMedium, ConstantTable.c(14))
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				UsesSingleLineMode = true,
				TruncateEnabled = true,
				LineBreakMode = NSLineBreakMode.TruncatingMiddle
			};
			disposables.Add(label);
			// UpdateColors writes label.TextColor, so it can only run once the label exists.
			UpdateColors();
			AddSubview(label);
			// The label spans the full width and is centered vertically, with top and bottom only
			// as limits; the button is pinned to 21 points high.
			AddConstraints(new NSLayoutConstraint[6]
			{
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, this, NSLayoutAttribute.Top, 1f, 0f),
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Bottom, 1f, 0f),
				NSLayoutConstraint.Create(label, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1f, 0f),
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 21f)
			});
			// Initial height only; UpdateTitle replaces the constant with the measured text height
			// once a title is set.
			labelHeightConstraint = NSLayoutConstraint.Create(label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 21f - TextPadding);
			AddConstraint(labelHeightConstraint);
			// Takes Frame.Width at construction; ItemWidth is how the button gets its real width.
			widthConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, Frame.Width);
			AddConstraint(widthConstraint);
		}

		public int ItemWidth
		{
			set
			{
				widthConstraint.Constant = value;
				UpdateConstraints();
			}
		}

		private void BindViewModel()
		{
			// IsSelected and IsItemEnabled follow the view model through their setters, which
			// recolor only on a real change.
			disposables.Add(viewModel.AttachMethodUp(() => viewModel.Name, OnNameChanged));
			disposables.Add(this.AttachPropertyUp(viewModel, () => IsSelected, () => viewModel.IsSelected));
			disposables.Add(this.AttachPropertyUp(viewModel, () => IsItemEnabled, () => viewModel.IsEnabled));
			disposables.Add(Theme.ThemeChanged.Subscribe(OnThemeChanged));
			disposables.Add(localizer.CultureChanged.Subscribe(OnCultureChanged));
		}

		private void UpdateTitle()
		{
			// Needed because DrawRect and the culture subscription can call in after Dispose has
			// released the label.
			if (!disposed)
			{
				// The key is titleKeySelector(title), falling back to the raw title if there is no
				// selector or it returns null; an empty localized result also falls back to the
				// raw title.
				string localized = localizer.GetString(((titleKeySelector == null) ? null : titleKeySelector(title)) ?? title);
				if (title != null)
				{
					// Frame minus padding on both sides, e.g. a width of 100 with padding 2 leaves
					// 96.
					label.MaxWidth = Frame.Width - TextPadding * 2;
					((NSControl)label).StringValue = (string.IsNullOrEmpty(localized) ? title : localized);
					// Updated only when the measured height differs, so repeated calls from
					// DrawRect don't request constraint updates each time.
					if (labelHeightConstraint.Constant != label.TextSize.Height)
					{
						labelHeightConstraint.Constant = label.TextSize.Height;
						UpdateConstraints();
					}
				}
			}
		}

		/// <summary>
		/// Keeps the text in the field and shows it through the label; the base NSButton title
		/// isn't set.
		/// </summary>
		public override string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
				UpdateTitle();
			}
		}

		public override NSFont Font
		{
			get
			{
				return ((NSControl)label).Font;
			}
			set
			{
				((NSControl)label).Font = value;
			}
		}

		public override NSTextAlignment Alignment
		{
			get
			{
				return ((NSControl)label).Alignment;
			}
			set
			{
				((NSControl)label).Alignment = value;
			}
		}

		public int TextPadding
		{
			get
			{
				return textPadding;
			}
			// Read only when labelHeightConstraint is built and by UpdateTitle; a later change
			// leaves the existing constraint as it is.
			set
			{
				textPadding = value;
			}
		}

		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			private set
			{
				if (value != isSelected)
				{
					isSelected = value;
					UpdateColors();
				}
			}
		}

		/// <summary>
		/// When false, HitTest lets clicks pass through, the disabled colors are used and the
		/// outline takes inactiveBorderColor.
		/// </summary>
		public bool AcceptsHits
		{
			get
			{
				return acceptsHits;
			}
			set
			{
				if (value != acceptsHits)
				{
					acceptsHits = value;
					UpdateColors();
				}
			}
		}

		/// <summary>
		/// Distinct from NSControl.Enabled: it changes colors only, while HitTest checks Enabled
		/// and AcceptsHits.
		/// </summary>
		public bool IsItemEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				if (value != isEnabled)
				{
					isEnabled = value;
					UpdateColors();
				}
			}
		}

		private void UpdateColors()
		{
			ThemeArgs textTheme;
			// Precedence: disabled or not accepting hits, then selected, then pressed, then
			// normal; DrawRect picks the fill by the same order.
			if (!isEnabled || !acceptsHits)
			{
				textTheme = (isSelected ? disabledFillTheme : disabledTextTheme);
			}
			else
			{
				textTheme = (isSelected ? selectedTextTheme : (isPressed ? pressedTextTheme : normalTextTheme));
			}
			label.TextColor = ThemeColorExtensions.ToNSColor(textTheme);
			SetNeedsDisplay();
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			// The path is reused until the bounds change. Nothing shown sets pathInvalid to true.
			// It is built from Bounds, not from dirtyRect, which may cover only part of the view.
			if (path == null || pathInvalid || pathBounds != Bounds)
			{
				path?.Dispose();
				pathBounds = Bounds;
				path = CreatePath(Bounds);
			}
			// Example: an enabled, unselected item held down fills with pressedFillColor, while
			// the same item when disabled fills with disabledFillColor whatever isPressed is.
			NSColor fillColor;
			if (!isEnabled || !acceptsHits)
			{
				fillColor = (isSelected ? disabledSelectedFillColor : disabledFillColor);
			}
			else
			{
				fillColor = (isSelected ? selectedFillColor : (isPressed ? pressedFillColor : normalFillColor));
			}
			fillColor.SetFill();
			path.Fill();
			// The border color depends on acceptsHits only, not on isEnabled.
			if (acceptsHits)
			{
				activeBorderColor.SetStroke();
			}
			else
			{
				inactiveBorderColor.SetStroke();
			}
			path.Stroke();
			pathInvalid = false;
			// Keeps the label's MaxWidth and height matched to the current frame after each
			// redraw.
			UpdateTitle();
		}

		private NSBezierPath CreatePath(CGRect bounds)
		{
			NSBezierPath bezierPath = NSBezierPath.FromRect(bounds);
			// Every corner gets the outer point plus an "Inner" point, offset by horizontalInset
			// along the horizontal edge, and a point offset by verticalInset vertically. Curves
			// between these round the corner and straight segments square it. Both insets default
			// to IndicatorStyle.CornerRadiusLarge.
			CGPoint topLeft = new CGPoint(bounds.Left, bounds.Top);
			// CGRect.Top is the minimum Y and Bottom is Y plus Height, so with bounds (0, 0, 100,
			// 21) and both insets 4, topLeftBelow is (0, 4), topLeftInner (4, 0) and
			// bottomLeftAbove (0, 17).
			CGPoint topLeftBelow = new CGPoint(topLeft.X, topLeft.Y + verticalInset);
			CGPoint topLeftInner = new CGPoint(topLeft.X + horizontalInset, topLeft.Y);
			CGPoint topRight = new CGPoint(bounds.Right, bounds.Top);
			CGPoint topRightBelow = new CGPoint(topRight.X, topRight.Y + verticalInset);
			CGPoint topRightInner = new CGPoint(topRight.X - horizontalInset, topRight.Y);
			CGPoint bottomLeft = new CGPoint(bounds.Left, bounds.Bottom);
			CGPoint bottomLeftInner = new CGPoint(bottomLeft.X + horizontalInset, bottomLeft.Y);
			CGPoint bottomLeftAbove = new CGPoint(bottomLeft.X, bottomLeft.Y - verticalInset);
			CGPoint bottomRight = new CGPoint(bounds.Right, bounds.Bottom);
			CGPoint bottomRightInner = new CGPoint(bottomRight.X - horizontalInset, bottomRight.Y);
			CGPoint bottomRightAbove = new CGPoint(bottomRight.X, bottomRight.Y - verticalInset);
			bezierPath.LineWidth = 1f;
			bezierPath.LineJoinStyle = NSLineJoinStyle.Round;
			bezierPath.LineCapStyle = NSLineCapStyle.Square;
			// Only the line settings of the FromRect path survive; the outline runs top-left,
			// top-right, bottom-right, bottom-left and back to its start.
			bezierPath.RemoveAllPoints();
			bezierPath.Append(new CGPoint[] { topLeftBelow });
			if (hasLeadingBorder)
			{
				// The curve ends at topLeftInner with control points at the start and at the
				// corner, pulling it toward the corner.
				bezierPath.CurveTo(topLeftInner, topLeftBelow, topLeft);
			}
			else
			{
				bezierPath.LineTo(topLeft);
				bezierPath.LineTo(topLeftInner);
			}
			bezierPath.LineTo(topRightInner);
			// This corner curves only when hasRightEdge holds together with isRounded or
			// hasTopEdge.
			if (hasRightEdge && (isRounded || hasTopEdge))
			{
				bezierPath.CurveTo(topRightBelow, topRightInner, topRight);
			}
			else
			{
				bezierPath.LineTo(topRight);
				bezierPath.LineTo(topRightBelow);
			}
			bezierPath.LineTo(bottomRightAbove);
			// Curves when isRounded, or when hasLeftEdge and hasTopEdge both hold; if square, it
			// stops at bottomRightInner only when hasLeftEdge continues from there.
			if (isRounded || (hasLeftEdge && hasTopEdge))
			{
				bezierPath.CurveTo(bottomRightInner, bottomRightAbove, bottomRight);
			}
			else
			{
				bezierPath.LineTo(bottomRight);
				if (hasLeftEdge)
				{
					bezierPath.LineTo(bottomRightInner);
				}
			}
			// Without hasLeftEdge the bottom edge goes straight to a square bottom-left corner.
			if (hasLeftEdge)
			{
				bezierPath.LineTo(bottomLeftInner);
				if (hasLeadingBorder || hasBottomEdge)
				{
					bezierPath.CurveTo(bottomLeftAbove, bottomLeftInner, bottomLeft);
				}
				else
				{
					bezierPath.LineTo(bottomLeft);
				}
			}
			else
			{
				bezierPath.LineTo(bottomLeft);
			}
			bezierPath.LineTo(topLeftBelow);
			return bezierPath;
		}

		private void OnActivated(object sender, EventArgs e)
		{
			isPressed = false;
			if (viewModel.Select.CanExecute(null))
			{
				viewModel.Select.Execute(null);
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// With InVisibleRect the area follows the visible rect, so the Bounds given here
			// needn't be updated on resize.
			AddTrackingArea(new NSTrackingArea(Bounds, NSTrackingAreaOptions.InVisibleRect | NSTrackingAreaOptions.ActiveInKeyWindow | NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.MouseEnteredAndExited, this, null));
		}

		public override NSView HitTest(CGPoint aPoint)
		{
			// Returning null passes the click to views beneath, so this button gets no mouse
			// events while disabled or not accepting hits.
			return (Enabled && AcceptsHits) ? base.HitTest(aPoint) : null;
		}

		public override void MouseDown(NSEvent theEvent)
		{
			// The base MouseDown isn't called; the pressed look and the activation come only from
			// these overrides.
			isPressed = true;
			UpdateColors();
		}

		public override void MouseUp(NSEvent theEvent)
		{
			// OnActivated clears isPressed before UpdateColors runs, so the released colors show.
			OnActivated(this, null);
			UpdateColors();
			isPressed = false;
		}

		protected override void Dispose(bool disposing)
		{
			// disposed is set only on an explicit dispose, after which UpdateTitle does nothing.
			if (!disposed)
			{
				if (disposing)
				{
					Activated -= new EventHandler(OnActivated);
					// Releases the label with all bindings and subscriptions, so view-model, theme
					// and culture changes stop reaching this button.
					disposables?.Dispose();
					path?.Dispose();
					label?.Dispose();
					disposed = true;
				}
				base.Dispose(disposing);
			}
		}

		private void OnNameChanged(string name)
		{
			// Goes through the Title setter so the new name is localized and measured.
			Title = name;
		}

		private void OnCultureChanged(CultureInfo culture)
		{
			UpdateTitle();
		}

		private void OnThemeChanged(Theme theme)
		{
			UpdateColors();
		}
	}
}
