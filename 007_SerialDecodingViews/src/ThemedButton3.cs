/*
 * A layer-backed AppKit button that draws its title in its own text layer and its icon in a child
 * view, rather than through NSButton's own title drawing. Each colour role (border, background and
 * text, in normal, highlighted, disabled and bordered variants) is held twice: as ThemeArgs and as
 * a converted CGColor. Property setters replace the CGColor and call UpdateColors, and a
 * theme-change subscription rebuilds every themed CGColor and reapplies them on the main thread.
 * UpdateLayout fits the title to the frame, measures it and places the text layer and icon by
 * ImagePosition. Mouse handlers flip State through ApplyState, which raises StateChanged, and a
 * completed press raises Clicked.
 */
namespace SerialDecodingViews {
	using System;
	using Velbebex.MVVM.IoC;
	using Velbebex.MVVM.Interfaces;
	using Velbebex.Services.Themes;
	using Velbebex.Common.Types.Drawing;
	using AppKit;
	using CoreAnimation;
	using CoreGraphics;

	// ReSharper disable once ArrangeTypeModifiers
	public class ThemedButton3 : NSButton, IButtonControl {

		/// <summary>
		/// Initialize makes this the delegate of both the button's layer and the text layer, and
		/// Dispose releases it.
		/// </summary>
		readonly CALayerDelegate _layerDelegate = new CALayerDelegate();
		/// <summary>
		/// Handle returned by the Theme.ThemeChanged subscription; disposing it in Dispose stops
		/// the theme callbacks.
		/// </summary>
		System.IDisposable m_themeDisposal;
		/// <summary>
		/// Resolved once in the constructor and used only to run UpdateColors on the main thread
		/// after a theme change.
		/// </summary>
		readonly ISynchronizer _synchronizer;
		/// <summary>
		/// Draws the title. Initialize empties base.Title, so this layer is the only place the text
		/// appears.
		/// </summary>
		readonly CATextLayer _textLayer = new CATextLayer();
		/// <summary>
		/// Set to a non-null value by the constructor, because a null argument is replaced with an
		/// empty CachedIconImage.
		/// </summary>
		readonly ThemedIconBase _imageView;
		/// <summary>
		/// True from a MouseDown on an enabled button until the next MouseUp or MouseExited; the
		/// mouse handlers flip State only while it is set.
		/// </summary>
		bool _isMouseInside;
		/// <summary>
		/// Reported as IntrinsicContentSize. Each UpdateLayout replaces it with the measured text
		/// size, which leaves out the image.
		/// </summary>
		CGSize _intrinsicSize;

		/// <summary>
		/// Each role pairs a CGColor, which UpdateColors applies, with the ThemeArgs it came from.
		/// The args outlive a theme change, and ThemeManagerOnThemeChanged rebuilds the CGColors
		/// from them.
		/// </summary>
		CGColor _borderColourCG;
		ThemeArgs _borderColourArgs;
		CGColor _highlightedBorderColourCG;
		ThemeArgs _highlightedBorderColourArgs;
		CGColor _disabledBorderColourCG;
		ThemeArgs _disabledBorderColourArgs;
		/// <summary>
		/// Has no ThemeArgs twin: it is set only through FocusColor, and a theme change does not
		/// rebuild it.
		/// </summary>
		CGColor _focusColourCG;
		CGColor _backgroundColourCG;
		ThemeArgs _backgroundColourArgs;
		CGColor _highlightedBackgroundColourCG;
		ThemeArgs _highlightedBackgroundColourArgs;
		CGColor _disabledBackgroundColourCG;
		ThemeArgs _disabledBackgroundColourArgs;
		CGColor _borderedBackgroundColourCG;
		ThemeArgs _borderedBackgroundColourArgs;
		/// <summary>
		/// Set only through OverlayColor. When non-null it replaces the normal and bordered text
		/// colours.
		/// </summary>
		CGColor _overlayTextColourCG;
		CGColor _textColourCG;
		ThemeArgs _textColourArgs;
		CGColor _highlightedTextColourCG;
		ThemeArgs _highlightedTextColourArgs;
		CGColor _disabledTextColourCG;
		ThemeArgs _disabledTextColourArgs;
		CGColor _borderedTextColourCG;
		ThemeArgs _borderedTextColourArgs;

		/// <summary>
		/// UpdateColors picks the disabled state when not enabled, the highlighted state when On,
		/// and otherwise the normal state.
		/// </summary>
		ThemedIconState _enabledIconState;
		ThemedIconState _highlightedIconState;
		ThemedIconState _disabledIconState;

		/// <summary>
		/// Backs IconHighlighted only and is passed to the icon view; it does not affect the layer
		/// border.
		/// </summary>
		bool _hasBorder;
		string _title;
		NSFont _font;
		string _imagePath;
		/// <summary>
		/// NaN in a dimension means no explicit size, so UpdateLayout uses the image's pixel size
		/// divided by the backing scale.
		/// </summary>
		CGSize _imageSize;
		/// <summary>
		/// Selects the bordered colours, makes Spacing the layer border width, and lets DrawRect
		/// stroke an outline.
		/// </summary>
		bool _bordered;
		/// <summary>
		/// Layer border width used when not bordered. The constructor sets 0, and Initialize, which
		/// runs later, sets 1.
		/// </summary>
		nfloat _enabledBorderWidth;

		/// <summary>
		/// Passes null so the other constructor supplies an empty CachedIconImage as the icon view.
		/// </summary>
		public ThemedButton3() : this( null ) { /* do nothing */ }

		/// <summary>
		/// Initializes a new instance of the <see cref="ThemedButton3"/> class.
		/// </summary>
		public ThemedButton3( ThemedIconBase cal ) {
			// Assigned before Initialize subscribes to theme changes, because the theme handler
			// calls into it.
			_synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>( "VelbebexIoC.DefaultInstanceName" );

			// Holds only until the first UpdateLayout replaces it with the measured text size.
			_intrinsicSize = new CGSize( ConstantTable.c( 12 ), ConstantTable.c( 12 ) );

			// Every CGColor is converted from the same table entry as the args stored beside it,
			// so each pair starts out matching. Normal and highlighted border share one entry, so
			// pressing does not change the border colour until HighlightedBorderTheme is set.
			_borderColourCG = ThemeColorExtensions.ToCGColor( (ThemeArgs) ConstantTable.a( 19 ) );
			_borderColourArgs = (ThemeArgs) ConstantTable.a( 19 );
			_highlightedBorderColourCG = ThemeColorExtensions.ToCGColor( (ThemeArgs) ConstantTable.a( 19 ) );
			_highlightedBorderColourArgs = (ThemeArgs) ConstantTable.a( 19 );
			_disabledBorderColourCG = ThemeColorExtensions.ToCGColor( (ThemeArgs) ConstantTable.a( 22 ) );
			_disabledBorderColourArgs = (ThemeArgs) ConstantTable.a( 22 );

			_backgroundColourCG = ThemeColorExtensions.ToCGColor( (ThemeArgs) ConstantTable.a( 20 ) );
			_backgroundColourArgs = (ThemeArgs) ConstantTable.a( 20 );
			_highlightedBackgroundColourCG = ThemeColorExtensions.ToCGColor( (ThemeArgs) ConstantTable.a( 26 ) );
			_highlightedBackgroundColourArgs = (ThemeArgs) ConstantTable.a( 26 );
			_disabledBackgroundColourCG = ThemeColorExtensions.ToCGColor( (ThemeArgs) ConstantTable.a( 23 ) );
			_disabledBackgroundColourArgs = (ThemeArgs) ConstantTable.a( 23 );
			_borderedBackgroundColourCG = ThemeColorExtensions.ToCGColor( (ThemeArgs) ConstantTable.a( 28 ) );
			_borderedBackgroundColourArgs = (ThemeArgs) ConstantTable.a( 28 );

			_textColourCG = ThemeColorExtensions.ToCGColor( (ThemeArgs) ConstantTable.a( 18 ) );
			_textColourArgs = (ThemeArgs) ConstantTable.a( 18 );
			_highlightedTextColourCG = ThemeColorExtensions.ToCGColor( (ThemeArgs) ConstantTable.a( 5 ) );
			_highlightedTextColourArgs = (ThemeArgs) ConstantTable.a( 5 );
			_disabledTextColourCG = ThemeColorExtensions.ToCGColor( (ThemeArgs) ConstantTable.a( 21 ) );
			_disabledTextColourArgs = (ThemeArgs) ConstantTable.a( 21 );
			_borderedTextColourCG = ThemeColorExtensions.ToCGColor( (ThemeArgs) ConstantTable.a( 27 ) );
			_borderedTextColourArgs = (ThemeArgs) ConstantTable.a( 27 );

			_enabledIconState = ThemedIconState.Normal;
			_highlightedIconState = ThemedIconState.Highlighted;
			_disabledIconState = ThemedIconState.Disabled;

			// UpdateLayout returns early only for a null Title, so this default text takes part in
			// the first layout.
			_title = "Button";
			// NaN in both dimensions marks "no explicit size" for UpdateLayout.
			_imageSize = new CGSize( nfloat.NaN, nfloat.NaN );
			_enabledBorderWidth = 0;

			// With IsMomentary, MouseUp flips State back, so the button acts as a push button
			// rather than a toggle.
			IsMomentary = true;
			TextPadding = ConstantTable.c( 7 );
			NormalDuration = ConstantTable.d( 2 );

			// Substitutes an empty icon when none is passed, so _imageView is non-null for the
			// object's whole life.
			var _cal = cal;
			if( cal == null ) {
				_cal = new CachedIconImage( "", 0, 0 );
			}
			_imageView = _cal;

			// Runs after every colour field is set, because Initialize calls UpdateColors, which
			// reads them.
			Initialize();
		}

		/// <summary>
		/// Raised by RaiseClicked and by a MouseUp that ends a tracked press.
		/// </summary>
		public event EventHandler Clicked;

		/// <summary>
		/// Fires Clicked from code without changing State. It does nothing while the button is
		/// disabled.
		/// </summary>
		public void RaiseClicked() {
			if ( !Enabled )
				return;

			Clicked?.Invoke( this, new EventArgs() );
		}

		/// <summary>
		/// Raised only by ApplyState, and only when the state really changes.
		/// </summary>
		public event EventHandler<NSCellStateValue> StateChanged;

		/// <summary>
		/// UpdateLayout reads this only to add the vertical centre offset; it does not turn a layer
		/// shadow on.
		/// </summary>
		public bool ShadowsEnabled { get; set; }

		public bool IsMomentary { get; set; }

		/// <summary>
		/// Recolours at once so the disabled or enabled palette shows without waiting for a state
		/// change.
		/// </summary>
		public override bool Enabled {
			get => base.Enabled;
			set {
				base.Enabled = value;
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		/// <summary>
		/// Used as the layer border width when Bordered and as the inset of the outline in
		/// DrawHighlightRect.
		/// </summary>
		public int Spacing { get; set; }

		/// <summary>
		/// The equality guard skips needless recolouring. NeedsDisplay makes DrawRect run again to
		/// draw or drop the outline.
		/// </summary>
		public bool Bordered {
			get => _bordered;
			set {
				if ( _bordered == value )
					return;

				_bordered = value;

				UpdateColors( State == NSCellStateValue.On );

				NeedsDisplay = true;
			}
		}

		public override CGSize IntrinsicContentSize => _intrinsicSize;

		/// <summary>
		/// When set, UpdateLayout truncates the title with an ellipsis, and the fitter may swap in
		/// a smaller font through its ref argument.
		/// </summary>
		public bool IsCompact { get; set; }

		/// <summary>
		/// Fits within the frame width and availableHeight. availableHeight is zero unless the
		/// image is above or below the text.
		/// </summary>
		public bool ConstrainsWidth { get; set; }

		/// <summary>
		/// Passed only to TruncateWithEllipsis in the compact path.
		/// </summary>
		public float TextPadding { get; set; }

		public bool TruncatesTail { get; set; }

		/// <summary>
		/// The constructor never sets this, so it stays 0 until assigned; UpdateColors uses it as
		/// the animation time while the button is On.
		/// </summary>
		public double PressedDuration { get; set; }

		public double NormalDuration { get; set; }

		/// <summary>
		/// The shadow properties write straight to the layer. Initialize sets a clear shadow
		/// colour, so these show nothing until Layer.ShadowColor is changed.
		/// </summary>
		public nfloat ShadowBlur {
			get => Layer.ShadowRadius;
			set => Layer.ShadowRadius = value;
		}

		public float ShadowAlpha {
			get => Layer.ShadowOpacity;
			set => Layer.ShadowOpacity = value;
		}

		/// <summary>
		/// DrawHighlightRect also uses this as the corner radius of the outline.
		/// </summary>
		public nfloat RoundedCornerRadius {
			get => Layer.CornerRadius;
			set => Layer.CornerRadius = value;
		}

		/// <summary>
		/// Only stores the width. It is applied at the next UpdateColors, and only while Bordered
		/// is off.
		/// </summary>
		public nfloat BorderWidth {
			get => _enabledBorderWidth;
			set => _enabledBorderWidth = value;
		}

		/// <summary>
		/// The ThemeArgs setters share one pattern: skip equal values, store the args, dispose the
		/// old CGColor, convert the new args, then recolour for the current state.
		/// </summary>
		public ThemeArgs BorderTheme {
			get => _borderColourArgs;
			set {
				if ( _borderColourArgs == value )
					return;

				_borderColourArgs = value;
				_borderColourCG?.Dispose();
				_borderColourCG = ThemeColorExtensions.ToCGColor( value );
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		public ThemeArgs HighlightedBorderTheme {
			get => _highlightedBorderColourArgs;
			set {
				if ( _highlightedBorderColourArgs == value )
					return;

				_highlightedBorderColourArgs = value;
				_highlightedBorderColourCG.Dispose();
				_highlightedBorderColourCG = ThemeColorExtensions.ToCGColor( value );
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		public ThemeArgs DisabledBorderTheme {
			get => _disabledBorderColourArgs;
			set {
				if ( _disabledBorderColourArgs == value )
					return;

				_disabledBorderColourArgs = value;
				_disabledBorderColourCG.Dispose();
				_disabledBorderColourCG = ThemeColorExtensions.ToCGColor( value );
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		public ThemeArgs BackgroundTheme {
			get => _backgroundColourArgs;
			set {
				if ( _backgroundColourArgs == value )
					return;

				_backgroundColourArgs = value;
				_backgroundColourCG.Dispose();
				_backgroundColourCG = ThemeColorExtensions.ToCGColor( value );
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		/// <summary>
		/// Sets the background colour used when not highlighted, in place of the themed one.
		/// Does not call <see cref="ThemeArgs"/> conversion
		/// </summary>
		public CGColor FocusColor {
			// Write-only. The button disposes the previous colour when it is replaced and the
			// current one in Dispose. Setting null returns to the themed background.
			set {
				if ( _focusColourCG == value )
					return;
				_focusColourCG?.Dispose();
				_focusColourCG = value;
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		public ThemeArgs HighlightedBackgroundTheme {
			get => _highlightedBackgroundColourArgs;
			set {
				if ( _highlightedBackgroundColourArgs == value )
					return;

				_highlightedBackgroundColourArgs = value;
				_highlightedBackgroundColourCG.Dispose();
				_highlightedBackgroundColourCG = ThemeColorExtensions.ToCGColor( value );
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		public ThemeArgs DisabledBackgroundTheme {
			get => _disabledBackgroundColourArgs;
			set {
				if ( _disabledBackgroundColourArgs == value )
					return;

				_disabledBackgroundColourArgs = value;
				_disabledBackgroundColourCG.Dispose();
				_disabledBackgroundColourCG = ThemeColorExtensions.ToCGColor( value );
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		public ThemeArgs BorderedBackgroundTheme {
			get => _borderedBackgroundColourArgs;
			set {
				if ( _borderedBackgroundColourArgs == value )
					return;

				_borderedBackgroundColourArgs = value;
				_borderedBackgroundColourCG.Dispose();
				_borderedBackgroundColourCG = ThemeColorExtensions.ToCGColor( value );
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		/// <summary>
		/// Delegates to the icon view. There is no equality guard, so every assignment recolours.
		/// </summary>
		public Color? Tint {
			get => _imageView.Tint;
			set {
				_imageView.Tint = value;
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		public ThemeArgs TextTheme {
			get => _textColourArgs;
			set {
				if ( _textColourArgs == value )
					return;

				_textColourArgs = value;
				_textColourCG.Dispose();
				_textColourCG = ThemeColorExtensions.ToCGColor( value );
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		/// <summary>
		/// Setting null restores the themed text colours; the disabled and highlighted text colours
		/// still take priority over this one.
		/// </summary>
		public CGColor OverlayColor {
			get => _overlayTextColourCG;
			set {
				if ( _overlayTextColourCG == value )
					return;
				_overlayTextColourCG = value;
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		public ThemeArgs HighlightedTextTheme {
			get => _highlightedTextColourArgs;
			set {
				if ( _highlightedTextColourArgs == value )
					return;

				_highlightedTextColourArgs = value;
				_highlightedTextColourCG.Dispose();
				_highlightedTextColourCG = ThemeColorExtensions.ToCGColor( value );
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		public ThemeArgs DisabledTextTheme {
			get => _disabledTextColourArgs;
			set {
				if ( _disabledTextColourArgs == value )
					return;

				_disabledTextColourArgs = value;
				_disabledTextColourCG.Dispose();
				_disabledTextColourCG = ThemeColorExtensions.ToCGColor( value );
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		public ThemeArgs BorderedTextTheme {
			get => _borderedTextColourArgs;
			set {
				if ( _borderedTextColourArgs == value )
					return;

				_borderedTextColourArgs = value;
				_borderedTextColourCG.Dispose();
				_borderedTextColourCG = ThemeColorExtensions.ToCGColor( value );
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		/// <summary>
		/// The icon state setters have no guard; UpdateColors applies whichever state matches the
		/// button's current state.
		/// </summary>
		public ThemedIconState NormalIconState {
			get => _enabledIconState;
			set {
				_enabledIconState = value;
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		public ThemedIconState HighlightedIconState {
			get => _highlightedIconState;
			set {
				_highlightedIconState = value;
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		public ThemedIconState DisabledIconState {
			get => _disabledIconState;
			set {
				_disabledIconState = value;
				UpdateColors( State == NSCellStateValue.On );
			}
		}

		/// <summary>
		/// Sets the icon view's Highlighted flag directly, separate from the IconState that
		/// UpdateColors assigns.
		/// </summary>
		public bool IconHighlighted {
			get => _hasBorder;
			set {
				_hasBorder = value;
				_imageView.Highlighted = _hasBorder;
			}
		}

		/// <summary>
		/// Kept in a field rather than in base.Title, which Initialize empties, so NSButton draws
		/// no text of its own.
		/// </summary>
		public override string Title {
			get => _title;
			set {
				_title = value;
				SetTitleNeedsLayout();
			}
		}

		/// <summary>
		/// Stored locally; SetTitleNeedsLayout pushes it to the text layer unless it is null.
		/// </summary>
		public override NSFont Font {
			get => _font;
			set {
				_font = value;
				SetTitleNeedsLayout();
			}
		}

		/// <summary>
		/// Relayouts on every frame change, because the text fitting depends on the width.
		/// </summary>
		public override CGRect Frame {
			get => base.Frame;
			set {
				base.Frame = value;
				UpdateLayout();
			}
		}

		/// <summary>
		/// Forwards the name to the icon view only when it changes, but relayouts on every
		/// assignment.
		/// </summary>
		public string IconName {
			get => _imagePath;
			set {
				if ( _imagePath != value ) {
					_imagePath = value;
					_imageView.IconName = _imagePath;
				}

				UpdateLayout();
			}
		}

		/// <summary>
		/// Size of image vertically and horizontally, if not default to compile sized image dimensions.
		/// </summary>
		/// <value>The image size.</value>
		public CoreGraphics.CGSize ImageSize {
			get => _imageSize;
			set {
				// NaN never equals NaN, so assigning a NaN size when the size is already NaN still
				// falls through and relayouts.
				if ( _imageSize.Width == value.Width && _imageSize.Height == value.Height )
					return;

				_imageSize = value;
				UpdateLayout();
			}
		}

		/// <summary>
		/// Sets up the layers, subscribes to theme changes, applies the first colours and adds the
		/// icon view. It reads fields the constructor must already have set.
		/// </summary>
		void Initialize() {
			_font = AppFonts.SystemFontMedium;

			Layer.BorderWidth = 1; //UpdateColors will override this
			_enabledBorderWidth = 1;
			Layer.Delegate = _layerDelegate;
			this.Layer.MasksToBounds = false; //show shadow outside bounds
			// The text layer's frame is later set to the measured text size, so this alignment
			// matters only when the text wraps onto lines of different widths.
			_textLayer.TextAlignmentMode = CATextLayerAlignmentMode.Right;
			_textLayer.Delegate = _layerDelegate;
			Layer.BorderColor = NSColor.DarkGray.CGColor;
			Layer.CornerRadius = (nfloat) IndicatorStyle.CornerRadiusLarge;
			Layer.ShadowOffset = CGSize.Empty;
			// The window is usually null during construction; DidChangeBackingProperties sets the
			// scale once a window exists.
			if ( Window != null )
				((CALayer) _textLayer).ContentsScale = Window.BackingScaleFactor;
			Layer.AddSublayer( _textLayer );

			WantsLayer = true;

			// Keeps NSButton's own title empty so that only the text layer draws text.
			base.Title = "";
			Layer.ShadowColor = NSColor.Clear.CGColor; //default no shadow

			SetTitleNeedsLayout();
			// The subscription handle is kept so that Dispose can end the callbacks.
			m_themeDisposal = Theme.ThemeChanged.Subscribe( ThemeManagerOnThemeChanged );
			// The first colour pass; it also sets Layer.BorderWidth, replacing the value set
			// above.
			UpdateColors( State == NSCellStateValue.On );
			// Added last; its frame is assigned by UpdateLayout.
			this.AddSubview( _imageView );
		}

		/// <summary>
		/// Pushes the current font into the text layer, then re-fits and re-places the text.
		/// </summary>
		void SetTitleNeedsLayout() {
			if ( Font != null ) {
				_textLayer.SetFont( Font );
				_textLayer.FontSize = Font.PointSize;
			}

			UpdateLayout();
		}

		/// <summary>
		/// Picks a fitting strategy for the title, measures the result, updates the intrinsic size,
		/// then places the text layer and the icon according to ImagePosition.
		/// </summary>
		void UpdateLayout() {
			if ( Title == null )
				return;

			// A struct, passed by ref to GetVerticalCentreOffset so that the helper reads the
			// values filled in here.
			var metrics = new LayoutMetrics();
			metrics.IsImageAboveOrBelow = ImagePosition == NSCellImagePosition.ImageBelow
				|| ImagePosition == NSCellImagePosition.ImageAbove;
			metrics.IsImageBeside = ImagePosition == NSCellImagePosition.ImageLeft
				|| ImagePosition == NSCellImagePosition.ImageRight
				|| ImagePosition == NSCellImagePosition.ImageLeading
				|| ImagePosition == NSCellImagePosition.ImageTrailing;
			nfloat imageWidth = 0;
			nfloat imageHeight = 0;
			metrics.availableHeight = 0;
			var frameWidth = Frame.Width;
			// A local copy, because the compact path may replace it with a smaller font through
			// the ref argument; the other paths keep Font.
			var font = Font;

			// Without an explicit ImageSize, the pixel size is divided by the backing scale.
			// Example: a 48 px image at scale 2 lays out as 24 points. With no window the divisor
			// is 1.
			if ( _imageView?.Image != null ) {
				if ( !nfloat.IsNaN( _imageSize.Width ) && !nfloat.IsInfinity( _imageSize.Width ) )
					imageWidth = _imageSize.Width;
				else
					imageWidth = (nfloat) _imageView.Image.Width/( Window?.BackingScaleFactor ?? (nfloat) 1 );

				if ( !nfloat.IsNaN( _imageSize.Height ) && !nfloat.IsInfinity( _imageSize.Height ) )
					imageHeight = _imageSize.Height;
				else
					imageHeight = (nfloat) _imageView.Image.Height/( Window?.BackingScaleFactor ?? (nfloat) 1 );
			}

			// Nonzero only for an image above or below: the bounds height minus the image height
			// minus a fixed margin.
			if ( metrics.IsImageAboveOrBelow )
				metrics.availableHeight = Bounds.Height - imageHeight - ConstantTable.a( 12 );

			string text;
			// The compact width depends on layout. Left or right alignment subtracts a fixed
			// amount, an image beside the text subtracts the image width, and otherwise the full
			// frame width is used.
			if ( IsCompact ) {
				if ( Alignment == NSTextAlignment.Left || Alignment == NSTextAlignment.Right )
					text = TextFitExtensions.TruncateWithEllipsis( Title, ref font, Frame.Width - (nfloat) ConstantTable.c( 51 ),
						Frame.Height, TextPadding, TruncatesTail, LineBreakMode );
				else if ( metrics.IsImageBeside )
					text = TextFitExtensions.TruncateWithEllipsis( Title, ref font, Frame.Width - imageWidth,
						Frame.Height, TextPadding, TruncatesTail, LineBreakMode );
				else
					text = TextFitExtensions.TruncateWithEllipsis( Title, ref font, Frame.Width,
						Frame.Height, TextPadding, TruncatesTail, LineBreakMode );

				// Applies the possibly smaller font, so the drawn text matches the size measured
				// below.
				_textLayer.SetFont( font );
				_textLayer.FontSize = font.PointSize;
			} else if ( ConstrainsWidth ) {
				text = TextFitExtensions.FitToWidth( Title, Font, frameWidth, metrics.availableHeight, LineBreakMode );
			} else {
				// Wraps words to the frame width with no height limit.
				text = TextFitExtensions.WordWrap( Title, Font, frameWidth );
			}

			// Measures with the local font, so compact text is measured at its reduced size.
			var attributes = new NSStringAttributes { Font = font };
			var textSize = NSStringDrawing.StringSize( text, attributes );
			metrics.textFrame = new CGRect( 0, 0, textSize.Width, textSize.Height );
			var imageFrame = new CGRect( 0, 0, imageWidth, imageHeight );
			// The leftover width or height is divided by a table value and rounded. Example:
			// bounds width 100, image 20 and text 60 leave 20 before the division.
			var horizontalGap = (nfloat) Math.Round( (double) ( ( Bounds.Width - ( imageFrame.Width + textSize.Width ) )/
				(nfloat) ConstantTable.a( 8 ) ) );
			var verticalGap = (nfloat) Math.Round( (double) ( ( Bounds.Height - ( imageFrame.Height + textSize.Height ) )/
				(nfloat) ConstantTable.a( 8 ) ) );
			_textLayer.String = text;
			// The intrinsic size takes only the text size; the image does not count.
			_intrinsicSize = textSize;
			InvalidateIntrinsicContentSize();

			// GetVerticalCentreOffset throws NotSupportedException unless the image is above, below or
			// beside the text. So ShadowsEnabled must not be combined with any other
			// ImagePosition.
			nfloat centreOffset = ShadowsEnabled ? GetVerticalCentreOffset( ref metrics ) : 0;

			// Places both frames. Most cases centre vertically by rounding: for example, height 30
			// and text 14 give Y 8.
			switch ( ImagePosition ) {
				// The image sits horizontalGap from the left; the text is pushed to the right
				// edge, less a fixed margin.
				case NSCellImagePosition.ImageLeft:
					metrics.textFrame.Y = (float) Math.Round( (double) ( ( Bounds.Height - textSize.Height )/2 ) );
					imageFrame.Y = (nfloat) Math.Round( (double) ( ( Bounds.Height - imageFrame.Height )/2 ) );
					imageFrame.X = horizontalGap;
					metrics.textFrame.X = Bounds.Width - textSize.Width - ConstantTable.a( 12 );
					break;

				// The text starts 2 points from the left; the image sits horizontalGap in from the
				// right edge.
				case NSCellImagePosition.ImageRight:
					metrics.textFrame.Y = (float) Math.Round( (double) ( ( Bounds.Height - textSize.Height )/2 ) );
					metrics.textFrame.X = 2;
					imageFrame.Y = (nfloat) Math.Round( (double) ( ( Bounds.Height - imageFrame.Height )/2 ) );
					imageFrame.X = Bounds.Width - imageFrame.Width - horizontalGap;
					break;

				// The text is at Y 2; the image Y is the bounds height minus verticalGap, the
				// image height and centreOffset.
				case NSCellImagePosition.ImageBelow:
					metrics.textFrame.Y = 2;
					imageFrame.X = (nfloat) Math.Round( (double) ( ( Bounds.Width - imageFrame.Width )/2 ) );
					metrics.textFrame.X = (nfloat) Math.Round( (double) ( ( Bounds.Width - textSize.Width )/2 ) );
					imageFrame.Y = Bounds.Height - verticalGap - imageFrame.Height - centreOffset;
					break;

				// The text Y follows the image's far edge plus 2 and centreOffset.
				case NSCellImagePosition.ImageAbove:
					imageFrame.Y = ConstantTable.a( 8 );
					imageFrame.X = (nfloat) Math.Round( (double) ( ( Bounds.Width - imageFrame.Width )/2 ) );
					metrics.textFrame.X = (nfloat) Math.Round( (double) ( ( Bounds.Width - textSize.Width )/2 ) );
					metrics.textFrame.Y = imageFrame.Y + imageFrame.Height + 2 + centreOffset;
					break;

				// The image sits at a fixed margin, and the text X depends on Alignment. Centre
				// example: width 100, image 20, text 40 gives (100-20-40)/2+20 = 40. Other
				// alignments leave the text X at 0.
				case NSCellImagePosition.ImageLeading:
					metrics.textFrame.Y = (float) Math.Round( (double) ( ( Bounds.Height - textSize.Height )/2 ) );
					var spacing = ConstantTable.a( 16 );
					switch ( Alignment ) {
						case NSTextAlignment.Left:
							metrics.textFrame.X = imageFrame.Width + spacing;
							break;
						case NSTextAlignment.Center:
							metrics.textFrame.X = ( Bounds.Width - imageFrame.Width - textSize.Width )/2 + imageFrame.Width;
							break;
						case NSTextAlignment.Right:
							metrics.textFrame.X = Bounds.Width - spacing - textSize.Width;
							break;
					}
					imageFrame.Y = (nfloat) Math.Round( (double) ( ( Bounds.Height - imageFrame.Height )/2 ) );
					imageFrame.X = ConstantTable.a( 12 );
					break;

				// The image is flush with the right edge; the text starts 2 points from the left.
				case NSCellImagePosition.ImageTrailing:
					metrics.textFrame.Y = (float) Math.Round( (double) ( ( Bounds.Height - textSize.Height )/2 ) );
					metrics.textFrame.X = 2;
					imageFrame.Y = (nfloat) Math.Round( (double) ( ( Bounds.Height - imageFrame.Height )/2 ) );
					imageFrame.X = Bounds.Width - imageFrame.Width;
					break;

				// Centres both frames. Without an image, left or right alignment pins the text a
				// fixed margin from that edge. Example: width 100 and text 40 centre at X 30.
				default:
					metrics.textFrame.Y = (float) Math.Round( (double) ( ( Bounds.Height - textSize.Height )/2 ) );
					imageFrame.Y = (float) Math.Round( (double) ( ( Bounds.Height - imageFrame.Height )/2 ) );
					imageFrame.X = (float) Math.Round( (double) ( ( Bounds.Width - imageFrame.Width )/2 ) );
					metrics.textFrame.X = (float) Math.Round( (double) ( ( Bounds.Width - textSize.Width )/2 ) );
					if ( _imageView?.Image == null ) {
						if ( Alignment == NSTextAlignment.Left )
							metrics.textFrame.X = ConstantTable.a( 12 );
						else if ( Alignment == NSTextAlignment.Right )
							metrics.textFrame.X = Bounds.Width - textSize.Width - ConstantTable.a( 12 );
					}
					break;
			}

			if ( _imageView != null )
				_imageView.Frame = imageFrame;

			((CALayer) _textLayer).Frame = metrics.textFrame;
		}

		/// <summary>
		/// Does not call base.DrawRect - so use it to control background colour and shape instead of using the controls BackgroundColor
		/// </summary>
		/// <param name="dirtyRect">Dirty rect.</param>
		public override void DrawRect( CGRect dirtyRect ) {
			// When not bordered nothing is drawn; colours come only from the layer.
			if ( !_bordered )
				return;

			DrawHighlightRect( dirtyRect );
		}

		/// <summary>
		/// Strokes a 2-point rounded outline inset by Spacing on every side. Example: dirtyRect
		/// 0,0,100,30 with Spacing 3 gives 3,3,94,24.
		/// </summary>
		void DrawHighlightRect( CGRect dirtyRect ) {
			int padding = Spacing;
			int doublePadding = Spacing + Spacing;
			var location = dirtyRect.Location;
			var path = NSBezierPath.FromRoundedRect(
				new CGRect( location.X + padding, location.Y + padding, dirtyRect.Width - doublePadding, dirtyRect.Height - doublePadding ),
				RoundedCornerRadius, RoundedCornerRadius );
			path.LineWidth = 2;
			// Converted on each draw, so the outline follows the current theme without a cached
			// colour.
			ThemeColorExtensions.ToNSColor( (ThemeArgs) ConstantTable.a( 14 ) ).SetStroke();
			path.Stroke();
		}

		/// <summary>
		/// Disposes each themed CGColor and rebuilds it from its stored args. The focus and overlay
		/// colours have no args, so they are left untouched.
		/// </summary>
		void ThemeManagerOnThemeChanged( Theme t ) {
			_textColourCG?.Dispose();
			_highlightedTextColourCG?.Dispose();
			_disabledTextColourCG?.Dispose();
			_backgroundColourCG?.Dispose();
			_highlightedBackgroundColourCG?.Dispose();
			_disabledBackgroundColourCG?.Dispose();
			_borderColourCG?.Dispose();
			_highlightedBorderColourCG?.Dispose();
			_disabledBorderColourCG?.Dispose();
			_borderedBackgroundColourCG?.Dispose();
			_borderedTextColourCG?.Dispose();
			_borderedBackgroundColourCG = ThemeColorExtensions.ToCGColor( _borderedBackgroundColourArgs );
			_borderedTextColourCG = ThemeColorExtensions.ToCGColor( _borderedTextColourArgs );
			_textColourCG = ThemeColorExtensions.ToCGColor( _textColourArgs );
			_borderColourCG = ThemeColorExtensions.ToCGColor( _borderColourArgs );
			_disabledBorderColourCG = ThemeColorExtensions.ToCGColor( _disabledBorderColourArgs );
			_disabledTextColourCG = ThemeColorExtensions.ToCGColor( _disabledTextColourArgs );
			_highlightedBorderColourCG = ThemeColorExtensions.ToCGColor( _highlightedBorderColourArgs );
			_highlightedBackgroundColourCG = ThemeColorExtensions.ToCGColor( _highlightedBackgroundColourArgs );
			_disabledBackgroundColourCG = ThemeColorExtensions.ToCGColor( _disabledBackgroundColourArgs );
			_backgroundColourCG = ThemeColorExtensions.ToCGColor( _backgroundColourArgs );
			_highlightedTextColourCG = ThemeColorExtensions.ToCGColor( _highlightedTextColourArgs );

			// Colours are rebuilt on the calling thread, but reapplying them to the layers is
			// routed through the synchronizer's main-thread invoke, because UpdateColors touches
			// AppKit and Core Animation objects.
			_synchronizer.InvokeOnMainThread( VBCallBackInvoke );
		}

		/// <summary>
		/// Stops the colour animations that UpdateColors starts on the layer and its sublayers;
		/// called when the button is disposed.
		/// </summary>
		void RemoveAnimation() {
			Layer?.RemoveAllAnimations();
			var sublayers = Layer?.Sublayers;

			for ( int i = 0; i < sublayers.Length; i++ )
				sublayers[i].RemoveAllAnimations();
		}

		/// <summary>
		/// Priority order: disabled, then highlighted, then the focus override, then bordered or
		/// normal.
		/// </summary>
		CGColor GetControlBGColour( bool enabled, bool highlighted, bool bordered ) {
			if ( !enabled )
				return _disabledBackgroundColourCG;

			if ( highlighted )
				return _highlightedBackgroundColourCG;

			if ( _focusColourCG != null )
				return _focusColourCG;

			return bordered
				? _borderedBackgroundColourCG
				: _backgroundColourCG;
		}

		/// <summary>
		/// Same order as the background: disabled, highlighted, overlay override, then bordered or
		/// normal.
		/// </summary>
		CGColor GetControlTextColour( bool enabled, bool highlighted, bool bordered ) {
			if ( !enabled )
				return _disabledTextColourCG;

			if ( highlighted )
				return _highlightedTextColourCG;

			if ( _overlayTextColourCG != null )
				return _overlayTextColourCG;

			return bordered
				? _borderedTextColourCG
				: _textColourCG;
		}

		/// <summary>
		/// isSelected is the On state. The border width is Spacing when bordered, so a bordered
		/// button with Spacing 0 shows no layer border.
		/// </summary>
		void UpdateColors( bool isSelected ) {
			var animateTime = isSelected ? PressedDuration : NormalDuration;
			var backgroundColour = GetControlBGColour( Enabled, isSelected, _bordered );
			var borderColour = !Enabled
				? _disabledBorderColourCG
				: isSelected ? _highlightedBorderColourCG : _borderColourCG;
			var textColour = GetControlTextColour( Enabled, isSelected, _bordered );

			Layer.BorderWidth = _bordered ? (nfloat) Spacing : _enabledBorderWidth;

			if ( _imageView != null )
				_imageView.IconState = Enabled
					? isSelected ? _highlightedIconState : _enabledIconState
					: _disabledIconState;

			// Background and border animate over PressedDuration when On and NormalDuration
			// otherwise.
			LayerAnimationExtensions.AnimateColor( Layer, backgroundColour, "backgroundColor", animateTime );
			LayerAnimationExtensions.AnimateColor( Layer, borderColour, "borderColor", animateTime );
			// The text colour is set directly, without animation.
			_textLayer.ForegroundColor = textColour;
		}

		public void ApplyState( bool isOn ) {
			var state = isOn
				? NSCellStateValue.On
				: NSCellStateValue.Off;

			// Returns early when the state is unchanged, so StateChanged fires only on a real
			// change.
			if ( state == State )
				return;

			// State is set before recolouring and before the event fires, so handlers see the new
			// state.
			State = state;
			UpdateColors( State == NSCellStateValue.On );
			StateChanged?.Invoke( this, State );
		}

		/// <summary>
		/// A disabled button returns null, so clicks pass to the views behind and the mouse
		/// handlers are never reached.
		/// </summary>
		public override NSView HitTest( CGPoint aPoint ) {
			return !Enabled ? null : base.HitTest( aPoint );
		}


		/// <summary>
		/// Press tracking: MouseDown flips the state and starts tracking. MouseExited flips it back
		/// and stops tracking. MouseUp flips it again only when IsMomentary is set. Example: Off,
		/// press gives On, release with IsMomentary gives Off again and raises Clicked. Without
		/// IsMomentary the button stays On after release.
		/// </summary>
		public override void MouseDown( NSEvent theEvent ) {
			if ( Enabled && !_isMouseInside ) {
				_isMouseInside = true;
				ApplyState( State != NSCellStateValue.On );
			}
		}


		/// <summary>
		/// Re-entering during a tracked press flips the state once more.
		/// </summary>
		public override void MouseEntered( NSEvent theEvent ) {
			if ( _isMouseInside )
				ApplyState( State != NSCellStateValue.On );
		}

		/// <summary>
		/// Leaving during a press flips the state back and ends tracking, so the later MouseUp
		/// raises no Clicked.
		/// </summary>
		public override void MouseExited( NSEvent theEvent ) {
			if ( _isMouseInside ) {
				ApplyState( State != NSCellStateValue.On );
				_isMouseInside = false;
			}
		}

		/// <summary>
		/// Clicked fires for every tracked press that ends here, whether or not IsMomentary is set.
		/// </summary>
		public override void MouseUp( NSEvent theEvent ) {
			if ( !_isMouseInside )
				return;

			_isMouseInside = false;
			if ( IsMomentary )
				ApplyState( State != NSCellStateValue.On );

			Clicked?.Invoke( this, new EventArgs() );
		}

		/// <summary>
		/// For HighDPI clarity, need to callback when a window visable in the view hiearchy to measure the scale precisely.
		/// </summary>
		public override void DidChangeBackingProperties() {
			// Matches the layer and text layer to the window scale so the text renders at full
			// resolution.
			base.DidChangeBackingProperties();

			Layer.ContentsScale = Window.BackingScaleFactor;
			((CALayer) _textLayer).ContentsScale = Window.BackingScaleFactor;
		}

		/// <summary>
		/// Always true, so the view stays layer-backed.
		/// </summary>
		public override bool WantsLayer => true;

		/// <summary>
		/// Both Layout and UpdateLayer rerun UpdateLayout, keeping the frames in step with the
		/// bounds.
		/// </summary>
		public override void Layout() {
			base.Layout();
			UpdateLayout();
		}

		public override void UpdateLayer() {
			base.UpdateLayer();
			UpdateLayout();
		}

		/// <summary>
		/// Stops the animations, ends the theme subscription, then disposes the layers, the colours
		/// and the icon view before the base disposal.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if ( disposing ) {
				RemoveAnimation();
				_layerDelegate?.Dispose();
				_textLayer?.Dispose();
				m_themeDisposal?.Dispose();

				_borderColourCG?.Dispose();
				_highlightedBorderColourCG?.Dispose();
				_disabledBorderColourCG?.Dispose();
				_backgroundColourCG?.Dispose();
				_focusColourCG?.Dispose();
				_highlightedBackgroundColourCG?.Dispose();
				_disabledBackgroundColourCG?.Dispose();
				_textColourCG?.Dispose();
				_overlayTextColourCG?.Dispose();
				_highlightedTextColourCG?.Dispose();
				_disabledTextColourCG?.Dispose();

				_imageView?.Dispose();
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Half the space left below the text for image above or below. Example: availableHeight 30
		/// and text height 14 give 8.
		/// </summary>
		static nfloat GetVerticalCentreOffset( ref LayoutMetrics cow ) {
			// Uses the non-short-circuit |; both operands are plain fields, so the result is the
			// same as with ||.
			if ( !( cow.IsImageAboveOrBelow | cow.IsImageBeside ) ) {
				throw new NotSupportedException();
			}

			return ( cow.availableHeight - cow.textFrame.Height )/2;
		}

		/// <summary>
		/// Main-thread callback passed to the synchronizer after a theme change; it recolours for
		/// the current state.
		/// </summary>
		void VBCallBackInvoke() {
			UpdateColors( State == NSCellStateValue.On );
		}

		/// <summary>
		/// Intermediate results of UpdateLayout that GetVerticalCentreOffset reads through a ref
		/// parameter.
		/// </summary>
		struct LayoutMetrics {
			public bool IsImageAboveOrBelow;
			public bool IsImageBeside;
			public nfloat availableHeight;
			public CGRect textFrame;
		}
	}
}
