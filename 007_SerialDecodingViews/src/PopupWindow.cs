using System;
using System.Linq;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.PopupService;
using Velbebex.Common.Types.Drawing;
using Velbebex.Interfaces.UI.UIMessages;
using Velbebex.Common.Types.Messaging;

namespace SerialDecodingViews
{
	public partial class PopupWindow:NSWindow,IPopupWindow,IPopupSize
	{
		readonly IMessageService
			messageService;

		readonly CompositeDisposable
			disposables;

		IPopupService
			popupService;

		PopupContent
			content;

		PopUpButtonView
			buttonView;

		NSObject
			willOrderObserver,
			didOrderObserver;

		bool
			canLockBeforeFullScreen,
			isToolbarEnabled;

		bool
			canClose,
			closePopup,
			hasTitleBar,
			canSelect,
			isSelected,
			canGrab,
			isGrabbed,
			canMinimize;

		NSWindow
			parentWindow;

		readonly string
			tag;

		readonly bool
			isConfirmed,
			canConfirm,
			isConfirmIgnored;

		protected readonly ISynchronizer synchronizer;

		Action
			openedAction,
			closedAction,
			grabbedAction,
			releasedAction,
			lockedOnAction,
			lockedOffAction,
			dismissedAction;

		Action<Point,Point>
			moveAction;

		Action
			minimizedAction,
			restoredAction;

		Action
			changedAction,
			keyResignedAction;

		Action<NSEvent>
			keyUpAction,
			keyDownAction;

		/// <summary>
		/// Has the popup got a pointer dongle?
		/// </summary>
		public bool HasPointer { get; set; }

		/// <summary>
		/// The Popup Pointer Position, ie what direction the Pointer Points in
		/// </summary>
		public IPopupPosition PointerTip { get; set; }

		/// <summary>
		/// Gets the popup settings.
		/// </summary>
		/// <value>The popup settings.</value>
		public IPopupSettings PopupSettings { get; }

		readonly Guid guid;
		/// <summary>
		/// Gets the GUID.
		/// </summary>
		/// <value>The guid.</value>
		public Guid Guid => guid;

		/// <summary>
		/// The popup's identifiers.
		/// </summary>
		public PopupIdentifiers Identifiers { get; private set; }

		PopupView
			body;

		/// <summary>
		/// Gets the body.
		/// </summary>
		/// <value>The body.</value>
		public object Body => body;

		NSLayoutConstraint
			dockConstraintShow,
			dockConstraintHide;

		NSLayoutConstraint[]
			toolbarConstraints,
			noToolbarConstraints;

		/// <summary>
		/// Initializes a new instance of the <see cref="PopupWindow"/> class.
		/// </summary>
		/// <param name="settings">Settings.</param>
		public PopupWindow(IPopupSettings settings):this(Guid.NewGuid(),settings)
		{
		}

		/// <summary>
		/// Swaps the body dock constraints by IsMinimized and the toolbar constraint sets by
		/// IsToolbarEnabled. Each constraint is removed before its counterpart is added, so the two
		/// members of a pair are never installed together, and the Contains checks make repeated
		/// calls harmless.
		/// </summary>
		void updateDockLayout()
		{
			var
				showBody = !IsMinimized;

			if (showBody)
			{
				if (ContentView.Constraints.Contains(dockConstraintHide))
				{
					ContentView.RemoveConstraint(dockConstraintHide);
				}

				if (!ContentView.Constraints.Contains(dockConstraintShow))
				{
					ContentView.AddConstraint(dockConstraintShow);
				}
			}
			else
			{
				if (ContentView.Constraints.Contains(dockConstraintShow))
				{
					ContentView.RemoveConstraint(dockConstraintShow);
				}

				if (!ContentView.Constraints.Contains(dockConstraintHide))
				{
					ContentView.AddConstraint(dockConstraintHide);
				}
			}

			// Only the first element of each array is tested, which relies on each set always
			// being added and removed as a whole.
			if (IsToolbarEnabled)
			{
				if (ContentView.Constraints.Contains(noToolbarConstraints[0]))
				{
					ContentView.RemoveConstraints(noToolbarConstraints);
				}

				if (!ContentView.Constraints.Contains(toolbarConstraints[0]))
				{
					ContentView.AddConstraints(toolbarConstraints);
				}
			}
			else
			{
				if (ContentView.Constraints.Contains(toolbarConstraints[0]))
				{
					ContentView.RemoveConstraints(toolbarConstraints);
				}

				if (!ContentView.Constraints.Contains(noToolbarConstraints[0]))
				{
					ContentView.AddConstraints(noToolbarConstraints);
				}
			}
		}

		public override void ResignKeyWindow()
		{
			base.ResignKeyWindow();
			if (keyResignedAction == null)
			{
				return;
			}

			keyResignedAction();
		}

		void raiseChanged()
		{
			changedAction?.Invoke();
		}

		void moveBy(nfloat x,nfloat y)
		{
			MoveBy((int)x, (int)y);
		}

		void exitingFullScreen(object sender, EventArgs e)
		{
			// CanLock must be restored before LockOn or LockOff runs, since both return at once
			// while CanLock is false.
			CanLock = canLockBeforeFullScreen;
			// IsLocked keeps the value it had before full screen, so the popup goes back to being
			// a child of the parent when it was locked and back to floating otherwise.
			if (IsLocked)
			{
				LockOn();
				return;
			}

			LockOff();
		}

		void enteringFullScreen(object sender, EventArgs e)
		{
			// The lock capability is saved here and cleared for the duration of full screen, so
			// LockOn and LockOff both return early until exitingFullScreen puts the saved value
			// back.
			canLockBeforeFullScreen = CanLock;
			CanLock = false;
		}

		/// <summary>
		/// Width
		/// </summary>
		/// <value>The width.</value>
		public int Width
		{
			get
			{
				return (int)Frame.Width;
			}
		}

		/// <summary>
		/// Height
		/// </summary>
		/// <value>The height.</value>
		public int Height
		{
			get
			{
				return (int)Frame.Height;
			}
		}

		/// <summary>
		/// Has the popup got a header (title bar)?
		/// </summary>
		/// <value><c>true</c> if this instance has title bar; otherwise, <c>false</c>.</value>
		public bool HasTitleBar
		{
			get
			{
				return hasTitleBar;
			}
			set
			{
				hasTitleBar = value;
				updateLayout();
			}
		}

		/// <summary>
		/// Has the popup got a toolbar at its foot?
		/// </summary>
		/// <value><c>true</c> if this instance has a toolbar; otherwise, <c>false</c>.</value>
		public bool IsToolbarEnabled
		{
			get
			{
				return isToolbarEnabled;
			}
			set
			{
				isToolbarEnabled = value;
				updateLayout();
			}
		}

		/// <summary>
		/// Size the header and footer to suit the title bar and toolbar
		/// </summary>
		void updateLayout()
		{
			// The header is only as tall as the title bar when there is one; without it the header
			// size is zero.
			nfloat
				windowHeaderSize=(nfloat)(hasTitleBar?ConstantTable.Get(28): 0);

			content.HeaderSize = windowHeaderSize;

			int
				windowFooterSize;

			// A footer is only reserved for a toolbar when there is no title bar; with a title bar
			// it is zero whatever IsToolbarEnabled says.
			if(hasTitleBar||!isToolbarEnabled)
			{
				windowFooterSize= 0;
			}
			else
			{
				windowFooterSize= ConstantTable.Get(28);
			}

			buttonView.Height = windowFooterSize;

			updateDockLayout();
		}

		/// <summary>
		/// Can this popup be closed?
		/// </summary>
		/// <value><c>true</c> if this instance can close; otherwise, <c>false</c>.</value>
		public bool CanClose
		{
			get
			{
				return canClose;
			}
			set
			{
				canClose = value;
				if (value)
				{
					StyleMask |= NSWindowStyle.Closable;
					return;
				}
				StyleMask &= ~NSWindowStyle.Closable;
			}
		}

		/// <summary>
		/// Does closing the popup action a PopDown (rather then an actual Close)
		/// </summary>
		public bool ClosePopsDown
		{
			get
			{
				return closePopup;
			}
			set
			{
				closePopup = value;
			}
		}

		/// <summary>
		/// Is the popup closed?
		/// </summary>
		public bool IsClosed { get; private set; }

		/// <summary>
		/// Can the popup be selected (so has its window bar lighter)?
		/// </summary>
		public bool CanSelect
		{
			get
			{
				return canSelect;
			}
			set
			{
				canSelect = value;
			}
		}

		/// <summary>
		/// Is the popup selected (so has its window bar lighter)?
		/// </summary>
		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			private set
			{
				isSelected = value;
			}
		}

		/// <summary>
		/// Can this popup be grabbed (so it is at the front and will not be overlapped)
		/// </summary>
		public bool CanGrab
		{
			get
			{
				return canGrab;
			}
			set
			{
				canGrab = value;
			}
		}

		/// <summary>
		/// Is this popup grabbed (so it is at the front)
		/// </summary>
		public bool IsGrabbed
		{
			get
			{
				return isGrabbed;
			}
			private set
			{
				isGrabbed = value;
			}
		}

		/// <summary>
		/// Can the window be locked with its parent always remaining on top?
		/// </summary>
		public bool CanLock
		{
			get
			{
				return content.CanLock;
			}
			set
			{
				content.CanLock = value;
			}
		}

		/// <summary>
		/// Is this window locked with its parent always remaining on top?
		/// </summary>
		public bool IsLocked
		{
			get
			{
				return content.IsLocked;
			}
			set
			{
				content.IsLocked = value;
			}
		}

		/// <summary>
		/// Can this popup be minimized?
		/// </summary>
		public bool CanMinimize
		{
			get
			{
				return canMinimize;
			}
			set
			{
				canMinimize = value;
				content.CanMinimize = value;
			}
		}

		/// <summary>
		/// Is this popup minimized (shrink to title bar)?
		/// </summary>
		public bool IsMinimized
		{
			get
			{
				return content.IsMinimized;
			}
			set
			{
				content.IsMinimized = value;
			}
		}

		/// <summary>
		/// Occurs after is opened.
		/// </summary>
		public event Action Opened
		{
			add
			{
				openedAction += value;
			}
			remove
			{
				openedAction -= value;
			}
		}

		/// <summary>
		/// Occurs after is closed.
		/// </summary>
		public event Action Closed
		{
			add
			{
				closedAction += value;
			}
			remove
			{
				closedAction -= value;
			}
		}

		/// <summary>
		/// Occurs after is grabbed.
		/// </summary>
		public event Action Grabbed
		{
			add
			{
				grabbedAction += value;
			}
			remove
			{
				grabbedAction -= value;
			}
		}

		/// <summary>
		/// Occurs after is released.
		/// </summary>
		public event Action Released
		{
			add
			{
				releasedAction += value;
			}
			remove
			{
				releasedAction -= value;
			}
		}

		/// <summary>
		/// Occurs after is locked to parent.
		/// </summary>
		public event Action LockedOn
		{
			add
			{
				lockedOnAction += value;
			}
			remove
			{
				lockedOnAction -= value;
			}
		}

		/// <summary>
		/// Occurs after is release from parent.
		/// </summary>
		public event Action LockedOff
		{
			add
			{
				lockedOffAction += value;
			}
			remove
			{
				lockedOffAction -= value;
			}
		}

		/// <summary>
		/// Occurs when the popup is dismissed.
		/// </summary>
		public event Action Dismissed
		{
			add
			{
				dismissedAction += value;
			}
			remove
			{
				dismissedAction -= value;
			}
		}

		/// <summary>
		/// Occurs after is moved.
		/// </summary>
		public event Action<Point,Point> Moved
		{
			add
			{
				moveAction += value;
			}
			remove
			{
				moveAction -= value;
			}
		}

		/// <summary>
		/// Occurs after is minimized.
		/// </summary>
		public event Action Minimized
		{
			add
			{
				minimizedAction += value;
			}
			remove
			{
				minimizedAction -= value;
			}
		}

		/// <summary>
		/// Occurs after is restored.
		/// </summary>
		public event Action Restored
		{
			add
			{
				restoredAction += value;
			}
			remove
			{
				restoredAction -= value;
			}
		}

		/// <summary>
		/// Occurs when the button view reports a change.
		/// </summary>
		public event Action Changed
		{
			add
			{
				changedAction += value;
			}
			remove
			{
				changedAction -= value;
			}
		}

		/// <summary>
		/// Occurs after the window resigns key status.
		/// </summary>
		public event Action KeyResigned
		{
			add
			{
				keyResignedAction += value;
			}
			remove
			{
				keyResignedAction -= value;
			}
		}

		/// <summary>
		/// Occurs after a key is released.
		/// </summary>
		public event Action<NSEvent> KeyReleased
		{
			add
			{
				keyUpAction += value;
			}
			remove
			{
				keyUpAction -= value;
			}
		}

		/// <summary>
		/// Occurs after a key is pressed.
		/// </summary>
		public event Action<NSEvent> KeyPressed
		{
			add
			{
				keyDownAction += value;
			}
			remove
			{
				keyDownAction -= value;
			}
		}

		/// <summary>
		/// A close of this window was requested
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">The event args.</param>
		void closeRequested(object sender, FlagEventArgs args)
		{
			if(sender != this)
				return;

			Close();
		}

		/// <summary>
		/// Close after any confirmation request
		/// </summary>
		public void Close()
		{
			if(!CanClose)
				return;

			if (IsClosed)
				return;

			string
				itemName="PopupConfirmation_" + Identifiers.ToString();

			// Confirmation only runs when both flags are set. The popup then stays open and is
			// closed later, if at all, by the answer callback.
			if(canConfirm&&isConfirmed)
			{
				messageService.ShowMessage(MessageType.Confirm,
				                           new object[]
				                           {
				                               itemName,
				                               tag,
				                               isConfirmed,
				                               new Action<bool>(answer)
				                           });
				return;
			}

			actualClose();
		}

		/// <summary>
		/// Handle the confirmation.
		/// </summary>
		/// <param name="response">The answer.</param>
		void answer(bool response)
		{
			if(response)
			{
				// The confirmation reply may come back on another thread, so the close is moved to
				// the main thread before it touches the window.
				synchronizer.InvokeOnMainThread(new Action(actualClose));
			}
		}

		/// <summary>
		/// IsClosed is set before the Closed handlers run, so a Close call made from inside a
		/// handler returns early and does not close twice.
		/// </summary>
		void actualClose()
		{
			IsClosed = true;

			closedAction?.Invoke();

			// Without ClosePopsDown the window is only marked closed and Closed is raised; PopDown
			// is never called, so the window itself stays where it is.
			if (!ClosePopsDown)
				return;

			popupService.PopDown(this);
		}

		/// <summary>
		/// Release from parent.
		/// </summary>
		public void LockOff()
		{
			if(!CanLock)
				return;

			if(!IsLocked)
				return;
			
			IsLocked=false;

			// The property is read here rather than the captured parentWindow field, so this only
			// detaches from whatever parent AppKit reports at the time.
			ParentWindow?.RemoveChildWindow(this);
			// Once unlocked, the Floating level keeps the popup above normal windows on its own,
			// without a parent.
			Level = NSWindowLevel.Floating;

			lockedOffAction?.Invoke();
		}

		/// <summary>
		/// Lock to parent.
		/// </summary>
		public void LockOn()
		{
			if(!CanLock)
				return;

			// Needs CaptureParentWindow to have run first; without a captured parent the popup
			// cannot lock and stays as it is.
			if(parentWindow==null)
				return;
			
			IsLocked=true;

			parentWindow.AddChildWindow(this, NSWindowOrderingMode.Above);
			// Once it is a child window it follows the parent's ordering, so it drops back to
			// Normal level rather than floating over every window.
			Level=NSWindowLevel.Normal;

			lockedOnAction?.Invoke();
		}

		/// <summary>
		/// Minimize this popup (to title bar only)
		/// </summary>
		public void Minimize()
		{
			IsMinimized = true;
			updateDockLayout();
			minimizedAction?.Invoke();
		}

		/// <summary>
		/// Restore this popup (back to normal)
		/// </summary>
		public void Restore()
		{
			IsMinimized = false;
			updateDockLayout();
			restoredAction?.Invoke();
		}

		/// <summary>
		/// Maximize this popup to the full monitor
		/// </summary>
		public void Maximize()
		{
			
		}

		/// <summary>
		/// Move the popup by.
		/// </summary>
		/// <param name="x">The x co-ordinate.</param>
		/// <param name="y">The y co-ordinate.</param>
		public void MoveBy(int x,int y)
		{
			// AppKit's y axis points up, so a positive y offset moves the window down the screen.
			SetFrameOrigin(new CoreGraphics.CGPoint(Frame.X + x,Frame.Y - y));

			Point
				byPoint = new Point(0, 0),
				fromPoint=new Point(0,0);
			
			moveAction?.Invoke(byPoint, fromPoint);
		}

		/// <summary>
		/// Move the popup to.
		/// </summary>
		/// <param name="x">The x co-ordinate.</param>
		/// <param name="y">The y co-ordinate.</param>
		public void MoveTo(int x,int y)
		{
			Point
				byPoint = new Point(0, 0);

			// With no screen the rectangle is empty, so the height is zero and the y position is
			// worked out from zero.
			CGRect
				screenRect=Screen?.Frame??CoreGraphics.CGRect.Empty,
				windowRect=Frame;
			nfloat
				screenHeight=screenRect.Height,
				windowHeight=windowRect.Height,
				diffHeight=(screenHeight-y)-windowHeight,
				windowY=diffHeight;

			// Keeps the window's bottom edge from going below the visible frame's y, which for
			// example keeps it clear of the Dock.
			if(windowY<(Screen?.VisibleFrame.Y??00))
			{
				windowY=Screen?.VisibleFrame.Y??0;
			}

			SetFrameOrigin(new CoreGraphics.CGPoint(x,windowY));

			Point
				fromPoint=new Point(0,0);
			
			moveAction?.Invoke(byPoint, fromPoint);
		}

		public void Prepare()
		{
		}

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title
		{
			get
			{
				return content.Title;
			}
			set
			{
				content.Title=value;
			}
		}

		/// <summary>
		/// Grab this window forward
		/// </summary>
		void grab()
		{
			// Grabbing and selecting are separate: a popup that can be selected but not grabbed is
			// still ordered to the front, and Grabbed is not raised for it.
			if(canGrab)
			{
				isGrabbed=true;
				grabbedAction?.Invoke();
			}
			
			if(canSelect)
			{
				isSelected=true;
				OrderFront(this);
			}
		}

		/// <summary>
		/// Release this window
		/// </summary>
		void release()
		{
			// Released is only raised when there was something to release, but both flags are
			// always cleared.
			if(isGrabbed || isSelected)
			{
				releasedAction?.Invoke();
			}

			isGrabbed=false;
			isSelected=false;
		}

		/// <summary>
		/// Remember the current parent window
		/// </summary>
		internal void CaptureParentWindow()
		{
			parentWindow=ParentWindow;
		}

		/// <summary>
		/// The parent window is being sent to the back so should this popup go there as well?
		/// </summary>
		/// <param name="notification">The notification.</param>
		void parentWillOrder(Foundation.NSNotification notification)
		{
			// Dropping to Normal level first lets OrderBack actually move the popup behind other
			// windows; at Floating level it would stay above them.
			Level = NSWindowLevel.Normal;
			OrderBack(this);
		}

		/// <summary>
		/// The parent window is moving in the z order so update this window's z order
		/// </summary>
		/// <param name="notification">The notification.</param>
		void parentOrderChanged(Foundation.NSNotification notification)
		{
			// Puts back the level that matches the lock state once the parent's ordering has
			// changed.
			Level=IsLocked?NSWindowLevel.Normal:NSWindowLevel.Floating;
		}

		/// <summary>
		/// Always true, so the popup can take key status and receive KeyDown and KeyUp even when it
		/// is borderless.
		/// </summary>
		public override bool CanBecomeKeyWindow
		{
			get
			{
				return true;
			}
		}

		NSWindow
			window;

		protected NSWindow ContentWindow
		{
			get
			{
				IViewLocator
					viewLocator;

				// The view is resolved on first use and then cached; the setter only works while
				// nothing is cached yet, so a value set later is ignored.
				if (window != null)
					return window;

				viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
				window = viewLocator.MainView as NSWindow;

				return (window);
			}
			set
			{
				if (window == null)
				{
					window = value;
				}
			}
		}

		public override void KeyDown(NSEvent theEvent)
		{
			// The delegate is copied into a local first, so a handler removed between the null
			// check and the call cannot cause a null call.
			var
				keyEvent = keyDownAction;

			keyEvent?.Invoke(theEvent);
		}

		public override void KeyUp(NSEvent theEvent)
		{
			var
				keyEvent = keyUpAction;

			keyEvent?.Invoke(theEvent);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnsubscribeEvents();
			}

			base.Dispose(disposing);
		}

		public void UnsubscribeEvents()
		{
			ContentWindow.WillEnterFullScreen -= enteringFullScreen;

			ContentWindow.WillExitFullScreen -= exitingFullScreen;

			(Delegate as MainWindowDelegate).CloseRequested-=closeRequested;

			content.LockOnRequested-=LockOn;

			content.Resized-=moveBy;

			content.Released-=release;

			content.Grabbed-=grab;

			content.MinimizeRequested-=Minimize;

			content.RestoreRequested-=Restore;

			disposables.Dispose();

			content.LockOffRequested-=LockOff;

			NSNotificationCenter.DefaultCenter.RemoveObserver(didOrderObserver);

			content.CloseRequested-=Close;

			buttonView.Clicked-=raiseChanged;

			NSNotificationCenter.DefaultCenter.RemoveObserver(willOrderObserver);
		}

		/// <summary>
		/// Relocate to the screen's centre
		/// </summary>
		public void Relocate()
		{
		}
	}
}
