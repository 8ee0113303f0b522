using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Velbebex.Services;
using Velbebex.Services.Themes;
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using PopupService = Velbebex.Services.PopupService;

namespace SerialDecodingViews
{
    /// <summary>
    /// Raises Moved, Expanded, Closed, Concealed, Shown, Clicked and StateChanged from the methods
    /// below; listeners use them to react to layout and visibility changes.
    /// </summary>
    public class PopupContainer : NSControl
    {
        // Subviews.
        ThemedView frame;
        /// <summary>
        /// Header above the body; its Closing, Dragged, Minimized, CollapseRequested and Restored
        /// members drive this container, and IsMinimized, IsBordered, IsBlurred, IsDimmed and
        /// IsGrabbed are read from it.
        /// </summary>
        PopupContent titleBar;
        /// <summary>
        /// Resize handles laid out as a ring around the body and header; each one is tagged with
        /// the PopupRelation edges it stands for.
        /// </summary>
        PopupAnchorView top, topRight, right, bottomRight, bottom, bottomLeft, left, topLeft;
        /// <summary>
        /// Fixed header height, used both for the header's height constraint and for the frame
        /// height that ResizeToContent adds while open.
        /// </summary>
        nfloat titleBarHeight = 16;
        /// <summary>
        /// Thickness of the handle ring and the margin used when clamping to the superview: 5 while
        /// active with handles enabled, otherwise 0.
        /// </summary>
        nfloat resizeExtent = 0;

        // State
        bool _isOpen = true, _isModal = true, _isInteractive = true, _isPinned = true, _showsOnLoad = true;
        bool _isActive;
        /// <summary>
        /// Vertical reserve subtracted from the superview's height in KeepWithinSuperview and
        /// ResizeTop.
        /// </summary>
        int _index;
        /// <summary>
        /// True from a handle press until its release; reported through StateChanged.
        /// </summary>
        bool _isTracking;
        /// <summary>
        /// _isPressed gates Clicked in MouseUp and also blocks ClampToSuperview; MouseUp and
        /// IsInteractive clear it. MouseUp also clears _isDismissed.
        /// </summary>
        bool _isPressed, _isDismissed;

        // Accumulated sub-pixel drag distances.
        nfloat pendingWidthDelta;
        /// <summary>
        /// Both accumulators are zeroed on each handle press; ResizeLeft/ResizeRight share the
        /// width accumulator and ResizeTop/ResizeBottom share the height one.
        /// </summary>
        nfloat pendingHeightDelta;

        /// <summary>
        /// Lower bounds for the body size during drags and clamping, set through ContentWidth and
        /// ContentHeight.
        /// </summary>
        nfloat minWidth;
        nfloat minHeight;
        /// <summary>
        /// Last size the user reached by dragging; -1 means no drag has happened yet, so Expand
        /// falls back to the minimums.
        /// </summary>
        nfloat expandedWidth = -1;
        nfloat expandedHeight = -1;
        /// <summary>
        /// Body size that Collapse applies.
        /// </summary>
        nfloat collapsedWidth, collapsedHeight;
        /// <summary>
        /// Origin computed by the most recent header drag.
        /// </summary>
        nfloat dragX, dragY;

        /// <summary>
        /// Body width and height constraints. They are installed only while active and not
        /// minimized, but their constants hold the body size in every state.
        /// </summary>
        NSLayoutConstraint c_fw;
        NSLayoutConstraint c_fh;

        /// <summary>
        /// Whether the matching outer constraint should be installed on the superview; the setters
        /// and ViewDidMoveToSuperview both read these.
        /// </summary>
        bool c_pinTop;
        bool c_pinLeft;
        bool c_pinRight;
        bool c_pinBottom;
        /// <summary>
        /// While detached these are placeholders that only carry the offset constants.
        /// </summary>
        NSLayoutConstraint c_top, c_left, c_right, c_bottom; // Outer constraints.

        /// <summary>
        /// Disposed together with the subviews in Dispose.
        /// </summary>
        readonly CompositeDisposable disposables = new CompositeDisposable();
        string _sectionId;

        public event Action Moved;
        public event Action Expanded;
        public event Action Closed;
        public event Action Concealed;
        public event Action Opened;
        public event Action Clicked;
        public event Action Shown;
        /// <summary>
        /// Receives the new tracking state: true when a handle is pressed, false when it is
        /// released.
        /// </summary>
        public event Action<bool> StateChanged;

        /// <summary>
        /// The order matters: every subview and c_fw/c_fh must exist before RebuildConstraints,
        /// because CreateConstraints refers to all of them.
        /// </summary>
        public PopupContainer()
        {
            // Placeholders with no second item, so TopOffset through BottomOffset have a constant
            // to store before any superview exists; ViewDidMoveToSuperview copies these constants
            // into real edge constraints.
            c_top = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 0);
            c_left = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 0);
            c_right = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 0);
            c_bottom = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 0);
            TranslatesAutoresizingMaskIntoConstraints = false;
            // The view is layer-backed, as are the body and header below, so the Layer used by the
            // corner methods is available.
            WantsLayer = true;

            // Subviews.
            frame = new ThemedView
            {
                BackgroundTheme = ThemeArgs.PopupBackground,
                BorderTheme = ThemeArgs.PopupBorder,
                BorderWidth = 1,
                TranslatesAutoresizingMaskIntoConstraints = false,
                WantsLayer = true,
            };
            AddSubview(frame);

            // HeaderSize takes titleBarHeight truncated to an integer, which is 16.
            titleBar = new PopupContent(true, false, true)
            {
                HeaderSize = (nfloat)(int)titleBarHeight,
                TranslatesAutoresizingMaskIntoConstraints = false,
                WantsLayer = true
            };
            AddSubview(titleBar);
            AddSubview(frame);

            // Resize handles.
            top = new PopupAnchorView(PopupService.PopupRelation.Above);
            topRight = new PopupAnchorView(PopupService.PopupRelation.Above | PopupService.PopupRelation.Right);
            right = new PopupAnchorView(PopupService.PopupRelation.Right);
            bottomRight = new PopupAnchorView(PopupService.PopupRelation.Below | PopupService.PopupRelation.Right);
            bottom = new PopupAnchorView(PopupService.PopupRelation.Below);
            bottomLeft = new PopupAnchorView(PopupService.PopupRelation.Below | PopupService.PopupRelation.Left);
            left = new PopupAnchorView(PopupService.PopupRelation.Left);
            topLeft = new PopupAnchorView(PopupService.PopupRelation.Above | PopupService.PopupRelation.Left);

            // AddSubviews.
            AddSubview(top);
            AddSubview(right);
            AddSubview(bottom);
            AddSubview(left);
            AddSubview(topRight);
            AddSubview(bottomRight);
            AddSubview(bottomLeft);
            AddSubview(topLeft);

            // TranslatesAutoresizingMaskIntoConstraints = false must be set for all before we touch Constraints.
            foreach(var subview in Subviews)
                subview.TranslatesAutoresizingMaskIntoConstraints = false;

            // Subview constraints.
            c_fw = NSLayoutConstraint.Create(frame, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, minWidth);
            c_fh = NSLayoutConstraint.Create(frame, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, minHeight);
            // From here on, any change to open, minimized or active state must go through
            // RebuildConstraints to take effect.
            RebuildConstraints();
            SubscribeEvents();
            ApplyContentCorners();
            ApplyRoundedCorners();
        }

        /// <summary>
        /// Rounds only the body's two MinY corners and leaves its MaxY corners square;
        /// RebuildConstraints applies this while the header is visible.
        /// </summary>
        public void ApplyRoundedCorners()
        {
            ThemedBody.Layer.MasksToBounds = true;
            // The body and the header share the same radius from IndicatorStyle.
            ThemedBody.Layer.CornerRadius = (nfloat)IndicatorStyle.CornerRadius;
            ThemedBody.Layer.MaskedCorners = CACornerMask.MinXMinYCorner | CACornerMask.MaxXMinYCorner;
        }

        /// <summary>
        /// Rounds all four body corners; RebuildConstraints uses it when closed, because the header
        /// is hidden then.
        /// </summary>
        public void ResetRoundedCorners()
        {
            ThemedBody.Layer.MasksToBounds = true;
            ThemedBody.Layer.CornerRadius = (nfloat)IndicatorStyle.CornerRadius;
            ThemedBody.Layer.MaskedCorners = CACornerMask.MinXMinYCorner | CACornerMask.MaxXMinYCorner | CACornerMask.MinXMaxYCorner | CACornerMask.MaxXMaxYCorner;
        }

        /// <summary>
        /// Rounds only the header's two MaxY corners. The constructor calls it once, and
        /// RebuildConstraints does not re-apply it.
        /// </summary>
        public void ApplyContentCorners()
        {
            titleBar.Layer.MasksToBounds = true;
            titleBar.Layer.CornerRadius = (nfloat)IndicatorStyle.CornerRadius;
            titleBar.Layer.MaskedCorners = CACornerMask.MinXMaxYCorner | CACornerMask.MaxXMaxYCorner;
        }

        /// <summary>
        /// All eight handles share the press and release handlers, but each has its own drag
        /// handler that maps to the edges it moves.
        /// </summary>
        void SubscribeEvents()
        {
            top.Pressed += OnHandlePressed;
            topRight.Pressed += OnHandlePressed;
            right.Pressed += OnHandlePressed;
            bottomRight.Pressed += OnHandlePressed;
            bottom.Pressed += OnHandlePressed;
            bottomLeft.Pressed += OnHandlePressed;
            left.Pressed += OnHandlePressed;
            topLeft.Pressed += OnHandlePressed;

            top.Released += OnHandleReleased;
            topRight.Released += OnHandleReleased;
            right.Released += OnHandleReleased;
            bottomRight.Released += OnHandleReleased;
            bottom.Released += OnHandleReleased;
            bottomLeft.Released += OnHandleReleased;
            left.Released += OnHandleReleased;
            topLeft.Released += OnHandleReleased;

            top.DragMoved += OnTopDragged;
            topRight.DragMoved += OnTopRightDragged;
            right.DragMoved += OnRightDragged;
            bottomRight.DragMoved += OnBottomRightDragged;
            bottom.DragMoved += OnBottomDragged;
            bottomLeft.DragMoved += OnBottomLeftDragged;
            left.DragMoved += OnLeftDragged;
            topLeft.DragMoved += OnTopLeftDragged;

            // Header requests map as follows: close conceals the popup when it is modal, drag
            // moves it, minimize runs RefreshPosition, collapse runs Collapse and restore runs
            // Expand.
            titleBar.Closing += OnTitleBarCloseRequested;
            titleBar.Dragged += OnTitleBarDragged;
            titleBar.Minimized += RefreshPosition;
            titleBar.CollapseRequested += Collapse;
            titleBar.Restored += Expand;
        }

        /// <summary>
        /// Must mirror SubscribeEvents exactly, so that Dispose detaches every handler it attached.
        /// </summary>
        void UnsubscribeEvents()
        {
            top.Pressed -= OnHandlePressed;
            topRight.Pressed -= OnHandlePressed;
            right.Pressed -= OnHandlePressed;
            bottomRight.Pressed -= OnHandlePressed;
            bottom.Pressed -= OnHandlePressed;
            bottomLeft.Pressed -= OnHandlePressed;
            left.Pressed -= OnHandlePressed;
            topLeft.Pressed -= OnHandlePressed;

            top.Released -= OnHandleReleased;
            topRight.Released -= OnHandleReleased;
            right.Released -= OnHandleReleased;
            bottomRight.Released -= OnHandleReleased;
            bottom.Released -= OnHandleReleased;
            bottomLeft.Released -= OnHandleReleased;
            left.Released -= OnHandleReleased;
            topLeft.Released -= OnHandleReleased;

            top.DragMoved -= OnTopDragged;
            topRight.DragMoved -= OnTopRightDragged;
            right.DragMoved -= OnRightDragged;
            bottomRight.DragMoved -= OnBottomRightDragged;
            bottom.DragMoved -= OnBottomDragged;
            bottomLeft.DragMoved -= OnBottomLeftDragged;
            left.DragMoved -= OnLeftDragged;
            topLeft.DragMoved -= OnTopLeftDragged;

            titleBar.Closing -= OnTitleBarCloseRequested;
            titleBar.Dragged -= OnTitleBarDragged;
            titleBar.Minimized -= RefreshPosition;
            titleBar.CollapseRequested -= Collapse;
            titleBar.Restored -= Expand;
        }

        public string DisplayText
        {
            get { return titleBar.Title; }
            set { titleBar.Title = value; }
        }

        /// <summary>
        /// Turns the handle ring on or off. resizeExtent and each handle's Enabled are updated on
        /// every set, but constraints are rebuilt only when the value actually changes.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // Enable / disable the resize handles.
                bool different = _isActive != value;
                // This must be set before RebuildConstraints, because CreateConstraints sizes the
                // ring from resizeExtent.
                resizeExtent = value ? 5 : 0;
                _isActive = value;

                top.Enabled = value;
                topRight.Enabled = value;
                right.Enabled = value;
                bottomRight.Enabled = value;
                bottom.Enabled = value;
                bottomLeft.Enabled = value;
                left.Enabled = value;
                topLeft.Enabled = value;

                if (different)
                    RebuildConstraints();
            }
        }

        /// <summary>
        /// Unpinning a minimized popup expands it first, while _isPinned still holds the old value;
        /// the new value is then forwarded to the header as IsLocked.
        /// </summary>
        public bool IsPinned
        {
            get { return _isPinned; }
            set
            {
                if (!value && IsMinimized)
                    Expand();
                _isPinned = value;
                titleBar.IsLocked = value;
            }
        }

        public bool IsGrabbed { get { return titleBar.IsGrabbed; } }
        public bool IsBordered { get { return titleBar.IsBordered; } set { titleBar.IsBordered = value; } }
        /// <summary>
        /// The minimized state lives in the header. Setting it does not rebuild constraints here;
        /// the Minimized and Restored header events handle the relayout.
        /// </summary>
        public bool IsMinimized { get { return titleBar.IsMinimized; } set { titleBar.IsMinimized = value; } }
        public bool IsDimmed { get { return titleBar.IsDimmed; } }
        public bool IsBlurred { get { return titleBar.IsBlurred; } set { titleBar.IsBlurred = value; } }

        /// <summary>
        /// Clearing this drops any pending press so the next MouseUp raises no Clicked;
        /// OnTitleBarDragged also ignores drags while it is false.
        /// </summary>
        public bool IsInteractive
        {
            get { return _isInteractive; }
            set
            {
                if (!value && _isPressed)
                    _isPressed = false;
                _isInteractive = value;
            }
        }

        public bool IsPressed { get { return _isPressed; } }

        /// <summary>
        /// Show does nothing unless this is true, and AcceptsFirstMouse also returns true when it
        /// is set.
        /// </summary>
        public bool ShowsOnLoad
        {
            get { return _showsOnLoad; }
            set { _showsOnLoad = value; }
        }

        public bool IsDismissed { get { return _isDismissed; } }

        /// <summary>
        /// Forwarded to the header; OnTitleBarCloseRequested conceals the popup only when this is
        /// true.
        /// </summary>
        public bool IsModal
        {
            get { return _isModal; }
            set
            {
                _isModal = value;
                titleBar.IsModal = value;
            }
        }

        /// <summary>
        /// Closed hides the header and rounds every body corner; a change rebuilds the constraints.
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                bool different = _isOpen != value;
                _isOpen = value;

                if (different)
                    RebuildConstraints();
            }
        }

        ///<summary> The frame view. </summary>
        public ThemedView ThemedBody { get { return frame; } }

        /// <summary>
        /// Changing the top reserve immediately re-clamps the position through RefreshFrame;
        /// setting the same value does nothing.
        /// </summary>
        public int Index { get { return _index; } set { if (_index == value) return; _index = value; RefreshFrame(); } }

        /// <summary>
        /// These read and write the constants of whichever outer constraints are current, and their
        /// values survive re-parenting because ViewDidMoveToSuperview copies them over.
        /// </summary>
        public nfloat TopOffset { get { return c_top.Constant; } set { c_top.Constant = value; } }
        public nfloat LeftOffset { get { return c_left.Constant; } set { c_left.Constant = value; } }
        public nfloat RightOffset { get { return c_right.Constant; } set { c_right.Constant = value; } }
        public nfloat BottomOffset { get { return c_bottom.Constant; } set { c_bottom.Constant = value; } }

        /// <summary>
        /// The flag is stored even while detached, and ViewDidMoveToSuperview installs the
        /// constraint later. When attached, unpinning removes the constraint if the superview holds
        /// it, and pinning adds it.
        /// </summary>
        public bool PinTop { get { return c_pinTop; } set {
                c_pinTop = value;
                if (Superview == null) return;
                bool contained = Superview.Constraints.Contains(c_top);
                if (contained && !c_pinTop)
                    Superview.RemoveConstraint(c_top);

                if (c_pinTop)
                    Superview.AddConstraint(c_top);
            }
        }

        public bool PinLeft { get { return c_pinLeft; } set {
                c_pinLeft = value;
                if (Superview == null) return;
                bool contained = Superview.Constraints.Contains(c_left);
                if (contained && !c_pinLeft)
                    Superview.RemoveConstraint(c_left);

                if (c_pinLeft)
                    Superview.AddConstraint(c_left);
            }
        }

        public bool PinRight { get { return c_pinRight; } set {
                c_pinRight = value;
                if (Superview == null) return;
                bool contained = Superview.Constraints.Contains(c_right);
                if (contained && !c_pinRight)
                    Superview.RemoveConstraint(c_right);

                if (c_pinRight)
                    Superview.AddConstraint(c_right);
            }
        }

        public bool PinBottom { get { return c_pinBottom; } set {
                c_pinBottom = value;
                if (Superview == null) return;
                bool contained = Superview.Constraints.Contains(c_bottom);
                if (contained && !c_pinBottom)
                    Superview.RemoveConstraint(c_bottom);

                if (c_pinBottom)
                    Superview.AddConstraint(c_bottom);
            }
        }

        /// <summary>
        /// Sets the minimum width and raises the body width only when it is below the new minimum.
        /// For example, with a body 300 wide, setting 200 leaves it at 300, while setting 400
        /// widens it to 400.
        /// </summary>
        public nfloat ContentWidth { get { return minWidth; } set {
                minWidth = value;
                if (c_fw.Constant >= value)
                    return;

                c_fw.Constant = value;
                NeedsUpdateConstraints = true;
            } }

        /// <summary>
        /// Same rule as ContentWidth, applied to the body height through c_fh.
        /// </summary>
        public nfloat ContentHeight { get { return minHeight; } set {
                minHeight = value;
                if (c_fh.Constant >= value)
                    return;

                c_fh.Constant = value;
                NeedsUpdateConstraints = true;
            } }

        public nfloat CollapsedWidth { get { return collapsedWidth; } set { collapsedWidth = value; } }
        public nfloat CollapsedHeight { get { return collapsedHeight; } set { collapsedHeight = value; } }
        public bool IsTracking { get { return _isTracking; } }
        public string SectionId { get { return _sectionId; } set { _sectionId = value; } }

        /// <summary>
        /// Generated lazily and drained by ToArray in RebuildConstraints. Corner handles are pinned
        /// to this view's corners, edge handles span the gaps between corners, and the body and
        /// header fill the inside.
        /// </summary>
        IEnumerable<NSLayoutConstraint> CreateConstraints()
        {
            yield return NSLayoutConstraint.Create(topLeft, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0);
            yield return NSLayoutConstraint.Create(topLeft, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0);

            // Edge strips take their length from the neighbouring corners, so only the corners
            // touch this view's edges.
            yield return NSLayoutConstraint.Create(top, NSLayoutAttribute.Left, NSLayoutRelation.Equal, topLeft, NSLayoutAttribute.Right, 1, 0);
            yield return NSLayoutConstraint.Create(top, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0);
            yield return NSLayoutConstraint.Create(top, NSLayoutAttribute.Right, NSLayoutRelation.Equal, topRight, NSLayoutAttribute.Left, 1, 0);

            yield return NSLayoutConstraint.Create(topRight, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0);
            yield return NSLayoutConstraint.Create(topRight, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0);

            yield return NSLayoutConstraint.Create(right, NSLayoutAttribute.Top, NSLayoutRelation.Equal, topRight, NSLayoutAttribute.Bottom, 1, 0);
            yield return NSLayoutConstraint.Create(right, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0);
            yield return NSLayoutConstraint.Create(right, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, bottomRight, NSLayoutAttribute.Top, 1, 0);

            yield return NSLayoutConstraint.Create(bottomRight, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0);
            yield return NSLayoutConstraint.Create(bottomRight, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0);

            yield return NSLayoutConstraint.Create(bottom, NSLayoutAttribute.Right, NSLayoutRelation.Equal, bottomRight, NSLayoutAttribute.Left, 1, 0);
            yield return NSLayoutConstraint.Create(bottom, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0);
            yield return NSLayoutConstraint.Create(bottom, NSLayoutAttribute.Left, NSLayoutRelation.Equal, bottomLeft, NSLayoutAttribute.Right, 1, 0);

            yield return NSLayoutConstraint.Create(bottomLeft, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0);
            yield return NSLayoutConstraint.Create(bottomLeft, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0);

            yield return NSLayoutConstraint.Create(left, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, bottomLeft, NSLayoutAttribute.Top, 1, 0);
            yield return NSLayoutConstraint.Create(left, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0);
            yield return NSLayoutConstraint.Create(left, NSLayoutAttribute.Top, NSLayoutRelation.Equal, topLeft, NSLayoutAttribute.Bottom, 1, 0);

            // RefreshPosition can set resizeExtent to 0 while still active, which gives a
            // zero-thickness ring even though _isActive is true.
            nfloat handleSize = _isActive ? resizeExtent : 0;
            yield return NSLayoutConstraint.Create(topLeft, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, handleSize);
            yield return NSLayoutConstraint.Create(topLeft, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, handleSize);

            // Every other strip copies topLeft's thickness, so handleSize alone controls the whole
            // ring.
            yield return NSLayoutConstraint.Create(top, NSLayoutAttribute.Height, NSLayoutRelation.Equal, topLeft, NSLayoutAttribute.Height, 1, 0);
            yield return NSLayoutConstraint.Create(topRight, NSLayoutAttribute.Width, NSLayoutRelation.Equal, topLeft, NSLayoutAttribute.Width, 1, 0);
            yield return NSLayoutConstraint.Create(topRight, NSLayoutAttribute.Height, NSLayoutRelation.Equal, topLeft, NSLayoutAttribute.Height, 1, 0);
            yield return NSLayoutConstraint.Create(right, NSLayoutAttribute.Width, NSLayoutRelation.Equal, topLeft, NSLayoutAttribute.Width, 1, 0);
            yield return NSLayoutConstraint.Create(bottomRight, NSLayoutAttribute.Width, NSLayoutRelation.Equal, topLeft, NSLayoutAttribute.Width, 1, 0);
            yield return NSLayoutConstraint.Create(bottomRight, NSLayoutAttribute.Height, NSLayoutRelation.Equal, topLeft, NSLayoutAttribute.Height, 1, 0);
            yield return NSLayoutConstraint.Create(bottom, NSLayoutAttribute.Height, NSLayoutRelation.Equal, topLeft, NSLayoutAttribute.Height, 1, 0);
            yield return NSLayoutConstraint.Create(bottomLeft, NSLayoutAttribute.Width, NSLayoutRelation.Equal, topLeft, NSLayoutAttribute.Width, 1, 0);
            yield return NSLayoutConstraint.Create(bottomLeft, NSLayoutAttribute.Height, NSLayoutRelation.Equal, topLeft, NSLayoutAttribute.Height, 1, 0);
            yield return NSLayoutConstraint.Create(left, NSLayoutAttribute.Width, NSLayoutRelation.Equal, topLeft, NSLayoutAttribute.Width, 1, 0);

            // When open, the title bar sits inside the handle ring above the body. When flipped,
            // it fills down to the bottom strip at width titleBar.Width instead of the body's width.
            if (IsOpen)
            {
                // The header fills the space between the left and right strips, sits under the top
                // strip and has the fixed titleBarHeight.
                yield return NSLayoutConstraint.Create(titleBar, NSLayoutAttribute.Left, NSLayoutRelation.Equal, left, NSLayoutAttribute.Right, 1, 0);
                yield return NSLayoutConstraint.Create(titleBar, NSLayoutAttribute.Top, NSLayoutRelation.Equal, top, NSLayoutAttribute.Bottom, 1, 0);
                yield return NSLayoutConstraint.Create(titleBar, NSLayoutAttribute.Right, NSLayoutRelation.Equal, right, NSLayoutAttribute.Left, 1, 0);
                yield return NSLayoutConstraint.Create(titleBar, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, titleBarHeight);

                // Minimized: the header reaches down to the bottom strip, so only the header and
                // the ring are left. Its width is fixed at titleBar.Width as read during this
                // rebuild, and the body gets only its left and bottom constraints.
                if (IsMinimized)
                {
                    yield return NSLayoutConstraint.Create(titleBar, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, bottom, NSLayoutAttribute.Top, 1, 0);
                    yield return NSLayoutConstraint.Create(titleBar, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, titleBar.Width);
                }
                else
                {
                    // Expanded: the header sits directly on the body and matches its width.
                    yield return NSLayoutConstraint.Create(titleBar, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, frame, NSLayoutAttribute.Top, 1, 0);
                    yield return NSLayoutConstraint.Create(titleBar, NSLayoutAttribute.Width, NSLayoutRelation.Equal, frame, NSLayoutAttribute.Width, 1, 0);
                    yield return NSLayoutConstraint.Create(frame, NSLayoutAttribute.Top, NSLayoutRelation.Equal, titleBar, NSLayoutAttribute.Bottom, 1, 0);
                }
            }
            else if (IsMinimized)
            {
                // Closed and minimized: the bottom strip meets the top strip, so nothing is laid
                // out between them.
                yield return NSLayoutConstraint.Create(bottom, NSLayoutAttribute.Top, NSLayoutRelation.Equal, top, NSLayoutAttribute.Bottom, 1, 0);
            }
            else
            {
                // Closed and not minimized: with no header, the body starts right under the top
                // strip.
                yield return NSLayoutConstraint.Create(frame, NSLayoutAttribute.Top, NSLayoutRelation.Equal, top, NSLayoutAttribute.Bottom, 1, 0);
            }

            if (!IsMinimized)
            {
                // Without c_fw/c_fh (inactive), the body just fills the space between the handles,
                // so its size follows this view's frame.
                yield return NSLayoutConstraint.Create(frame, NSLayoutAttribute.Right, NSLayoutRelation.Equal, right, NSLayoutAttribute.Left, 1, 0);

                if (IsActive)
                {
                    yield return c_fw;
                    yield return c_fh;
                }
            }

            // The left and bottom edges of the body are constrained in every state.
            yield return NSLayoutConstraint.Create(frame, NSLayoutAttribute.Left, NSLayoutRelation.Equal, left, NSLayoutAttribute.Right, 1, 0);
            yield return NSLayoutConstraint.Create(frame, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, bottom, NSLayoutAttribute.Top, 1, 0);
        }

        /// <summary>
        /// Invokes the header's CollapseRequested delegate, which SubscribeEvents wired to
        /// Collapse, so the body takes the collapsed size and Closed fires; afterwards the view is
        /// left visible.
        /// </summary>
        public void Dismiss()
        {
            titleBar.CollapseRequested();
            Hidden = false;
        }

        /// <summary>
        /// Unlike Conceal, this raises no event.
        /// </summary>
        public void Hide()
        {
            Hidden = true;
        }

        /// <summary>
        /// Runs when the header reports it was minimized. It measures the old sizes, hides the
        /// body, drops the handle ring, rebuilds into the minimized layout and shifts the origin so
        /// the popup stays in place.
        /// </summary>
        public void RefreshPosition()
        {
            CGRect bounds = Frame;
            // snapX is how far the origin moves right so the title bar, of width titleBar.Width, ends
            // up at the old right edge. Handle strips on both sides are excluded when active. For
            // example, width 210, bar 40 and extent 5 give 160.
            nfloat snapX = bounds.Width - titleBar.Width;
            snapX -= IsActive ? 2 * resizeExtent : 0;

            // snapY is the body height measured before the body is hidden. For example, a body 120
            // tall moves the origin y from 50 to 170.
            bounds = frame.Frame;
            nfloat snapY = bounds.Height;
            // Besides hiding the body, this is the signal UpdateLayout reads later to treat the
            // old body size as absent.
            frame.Hidden = true;

            // _isActive stays true, so with resizeExtent at 0 CreateConstraints yields a ring of
            // zero thickness.
            if (IsActive)
            {
                resizeExtent = 0;
                top.Enabled = false;
                topRight.Enabled = false;
                right.Enabled = false;
                bottomRight.Enabled = false;
                bottom.Enabled = false;
                bottomLeft.Enabled = false;
                left.Enabled = false;
                topLeft.Enabled = false;
            }

            // Must come after resizeExtent is cleared and the header reports minimized, because
            // CreateConstraints reads both.
            RebuildConstraints();
            SetFrameOrigin(new CGPoint(Frame.X + snapX, Frame.Y + snapY));

            Moved?.Invoke();
        }

        /// <summary>
        /// Restores the size from the last drag, or the minimums if there has been none, then
        /// re-enables the handles through UpdateLayout(true).
        /// </summary>
        public void Expand()
        {
            c_fw.Constant = expandedWidth > -1 ? expandedWidth : minWidth;
            c_fh.Constant = expandedHeight > -1 ? expandedHeight : minHeight;
            UpdateLayout(true);

            Expanded?.Invoke();
        }

        /// <summary>
        /// Raises Closed, not Concealed, and leaves the handles disabled through
        /// UpdateLayout(false).
        /// </summary>
        public void Collapse()
        {
            // The collapsed size comes from CollapsedWidth and CollapsedHeight, which are stored in
            // collapsedWidth and collapsedHeight.
            c_fw.Constant = CollapsedWidth;
            c_fh.Constant = CollapsedHeight;
            UpdateLayout(false);

            Closed?.Invoke();
        }

        /// <summary>
        /// Applies the size already stored in c_fw/c_fh. It records the body's old size, unhides
        /// the body, sets the handles, rebuilds, clamps and resizes, then moves the origin by the
        /// size change and keeps the result inside the superview.
        /// </summary>
        void UpdateLayout(bool handlesEnabled)
        {
            // These must be read before the body is unhidden; -1 marks that the body was hidden,
            // so there is no old size to compare against.
            nfloat widthVariable = frame.Hidden ? -1 : ThemedBody.Frame.Width;
            nfloat heightVariable = frame.Hidden ? -1 : ThemedBody.Frame.Height;
            frame.Hidden = false;

            // Handles are only switched when active; an inactive popup keeps a zero ring whatever
            // the argument.
            if (IsActive)
            {
                resizeExtent = handlesEnabled ? 5 : 0;

                top.Enabled = handlesEnabled;
                topRight.Enabled = handlesEnabled;
                right.Enabled = handlesEnabled;
                bottomRight.Enabled = handlesEnabled;
                bottom.Enabled = handlesEnabled;
                bottomLeft.Enabled = handlesEnabled;
                left.Enabled = handlesEnabled;
                topLeft.Enabled = handlesEnabled;
            }

            // ClampToSuperview may shrink the constants before ResizeToContent turns them into the
            // frame size.
            RebuildConstraints();
            ClampToSuperview();
            ResizeToContent();

            // When active the target width is the constraint constant, since the body's frame has
            // not yet been laid out at the new size.
            nfloat applyX = IsActive ? c_fw.Constant : ThemedBody.Frame.Width;
            // The size change is subtracted from the origin so the right and top edges stay where
            // they were. For a previously hidden body the title bar width titleBar.Width is the
            // baseline. For example, growing from 40 to 200 wide moves x left by 160.
            nfloat diffX = applyX - (widthVariable > -1 ? widthVariable : titleBar.Width);

            nfloat applyY = IsActive ? c_fh.Constant : ThemedBody.Frame.Height;
            // A previously hidden body counts as height 0; for example, expanding to 150 tall
            // moves the origin y down by 150.
            nfloat diffY = applyY - (heightVariable > -1 ? heightVariable : 0);

            SetFrameOrigin(new CGPoint(Frame.X - diffX, Frame.Y - diffY));
            // The new width is passed explicitly because ThemedBody's frame may still show the old
            // size.
            KeepWithinSuperview(applyX, true);
        }

        /// <summary>
        /// Re-adds this view to its current superview and raises Shown. With no superview nothing
        /// is added, but Shown still fires; with ShowsOnLoad false nothing happens at all.
        /// </summary>
        public void Show()
        {
            if (!_showsOnLoad)
                return;

            Superview?.AddSubview(this);

            Shown?.Invoke();
        }

        /// <summary>
        /// Hides the popup and raises Concealed.
        /// </summary>
        public void Conceal()
        {
            Hidden = true;

            Concealed?.Invoke();
        }

        /// <summary>
        /// A close request from the header is ignored unless the popup is modal.
        /// </summary>
        void OnTitleBarCloseRequested()
        {
            if (_isModal)
                Conceal();
        }

        void OnTitleBarDragged(nfloat dx, nfloat dy)
        {
            // Non-interactive popups do not move.
            if (!_isInteractive)
                return;

            // The origin is set from the current frame plus this event's delta. dy is subtracted
            // because AppKit's y axis points up.
            dragX = Frame.X + dx;
            dragY = Frame.Y - dy;
            SetFrameOrigin(new CGPoint(dragX, dragY));
            // After each move the header's grab point is reset and the new position is clamped
            // through RefreshFrame.
            titleBar.ResetGrabPoint();
            RefreshFrame();
        }

        /// <summary>
        /// Converts a point from the given view's coordinates into this view's and tests it against
        /// Bounds; a null view means window coordinates, following the AppKit conversion rule.
        /// </summary>
        public bool ContainsPointInView(CGPoint location, NSView view)
        {
            CGPoint converted = ConvertPointFromView(location, view);
            return Bounds.Contains(converted);
        }

        /// <summary>
        /// Clamps the position, taking the width from the body's current frame.
        /// </summary>
        public void RefreshFrame()
        {
            KeepWithinSuperview(0, false);
        }

        /// <summary>
        /// Keeps the popup inside the superview, letting the handle ring hang resizeExtent past
        /// each edge. For example, with a superview 800 wide, width 200, extent 5 and x 700, the
        /// right edge would pass 795, so x becomes 595.
        /// </summary>
        void KeepWithinSuperview(nfloat width, bool useWidth)
        {
            if (Superview == null)
                return;

            // The size may shrink first, so the position checks below see the final size.
            ClampToSuperview();

            // Minimized popups use the whole frame width; otherwise the explicit width is used if
            // given, or else the body's width.
            nfloat applyWidth = IsMinimized ? Frame.Width : (useWidth ? width : ThemedBody.Frame.Width);

            CGPoint origin = Frame.Location;
            nfloat x;
            if (origin.X < -resizeExtent)
                x = -resizeExtent;
            else if (Frame.Location.X + applyWidth > Superview.Frame.Width - resizeExtent)
                x = Superview.Frame.Width - applyWidth - resizeExtent;
            else
                x = Frame.Location.X;

            // Minimized popups may slide down until only the header height is still above the
            // superview's bottom.
            nfloat minY = IsMinimized ? -Frame.Height + titleBar.Frame.Height - resizeExtent : -resizeExtent;

            origin = Frame.Location;
            nfloat y;
            // The upper limit is lowered by Index. For example, with a superview 600 tall, Index
            // 20, height 150 and extent 5, the limit is 585 and y becomes 435.
            if (origin.Y < minY)
                y = minY;
            else if (Frame.Location.Y + Frame.Height > Superview.Frame.Height - (nfloat)Index + resizeExtent)
                y = Superview.Frame.Height - (nfloat)Index - Frame.Height + resizeExtent;
            else
                y = Frame.Location.Y;

            SetFrameOrigin(new CGPoint(x, y));
        }

        /// <summary>
        /// Clamps both axes using margin. The left and bottom limits use margin minus resizeExtent,
        /// and the right uses margin plus it; with margin 10 and extent 5 the minimum x is 5 and
        /// the right edge stays 15 inside. Index is not applied here.
        /// </summary>
        public void PositionHorizontally(nfloat margin)
        {
            nfloat outerMargin = margin + resizeExtent;
            nfloat innerMargin = margin - resizeExtent;
            ClampToSuperview();

            nfloat width = IsMinimized ? Frame.Width : ThemedBody.Frame.Width;

            CGPoint origin = Frame.Location;
            nfloat x;
            if (origin.X < innerMargin)
                x = innerMargin;
            else if (Frame.Location.X + width > Superview.Frame.Width - outerMargin)
                x = Superview.Frame.Width - width - outerMargin;
            else
                x = Frame.Location.X;

            // Minimized popups may go below the bottom until the header height plus the outer
            // margin is left above it.
            nfloat minY = IsMinimized ? -Frame.Height + titleBar.Frame.Height + outerMargin : innerMargin;

            origin = Frame.Location;
            nfloat y;
            if (origin.Y < minY)
                y = minY;
            else if (Frame.Location.Y + Frame.Height > Superview.Frame.Height - innerMargin)
                y = Superview.Frame.Height - Frame.Height - innerMargin;
            else
                y = Frame.Location.Y;

            SetFrameOrigin(new CGPoint(x, y));
        }

        /// <summary>
        /// Lets the first click in an inactive window reach this view when it is interactive or
        /// ShowsOnLoad is set.
        /// </summary>
        public override bool AcceptsFirstMouse(NSEvent theEvent)
        {
            return _isInteractive || _showsOnLoad;
        }

        /// <summary>
        /// Clicked fires only when a press is pending, and _isDismissed is cleared on every
        /// mouse-up.
        /// </summary>
        public override void MouseUp(NSEvent theEvent)
        {
            if (_isPressed)
            {
                _isPressed = false;
                Clicked?.Invoke();
            }
            _isDismissed = false;
        }

        /// <summary>
        /// The empty override does not call base, so move events stop here.
        /// </summary>
        public override void MouseMoved(NSEvent theEvent)
        {
        }

        /// <summary>
        /// The empty override does not call base, so drag events stop here; movement comes through
        /// the header's Dragged event instead.
        /// </summary>
        public override void MouseDragged(NSEvent theEvent)
        {
        }

        /// <summary>
        /// Runs on every attach and detach. The old outer constraints' constants are copied, the
        /// constraints are disposed and new ones are built for the new superview, and only the
        /// pinned ones are installed.
        /// </summary>
        public override void ViewDidMoveToSuperview()
        {
            base.ViewDidMoveToSuperview();

            // The constants must be read before Dispose releases the old constraints.
            nfloat topConstant = c_top != null ? c_top.Constant : 0;
            nfloat leftConstant = c_left != null ? c_left.Constant : 0;
            nfloat rightConstant = c_right != null ? c_right.Constant : 0;
            nfloat bottomConstant = c_bottom != null ? c_bottom.Constant : 0;

            c_top?.Dispose();
            c_left?.Dispose();
            c_right?.Dispose();
            c_bottom?.Dispose();

            if (Superview != null)
            {
                // Each edge equals the superview's edge plus its constant, so a positive
                // RightOffset or BottomOffset pushes that edge outward past the superview's, and a
                // negative one pulls it inward.
                c_top = NSLayoutConstraint.Create(this, NSLayoutAttribute.Top, NSLayoutRelation.Equal, Superview, NSLayoutAttribute.Top, 1, topConstant);
                c_left = NSLayoutConstraint.Create(this, NSLayoutAttribute.Left, NSLayoutRelation.Equal, Superview, NSLayoutAttribute.Left, 1, leftConstant);
                c_right = NSLayoutConstraint.Create(this, NSLayoutAttribute.Right, NSLayoutRelation.Equal, Superview, NSLayoutAttribute.Right, 1, rightConstant);
                c_bottom = NSLayoutConstraint.Create(this, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, Superview, NSLayoutAttribute.Bottom, 1, bottomConstant);

                if (c_pinTop)
                    Superview.AddConstraint(c_top);
                if (c_pinLeft)
                    Superview.AddConstraint(c_left);
                if (c_pinRight)
                    Superview.AddConstraint(c_right);
                if (c_pinBottom)
                    Superview.AddConstraint(c_bottom);
                // Attached: the detached placeholders below are not needed.
                return;
            }

            // Detached: keep the constants until a superview is available.
            c_top = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, topConstant);
            c_left = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, leftConstant);
            c_right = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, rightConstant);
            c_bottom = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, bottomConstant);
        }

        /// <summary>
        /// Removes only constraints owned by this view, including c_fw/c_fh when installed, which
        /// CreateConstraints adds back only when active and not minimized. The outer constraints
        /// live on the superview and are untouched.
        /// </summary>
        protected void RebuildConstraints()
        {
            RemoveConstraints(Constraints);
            AddConstraints(CreateConstraints().ToArray());

            if (_isOpen)
            {
                titleBar.Hidden = false;
                ApplyRoundedCorners();
            }
            else
            {
                ResetRoundedCorners();
                titleBar.Hidden = true;
            }
        }

        /// <summary>
        /// For example, c_fw 200, c_fh 100 and extent 5 while open give a frame of 210 by 126;
        /// inactive popups keep their frame.
        /// </summary>
        protected void ResizeToContent()
        {
            if (!IsActive)
                return;

            nfloat border = resizeExtent + resizeExtent;
            SetFrameSize(new CGSize(border + c_fw.Constant, border + c_fh.Constant + (_isOpen ? titleBarHeight : 0)));
        }

        /// <summary>
        /// Does nothing when detached, inactive, minimized or pressed. Otherwise it shrinks the
        /// body constants when the frame extends past the superview, never below the content
        /// minimums.
        /// </summary>
        protected void ClampToSuperview()
        {
            if (Superview == null)
                return;
            if (!IsActive || IsMinimized || IsPressed)
                return;

            // For example, a superview 800 wide, x 650 and width 210 give -60, so c_fw goes from
            // 200 to 140 provided ContentWidth is at most 140.
            nfloat overflowX = Superview.Frame.Width - Frame.X - Frame.Width;
            if (overflowX < 0)
                c_fw.Constant = (nfloat)Math.Max((double)ContentWidth, (double)(c_fw.Constant + overflowX));

            // Negative only when the origin itself lies beyond the superview's height; the body
            // height is then reduced by that amount.
            nfloat overflowY = Superview.Frame.Height - Frame.Y;
            if (overflowY < 0)
                c_fh.Constant = (nfloat)Math.Max((double)ContentHeight, (double)(c_fh.Constant + overflowY));

            ResizeToContent();
        }

        /// <summary>
        /// Once visible again, the frame is resized from the stored constants.
        /// </summary>
        public override void ViewDidUnhide()
        {
            base.ViewDidUnhide();
            ResizeToContent();
        }

        /// <summary>
        /// Ignored while inactive. The accumulators are reset so fractions left from an earlier
        /// drag do not carry over.
        /// </summary>
        void OnHandlePressed()
        {
            if (!IsActive)
                return;

            _isTracking = true;
            pendingWidthDelta = 0;
            pendingHeightDelta = 0;

            StateChanged?.Invoke(_isTracking);
        }

        void OnHandleReleased()
        {
            if (!IsActive)
                return;

            _isTracking = false;

            StateChanged?.Invoke(_isTracking);
        }

        /// <summary>
        /// Each handler passes the drag delta to the edges its handle controls and resizes the
        /// frame only if some edge changed.
        /// </summary>
        void OnTopDragged(CGSize size)
        {
            if (ResizeTop(size.Height))
                ResizeToContent();
        }

        void OnTopRightDragged(CGSize size)
        {
            // The non-short-circuit | makes both edges run even when the first one already
            // reported a change.
            if (ResizeRight(size.Width) | ResizeTop(size.Height))
                ResizeToContent();
        }

        void OnRightDragged(CGSize size)
        {
            if (ResizeRight(size.Width))
                ResizeToContent();
        }

        void OnBottomRightDragged(CGSize size)
        {
            if (ResizeRight(size.Width) | ResizeBottom(size.Height))
                ResizeToContent();
        }

        void OnBottomDragged(CGSize size)
        {
            if (ResizeBottom(size.Height))
                ResizeToContent();
        }

        void OnBottomLeftDragged(CGSize size)
        {
            if (ResizeLeft(size.Width) | ResizeBottom(size.Height))
                ResizeToContent();
        }

        void OnLeftDragged(CGSize size)
        {
            if (ResizeLeft(size.Width))
                ResizeToContent();
        }

        void OnTopLeftDragged(CGSize size)
        {
            if (ResizeLeft(size.Width) | ResizeTop(size.Height))
                ResizeToContent();
        }

        /// <summary> Moves the left edge, keeping the right edge in place. </summary>
        bool ResizeLeft(nfloat position)
        {
            // A pinned left edge returns before accumulating, so its drag delta is discarded.
            if (PinLeft)
                return false;

            // Deltas build up until they reach a whole point. Floor gives a step toward negative
            // infinity: 1.3 gives step 1 with 0.3 left over, and -1.2 gives step -2 with 0.8 left
            // over.
            pendingWidthDelta += position;
            if (Math.Abs((double)pendingWidthDelta) < 1)
                return false;

            nfloat step = (nfloat)Math.Floor((double)pendingWidthDelta);
            pendingWidthDelta -= step;

            nfloat x = Frame.X;
            nfloat width = c_fw.Constant;
            // A positive step pulls the left edge right and shrinks the body; any amount below
            // ContentWidth goes back into the accumulator. For example, width 200, minimum 180 and
            // step 30 give width 180, 10 pending, and x moving by 20.
            if (step > 0)
            {
                width -= step;
                if (width < ContentWidth)
                {
                    pendingWidthDelta += ContentWidth - width;
                    width = ContentWidth;
                }
                x += c_fw.Constant - width;
            }
            else
            {
                // A negative step pushes the left edge left and widens the body by the distance
                // moved, stopping at x 0. For example, x 3 with step -5 ends at x 0, 2 is carried
                // back as -2 pending, and width grows by 3.
                x += step;
                if (x <= 0)
                {
                    pendingWidthDelta += x;
                    x = 0;
                }
                width = width + (Frame.X - x);
            }

            SetFrameOrigin(new CGPoint(x, Frame.Y));
            c_fw.Constant = width;
            // Remembered so Expand can restore this width later.
            expandedWidth = width;
            NeedsUpdateConstraints = true;
            return true;
        }

        /// <summary> Moves the top edge. </summary>
        bool ResizeTop(nfloat position)
        {
            // The origin stays put, so the height grows or shrinks at the top. maxTop is the
            // highest allowed top edge; for example, a superview 600 tall, Index 20 and extent 5
            // give 585.
            if (Superview == null || PinTop)
                return false;

            nfloat maxTop = Superview.Frame.Height - ((nfloat)Index - resizeExtent);
            pendingHeightDelta += position;
            if (Math.Abs((double)pendingHeightDelta) < 1)
                return false;

            nfloat step = (nfloat)Math.Floor((double)pendingHeightDelta);
            pendingHeightDelta -= step;

            nfloat height = c_fh.Constant + step;
            if (step > 0)
            {
                nfloat newHeight = Frame.Height + step;
                if (Frame.Y + newHeight > maxTop)
                {
                    // Only the room left under maxTop is used and the rest is carried. For
                    // example, y 400, height 150, maxTop 585 and step 50 give +35 with 15 pending.
                    nfloat available = maxTop - Frame.Y - Frame.Height;
                    height = c_fh.Constant + available;
                    pendingHeightDelta += step - available;
                }
            }
            else if (height < ContentHeight)
            {
                // The part below ContentHeight is carried as a negative delta. For example, height
                // 110, step -20 and minimum 100 give height 100 with -10 pending.
                pendingHeightDelta += c_fh.Constant + step - ContentHeight;
                height = ContentHeight;
            }

            c_fh.Constant = height;
            expandedHeight = height;
            return true;
        }

        /// <summary> Moves the right edge. </summary>
        bool ResizeRight(nfloat position)
        {
            // Shares the width accumulator with ResizeLeft and keeps the frame's right edge within
            // the superview's width.
            if (Superview == null || PinRight)
                return false;

            pendingWidthDelta += position;
            if (Math.Abs((double)pendingWidthDelta) < 1)
                return false;

            nfloat step = (nfloat)Math.Floor((double)pendingWidthDelta);
            pendingWidthDelta -= step;

            nfloat width = c_fw.Constant + step;
            if (step > 0)
            {
                nfloat newWidth = Frame.Width + step;
                if (Frame.X + newWidth > Superview.Frame.Width)
                {
                    // For example, superview 800, x 550, width 210 and step 60 leave 40 of room,
                    // so the body grows by 40 with 20 pending.
                    nfloat available = Superview.Frame.Width - Frame.X - Frame.Width;
                    width = c_fw.Constant + available;
                    pendingWidthDelta += step - available;
                }
            }
            else if (width < ContentWidth)
            {
                pendingWidthDelta += c_fw.Constant + step - ContentWidth;
                width = ContentWidth;
            }

            c_fw.Constant = width;
            expandedWidth = width;
            return true;
        }

        /// <summary> Moves the bottom edge, keeping the top edge in place. </summary>
        bool ResizeBottom(nfloat position)
        {
            // A positive step raises the bottom edge and shrinks the body, and the origin moves up
            // by the actual shrink. A negative step lowers it and grows the body, stopping at y 0,
            // where the overshoot is carried back.
            if (PinBottom)
                return false;

            pendingHeightDelta += position;
            if (Math.Abs((double)pendingHeightDelta) < 1)
                return false;

            nfloat step = (nfloat)Math.Floor((double)pendingHeightDelta);
            pendingHeightDelta -= step;

            nfloat y = Frame.Y;
            nfloat height = c_fh.Constant;
            if (step > 0)
            {
                height -= step;
                if (height < ContentHeight)
                {
                    pendingHeightDelta += ContentHeight - height;
                    height = ContentHeight;
                }
                // For example, height 150, minimum 100 and step 70 give height 100 with 20
                // pending, and y rises by 50.
                y += c_fh.Constant - height;
            }
            else
            {
                y += step;
                if (y <= 0)
                {
                    pendingHeightDelta += y;
                    y = 0;
                }
                height = height + (Frame.Y - y);
            }

            SetFrameOrigin(new CGPoint(Frame.X, y));
            c_fh.Constant = height;
            // Remembered so Expand can restore this height later.
            expandedHeight = height;
            return true;
        }

        /// <summary>
        /// Handlers are detached before the handles and header are disposed, so no disposed view
        /// keeps calling back into this one.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubscribeEvents();

                top.Dispose();
                topRight.Dispose();
                right.Dispose();
                bottomRight.Dispose();
                bottom.Dispose();
                bottomLeft.Dispose();
                left.Dispose();
                topLeft.Dispose();

                titleBar.Dispose();
                frame.Dispose();
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
