/*
 * Hosts a replaceable content view and, above it, an overlay: four half-transparent preview
 * quadrants and a plus-shaped cluster of highlight-coloured glyphs centred in the view. The
 * constructor builds every subview, pins them with Auto Layout and subscribes to theme changes.
 * The overlay is shown only while IsDocked is true. Position picks which preview quadrants are
 * visible. The Glyph flags pick which arms of the cluster show and which icon the centre glyph
 * uses. On a theme change the shared highlight colour is rebuilt and pushed to every overlay layer
 * on the main thread. RaiseDockChanged reports the current position to DockChanged subscribers and
 * then clears the docked state.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    public partial class DockPanelView : NSView
    {
        /// <summary>
        /// Icon resource names. The four arm glyphs each get a fixed icon, while the centre glyph
        /// switches between TabbedIcon and CantIcon according to the Tabbed flag of Glyph.
        /// </summary>
        private const string TabbedIcon = "IconsImages.Dock_Tabbed_136x136";
        private const string CantIcon = "IconsImages.Dock_Cant_136x136";
        private const string LeftIcon = "IconsImages.Dock_Left_136x136";
        private const string TopIcon = "IconsImages.Dock_Top_136x136";
        private const string RightIcon = "IconsImages.Dock_Right_136x136";
        private const string BottomIcon = "IconsImages.Dock_Bottom_136x136";

        /// <summary>
        /// Inset of each icon inside its glyph on all four sides, so a 34-point glyph shows a 24 by
        /// 24 icon.
        /// </summary>
        private const int IconPadding = 5;
        private const int GlyphSize = 34;
        /// <summary>
        /// Three glyphs across, so the cluster is 102 points square. The connector length equals
        /// it, so each connector bar spans the whole cluster.
        /// </summary>
        private const int ClusterSize = GlyphSize * 3;
        private const int ConnectorLength = ClusterSize;
        /// <summary>
        /// Applied to the preview quadrant layers only; glyphs and connectors keep full opacity.
        /// </summary>
        private const float PreviewOpacity = 0.5f;

        /// <summary>
        /// Collects the theme subscription together with the views and icons built in CreateViews
        /// so they can be released together.
        /// </summary>
        private readonly CompositeDisposable _disposables;
        /// <summary>
        /// Used by OnThemeChanged so that layer colours are written on the main thread, whatever
        /// thread raised ThemeChanged.
        /// </summary>
        private readonly ISynchronizer _synchronizer;
        private readonly int _cornerRadius;

        /// <summary>
        /// Parent of the five glyphs and the two connector bars, fixed at ClusterSize square and
        /// centred in this view.
        /// </summary>
        private NSView _glyphCluster;
        /// <summary>
        /// Covers the whole view and is split into four equal quadrants at its centre lines.
        /// </summary>
        private NSView _previewArea;
        private NSView _leftGlyph;
        private NSView _topGlyph;
        private NSView _rightGlyph;
        private NSView _bottomGlyph;
        private NSView _centerGlyph;
        private NSView _topLeftPreview;
        private NSView _topRightPreview;
        private NSView _bottomLeftPreview;
        private NSView _bottomRightPreview;
        /// <summary>
        /// Icon view inside the centre glyph, kept so UpdateGlyph can change its icon name in
        /// place.
        /// </summary>
        private CachedIconImage _centerIcon;
        private NSView _horizontalConnector;
        private NSView _verticalConnector;
        /// <summary>
        /// Fills the view beneath the overlay. It is added as a subview first, so the preview area
        /// and glyph cluster draw above it.
        /// </summary>
        private NSView _contentHost;
        /// <summary>
        /// Starts as a placeholder that is never added to the host, so the first SetContent call
        /// removes a view that has no superview.
        /// </summary>
        private NSView _content;

        private bool _isDocked;
        private GlyphShape _glyph;
        private DockPosition _position;
        /// <summary>
        /// Single colour shared by every quadrant, glyph and connector layer. OnThemeChanged
        /// disposes and replaces it.
        /// </summary>
        private CGColor _highlightColor;
        private bool _isExpanded;

        /// <summary>
        /// Raised only from RaiseDockChanged, and only when the view is docked with a position
        /// other than None.
        /// </summary>
        internal event DockChangedHandler DockChanged;

        internal event GlyphChangedHandler GlyphChanged;

        /// <summary>
        /// Plain stored flag; changing it refreshes nothing. It is read only in the constructor.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; }
        }

        /// <summary>
        /// Assigning the current value returns early. Any real change shows or hides the whole
        /// overlay, but it does not refresh the preview quadrants.
        /// </summary>
        public bool IsDocked
        {
            get { return _isDocked; }
            private set
            {
                if (_isDocked == value)
                {
                    return;
                }
                _isDocked = value;
                UpdateOverlayVisibility();
            }
        }

        /// <summary>
        /// Every assignment, even of the same value, refreshes the arm visibility and the centre
        /// icon.
        /// </summary>
        public GlyphShape Glyph
        {
            get { return _glyph; }
            set
            {
                _glyph = value;
                UpdateGlyph();
            }
        }

        /// <summary>
        /// Each assignment recomputes which preview quadrants are visible.
        /// </summary>
        public DockPosition Position
        {
            get { return _position; }
            private set
            {
                _position = value;
                UpdatePreview();
            }
        }

        public DockPanelView()
        {
            _disposables = new CompositeDisposable();
            // Resolves the synchronizer that OnThemeChanged uses to run ApplyHighlightColor on the
            // main thread.
            _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
            _cornerRadius = IndicatorStyle.DefaultSpacing;
            // All three flags set: the default shows all four arms with both connectors and the
            // tabbed centre icon.
            _glyph = GlyphShape.Tabbed | GlyphShape.Vertical | GlyphShape.Horizontal;
            // The parent places this view through constraints rather than through an autoresizing
            // mask.
            TranslatesAutoresizingMaskIntoConstraints = false;

            // Views must exist before CreateConstraints references them. The theme subscription
            // comes after both, so its handler never sees unbuilt fields.
            CreateViews();
            CreateConstraints();
            _disposables.Add(Theme.ThemeChanged.Subscribe(new Action<Theme>(OnThemeChanged)));
            // Called directly because _isDocked starts false, and the IsDocked setter's early
            // return would skip the call for an unchanged value. This hides the overlay at start.
            UpdateOverlayVisibility();

            if (IsExpanded && IsDocked)
            {
                UpdatePreview();
                UpdateGlyph();
            }
        }

        /// <summary>
        /// Ignores its argument and reads ThemeArgs.Highlight instead. The new colour is stored at
        /// once, but the layers receive it only when the posted ApplyHighlightColor runs.
        /// </summary>
        private void OnThemeChanged(Theme theme)
        {
            // Releases the previous colour before replacing it. The null check covers a field that
            // CreateViews has not yet filled.
            CGColor previous = _highlightColor;
            if (previous != null)
            {
                previous.Dispose();
            }
            _highlightColor = ThemeColorExtensions.ToCGColor(ThemeArgs.Highlight);
            _synchronizer.InvokeOnMainThread(new Action(ApplyHighlightColor));
        }

        /// <summary>
        /// A view that is not docked is treated as position None, so no event fires. Example:
        /// IsDocked true and Position Left raises DockChanged with the header and Left, then hides
        /// the overlay. In every case the view ends undocked.
        /// </summary>
        internal void RaiseDockChanged(MemberHeaderView header)
        {
            DockPosition position = IsDocked ? _position : DockPosition.None;
            if (position != DockPosition.None)
            {
                DockChanged?.Invoke(new DockChangedEventArgs(header, position));
            }
            // Through the setter, this hides the overlay only if the view was docked.
            IsDocked = false;
        }

        /// <summary>
        /// Swaps the hosted view. The previous content is detached first, which also drops the host
        /// constraints that referenced it. The new view is then pinned to all four edges of the
        /// host. This method does not change the content's
        /// TranslatesAutoresizingMaskIntoConstraints.
        /// </summary>
        public void SetContent(NSView content)
        {
            _content?.RemoveFromSuperview();
            _content = content;

            _contentHost.AddSubview(_content);
            // Zero constants make the content fill the host, and the host fills this view.
            _contentHost.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_content, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _contentHost, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_content, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _contentHost, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_content, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _contentHost, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_content, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _contentHost, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        /// <summary>
        /// The order of AddSubview calls sets the drawing order: content host at the bottom,
        /// preview area above it, glyph cluster on top. Every view built here except the preview
        /// area is registered in _disposables.
        /// </summary>
        private void CreateViews()
        {
            // Must run first, because the quadrant, glyph and connector factories read
            // _highlightColor when they build their layers.
            _highlightColor = ThemeColorExtensions.ToCGColor(ThemeArgs.Highlight);

            _topLeftPreview = CreatePreviewQuadrant();
            _topRightPreview = CreatePreviewQuadrant();
            _bottomLeftPreview = CreatePreviewQuadrant();
            _bottomRightPreview = CreatePreviewQuadrant();

            _glyphCluster = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
            _previewArea = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };

            _leftGlyph = CreateGlyph(LeftIcon);
            _topGlyph = CreateGlyph(TopIcon);
            _rightGlyph = CreateGlyph(RightIcon);
            _bottomGlyph = CreateGlyph(BottomIcon);
            // The out overload keeps the centre icon so its name can be changed later. With the
            // default Glyph the icon starts as TabbedIcon.
            _centerGlyph = CreateGlyph(GetCenterIconName(Glyph), out _centerIcon);

            _horizontalConnector = CreateConnector();
            _verticalConnector = CreateConnector();

            _contentHost = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
            _content = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
            AddSubview(_contentHost);

            AddSubview(_previewArea);
            _previewArea.AddSubview(_topLeftPreview);
            _previewArea.AddSubview(_topRightPreview);
            _previewArea.AddSubview(_bottomLeftPreview);
            _previewArea.AddSubview(_bottomRightPreview);

            AddSubview(_glyphCluster);
            // Connectors are added before the glyphs, so they draw beneath them and fill the gaps
            // of the plus shape.
            _glyphCluster.AddSubview(_horizontalConnector);
            _glyphCluster.AddSubview(_verticalConnector);
            _glyphCluster.AddSubview(_leftGlyph);
            _glyphCluster.AddSubview(_topGlyph);
            _glyphCluster.AddSubview(_rightGlyph);
            _glyphCluster.AddSubview(_bottomGlyph);
            _glyphCluster.AddSubview(_centerGlyph);

            // Icons are not listed here because CreateGlyph registers each one as it is created.
            _disposables.Add(_topLeftPreview);
            _disposables.Add(_topRightPreview);
            _disposables.Add(_bottomLeftPreview);
            _disposables.Add(_bottomRightPreview);
            _disposables.Add(_horizontalConnector);
            _disposables.Add(_verticalConnector);
            _disposables.Add(_leftGlyph);
            _disposables.Add(_topGlyph);
            _disposables.Add(_rightGlyph);
            _disposables.Add(_bottomGlyph);
            _disposables.Add(_centerGlyph);
            _disposables.Add(_glyphCluster);
            _disposables.Add(_contentHost);
            _disposables.Add(_content);
        }

        /// <summary>
        /// Layer-backed quadrant in the highlight colour at half opacity. Quadrants start unhidden;
        /// UpdatePreview hides or shows them when Position is assigned.
        /// </summary>
        private NSView CreatePreviewQuadrant()
        {
            return new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                WantsLayer = true,
                Layer = { BackgroundColor = _highlightColor, Opacity = PreviewOpacity }
            };
        }

        /// <summary>
        /// Convenience overload for the arm glyphs. The icon reference is discarded here, but
        /// CreateGlyph has already registered it for disposal.
        /// </summary>
        private NSView CreateGlyph(string iconName)
        {
            CachedIconImage icon;
            return CreateGlyph(iconName, out icon);
        }

        /// <summary>
        /// Builds a rounded square in the highlight colour with a highlighted icon inset by
        /// IconPadding on each side. The icon is returned through the out parameter for callers
        /// that need to change it later.
        /// </summary>
        private NSView CreateGlyph(string iconName, out CachedIconImage icon)
        {
            NSView glyph = new NSView { WantsLayer = true, TranslatesAutoresizingMaskIntoConstraints = false };
            glyph.Layer.BackgroundColor = _highlightColor;
            glyph.Layer.CornerRadius = _cornerRadius;

            icon = new CachedIconImage(iconName, 0, 0)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Highlighted = true
            };
            // Registered here because callers of the shorter overload keep no reference to the
            // icon.
            _disposables.Add(icon);
            glyph.AddSubview(icon);
            glyph.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(icon, NSLayoutAttribute.Top, NSLayoutRelation.Equal, glyph, NSLayoutAttribute.Top, 1, IconPadding),
                NSLayoutConstraint.Create(icon, NSLayoutAttribute.Left, NSLayoutRelation.Equal, glyph, NSLayoutAttribute.Left, 1, IconPadding),
                NSLayoutConstraint.Create(icon, NSLayoutAttribute.Right, NSLayoutRelation.Equal, glyph, NSLayoutAttribute.Right, 1, -IconPadding),
                NSLayoutConstraint.Create(icon, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, glyph, NSLayoutAttribute.Bottom, 1, -IconPadding)
            });
            return glyph;
        }

        /// <summary>
        /// Solid bar in the highlight colour. Its size and position are set in CreateConstraints.
        /// </summary>
        private NSView CreateConnector()
        {
            return new NSView
            {
                WantsLayer = true,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Layer = { BackgroundColor = _highlightColor }
            };
        }

        private void CreateConstraints()
        {
            // Content host and preview area both fill this view. The glyph cluster is a 102-point
            // square centred in it.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_contentHost, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_contentHost, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_contentHost, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_contentHost, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_previewArea, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_previewArea, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_previewArea, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_previewArea, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_glyphCluster, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(_glyphCluster, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1, 0),
                NSLayoutConstraint.Create(_glyphCluster, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ClusterSize),
                NSLayoutConstraint.Create(_glyphCluster, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ClusterSize)
            });

            // Each quadrant runs from an outer edge to the centre lines. For a 400 by 300 view,
            // every quadrant is 200 by 150.
            _previewArea.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_topLeftPreview, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_topLeftPreview, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_topLeftPreview, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(_topLeftPreview, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.CenterY, 1, 0),
                NSLayoutConstraint.Create(_topRightPreview, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_topRightPreview, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(_topRightPreview, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_topRightPreview, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.CenterY, 1, 0),
                NSLayoutConstraint.Create(_bottomLeftPreview, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.CenterY, 1, 0),
                NSLayoutConstraint.Create(_bottomLeftPreview, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_bottomLeftPreview, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(_bottomLeftPreview, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_bottomRightPreview, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.CenterY, 1, 0),
                NSLayoutConstraint.Create(_bottomRightPreview, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(_bottomRightPreview, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_bottomRightPreview, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _previewArea, NSLayoutAttribute.Bottom, 1, 0)
            });

            // In cluster coordinates the layout forms a plus: left glyph at (0,34), top at (34,0),
            // centre at (34,34), right at (68,34), bottom at (34,68), each 34 square, with the
            // four corners empty. The horizontal bar (102 by 34) and vertical bar (34 by 102) are
            // centred on the centre glyph.
            _glyphCluster.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_leftGlyph, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _glyphCluster, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_leftGlyph, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _glyphCluster, NSLayoutAttribute.Top, 1, GlyphSize),
                NSLayoutConstraint.Create(_leftGlyph, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, GlyphSize),
                NSLayoutConstraint.Create(_leftGlyph, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, GlyphSize),
                NSLayoutConstraint.Create(_topGlyph, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _leftGlyph, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_topGlyph, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _glyphCluster, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_topGlyph, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, GlyphSize),
                NSLayoutConstraint.Create(_topGlyph, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, GlyphSize),
                NSLayoutConstraint.Create(_centerGlyph, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _leftGlyph, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_centerGlyph, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _leftGlyph, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_centerGlyph, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, GlyphSize),
                NSLayoutConstraint.Create(_centerGlyph, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, GlyphSize),
                NSLayoutConstraint.Create(_rightGlyph, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _centerGlyph, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_rightGlyph, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _centerGlyph, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_rightGlyph, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, GlyphSize),
                NSLayoutConstraint.Create(_rightGlyph, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, GlyphSize),
                NSLayoutConstraint.Create(_bottomGlyph, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _centerGlyph, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_bottomGlyph, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _centerGlyph, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_bottomGlyph, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, GlyphSize),
                NSLayoutConstraint.Create(_bottomGlyph, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, GlyphSize),
                NSLayoutConstraint.Create(_horizontalConnector, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, _centerGlyph, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(_horizontalConnector, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _centerGlyph, NSLayoutAttribute.CenterY, 1, 0),
                NSLayoutConstraint.Create(_horizontalConnector, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConnectorLength),
                NSLayoutConstraint.Create(_horizontalConnector, NSLayoutAttribute.Height, NSLayoutRelation.Equal, _centerGlyph, NSLayoutAttribute.Height, 1, 0),
                NSLayoutConstraint.Create(_verticalConnector, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, _centerGlyph, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(_verticalConnector, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _centerGlyph, NSLayoutAttribute.CenterY, 1, 0),
                NSLayoutConstraint.Create(_verticalConnector, NSLayoutAttribute.Width, NSLayoutRelation.Equal, _centerGlyph, NSLayoutAttribute.Width, 1, 0),
                NSLayoutConstraint.Create(_verticalConnector, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConnectorLength)
            });
        }

        /// <summary>
        /// Only the overlay is toggled; the content host stays visible in both states.
        /// </summary>
        private void UpdateOverlayVisibility()
        {
            _previewArea.Hidden = !IsDocked;
            _glyphCluster.Hidden = !IsDocked;
        }

        /// <summary>
        /// Tabbed shows all four quadrants; Left, Top, Right and Bottom each show the two quadrants
        /// on that side. For example, Right shows top-right and bottom-right. A position matching
        /// none of these, None, or an undocked view hides all four.
        /// </summary>
        private void UpdatePreview()
        {
            if (Position != DockPosition.None && IsDocked)
            {
                _topLeftPreview.Hidden = !(Position == DockPosition.Tabbed || Position == DockPosition.Left || Position == DockPosition.Top);
                _topRightPreview.Hidden = !(Position == DockPosition.Tabbed || Position == DockPosition.Right || Position == DockPosition.Top);
                _bottomRightPreview.Hidden = !(Position == DockPosition.Tabbed || Position == DockPosition.Right || Position == DockPosition.Bottom);
                _bottomLeftPreview.Hidden = !(Position == DockPosition.Tabbed || Position == DockPosition.Left || Position == DockPosition.Bottom);
                return;
            }

            _topLeftPreview.Hidden = true;
            _topRightPreview.Hidden = true;
            _bottomRightPreview.Hidden = true;
            _bottomLeftPreview.Hidden = true;
        }

        /// <summary>
        /// Returns the tabbed icon when the Tabbed flag is set; otherwise it returns the other
        /// centre icon.
        /// </summary>
        private string GetCenterIconName(GlyphShape glyph)
        {
            if (!glyph.HasFlag(GlyphShape.Tabbed))
            {
                return CantIcon;
            }
            return TabbedIcon;
        }

        private bool ShowsVertical(GlyphShape glyph)
        {
            return glyph.HasFlag(GlyphShape.Vertical);
        }

        private bool ShowsHorizontal(GlyphShape glyph)
        {
            return glyph.HasFlag(GlyphShape.Horizontal);
        }

        /// <summary>
        /// The Horizontal flag controls the left and right glyphs and the horizontal bar; the
        /// Vertical flag controls the top and bottom glyphs and the vertical bar. The centre glyph
        /// is never hidden. Example: Glyph = Vertical alone hides the left glyph, right glyph and
        /// horizontal bar, and switches the centre to CantIcon.
        /// </summary>
        private void UpdateGlyph()
        {
            _leftGlyph.Hidden = !ShowsHorizontal(Glyph);
            _rightGlyph.Hidden = !ShowsHorizontal(Glyph);
            _horizontalConnector.Hidden = !ShowsHorizontal(Glyph);
            _topGlyph.Hidden = !ShowsVertical(Glyph);
            _bottomGlyph.Hidden = !ShowsVertical(Glyph);
            _verticalConnector.Hidden = !ShowsVertical(Glyph);
            // Renames the existing icon rather than replacing the view, so its constraints inside
            // the centre glyph stay in place.
            _centerIcon.IconName = GetCenterIconName(Glyph);
        }

        /// <summary>
        /// Writes the current colour to all eleven overlay layers: four quadrants, five glyphs and
        /// two connectors. Only the background changes, so the quadrants keep their half opacity.
        /// </summary>
        private void ApplyHighlightColor()
        {
            _topLeftPreview.Layer.BackgroundColor = _highlightColor;
            _topRightPreview.Layer.BackgroundColor = _highlightColor;
            _bottomRightPreview.Layer.BackgroundColor = _highlightColor;
            _bottomLeftPreview.Layer.BackgroundColor = _highlightColor;
            _topGlyph.Layer.BackgroundColor = _highlightColor;
            _rightGlyph.Layer.BackgroundColor = _highlightColor;
            _bottomGlyph.Layer.BackgroundColor = _highlightColor;
            _leftGlyph.Layer.BackgroundColor = _highlightColor;
            _centerGlyph.Layer.BackgroundColor = _highlightColor;
            _horizontalConnector.Layer.BackgroundColor = _highlightColor;
            _verticalConnector.Layer.BackgroundColor = _highlightColor;
        }
    }
}
