/*
 * Draws a tab-shaped header that hosts a title and a close button, and turns presses and drags on
 * the tab into select, tear-off, window-move and drop actions. The constructor creates the
 * controls, lays them out, and then binds them to the view model. The view model's Invalidate call
 * comes last. Drawing, hit testing and window placement all read the corner points that
 * CreateTabOutline writes, and these are rebuilt whenever tabShape is cleared. Mouse handlers
 * publish grab, move and drop events. A tear registers BeginWindowDrag with the viewport request
 * register, and that method adds a global mouse-up monitor and a window-moved handler, which
 * StopObserving removes.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AppKit;
using Foundation;
using CoreGraphics;
using Velbebex.Common.Types.Events;
using Velbebex.Interfaces.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.EventPublishers;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Viewports;

namespace SerialDecodingViews
{
	public class MemberHeaderView : NSView 
	{
		#region Fields

		/// <summary>
		/// Closed path that is filled with fillColor; null means DrawRect must rebuild both paths
		/// and the corner points.
		/// </summary>
		private NSBezierPath tabShape;
		/// <summary>
		/// Open path through three sides that is stroked with borderColor; the edge between
		/// wideLeft and wideRight is left unstroked.
		/// </summary>
		private NSBezierPath tabOutline;

		private ThemedTextField2 titleField;

		/// <summary>
		/// Both buttons sit at the same spot and run CloseCommand; ApplyTabState shows
		/// selectedCloseButton only in the Selected state and closeButton in the other states.
		/// </summary>
		private ThemedButton3 selectedCloseButton,closeButton;
		private NSColor fillColor;

		private readonly MemberHeaderViewModel viewModel;

		/// <summary>
		/// Owns the body view, the subviews and the bindings; all are released together in Dispose.
		/// </summary>
		private readonly CompositeDisposable disposables = new CompositeDisposable();

		private readonly ViewportRequestRegister viewportRequests = VelbebexIoC.Default.Resolve<ViewportRequestRegister>();
		private readonly AxisLayoutRequestRegister axisLayoutRequests = VelbebexIoC.Default.Resolve<AxisLayoutRequestRegister>();
		private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
		private readonly IEventPublisher eventPublisher = VelbebexIoC.Default.Resolve<IEventPublisher>();
		private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();

		/// <summary>
		/// Written by CreateTabOutline and read by HitTestTab and MoveWindowUnderCursor; while all
		/// four are zero, every cross product in HitTestTab is zero, so no press counts as a tab
		/// hit.
		/// </summary>
		private CGPoint narrowLeft,narrowRight,wideLeft,wideRight;

		private NSTrackingArea trackingArea;
		/// <summary>
		/// Set only by a MouseDown inside the tab; MouseDragged does nothing while it is false.
		/// </summary>
		private bool mouseIsDown;

		private nfloat borderWidth;

		private NSColor borderColor;

		private string title;

		private bool localizeTitle;

		/// <summary>
		/// Token for the global left-mouse-up monitor that BeginWindowDrag adds; StopObserving
		/// removes it.
		/// </summary>
		private NSObject eventMonitor;

		private IDisposable windowMoveSubscription;

		#endregion

		#region Ctor
		/// <summary>
		/// The controls must exist before constraints and bindings refer to them, which is why the
		/// calls run in this order.
		/// </summary>
		public MemberHeaderView(MemberHeaderViewModel viewModel, string title = null, bool localizeTitle = false)
		{
			this.viewModel = viewModel;
			this.title = title;
			this.localizeTitle = localizeTitle;
			CreateControls();
			CreateConstraints();
			CreateBindings();
			this.viewModel.Invalidate();
		}

		/// <summary>
		/// Window that held the view when a tear began, captured before TearCommand runs.
		/// </summary>
		public NSWindow DraggedWindow { get; private set; }

		/// <summary>
		/// Cursor position in screen coordinates at the moment of the tear.
		/// </summary>
		public CGPoint DragScreenPoint { get; private set; }

		public NSView BodyView { get; private set; }

		public Guid MemberId
		{
			get
			{
				return viewModel.MemberId;
			}
		}

		private void CreateControls()
		{
			// The locator's result must be an NSView; otherwise BodyView is null and the next line
			// throws.
			BodyView = viewLocator.CreateView(viewModel.Body.GetType(),viewModel.Body) as NSView;

			BodyView.TranslatesAutoresizingMaskIntoConstraints = false;
			disposables.Add(BodyView);

			titleField = new ThemedTextField2
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				BackgroundTheme = ThemeArgs.BackPanel,
				Alignment = NSTextAlignment.Center,
				Font = AppFonts.SystemFontMedium,
				MaximumNumberOfLines = 1,
				LineBreakMode = NSLineBreakMode.TruncatingTail
			};

			AddSubview(titleField);
			disposables.Add(titleField);

			var buttonSize = new CGSize(19f,19f);

			selectedCloseButton = new ThemedButton3(new PlainIconImage(string.Empty,0,0))
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Title = string.Empty,
				IconName = "IconsImages.close_small_alpha_64x64",
				BackgroundTheme = ThemeArgs.BackPanel,
				ImageSize = buttonSize,
				RoundedCornerRadius = 9f,
				BorderWidth = 0f
			};

			AddSubview(selectedCloseButton);
			disposables.Add(selectedCloseButton);

			closeButton = new ThemedButton3
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Title = string.Empty,
				IconName = "IconsImages.close_small_alpha_64x64",
				BackgroundTheme = ThemeArgs.BackPanel,
				ImageSize = buttonSize,
				RoundedCornerRadius = 9f,
				BorderWidth = 0f
			};

			AddSubview(closeButton);
			disposables.Add(closeButton);
		}

		private void CreateConstraints()
		{
			// Title is 20 high, ends at selectedCloseButton's left edge, starts at least 4 from
			// the left, and its centre stays at or left of the view's centre; both 20 by 20
			// buttons sit 10 in from the right edge.
			AddConstraints(new[]
			{
				NSLayoutConstraint.Create(titleField,NSLayoutAttribute.Height,NSLayoutRelation.Equal,1,20),
				NSLayoutConstraint.Create(titleField,NSLayoutAttribute.Right,NSLayoutRelation.Equal,selectedCloseButton,NSLayoutAttribute.Left,1,0),
				NSLayoutConstraint.Create(titleField,NSLayoutAttribute.Left,NSLayoutRelation.GreaterThanOrEqual,this,NSLayoutAttribute.Left,1,4),
				NSLayoutConstraint.Create(titleField,NSLayoutAttribute.CenterX,NSLayoutRelation.LessThanOrEqual,this,NSLayoutAttribute.CenterX,1,0),
				NSLayoutConstraint.Create(titleField,NSLayoutAttribute.CenterY,NSLayoutRelation.Equal,this,NSLayoutAttribute.CenterY,1,0),
				NSLayoutConstraint.Create(selectedCloseButton,NSLayoutAttribute.Height,NSLayoutRelation.Equal,1,20),
				NSLayoutConstraint.Create(selectedCloseButton,NSLayoutAttribute.Width,NSLayoutRelation.Equal,1,20),
				NSLayoutConstraint.Create(selectedCloseButton,NSLayoutAttribute.Right,NSLayoutRelation.Equal,this,NSLayoutAttribute.Right,1,-10),
				NSLayoutConstraint.Create(selectedCloseButton,NSLayoutAttribute.CenterY,NSLayoutRelation.Equal,this,NSLayoutAttribute.CenterY,1,0),
				NSLayoutConstraint.Create(closeButton,NSLayoutAttribute.Height,NSLayoutRelation.Equal,1,20),
				NSLayoutConstraint.Create(closeButton,NSLayoutAttribute.Width,NSLayoutRelation.Equal,1,20),
				NSLayoutConstraint.Create(closeButton,NSLayoutAttribute.Right,NSLayoutRelation.Equal,this,NSLayoutAttribute.Right,1,-10),
				NSLayoutConstraint.Create(closeButton,NSLayoutAttribute.CenterY,NSLayoutRelation.Equal,this,NSLayoutAttribute.CenterY,1,0)
			});
		}

		private void CreateBindings()
		{
			// The title comes from one of three sources, in this order: with no usable title text
			// it follows viewModel.Name, with localizeTitle set it is localized, and otherwise it
			// is fixed text.
			var noTitle = string.IsNullOrWhiteSpace(title);

			if(noTitle)
				disposables.Add(titleField.AttachPropertyUp(() => titleField.StringValue,viewModel,() => viewModel.Name));
			else if(localizeTitle)
				disposables.Add(titleField.Localize(title));
			else
				titleField.StringValue = title;
			disposables.Add(CommandBindingExtensions.BindCommand(selectedCloseButton,viewModel.CloseCommand));

			disposables.Add(CommandBindingExtensions.BindCommand(closeButton,viewModel.CloseCommand));

			disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsByTypeSelected,OnByTypeSelectedChanged));

			disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsVisible,OnVisibleChanged));

			// Plain event subscription that disposables does not cover; Dispose removes it.
			viewModel.CloseCommand.CanExecuteChanged += OnCloseCanExecuteChanged;

			disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsVisuallySelected,OnVisuallySelectedChanged));

			// Theme changes are moved to the main scheduler because ApplyTabState touches views.
			disposables.Add(Theme.ThemeChanged.ObserveOn(synchronizer.MainScheduler).Subscribe(OnThemeChanged));

			// Applies the starting Hidden value and tab look without waiting for a change.
			OnVisibleChanged(viewModel.IsVisible);
		}
		#endregion

		#region Functions

		/// <summary>
		/// Registers the request, with no callback, before DockCommand runs.
		/// </summary>
		public void RequestDock()
		{
			axisLayoutRequests.RegisterRequest(this,null,true);
			viewModel.DockCommand.Execute(null);
		}

		/// <summary>
		/// Selecting the tab also brings its window to the front and makes it key.
		/// </summary>
		private void OnByTypeSelectedChanged(bool isSelected)
		{
			if(isSelected)
				BringWindowToFront();
			ApplyTabState(isSelected ? NSTabState.Selected : NSTabState.Background);
		}

		private void BringWindowToFront()
		{
			if(Window == null)
				return;
			Window.MakeKeyAndOrderFront(this);
		}

		private void OnVisibleChanged(bool isVisible)
		{
			Hidden = !isVisible;

			ApplyTabState(viewModel.IsByTypeSelected ? NSTabState.Selected : NSTabState.Background);
		}

		private void OnCloseCanExecuteChanged(object sender,EventArgs e)
		{
			ApplyTabState(viewModel.IsByTypeSelected ? NSTabState.Selected : NSTabState.Background);
		}

		#endregion

		#region Overrides

		/// <summary>
		/// A release inside an unselected tab runs SelectCommand; otherwise the tab look is
		/// restored. A drop is published on every release, whether or not a drag happened.
		/// </summary>
		public override void MouseUp(NSEvent theEvent)
		{
			mouseIsDown = false;
			CGPoint point = ConvertPointFromView(theEvent.LocationInWindow,null);
			if(HitTestTab(point) && !viewModel.IsByTypeSelected)
				viewModel.SelectCommand.Execute(null);
			else
				ApplyTabState(viewModel.IsByTypeSelected ? NSTabState.Selected : NSTabState.Background);
			PublishDrop(theEvent);

			CursorManager.PushCursor(Cursors.Hand);
		}

		public override void MouseMoved(NSEvent theEvent)
		{
			// Checks whether this view itself is under the pointer, and not one of its subviews
			// such as a button.
			NSView hitView = theEvent.Window.ContentView.HitTest(theEvent.LocationInWindow);

			if(!object.Equals(this,hitView))
			{
				if(NSCursor.CurrentCursor == NSCursor.ArrowCursor)
					return;
				CursorManager.PushCursor(Cursors.Normal);

				return;
			}

			if(NSCursor.CurrentCursor != NSCursor.PointingHandCursor)
				CursorManager.PushCursor(Cursors.Hand);

			PublishMove(theEvent);

			base.MouseMoved(theEvent);
		}

		/// <summary>
		/// Presses outside the trapezoid, such as in its corners, are ignored, so mouseIsDown stays
		/// false and later drags do nothing.
		/// </summary>
		public override void MouseDown(NSEvent theEvent)
		{
			CGPoint point = ConvertPointFromView(theEvent.LocationInWindow,null);
			if(!HitTestTab(point))
				return;
			mouseIsDown = true;
			ApplyTabState(NSTabState.Pressed);
			CursorManager.PushCursor(Cursors.Grab);

			PublishGrab(theEvent);
		}

		public override void MouseEntered(NSEvent theEvent)
		{
			CursorManager.PushCursor(Cursors.Hand);
		}

		/// <summary>
		/// If TearCommand can run, the tab is torn off and the window drag is handed to
		/// BeginWindowDrag. If only CloseCommand can run, the current window follows the cursor. If
		/// neither can run, only the base handler runs.
		/// </summary>
		public override void MouseDragged(NSEvent theEvent)
		{
			if(!mouseIsDown)
				return;

			if(viewModel.TearCommand.CanExecute(null))
			{
				DraggedWindow = Window;

				DragScreenPoint = theEvent.Window.ConvertPointToScreen(new CGPoint(theEvent.LocationInWindow.X,theEvent.LocationInWindow.Y));

				viewportRequests.RegisterRequest(this,() => BeginWindowDrag(theEvent),true);

				viewModel.TearCommand.Execute(null);

				PublishGrab(theEvent);
			}
			else if(viewModel.CloseCommand.CanExecute(null))
			{
				PublishMove(theEvent);

				NSWindow window = theEvent.Window;

				// A zoomed window is unzoomed first so the frame used for placement has its normal
				// size.
				if(window.IsZoomed)
					window.Zoom(this);
				CGPoint screenPoint = window.ConvertPointToScreen(theEvent.LocationInWindow);
				MoveWindowUnderCursor(window,screenPoint);
			}

			base.MouseDragged(theEvent);
		}

		/// <summary>
		/// Centres the window horizontally on the cursor, with the cursor half a tab below the
		/// title bar. Example: frame 800 by 600 with content height 578 gives a title bar of 22;
		/// bounds 30 high with border 1 gives a tab height of 30; cursor (1000,500) gives top-left
		/// (600,537).
		/// </summary>
		private void MoveWindowUnderCursor(NSWindow window,CGPoint screenPoint)
		{
			var titleBarHeight = window.Frame.Height - window.ContentLayoutRect.Height;

			var tabHeight = wideLeft.Y - narrowLeft.Y;

			var topLeft = new CGPoint(screenPoint.X - window.Frame.Width / 2f,screenPoint.Y + titleBarHeight + tabHeight / 2f);

			window.SetFrameTopLeftPoint(topLeft);
		}

		/// <summary>
		/// During a press the base handler is skipped; in both cases one cursor is popped.
		/// </summary>
		public override void MouseExited(NSEvent theEvent)
		{
			ApplyTabState(viewModel.IsByTypeSelected ? NSTabState.Selected : NSTabState.Background);

			if(mouseIsDown)
			{
				CursorManager.PopCursor();

				return;
			}
			base.MouseExited(theEvent);

			CursorManager.PopCursor();
		}

		/// <summary>
		/// A SearchWindow that cannot be torn is made half transparent while dragged; screen
		/// coordinates are cut to int.
		/// </summary>
		private void PublishGrab(NSEvent theEvent)
		{
			CGPoint screenPoint = theEvent.Window.ConvertPointToScreen(theEvent.LocationInWindow);
			SearchWindow searchWindow = theEvent.Window as SearchWindow;

			if(searchWindow != null && !viewModel.TearCommand.CanExecute(null))
				theEvent.Window.AlphaValue = 0.5f;

			eventPublisher.Publish(new ViewsGrabEvent((int)screenPoint.X,(int)screenPoint.Y,this,theEvent.Window));
		}

		private void PublishMove(NSEvent theEvent)
		{
			CGPoint screenPoint = theEvent.Window.ConvertPointToScreen(theEvent.LocationInWindow);
			SearchWindow searchWindow = theEvent.Window as SearchWindow;

			if(searchWindow != null && !viewModel.TearCommand.CanExecute(null))
				theEvent.Window.AlphaValue = 0.5f;

			eventPublisher.Publish(new ViewsMoveEvent((int)screenPoint.X,(int)screenPoint.Y,this,theEvent.Window));
		}

		/// <summary>
		/// Restores full opacity and replaces the whole style mask of a SearchWindow with
		/// TexturedBackground before the drop is published.
		/// </summary>
		private void PublishDrop(NSEvent theEvent)
		{
			CGPoint screenPoint = theEvent.Window.ConvertPointToScreen(theEvent.LocationInWindow);
			SearchWindow searchWindow = theEvent.Window as SearchWindow;

			if(searchWindow != null)
			{
				theEvent.Window.AlphaValue = 1f;

				theEvent.Window.StyleMask = NSWindowStyle.TexturedBackground;
			}

			eventPublisher.Publish(new ViewsDropEvent((int)screenPoint.X,(int)screenPoint.Y,this));
		}

		/// <summary>
		/// StopObserving runs first so a repeated call does not leave a second monitor or
		/// subscription behind. Moving the window is then left to the system.
		/// </summary>
		private void BeginWindowDrag(NSEvent theEvent)
		{
			if(Window == null)
				return;
			StopObserving();

			Window.PerformWindowDrag(theEvent);

			eventMonitor = NSEvent.AddGlobalMonitorForEventsMatchingMask(NSEventMask.LeftMouseUp,OnGlobalMouseUp);

			INSWindowDelegate windowDelegate = Window.Delegate;

			MainWindowDelegate observer = windowDelegate as MainWindowDelegate;

			if(observer != null)
			{
				// The disposable is created before subscribing so StopObserving can undo the
				// subscription; this happens only when the delegate is a MainWindowDelegate.
				windowMoveSubscription = Disposable.Create(() => observer.WindowMoved -= OnWindowMoved);

				observer.WindowMoved += OnWindowMoved;
			}
		}

		/// <summary>
		/// Replays a drag at the view's centre so MouseDragged runs again while the window moves;
		/// it acts only while mouseIsDown is still true.
		/// </summary>
		private void OnWindowMoved(NSNotification notification)
		{
			NSEvent dragEvent = NSEvent.MouseEvent(NSEventType.LeftMouseDragged,GetCenterInWindow(),0,0,Window.WindowNumber,NSGraphicsContext.CurrentContext,0,0,1f);

			MouseDragged(dragEvent);
		}

		/// <summary>
		/// Stops observing first so the synthesized release cannot re-enter. While still in a
		/// window, the release is replayed at the view's centre and the drop point is that centre.
		/// Without a window, the state is reset and no drop is published.
		/// </summary>
		private void OnGlobalMouseUp(NSEvent theEvent)
		{
			StopObserving();

			if(Window != null)
			{
				NSEvent upEvent = NSEvent.MouseEvent(NSEventType.LeftMouseUp,GetCenterInWindow(),0,0,Window.WindowNumber,NSGraphicsContext.CurrentContext,0,0,1f);

				MouseUp(upEvent);

				return;
			}

			mouseIsDown = false;
			ApplyTabState(viewModel.IsByTypeSelected ? NSTabState.Selected : NSTabState.Background);

			CursorManager.PushCursor(Cursors.Hand);
		}

		/// <summary>
		/// Centre of the frame size in the view's own coordinates, converted to window coordinates;
		/// a 200 by 30 frame gives local (100,15).
		/// </summary>
		private CGPoint GetCenterInWindow()
		{
			CGRect frame = Frame;

			nfloat x = frame.Width / 2f;

			nfloat y = frame.Height / 2f;

			return ConvertPointToView(new CGPoint(x,y),null);
		}

		/// <summary>
		/// Safe to call repeatedly, because each field is cleared after it is released.
		/// </summary>
		private void StopObserving()
		{

			if(eventMonitor != null)
			{
				NSEvent.RemoveMonitor(eventMonitor);

				eventMonitor = null;
			}

			if(windowMoveSubscription != null)
			{
				windowMoveSubscription.Dispose();

				windowMoveSubscription = null;
			}
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			// The geometry is built from the bounds whenever tabShape is null. OnVisuallySelectedChanged
			// and SetFrameSize clear tabShape so that both paths and the corner points are rebuilt with
			// the new border width or size.
			if(tabShape == null)
			{
				tabShape = CreateTabShape(Bounds);

				tabOutline = CreateTabOutline(Bounds);
			}

			// The fill is drawn first so the border stroke lands on top of it.
			fillColor.SetFill();

			tabShape.Fill();

			borderColor.SetStroke();

			tabOutline.Stroke();

			base.DrawRect(dirtyRect);
		}

		/// <summary>
		/// Also replaces the tracking area so MouseMoved, MouseEntered and MouseExited cover the
		/// new size.
		/// </summary>
		public override void SetFrameSize(CGSize newSize)
		{
			base.SetFrameSize(newSize); 

			tabShape = null;

			NeedsDisplay = true;

			if(trackingArea != null)
				RemoveTrackingArea(trackingArea);

			trackingArea = new NSTrackingArea(new CGRect(0,0,newSize.Width,newSize.Height),NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveInActiveApp,this,null);

			AddTrackingArea(trackingArea);
		}

		/// <summary>
		/// Also stores the four corner points. Example: bounds 200 by 30 with border 1 gives
		/// narrowLeft (10,0), narrowRight (190,0), wideLeft (0,30) and wideRight (200,30). The path
		/// runs wideRight, narrowRight, narrowLeft, wideLeft.
		/// </summary>
		private NSBezierPath CreateTabOutline(CGRect rect)
		{
			narrowLeft = new CGPoint(rect.Left + 10,rect.Top + borderWidth - 1);

			narrowRight = new CGPoint(rect.Right - 10,rect.Top + borderWidth - 1);

			wideLeft = new CGPoint(rect.Left,rect.Bottom);

			wideRight = new CGPoint(rect.Right,rect.Bottom);

			NSBezierPath path = new NSBezierPath
			{
				LineWidth = borderWidth,
				LineJoinStyle = NSLineJoinStyle.Bevel,
				LineCapStyle = NSLineCapStyle.Square
			};

			path.Append(new[] { wideRight });

			path.LineTo(narrowRight);

			path.LineTo(narrowLeft);

			path.LineTo(wideLeft);

			return path;
		}

		/// <summary>
		/// Recomputes the same corner points, then closes the outline back to wideRight so it can
		/// be filled.
		/// </summary>
		private NSBezierPath CreateTabShape(CGRect rect)
		{
			NSBezierPath path = CreateTabOutline(rect);

			path.LineTo(wideRight);
			return path;
		}

		/// <summary>
		/// The state picks the title theme, which close button is shown and the fill colour; a
		/// close button stays hidden when CloseCommand cannot run. The border colour depends only
		/// on IsVisuallySelected.
		/// </summary>
		private void ApplyTabState(NSTabState state)
		{
			var cannotClose = viewModel.CloseCommand.CanExecute(null) == false;
			switch(state)
			{
				case NSTabState.Selected:
					titleField.TextTheme = ThemeArgs.FrontPanelText;

					selectedCloseButton.Hidden = cannotClose;

					closeButton.Hidden = true;

					fillColor = ThemeColorExtensions.ToNSColor(ThemeArgs.FrontPanel);

					break;
				case NSTabState.Background:

					titleField.TextTheme = ThemeArgs.BackPanelText;

					selectedCloseButton.Hidden = true;

					closeButton.Hidden = cannotClose;

					fillColor = ThemeColorExtensions.ToNSColor(ThemeArgs.InactiveTab);

					break;
				case NSTabState.Pressed:

					titleField.TextTheme = ThemeArgs.BackPanelText;

					selectedCloseButton.Hidden = true;

					closeButton.Hidden = cannotClose;

					fillColor = ThemeColorExtensions.ToNSColor(ThemeArgs.PressedTab);

					break;
			}

			borderColor = viewModel.IsVisuallySelected ? ThemeColorExtensions.ToNSColor(ThemeArgs.FrontPanel) : ThemeColorExtensions.ToNSColor(ThemeArgs.BaseThemeColor);

			NeedsDisplay = true;

			titleField.NeedsDisplay = true;
		}

		/// <summary>
		/// Opposite signs of two cross products mean the point lies strictly between two lines. The
		/// first test uses the wide and narrow edges, the second the two slanted sides, and a point
		/// on an edge gives zero and fails. With the sample corners, (100,15) passes, while (2,2)
		/// gives 220 and 5660 and fails.
		/// </summary>
		private bool HitTestTab(CGPoint point)
		{
			bool betweenEdges = ((point.X - wideLeft.X) * (wideRight.Y - wideLeft.Y) - (point.Y - wideLeft.Y) * (wideRight.X - wideLeft.X))
					* ((point.X - narrowLeft.X) * (narrowRight.Y - narrowLeft.Y) - (point.Y - narrowLeft.Y) * (narrowRight.X - narrowLeft.X)) < 0;

			if(betweenEdges)
			{
				return ((point.X - wideLeft.X) * (narrowLeft.Y - wideLeft.Y) - (point.Y - wideLeft.Y) * (narrowLeft.X - wideLeft.X))
						* ((point.X - wideRight.X) * (narrowRight.Y - wideRight.Y) - (point.Y - wideRight.Y) * (narrowRight.X - wideRight.X)) < 0;
			}
			return false;
		}

		/// <summary>
		/// Observers are stopped before the disposables are released; the CanExecuteChanged handler
		/// is removed separately.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				StopObserving();

				disposables.Dispose();

				if(trackingArea != null)
					RemoveTrackingArea(trackingArea);

				viewModel.CloseCommand.CanExecuteChanged -= OnCloseCanExecuteChanged;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Width 2 when visually selected and 1 otherwise; the fill colour is left unchanged.
		/// </summary>
		private void OnVisuallySelectedChanged(bool isVisuallySelected)
		{
			borderWidth = isVisuallySelected ? 2 : 1;

			borderColor = isVisuallySelected ? ThemeColorExtensions.ToNSColor(ThemeArgs.FrontPanel) : ThemeColorExtensions.ToNSColor(ThemeArgs.BaseThemeColor);

			NeedsDisplay = true;

			tabShape = null;
		}

		/// <summary>
		/// Reapplies the current state so fill, text and border pick up the new theme colours.
		/// </summary>
		private void OnThemeChanged(Theme theme)
		{
			ApplyTabState(viewModel.IsByTypeSelected ? NSTabState.Selected : NSTabState.Background);
		}
		#endregion
	}
}
