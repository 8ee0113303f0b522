/*
 * Builds a popup panel listing one row view per ruler in the view model's ruler list, under a
 * three-column header and above a frequency ruler view, all placed with Auto Layout constraints.
 * The constructor creates the subviews, then attaches bindings, then calls Invalidate on the view
 * model. Any change to the ruler list removes every row and its constraints and rebuilds the whole
 * list from scratch. A change in IsAnyActive moves the panel and shows or hides it, the Concealed
 * event runs the view model's ResetRulers command, and disposal detaches these handlers.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.ViewModels.Graph;
using Foundation;
using Velbebex.Services.Themes;
using Velbebex.Interfaces.Drawing;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.Cocoa;
using static Velbebex.Interfaces.Drawing.Cursors;
using Velbebex.MVVM.Base;

namespace SerialDecodingViews
{
    public class RulersView: PopupContainer
    {
        /// <summary>
        /// Set once in the constructor and read by every builder and handler; _closeTool_Click
        /// still checks it for null.
        /// </summary>
        private RulersMeasurementViewModel _vm;
        /// <summary>
        /// Holds only the ruler row views; its constraints are rebuilt on every list change, and it
        /// is built with RefreshFrame as its callback.
        /// </summary>
        NSView _listContainer = null;
        /// <summary>
        /// Created once in CreateSubviews and never rebuilt when the ruler list changes.
        /// </summary>
        NSView _frequencyRulerView = null;
        /// <summary>
        /// Collects the localization and IsAnyActive bindings so Dispose can release them together.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Resolved in the field initializer, so it is already set when the constructor body calls
        /// CreateSubviews and AddRulers.
        /// </summary>
        IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
		
        public RulersView(RulersMeasurementViewModel vm)
        {
            // Must be assigned first: CreateSubviews reads FrequencyRulerViewModel and
            // SetupBindings reads RulerList.
            _vm = vm;
            CreateSubviews();
            // Runs after CreateSubviews because AddRulers adds rows to _listContainer, which is
            // created there.
            SetupBindings();
            ((ViewModelBase)_vm).Invalidate();
        }

        void CreateSubviews()
        {
            ThemedBody.BorderTheme = ThemeArgs.RulersToolBackground;
            ThemedBody.BackgroundTheme = ThemeArgs.RulersToolBorder;
            ThemedBody.BorderWidth = 1;

            // Autoresizing translation is off on every view placed here, so masks do not add
            // constraints that conflict with the explicit ones.
            _listContainer = new FrameSizeNotifier(RefreshFrame){TranslatesAutoresizingMaskIntoConstraints=false};

            var header = new ThemedView(){TranslatesAutoresizingMaskIntoConstraints=false, BorderTheme=ThemeArgs.RulersToolBackground, BorderWidth=1};
            var firstLabel = new ThemedTextField2(){StringValue="1", Editable=false, TranslatesAutoresizingMaskIntoConstraints=false, DrawsBackground=false, Bordered=false};
            var secondLabel = new ThemedTextField2(){StringValue="2", Editable=false, TranslatesAutoresizingMaskIntoConstraints=false, DrawsBackground=false, Bordered=false};
            var deltaLabel = new ThemedTextField2(){StringValue="Δ", Editable=false, TranslatesAutoresizingMaskIntoConstraints=false, DrawsBackground=false, Bordered=false};
            // The middle label sits inside its own bordered cell, pinned edge to edge, so the
            // middle column gets a border of its own.
            var secondCell = new ThemedView(){TranslatesAutoresizingMaskIntoConstraints=false, BorderTheme=ThemeArgs.RulersToolBackground, BorderWidth=1};

            secondCell.AddSubview(secondLabel);
            secondCell.AddConstraints(
                NSLayoutConstraint.Create(secondLabel,NSLayoutAttribute.Top,NSLayoutRelation.Equal,secondCell,NSLayoutAttribute.Top,1,0),
                NSLayoutConstraint.Create(secondLabel,NSLayoutAttribute.Left,NSLayoutRelation.Equal,secondCell,NSLayoutAttribute.Left,1,0),
                NSLayoutConstraint.Create(secondLabel,NSLayoutAttribute.Right,NSLayoutRelation.Equal,secondCell,NSLayoutAttribute.Right,1,0),
                NSLayoutConstraint.Create(secondLabel,NSLayoutAttribute.Bottom,NSLayoutRelation.Equal,secondCell,NSLayoutAttribute.Bottom,1,0)
            );

            header.AddSubview(firstLabel);
            header.AddSubview(secondCell);
            header.AddSubview(deltaLabel);
            // First label pinned left, middle cell centered, delta label pinned right; all three
            // widths use the same multiple of the header width, so the columns scale together.
            header.AddConstraints(
                NSLayoutConstraint.Create(firstLabel,NSLayoutAttribute.Top,NSLayoutRelation.Equal,header,NSLayoutAttribute.Top,1,0),
                NSLayoutConstraint.Create(firstLabel,NSLayoutAttribute.Left,NSLayoutRelation.Equal,header,NSLayoutAttribute.Left,1,0),
                NSLayoutConstraint.Create(firstLabel,NSLayoutAttribute.Bottom,NSLayoutRelation.Equal,header,NSLayoutAttribute.Bottom,1,0),
                NSLayoutConstraint.Create(secondCell,NSLayoutAttribute.Top,NSLayoutRelation.Equal,header,NSLayoutAttribute.Top,1,0),
                NSLayoutConstraint.Create(secondCell,NSLayoutAttribute.Bottom,NSLayoutRelation.Equal,header,NSLayoutAttribute.Bottom,1,0),
                NSLayoutConstraint.Create(secondCell,NSLayoutAttribute.CenterX,NSLayoutRelation.Equal,header,NSLayoutAttribute.CenterX,1,0),
                NSLayoutConstraint.Create(deltaLabel,NSLayoutAttribute.Top,NSLayoutRelation.Equal,header,NSLayoutAttribute.Top,1,0),
                NSLayoutConstraint.Create(deltaLabel,NSLayoutAttribute.Right,NSLayoutRelation.Equal,header,NSLayoutAttribute.Right,1,0),
                NSLayoutConstraint.Create(deltaLabel,NSLayoutAttribute.Bottom,NSLayoutRelation.Equal,header,NSLayoutAttribute.Bottom,1,0),
                NSLayoutConstraint.Create(firstLabel,NSLayoutAttribute.Width,NSLayoutRelation.Equal,header,NSLayoutAttribute.Width,(nfloat)ConstantTable.c(42),0),
                NSLayoutConstraint.Create(secondCell,NSLayoutAttribute.Width,NSLayoutRelation.Equal,header,NSLayoutAttribute.Width,(nfloat)ConstantTable.c(42),0),
                NSLayoutConstraint.Create(deltaLabel,NSLayoutAttribute.Width,NSLayoutRelation.Equal,header,NSLayoutAttribute.Width,(nfloat)ConstantTable.c(42),0)
            );

            // The view type is looked up from the runtime type of the frequency ruler view model;
            // the as cast yields null if the located object is not an NSView.
            _frequencyRulerView = _viewLocator.CreateView(_vm.FrequencyRulerViewModel.GetType(),_vm.FrequencyRulerViewModel) as NSView;

            ThemedBody.AddSubview(header);
            ThemedBody.AddSubview(_listContainer);
            ThemedBody.AddSubview(_frequencyRulerView);
            // Vertical chain: header at the body's top, list below the header, frequency ruler
            // below the list and pinned to the body's bottom, so the list's height comes from its
            // rows. Body width and header height are fixed constants.
            ThemedBody.AddConstraints(
                NSLayoutConstraint.Create(header,NSLayoutAttribute.Top,NSLayoutRelation.Equal,ThemedBody,NSLayoutAttribute.Top,1,0),
                NSLayoutConstraint.Create(header,NSLayoutAttribute.Left,NSLayoutRelation.Equal,ThemedBody,NSLayoutAttribute.Left,1,ConstantTable.a(19)),
                NSLayoutConstraint.Create(header,NSLayoutAttribute.Right,NSLayoutRelation.Equal,ThemedBody,NSLayoutAttribute.Right,1,ConstantTable.a(140)),
                NSLayoutConstraint.Create(_listContainer,NSLayoutAttribute.Top,NSLayoutRelation.Equal,header,NSLayoutAttribute.Bottom,1,0),
                NSLayoutConstraint.Create(_listContainer,NSLayoutAttribute.Left,NSLayoutRelation.Equal,ThemedBody,NSLayoutAttribute.Left,1,0),
                NSLayoutConstraint.Create(_listContainer,NSLayoutAttribute.Right,NSLayoutRelation.Equal,ThemedBody,NSLayoutAttribute.Right,1,0),
                NSLayoutConstraint.Create(_frequencyRulerView,NSLayoutAttribute.Top,NSLayoutRelation.Equal,_listContainer,NSLayoutAttribute.Bottom,1,0),
                NSLayoutConstraint.Create(_frequencyRulerView,NSLayoutAttribute.Left,NSLayoutRelation.Equal,ThemedBody,NSLayoutAttribute.Left,1,0),
                NSLayoutConstraint.Create(_frequencyRulerView,NSLayoutAttribute.Right,NSLayoutRelation.Equal,ThemedBody,NSLayoutAttribute.Right,1,0),
                NSLayoutConstraint.Create(_frequencyRulerView,NSLayoutAttribute.Bottom,NSLayoutRelation.Equal,ThemedBody,NSLayoutAttribute.Bottom,1,0),
                NSLayoutConstraint.Create(ThemedBody,NSLayoutAttribute.Width,NSLayoutRelation.Equal,1,ConstantTable.a(141)),
                NSLayoutConstraint.Create(header,NSLayoutAttribute.Height,NSLayoutRelation.Equal,1,ConstantTable.a(24))
            );
        }

        void SetupBindings()
        {
            // Binds DisplayText to the localized "Rulers.Title" text; the returned disposable is
            // kept for Dispose.
            _disposables.Add(this.Localize(()=>DisplayText,"Rulers.Title"));
            Concealed += _closeTool_Click;
            // Runs _isAnyActiveChanged with the IsAnyActive value; the subscription is kept for
            // Dispose.
            _disposables.Add(_vm.AttachMethodUp(()=>_vm.IsAnyActive,_isAnyActiveChanged));
            // Fills the list once before subscribing, so the rows already exist when the first
            // collection change arrives.
            AddRulers();
            ((System.Collections.Specialized.INotifyCollectionChanged)_vm.RulerList).CollectionChanged+=_rulerListChanged;
        }

        /// <summary>
        /// Ignores the event arguments: adds, removes and moves all rebuild every row.
        /// </summary>
        void _rulerListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RemoveRulers();
            AddRulers();
        }
        void RemoveRulers()
        {
            // Clears the container's own constraints, including the top, bottom and chaining ones,
            // so AddRulers starts with none.
            _listContainer.RemoveConstraints(_listContainer.Constraints);
            // Each old row view is removed and disposed; AddRulers makes new views from the list.
            foreach (var item in _listContainer.Subviews)
            {
                item.RemoveFromSuperview();
                item.Dispose();
            }
        }
        void AddRulers()
        {
            NSView c;
            foreach(var item in _vm.RulerList)
            {
                c = _viewLocator.CreateView(item.GetType(),item) as NSView;
                // Each row gets only left and right constraints here; its vertical place is set
                // after the loop.
                c.TranslatesAutoresizingMaskIntoConstraints=false;
                _listContainer.AddSubview(c);
			    _listContainer.AddConstraints(
				    NSLayoutConstraint.Create(c, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _listContainer, NSLayoutAttribute.Left, 1,0),
				    NSLayoutConstraint.Create(c, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _listContainer, NSLayoutAttribute.Right, 1,0)
			    );
            }
            // Is -1 for an empty list; the guards below keep it from being used as an index then.
            var lastIndex = _listContainer.Subviews.Length-1;
            // With one row, that row gets both the top and the bottom pin; with none, the
            // container gets no constraints from its rows.
            if(_listContainer.Subviews.Length>0)
            _listContainer.AddConstraints(
                NSLayoutConstraint.Create(_listContainer.Subviews[0], NSLayoutAttribute.Top, NSLayoutRelation.Equal, _listContainer, NSLayoutAttribute.Top, 1,0),
				NSLayoutConstraint.Create(_listContainer.Subviews[lastIndex], NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _listContainer, NSLayoutAttribute.Bottom, 1,0)
            );

            // Chains each row's top to the previous row's bottom. With three rows: row 0 top to
            // container top, row 1 to row 0, row 2 to row 1, row 2 bottom to container bottom.
            if(_listContainer.Subviews.Length>1)
            {
                for (var idx=1; idx<=lastIndex; idx++ )
                    _listContainer.AddConstraint(NSLayoutConstraint.Create(_listContainer.Subviews[idx], NSLayoutAttribute.Top, NSLayoutRelation.Equal, _listContainer.Subviews[idx-1], NSLayoutAttribute.Bottom, 1,0));
            }
            // The frame is only refreshed while the panel is in a view hierarchy.
            if (Superview!=null)
                RefreshFrame();
        }

        void _isAnyActiveChanged(bool isVisible)
        {
            // The panel is repositioned only when it is becoming visible, is not hidden and has a
            // superview; otherwise only visibility and frame are updated.
            if (isVisible && !Hidden && Superview!=null)
            {
                CGRect superFrame = Superview.Frame;
                // Equals (superWidth − ownWidth) divided by the table divisor, so it depends on
                // both the superview width and the panel width.
                nfloat frameX = (nfloat)((superFrame.Width/ConstantTable.d(8)) - (Frame.Width/ConstantTable.d(8)));
			    nfloat frameY = (superFrame.Height - ConstantTable.a(48));
                
                // Each active ruler lowers the origin by one fixed step; with two active rulers
                // the step is subtracted twice from the starting value.
                foreach(var rul in _vm.RulerList)
                {
                    if (rul.IsActive)
                        frameY -= ConstantTable.a(24);
                }

                SetFrameOrigin(new CGPoint(frameX, frameY));
            }

            if (isVisible)
            {
                // Dismiss runs before Show, so the popup is shown again even if it was already on
                // screen.
                Dismiss();
                Show();
            }
            else
                Hide();

            // Runs on both the show and the hide path.
            RefreshFrame();
        }

        void _closeTool_Click()
        {
            if (_vm == null)
                return;

            // The command is executed with a null parameter.
            _vm.ResetRulers.Execute(null);
        }

		public override void MouseMoved(NSEvent theEvent)
		{
			// The casts make this a reference comparison, so the Normal cursor is applied only
			// when the current cursor is not the arrow cursor object.
			if ((object)NSCursor.CurrentCursor != (object)NSCursor.ArrowCursor)
                CursorManager.ApplyCursor(Normal);
		}

        /// <summary>
        /// Only managed resources are released on explicit disposal: the bindings, the Concealed
        /// handler and the ruler list handler attached in SetupBindings.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
                Concealed -= _closeTool_Click;
                ((System.Collections.Specialized.INotifyCollectionChanged)_vm.RulerList).CollectionChanged-=_rulerListChanged;
            }

            // The base class is disposed whether or not disposing is true.
            base.Dispose(disposing);
        }
    }
}
