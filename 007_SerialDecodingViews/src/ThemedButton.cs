/*
 * A macOS push button that draws its own look with Core Animation layers instead of the native
 * cell, and takes its colors from named theme entries and its texts from localization keys. Title
 * text goes into one text layer. An optional image goes into an image view, and a second text
 * layer shares the image's frame. Property setters store a value and then call one of three
 * routines: UpdateColors, the title layer updaters, or LayoutContent, which positions the image
 * and text for the current ImagePosition. Theme and culture change subscriptions re-resolve colors
 * and strings, and mouse handlers flip the checked state to give pressed feedback.
 */
using System;
using System.Reactive.Disposables;
using Velbebex.Services.Themes;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.Cocoa;
using CoreAnimation;
using Foundation;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace SerialDecodingViews {
	public partial class ThemedButton : AppKit.NSButton, ButtonItem, IButtonControl {
		/// <summary>
		/// One shared delegate object is assigned to the view's own layer and to both text layers,
		/// and it is disposed with the button.
		/// </summary>
		readonly CoreAnimation.CALayerDelegate layerDelegate = new CoreAnimation.CALayerDelegate();
		/// <summary>
		/// Holds the theme and culture subscriptions made in Initialize so that Dispose can end
		/// both at once.
		/// </summary>
		readonly System.Reactive.Disposables.CompositeDisposable disposables = new System.Reactive.Disposables.CompositeDisposable();
		readonly Velbebex.MVVM.Interfaces.ISynchronizer synchronizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.Interfaces.ISynchronizer> ("VelbebexIoC.DefaultInstanceName");
		readonly Velbebex.MVVM.Resources.Localizer localizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.Resources.Localizer> ("VelbebexIoC.DefaultInstanceName");
		readonly CoreAnimation.CATextLayer titleLayer = new CoreAnimation.CATextLayer ();
		readonly CoreAnimation.CATextLayer alternateTitleLayer = new CoreAnimation.CATextLayer ();
		AppKit.NSImageView imageView;
		System.IDisposable imageLocalization;
		bool isMouseDown;
		/// <summary>
		/// True by default, so a full click returns the state to what it was (momentary press);
		/// when false, a click leaves the state flipped (toggle). See MouseUp.
		/// </summary>
		bool isPressed = true;
		/// <summary>
		/// Passed as the length argument of AnimateColor while the state is On; NormalOpacity (0.08
		/// by default) is used while Off.
		/// </summary>
		double highlightOpacity;
		double normalOpacity = 0.08;
		/// <summary>
		/// Each theme entry is kept together with its resolved NSColor so OnThemeChanged can
		/// re-resolve every color from the stored entries.
		/// </summary>
		AppKit.NSColor backgroundThemeColor = ThemeColorExtensions.ToNSColor (Velbebex.Services.Themes.ThemeArgs.ButtonBackgroundAlert);
		Velbebex.Services.Themes.ThemeArgs backgroundTheme = Velbebex.Services.Themes.ThemeArgs.ButtonBackgroundAlert;
		AppKit.NSColor highlightThemeColor = ThemeColorExtensions.ToNSColor (Velbebex.Services.Themes.ThemeArgs.ButtonBackgroundAlert);
		Velbebex.Services.Themes.ThemeArgs highlightTheme = Velbebex.Services.Themes.ThemeArgs.ButtonBackgroundAlert;
		AppKit.NSColor borderThemeColor = ThemeColorExtensions.ToNSColor (Velbebex.Services.Themes.ThemeArgs.ButtonBackgroundControlActive);
		Velbebex.Services.Themes.ThemeArgs borderTheme = Velbebex.Services.Themes.ThemeArgs.ButtonBackgroundControlActive;
		AppKit.NSColor textThemeColor = ThemeColorExtensions.ToNSColor (Velbebex.Services.Themes.ThemeArgs.ButtonBackgroundWarning);
		Velbebex.Services.Themes.ThemeArgs textTheme = Velbebex.Services.Themes.ThemeArgs.ButtonBackgroundWarning;
		AppKit.NSColor iconThemeColor = ThemeColorExtensions.ToNSColor (Velbebex.Services.Themes.ThemeArgs.ButtonBackgroundAlert);
		Velbebex.Services.Themes.ThemeArgs iconTheme = Velbebex.Services.Themes.ThemeArgs.ButtonBackgroundAlert;
		AppKit.NSColor imageThemeColor = ThemeColorExtensions.ToNSColor (Velbebex.Services.Themes.ThemeArgs.ButtonBackgroundControlActive);
		Velbebex.Services.Themes.ThemeArgs imageTheme = Velbebex.Services.Themes.ThemeArgs.ButtonBackgroundControlActive;
		Velbebex.Services.Themes.ThemedIconState normalIconState = Velbebex.Services.Themes.ThemedIconState.Normal;
		Velbebex.Services.Themes.ThemedIconState pressedIconState = Velbebex.Services.Themes.ThemedIconState.Highlighted;
		bool alternateTitleHidden;
		string titleKey;
		string alternateTitleKey;
		string title = "Button";
		string alternateTitle = string.Empty;
		AppKit.NSFont font;
		AppKit.NSFont alternateFont;
		string imageKey;
		Velbebex.Common.Types.Drawing.Interfaces.IImage imageSource;
		/// <summary>
		/// NaN means no explicit size: UpdateImage and LayoutContent then fall back to the image's
		/// own width or height.
		/// </summary>
		nfloat imageWidth = nfloat.NaN;
		nfloat imageHeight = nfloat.NaN;

		/// <summary>
		/// Every constructor ends in Initialize, so layers, fonts and subscriptions are set up
		/// however the button is created, from a nib/coder or in code.
		/// </summary>
		public ThemedButton (global::Foundation.NSCoder nsCoder) : base (nsCoder)
		{
			this.Initialize();
		}

		public ThemedButton (global::CoreGraphics.CGRect frameRect) : base (frameRect)
		{
			this.Initialize();
		}
		public ThemedButton () : base ()
		{
			this.Initialize();
		}

		public event EventHandler Clicked;

		/// <summary>
		/// Raises Clicked from code without any mouse input; MouseUp raises the same event after a
		/// real click.
		/// </summary>
		public void OnClick () {
			var eventHandler = this.Clicked;
			if (eventHandler == null)
				return;

			eventHandler (this, new System.EventArgs ());
		}
        
		public bool IsPressed {
			get {
				return this.isPressed;
			}
			set {
				this.isPressed = value;
			}
		}
		public double HighlightOpacity {
			get {
				return this.highlightOpacity;
			}
			set {
				this.highlightOpacity = value;
			}
		}
		public double NormalOpacity {
			get {
				return this.normalOpacity;
			}
			set {
				this.normalOpacity = value;
			}
		}
		/// <summary>
		/// These layer-backed properties read and write the view's own CALayer, which exists
		/// because Initialize turns WantsLayer on.
		/// </summary>
		public nfloat ShadowRadius {
			get {
				return this.Layer.ShadowRadius;
			}
			set {
				this.Layer.ShadowRadius = value;
			}
		}
		public float ShadowOpacity {
			get {
				return this.Layer.ShadowOpacity;
			}
			set {
				this.Layer.ShadowOpacity = value;
			}
		}
		public nfloat CornerRadius {
			get {
				return this.Layer.CornerRadius;
			}
			set {
				this.Layer.CornerRadius = value;
			}
		}
		public nfloat BorderWidth {
			get {
				return this.Layer.BorderWidth;
			}
			set {
				this.Layer.BorderWidth = value;
			}
		}
		public Velbebex.Services.Themes.ThemeArgs BackgroundTheme {
			get {
				return this.backgroundTheme;
			}
			set {
				this.backgroundTheme = value;
				this.backgroundThemeColor = ThemeColorExtensions.ToNSColor (value);
				// Every theme setter recolors at once, using the current checked state to pick
				// between the On and Off color sets.
				this.UpdateColors(this.State == NSCellStateValue.On);
			}
		}
		public Velbebex.Services.Themes.ThemeArgs HighlightTheme {
			get {
				return this.highlightTheme;
			}
			set {
				this.highlightTheme = value;
				this.highlightThemeColor = ThemeColorExtensions.ToNSColor (value);
				this.UpdateColors(this.State == NSCellStateValue.On);
			}
		}
		public Velbebex.Services.Themes.ThemeArgs BorderTheme {
			get {
				return this.borderTheme;
			}
			set {
				this.borderTheme = value;
				this.borderThemeColor = ThemeColorExtensions.ToNSColor (value);
				this.UpdateColors(this.State == NSCellStateValue.On);
			}
		}
		public Velbebex.Services.Themes.ThemeArgs TextTheme {
			get {
				return this.textTheme;
			}
			set {
				this.textTheme = value;
				this.textThemeColor = ThemeColorExtensions.ToNSColor (value);
				this.UpdateColors(this.State == NSCellStateValue.On);
			}
		}
		public Velbebex.Services.Themes.ThemeArgs IconTheme {
			get {
				return this.iconTheme;
			}
			set {
				this.iconTheme = value;
				this.iconThemeColor = ThemeColorExtensions.ToNSColor (value);
				this.UpdateColors(this.State == NSCellStateValue.On);
			}
		}
		public Velbebex.Services.Themes.ThemeArgs ImageTheme {
			get {
				return this.imageTheme;
			}
			set {
				this.imageTheme = value;
				this.imageThemeColor = ThemeColorExtensions.ToNSColor (value);
				this.UpdateColors(this.State == NSCellStateValue.On);
			}
		}
		public Velbebex.Services.Themes.ThemedIconState NormalIconState {
			get {
				return this.normalIconState;
			}
			set {
				this.normalIconState = value;
				this.UpdateColors(this.State == NSCellStateValue.On);
			}
		}
		public Velbebex.Services.Themes.ThemedIconState PressedIconState {
			get {
				return this.pressedIconState;
			}
			set {
				this.pressedIconState = value;
				this.UpdateColors(this.State == NSCellStateValue.On);
			}
		}
		public bool AlternateTitleHidden {
			get {
				return this.alternateTitleHidden;
			}
			set {
				this.alternateTitleHidden = value;
				// Both text layers are rebuilt in LayoutContent, so the new flag takes effect
				// right away.
				this.LayoutContent();
			}
		}
		public string TitleKey {
			get {
				return this.titleKey;
			}
			set {
				// Re-resolving only on change skips a localizer lookup when the same key is
				// assigned again.
				if (value != this.titleKey) {
					this.titleKey = value;
					this.Title = this.localizer.GetString (this.titleKey);
					this.UpdateTitleLayer ();
				}
			}
		}
		public string AlternateTitleKey {
			get {
				return this.alternateTitleKey;
			}
			set {
				if (value != this.alternateTitleKey) {
					this.alternateTitleKey = value;
					this.AlternateTitle = this.localizer.GetString (this.alternateTitleKey);
					this.UpdateAlternateTitleLayer ();
				}
			}
		}
		/// <summary>
		/// Called at startup and on every culture change; keys that are null or whitespace are
		/// skipped, so a title set directly through Title is not overwritten.
		/// </summary>
		private void UpdateTitles () {
			if (!string.IsNullOrWhiteSpace (this.titleKey)) {
				this.Title = this.localizer.GetString (this.titleKey);
				this.UpdateTitleLayer ();
			}
			if (!string.IsNullOrWhiteSpace (this.alternateTitleKey)) {
				this.AlternateTitle = this.localizer.GetString (this.alternateTitleKey);
				this.UpdateAlternateTitleLayer ();
			}
		}
		/// <summary>
		/// The title is kept in a field rather than on the native cell (whose title Initialize
		/// clears) and is drawn only by titleLayer.
		/// </summary>
		public override string Title {
			get {
				return this.title;
			}
			set {
				this.title = value;
				this.UpdateTitleLayer ();
			}
		}
		public override string AlternateTitle {
			get {
				return this.alternateTitle;
			}
			set {
				this.alternateTitle = value;
				this.UpdateAlternateTitleLayer ();
			}
		}
		/// <summary>
		/// Layout measures and wraps text with this font, so Initialize must give it a value before
		/// the first UpdateTitleLayer reads PointSize.
		/// </summary>
		public override NSFont Font {
			get {
				return this.font;
			}
			set {
				this.font = value;
				this.UpdateTitleLayer ();
			}
		}
		public NSFont AlternateFont {
			get {
				return this.alternateFont;
			}
			set {
				this.alternateFont = value;
				this.UpdateAlternateTitleLayer ();
			}
		}
		/// <summary>
		/// Any frame change re-centers the content, because all positions in LayoutContent are
		/// derived from the current bounds.
		/// </summary>
		public override CGRect Frame {
			get {
				return base.Frame;
			}
			set {
				base.Frame = value;
				this.LayoutContent ();
			}
		}
		/// <summary>
		/// ImageKey and ImageSource exclude each other: setting one clears the other, so
		/// UpdateImage knows which source to use. Layout runs even when the value did not change.
		/// </summary>
		public string ImageKey {
			get {
				return this.imageKey;
			}
			set {
				if (value != this.imageKey) {
						this.imageKey = value;
						this.imageSource = null;
						this.UpdateImage ();
				}
				this.LayoutContent ();
			}
		}
		public Velbebex.Common.Types.Drawing.Interfaces.IImage ImageSource {
			set {
				if (value != this.imageSource) {
						this.imageSource = value;
						this.imageKey = null;
						this.UpdateImage ();
				}
				this.LayoutContent ();
			}
		}
		/// <summary>
		/// Loads the image from its key or its source, then applies any explicit size. Example: a
		/// 32x32 image with ImageWidth 16 and ImageHeight NaN ends up 16x32.
		/// </summary>
		protected void UpdateImage () {
			if (this.imageKey == null && this.imageSource == null) {
				return;
			}

			if (this.imageKey != null) {
				// Only the latest key's localization is kept alive; the previous one is disposed
				// before a new one is created.
				if (this.imageLocalization != null) {
					this.imageLocalization.Dispose ();
				}
				// A temporary image view is localized so that its Image can be copied into the
				// visible imageView.
				var nSImageView = new NSImageView ();
				this.imageLocalization = nSImageView.Localize (this.imageKey);
				this.imageView.Image = nSImageView.Image;
			}
			else {
				this.imageView.Image = ThemeColorExtensions.ToNSImage (this.imageSource);
			}

			if (this.imageView.Image != null) {
				var size = this.imageView.Image.Size;
				this.imageView.Image.Size = new CGSize (this.imageWidth.Equals (nfloat.NaN) ? size.Width : this.imageWidth, this.imageHeight.Equals (nfloat.NaN) ? size.Height : this.imageHeight);
			}
		}
		public nfloat ImageWidth {
			get {
				return this.imageWidth;
			}
			set {
				this.imageWidth = value;
				this.UpdateImage ();
				this.LayoutContent ();
			}
		}
		public nfloat ImageHeight {
			get {
				return this.imageHeight;
			}
			set {
				this.imageHeight = value;
				this.UpdateImage ();
				this.LayoutContent ();
			}
		}
		public override bool Enabled {
			get {
				return base.Enabled;
			}
			set {
				base.Enabled = value;
				// Disabled buttons are drawn at 75% alpha; HitTest also ignores them, so they
				// cannot be clicked.
				this.AlphaValue = value ? 1f : 0.75f;
			}
		}
		/// <summary>
		/// Order matters: fonts come first because UpdateTitleLayer reads their PointSize, and the
		/// layers and image view must exist before the first LayoutContent and UpdateColors calls.
		/// </summary>
		private void Initialize () {
			this.font = base.Font ?? AppFonts.SystemFont;
			this.alternateFont = AppFonts.SystemFontExtraLarge;

			// The native title is emptied so the cell draws no text; all text is drawn by the two
			// CATextLayers.
			base.Title = "";
			WantsLayer = true;
			// Turning off masking lets the layer shadow draw outside the rounded bounds.
			this.Layer.MasksToBounds = false;
			this.Layer.CornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;
			this.Layer.BorderWidth = 1;
			this.Layer.Delegate = this.layerDelegate;
			this.Layer.BorderColor = AppKit.NSColor.DarkGray.CGColor;
			this.Layer.ShadowOffset = CGSize.Empty;
			this.Layer.ShadowColor = AppKit.NSColor.Clear.CGColor;

			this.titleLayer.Delegate = this.layerDelegate;
			this.titleLayer.TextAlignmentMode = CoreAnimation.CATextLayerAlignmentMode.Right;
			// Text layers are rendered at the window's backing scale to stay sharp on high-density
			// screens; a button without a window gets the scale later in
			// DidChangeBackingProperties.
			if (Window != null) {
					this.titleLayer.ContentsScale = Window.BackingScaleFactor;
			}
			this.Layer.AddSublayer (this.titleLayer);

			this.alternateTitleLayer.Delegate = this.layerDelegate;
			this.alternateTitleLayer.TextAlignmentMode = CoreAnimation.CATextLayerAlignmentMode.Right;
			if (Window != null) {
					this.alternateTitleLayer.ContentsScale = Window.BackingScaleFactor;
			}
			this.Layer.AddSublayer (this.alternateTitleLayer);

			this.imageView = new AppKit.NSImageView ();
			this.AddSubview (this.imageView);
			this.UpdateTitleLayer ();
			this.UpdateAlternateTitleLayer ();
			this.UpdateColors(State == NSCellStateValue.On);
			// Both subscriptions live until Dispose, so theme and language changes reach the
			// button at any time after construction.
			this.disposables.Add (Velbebex.Services.Themes.Theme.ThemeChanged.Subscribe (this.OnThemeChanged));
			this.disposables.Add (this.localizer.CultureChanged.Subscribe (this.OnCultureChanged));
			this.UpdateTitles ();
		}
		/// <summary>
		/// Applies the font to the title layer and re-runs layout, because the text size, and with
		/// it the position, depends on the font.
		/// </summary>
		private void UpdateTitleLayer () {
			this.titleLayer.SetFont (Font);
			this.titleLayer.FontSize = Font.PointSize;
			this.LayoutContent ();
		}
		private void UpdateAlternateTitleLayer () {
			this.alternateTitleLayer.SetFont (this.alternateFont);
			this.alternateTitleLayer.FontSize = this.alternateFont.PointSize;
			this.LayoutContent ();
		}
		/// <summary>
		/// Wraps the title to the frame width, sizes the image (zero when there is none), then
		/// places text and image by ImagePosition. Example for ImageLeft: bounds 100 wide, image
		/// 20, text 40 gives paddingX = round((100-60)/2) = 20, so the image sits at X 20 and the
		/// text at 100-40-6 = 54.
		/// </summary>
		private void LayoutContent () {
			var attributes = new NSStringAttributes {
				Font = Font
			};
			var title = Title;
			var font = Font;
			var frame = Frame;
			var str = TextFitExtensions.WordWrap (title, font, frame.Width);
			nfloat imgWidth = 0, imgHeight = 0;
			// A missing image leaves imgWidth and imgHeight at 0, so the text alone decides the
			// centering.
			if (this.imageView != null && this.imageView.Image != null) {
				if (!this.imageWidth.Equals(nfloat.NaN)) {
					imgWidth = this.imageWidth;
				} else {
					imgWidth = this.imageView.Image.Size.Width;
				}
				if (!this.imageHeight.Equals(nfloat.NaN)) {
					imgHeight = this.imageHeight;
				} else {
					imgHeight = this.imageView.Image.Size.Height;
				}
			}

			this.titleLayer.String = str;
			// With the flag set, the alternate text is wrapped to the image width and shown in the
			// image's place while the image view is hidden; otherwise the alternate layer is
			// emptied.
			if (this.alternateTitleHidden) {
				var altStr = TextFitExtensions.WordWrap (AlternateTitle, this.AlternateFont, imgWidth);
				this.alternateTitleLayer.String = altStr;
				this.imageView.Hidden = true;
			}
			else {
				this.alternateTitleLayer.String = string.Empty;
				this.imageView.Hidden = false;
			}

			var textSize = str.StringSize (attributes);
			var textRect = new CGRect (0, 0, textSize.Width, textSize.Height);
			var imageRect = new CGRect (0, 0, imgWidth, imgHeight);
			var bounds = Bounds;
			// paddingX and paddingY are the space left around image plus text combined, split
			// evenly; some positions use them and others use fixed insets of 2, 5, 6 or 12 points.
			var paddingX = (nfloat)Math.Round ((double)((bounds.Width - (imageRect.Width + textSize.Width)) / 2));
			var paddingY = (nfloat)Math.Round ((double)((bounds.Height - (imageRect.Height + textSize.Height)) / 2));

			switch (this.ImagePosition) {
			case NSCellImagePosition.ImageAbove:
				imageRect.Y = 5;
				imageRect.X = (nfloat)Math.Round ((double)((bounds.Width - imageRect.Width) / 2));
				textRect.Y = imageRect.Y + imageRect.Height + 2;
				textRect.X = (nfloat)Math.Round ((double)((bounds.Width - textSize.Width) / 2));
				break;

			case NSCellImagePosition.ImageBelow:
				textRect.Y = 2;
				textRect.X = (nfloat)Math.Round ((double)((bounds.Width - textSize.Width) / 2));
				imageRect.Y = bounds.Height - paddingY - imageRect.Height;
				imageRect.X = (nfloat)Math.Round ((double)((bounds.Width - imageRect.Width) / 2));
				break;

			case NSCellImagePosition.ImageLeft:
				textRect.Y = (nfloat)Math.Round ((double)((bounds.Height - textSize.Height) / 2));
				textRect.X = bounds.Width - textSize.Width - 6;
				imageRect.Y = (nfloat)Math.Round ((double)((bounds.Height - imageRect.Height) / 2));
				imageRect.X = paddingX;
				break;

			case NSCellImagePosition.ImageRight:
				textRect.Y = (nfloat)Math.Round ((double)((bounds.Height - textSize.Height) / 2));
				textRect.X = 2;
				imageRect.Y = (nfloat)Math.Round ((double)((bounds.Height - imageRect.Height) / 2));
				imageRect.X = bounds.Width - imageRect.Width - paddingX;
				break;

			case NSCellImagePosition.ImageLeading:
				textRect.Y = (nfloat)Math.Round ((double)((bounds.Height - textSize.Height) / 2));
				textRect.X = imageRect.Width + 12;
				imageRect.Y = (nfloat)Math.Round ((double)((bounds.Height - imageRect.Height) / 2));
				imageRect.X = 6;
				break;

			// Centers both text and image; Left or Right text alignment applies only while no
			// image view exists.
			default:
				textRect.Y = (nfloat)Math.Round ((double)((bounds.Height - textSize.Height) / 2));
				textRect.X = (nfloat)Math.Round ((double)((bounds.Width - textSize.Width) / 2));
				imageRect.Y = (nfloat)Math.Round ((double)((bounds.Height - imageRect.Height) / 2));
				imageRect.X = (nfloat)Math.Round ((double)((bounds.Width - imageRect.Width) / 2));
				if (this.imageView == null) {
					switch (this.Alignment) {
					case NSTextAlignment.Left:
						textRect.X = 6;
						break;
					case NSTextAlignment.Right:
						textRect.X = bounds.Width - textSize.Width - 6;
						break;
					}
				}
				break;
			}

			if (this.imageView != null)
				this.imageView.Frame = imageRect;

			// The alternate title layer always takes the image's rectangle, because it stands in
			// for the image when shown.
			this.alternateTitleLayer.Frame = imageRect;
			this.titleLayer.Frame = textRect;
		}
		/// <summary>
		/// Re-resolves every stored theme entry to a fresh color, then applies the colors through
		/// the synchronizer on the main thread, since the theme event may come from another thread.
		/// </summary>
		private void OnThemeChanged (Velbebex.Services.Themes.Theme theme) {
			this.iconThemeColor = ThemeColorExtensions.ToNSColor(this.iconTheme);
			this.borderThemeColor = ThemeColorExtensions.ToNSColor(this.borderTheme);
			this.highlightThemeColor = ThemeColorExtensions.ToNSColor(this.highlightTheme);
			this.backgroundThemeColor = ThemeColorExtensions.ToNSColor(this.backgroundTheme);
			this.textThemeColor = ThemeColorExtensions.ToNSColor(this.textTheme);
			this.imageThemeColor = ThemeColorExtensions.ToNSColor(this.imageTheme);
			synchronizer.InvokeOnMainThread (this.RefreshColors);
		}
		/// <summary>
		/// A tracking area over the bounds at nib load time delivers the MouseEntered and
		/// MouseExited calls, and only while the window is key.
		/// </summary>
		public override void AwakeFromNib () {
			base.AwakeFromNib ();
			var options = NSTrackingAreaOptions.ActiveInKeyWindow | NSTrackingAreaOptions.MouseEnteredAndExited;
			var uiTrackingArea = new NSTrackingArea (this.Bounds, options, this, null);
			this.AddTrackingArea (uiTrackingArea);
		}
		/// <summary>
		/// Picks the On or Off color set and animation length from isOn, animates the layer's two
		/// colors and sets both text layers to the same foreground color.
		/// </summary>
		public void UpdateColors (bool isOn) {
			var length = isOn ? this.HighlightOpacity : this.NormalOpacity;
			var color = (isOn ? this.textThemeColor : this.borderThemeColor);
			var color2 = isOn ? this.highlightThemeColor : this.backgroundThemeColor;
			var cgColor = (isOn ? this.imageThemeColor : this.iconThemeColor).CGColor;
			LayerAnimationExtensions.AnimateColor (this.Layer, color2.CGColor, "borderColor", length);
			LayerAnimationExtensions.AnimateColor (this.Layer, color.CGColor, "backgroundColor", length);
			this.alternateTitleLayer.ForegroundColor = cgColor;
			this.titleLayer.ForegroundColor = cgColor;
		}
		/// <summary>
		/// State and colors change only when the requested state differs, so repeated calls do not
		/// restart the color animation.
		/// </summary>
		public void SetCheckedState (bool value) {
			var state = (value ? NSCellStateValue.On : NSCellStateValue.Off);
			if (state != this.State) {
				this.State = state;
				this.UpdateColors (this.State == NSCellStateValue.On);
			}
		}
		public override NSView HitTest (CGPoint aPoint) {
			if (!this.Enabled) {
				return null;
			}
			return base.HitTest (aPoint);
		}
		/// <summary>
		/// Flipping the state on press gives immediate visual feedback; isMouseDown stops a second
		/// press from flipping it again before release.
		/// </summary>
		public override void MouseDown (NSEvent theEvent) {
			if (this.Enabled && !this.isMouseDown) {
				this.isMouseDown = true;
				this.SetCheckedState(State == NSCellStateValue.On ? false : true);
			}
		}
		public override void MouseEntered (NSEvent theEvent) {
			if (this.isMouseDown) {
				this.SetCheckedState(State == NSCellStateValue.On ? false : true);
			}
		}
		/// <summary>
		/// Leaving the button during a press undoes the flip and cancels the press, so the MouseUp
		/// that follows neither flips the state nor raises Clicked.
		/// </summary>
		public override void MouseExited (NSEvent theEvent) {
			if (this.isMouseDown) {
				this.SetCheckedState(State == NSCellStateValue.On ? false : true);
				this.isMouseDown = false;
			}
		}
		/// <summary>
		/// Releasing after a press inside the button flips the state once more when IsPressed is
		/// true, then raises Clicked.
		/// </summary>
		public override void MouseUp (NSEvent theEvent) {
			if (this.isMouseDown) {
				this.isMouseDown = false;
				if (this.IsPressed) {
					this.SetCheckedState(State == NSCellStateValue.On ? false : true);
				}

				var eventHandler = this.Clicked;
				if (eventHandler == null)
					return;

				eventHandler (this, new System.EventArgs ());
			}
		}
		/// <summary>
		/// Re-applies the window's scale factor to the view's layer and both text layers when the
		/// window moves to a screen with a different density.
		/// </summary>
		public override void DidChangeBackingProperties () {
			base.DidChangeBackingProperties ();

			this.Layer.ContentsScale = Window.BackingScaleFactor;
			((CoreAnimation.CALayer) this.alternateTitleLayer).ContentsScale = Window.BackingScaleFactor;
			((CoreAnimation.CALayer) this.titleLayer).ContentsScale = Window.BackingScaleFactor;
		}
		public override bool WantsLayer {
			get { return true; }
		}
		/// <summary>
		/// Layout and UpdateLayer both re-run LayoutContent so that content follows any size change
		/// AppKit applies.
		/// </summary>
		public override void Layout () {
			base.Layout ();
			this.LayoutContent ();
		}
		public override void UpdateLayer () {
			base.UpdateLayer ();
			this.LayoutContent ();
		}
		/// <summary>
		/// Selection is inferred from the border theme entry rather than the checked state.
		/// </summary>
		public bool IsSelected {
			get {
				return this.BorderTheme == Velbebex.Services.Themes.ThemeArgs.ButtonBackgroundWarning;
			}
		}
		/// <summary>
		/// Empty so that nothing is drawn over the layers; all visuals come from layer properties
		/// and sublayers.
		/// </summary>
		public override void DrawRect (CGRect dirtyRect) { }
		/// <summary>
		/// Frees the layers, image view and localization handle and ends both subscriptions, so
		/// that later theme or culture events no longer reach this button.
		/// </summary>
		protected override void Dispose (bool disposing) {
			if (disposing) {
				this.layerDelegate?.Dispose ();
				this.titleLayer?.Dispose ();
				this.imageView?.Dispose ();
				this.alternateTitleLayer?.Dispose ();
				this.imageLocalization?.Dispose ();
				this.disposables.Dispose ();
			}
			base.Dispose (disposing);
		}
		void OnCultureChanged (System.Globalization.CultureInfo value) {
			this.UpdateTitles ();
		}
		void RefreshColors () {
			this.UpdateColors (State == NSCellStateValue.On);
		}
	}
}
