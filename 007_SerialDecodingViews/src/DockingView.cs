/*
 * Hosts a viewport's member headers inside a dock panel. A strip of fixed-size headers sits
 * centred along the top of a container, and the body view of each added header fills that
 * container, with the strip stacked above it. The constructor builds the views, then the
 * constraints, then binds the view model and subscribes to events, and finally asks the view model
 * to invalidate. Drag events from the shared event publisher go to the dock panel, and its dock
 * and glyph changes become view-model commands. Header views follow the view model's header
 * collection, and the horizontal chain that holds them is rebuilt after each change.
 */
using CoreGraphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.Common.Types.Events;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.EventPublishers;
using Velbebex.ViewModels.Viewports;

namespace SerialDecodingViews
{
	/// <summary>
	/// Owns each view, constraint and subscription it creates through the composite disposable, and
	/// resolves its services from the default IoC container when an instance is constructed.
	/// </summary>
	public class DockingView : AppKit.NSView
	{
		private readonly ViewportViewModel viewModel;
		/// <summary>
		/// container is the dock panel's content; bodyHost fills it, and headerStrip holds the
		/// header views along its top.
		/// </summary>
		private AppKit.NSView container, headerStrip, bodyHost;
		private DockPanelView dockPanel;
		/// <summary>
		/// Explicit size of container, kept equal to this view's frame size by SetFrameSize.
		/// </summary>
		private NSLayoutConstraint widthConstraint, heightConstraint;
		/// <summary>
		/// These are resolved at field initialisation, so the services exist before the constructor
		/// body calls CreateViews.
		/// </summary>
		private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
		private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
		/// <summary>
		/// Either register may hold a header view for a pending request; AddMemberHeader reuses it,
		/// and the removal paths check the registers before disposing.
		/// </summary>
		private readonly ViewportRequestRegister viewportRequests = VelbebexIoC.Default.Resolve<ViewportRequestRegister>("VelbebexIoC.DefaultInstanceName");
		private readonly AxisLayoutRequestRegister axisLayoutRequests = VelbebexIoC.Default.Resolve<AxisLayoutRequestRegister>("VelbebexIoC.DefaultInstanceName");
		/// <summary>
		/// The chain constraints that UpdateHeaderConstraints placed on headerStrip, kept so the
		/// next rebuild can remove exactly those.
		/// </summary>
		private readonly List<NSLayoutConstraint> headerConstraints = new List<NSLayoutConstraint>();
		private readonly List<NSLayoutConstraint> bodyConstraints = new List<NSLayoutConstraint>();
		private readonly IEventPublisher eventPublisher = VelbebexIoC.Default.Resolve<IEventPublisher>("VelbebexIoC.DefaultInstanceName");
		/// <summary>
		/// Collects views, constraints, bindings and event subscriptions so that one Dispose call
		/// releases them together.
		/// </summary>
		private CompositeDisposable disposables = new CompositeDisposable();
		/// <summary>
		/// Order matters: the constraints reference the views from CreateViews, BindViewModel adds
		/// headers into headerStrip, and SubscribeEvents attaches to dockPanel, so each step needs
		/// the ones before it.
		/// </summary>
		public DockingView(ViewportViewModel viewModel)
		{
			this.viewModel = viewModel;
			CreateViews();
			CreateConstraints();
			BindViewModel();
			SubscribeEvents();
			// Called last so the view model's refresh reaches a view that is fully built and
			// bound.
			this.viewModel.Invalidate();
		}
		private void SubscribeEvents()
		{
			disposables.Add(eventPublisher.GetEvent<ViewsGrabEvent>().Subscribe(OnViewsGrab));
			disposables.Add(eventPublisher.GetEvent<ViewsMoveEvent>().Subscribe(OnViewsMove));
			disposables.Add(eventPublisher.GetEvent<ViewsDropEvent>().Subscribe(OnViewsDrop));
			dockPanel.DockChanged += OnDockChanged;
			dockPanel.GlyphChanged += OnGlyphChanged;
		}
		private void OnViewsGrab(ViewsGrabEvent grabEvent)
		{
			// The as casts turn an object or window of another type into null, and TrackHeaderDrag
			// then receives null.
			dockPanel.TrackHeaderDrag(grabEvent.Location, grabEvent.GrabbedObject as MemberHeaderView, grabEvent.GrabbedWindow as NSWindow);
		}
		private void OnViewsMove(ViewsMoveEvent moveEvent)
		{
			dockPanel.TrackHeaderDrag(moveEvent.Location, moveEvent.MovedObject as MemberHeaderView, moveEvent.MovedWindow as NSWindow);
		}
		private void OnViewsDrop(ViewsDropEvent dropEvent)
		{
			// A drop asks the dock panel to raise DockChanged for the dropped header, which brings
			// control back to OnDockChanged.
			dockPanel.RaiseDockChanged(dropEvent.ToBeDocked as MemberHeaderView);
		}
		private void OnDockChanged(DockChangedEventArgs args)
		{
			// Without a panel there is no member id to build a request from, so the event is
			// ignored.
			if (args == null || args.Panel == null)
				return;
			// The panel is told first, then DockCommand receives the panel's member id and the
			// position carried in the event.
			args.Panel.RequestDock();
			DockingRequest request = new DockingRequest(args.Panel.MemberId, args.Position);
			viewModel.DockCommand.Execute(request);
		}
		private void OnGlyphChanged(ViewportMemberEventArgs args)
		{
			viewModel.HoverCommand.Execute(args.MemberType);
		}
		private void CreateViews()
		{
			// Autoresizing-mask translation is turned off so that only the explicit constraints
			// below size these views.
			container = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
			disposables.Add(container);
			headerStrip = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
			disposables.Add(headerStrip);
			bodyHost = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
			disposables.Add(bodyHost);
			dockPanel = new DockPanelView();
			disposables.Add(dockPanel);
			// dockPanel is the only direct subview of this view; container is handed to it as
			// content.
			AddSubview(dockPanel);
			dockPanel.SetContent(container);
			container.AddSubview(bodyHost);
			// headerStrip is added after bodyHost so it sits above the body in z-order.
			container.AddSubview(headerStrip);
		}
		private void CreateConstraints()
		{
			// Width and height constraints with no second item and a constant of 0; SetFrameSize
			// later replaces the constants with real sizes.
			widthConstraint = NSLayoutConstraint.Create(container, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 0f);
			heightConstraint = NSLayoutConstraint.Create(container, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 0f);
			disposables.Add(widthConstraint);
			disposables.Add(heightConstraint);
			// The dock panel is pinned to all four edges of this view.
			AddConstraints(new NSLayoutConstraint[]
			{
						NSLayoutConstraint.Create(dockPanel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f),
						NSLayoutConstraint.Create(dockPanel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
						NSLayoutConstraint.Create(dockPanel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),
						NSLayoutConstraint.Create(dockPanel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f)
			});
			// bodyHost fills container; headerStrip is centred horizontally at the top, with the
			// height from ConstantTable.a(24) and at least the width from ConstantTable.a(125).
			container.AddConstraints(new NSLayoutConstraint[]
			{
						NSLayoutConstraint.Create(bodyHost, NSLayoutAttribute.Top, NSLayoutRelation.Equal, container, NSLayoutAttribute.Top, 1f, 0f),
						NSLayoutConstraint.Create(bodyHost, NSLayoutAttribute.Left, NSLayoutRelation.Equal, container, NSLayoutAttribute.Left, 1f, 0f),
						NSLayoutConstraint.Create(bodyHost, NSLayoutAttribute.Right, NSLayoutRelation.Equal, container, NSLayoutAttribute.Right, 1f, 0f),
						NSLayoutConstraint.Create(bodyHost, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, container, NSLayoutAttribute.Bottom, 1f, 0f),
						NSLayoutConstraint.Create(headerStrip, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, container, NSLayoutAttribute.CenterX, 1f, 0f),
						NSLayoutConstraint.Create(headerStrip, NSLayoutAttribute.Top, NSLayoutRelation.Equal, container, NSLayoutAttribute.Top, 1f, 0f),
						NSLayoutConstraint.Create(headerStrip, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, ConstantTable.a(24)),
						NSLayoutConstraint.Create(headerStrip, NSLayoutAttribute.Width, NSLayoutRelation.GreaterThanOrEqual, 1f, ConstantTable.a(125)),
						widthConstraint,
						heightConstraint
			});
		}
		/// <summary>
		/// Keeps container's explicit size equal to the new frame; for example, a 400 by 300 frame
		/// sets the constants to 400 and 300.
		/// </summary>
		public override void SetFrameSize(CGSize newSize)
		{
			widthConstraint.Constant = newSize.Width;
			heightConstraint.Constant = newSize.Height;
			base.SetFrameSize(newSize);
		}
		private void BindViewModel()
		{
			viewModel.MemberHeaders.CollectionChanged += OnMemberHeadersChanged;
			// The glyph is set once here so the panel shows the current shape before any later
			// change arrives through the link below.
			dockPanel.Glyph = viewModel.GlyphShape;
			disposables.Add(dockPanel.AttachPropertyUp(viewModel, () => dockPanel.Glyph, () => viewModel.GlyphShape));
			// Links viewModel.IsDockingEnabled to SetExpanded, so that flag drives whether the
			// dock panel is expanded.
			disposables.Add(dockPanel.AttachMethodUp(viewModel, () => viewModel.IsDockingEnabled, SetExpanded));
			// Headers already in the collection are added here, because the CollectionChanged
			// handler only sees changes made later.
			foreach (MemberHeaderViewModel memberHeader in viewModel.MemberHeaders)
				AddMemberHeader(memberHeader);
			UpdateHeaderConstraints();
		}
		private void SetExpanded(bool isExpanded)
		{
			dockPanel.IsExpanded = isExpanded;
		}
		private void OnMemberHeadersChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			// All view work runs on the main thread through the synchronizer, whichever thread
			// raised the change.
			synchronizer.InvokeOnMainThread(() =>
			{
				switch (args.Action)
				{
					// OfType skips items that are not MemberHeaderViewModel, including nulls.
					case System.Collections.Specialized.NotifyCollectionChangedAction.Add: 
						foreach (MemberHeaderViewModel added in args.NewItems.OfType<MemberHeaderViewModel>())
							AddMemberHeader(added);
						break;
					case System.Collections.Specialized.NotifyCollectionChangedAction.Remove: 
						foreach (MemberHeaderViewModel removed in args.OldItems.OfType<MemberHeaderViewModel>())
							RemoveMemberHeader(removed);
						break;
					case System.Collections.Specialized.NotifyCollectionChangedAction.Reset: 
						ClearMemberHeaders();
						break;
					// Replace, Move and any other action change no views, but the chain below is
					// still rebuilt.
					default: 
						break;
				}
				UpdateHeaderConstraints();
			});
		}
		private void AddMemberHeader(MemberHeaderViewModel memberHeader)
		{
			MemberHeaderView header;
			// A viewport request with a matching MemberId is checked first, then an axis-layout
			// request; only when neither matches is a new view created from the view model's type.
			if (viewportRequests.Request != null && viewportRequests.Request.MemberId.Equals(memberHeader.MemberId))
				header = viewportRequests.Request;
			else if (axisLayoutRequests.Request != null && axisLayoutRequests.Request.MemberId.Equals(memberHeader.MemberId))
				header = axisLayoutRequests.Request;
			else
			{
				header = viewLocator.CreateView(memberHeader.GetType(), memberHeader) as MemberHeaderView;
				// Only newly created views get this setting; a reused request view keeps its own.
				header.TranslatesAutoresizingMaskIntoConstraints = false;
			}
			headerStrip.AddSubview(header);
			// Each header gets a fixed height and width from the same ConstantTable values that
			// size the strip.
			header.AddConstraints(new NSLayoutConstraint[]
			{
						NSLayoutConstraint.Create(header, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, ConstantTable.a(24)),
						NSLayoutConstraint.Create(header, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, ConstantTable.a(125))
			});
			// The newly added header's body is the one placed in bodyHost next.
			ShowBody(header.BodyView);
		}
		private void ShowBody(NSView body)
		{
			// Removes the constraints held in bodyConstraints from bodyHost, then pins the given
			// body to all four edges of bodyHost.
			bodyHost.RemoveConstraints(bodyConstraints.ToArray());
			bodyConstraints.Clear();
			bodyHost.AddSubview(body);
			bodyHost.AddConstraints(new NSLayoutConstraint[]
			{
						NSLayoutConstraint.Create(body, NSLayoutAttribute.Top, NSLayoutRelation.Equal, bodyHost, NSLayoutAttribute.Top, 1f, 0f),
						NSLayoutConstraint.Create(body, NSLayoutAttribute.Right, NSLayoutRelation.Equal, bodyHost, NSLayoutAttribute.Right, 1f, 0f),
						NSLayoutConstraint.Create(body, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, bodyHost, NSLayoutAttribute.Bottom, 1f, 0f),
						NSLayoutConstraint.Create(body, NSLayoutAttribute.Left, NSLayoutRelation.Equal, bodyHost, NSLayoutAttribute.Left, 1f, 0f)
			});
		}
		private void RemoveMemberHeader(MemberHeaderViewModel memberHeader)
		{
			if (memberHeader == null)
				return;
			// The header is matched by MemberId among headerStrip's subviews; if none matches, the
			// method returns.
			MemberHeaderView header = headerStrip.Subviews.OfType<MemberHeaderView>().FirstOrDefault(view => view.MemberId == memberHeader.MemberId);
			if (header == null)
				return;
			// The body is detached from bodyHost before the header leaves the strip.
			header.BodyView.RemoveFromSuperview();
			header.RemoveFromSuperview();
			// The header is disposed only while both registers are empty; if either holds any
			// request, it is left undisposed.
			if (viewportRequests.Request == null && axisLayoutRequests.Request == null)
				header.Dispose();
		}
		private void ClearMemberHeaders()
		{
			// Subviews is read into an array once, so removing views in the loop does not change
			// what is iterated.
			NSView[] headers = headerStrip.Subviews;
			for (int index = 0; index < headers.Length; index++)
			{
				NSView header = headers[index];
				header.RemoveFromSuperview();
				// A reset disposes every header except one still held by a pending request.
				if (header != viewportRequests.Request && header != axisLayoutRequests.Request)
					header.Dispose();
			}
			NSView[] bodies = bodyHost.Subviews;
			for (int index = 0; index < bodies.Length; index++)
				bodies[index].RemoveFromSuperview();
			// Both lists are emptied so the next rebuild does not try to remove constraints from
			// the old set.
			headerConstraints.Clear();
			bodyConstraints.Clear();
		}
		/// <summary>
		/// Rebuilds the horizontal chain from scratch in subview order: the old chain is removed,
		/// the strip's left edge is tied to the first header, each header's right edge to the next
		/// one's left edge, and the last header's right edge to the strip's right edge. Three
		/// headers give 1 + 2 + 1 = 4 constraints, which make the strip exactly as wide as the
		/// three fixed header widths. With no headers the method returns after the old chain is
		/// removed.
		/// </summary>
		private void UpdateHeaderConstraints() { MemberHeaderView[] headers = default; headerStrip.RemoveConstraints(headerConstraints.ToArray()); headerConstraints.Clear(); headers = headerStrip.Subviews.OfType<MemberHeaderView>().ToArray(); if (headers.Length == 0) return; NSLayoutConstraint first = NSLayoutConstraint.Create(headerStrip, NSLayoutAttribute.Left, NSLayoutRelation.Equal, headers[0], NSLayoutAttribute.Left, 1f, 0f); headerConstraints.Add(first); for (int index = 1; index < headers.Length; index += 1) { MemberHeaderView previous = headers[index - 1], current = headers[index]; NSLayoutConstraint between = NSLayoutConstraint.Create(previous, NSLayoutAttribute.Right, NSLayoutRelation.Equal, current, NSLayoutAttribute.Left, 1f, 0f); headerConstraints.Add(between); } NSLayoutConstraint last = NSLayoutConstraint.Create(headerStrip, NSLayoutAttribute.Right, NSLayoutRelation.Equal, headers.Last(), NSLayoutAttribute.Right, 1f, 0f); headerConstraints.Add(last); headerStrip.AddConstraints(headerConstraints.ToArray()); headerStrip.UpdateConstraints(); }
		/// <summary>
		/// Detaches the handlers added in BindViewModel and SubscribeEvents, then disposes
		/// everything collected in disposables, including the subviews, constraints and event
		/// subscriptions.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				viewModel.MemberHeaders.CollectionChanged -= OnMemberHeadersChanged;
				dockPanel.DockChanged -= OnDockChanged;
				dockPanel.GlyphChanged -= OnGlyphChanged;
				disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
