/*
 * Builds a scrollable panel of trigger-setting subviews, each made by the view locator from one of
 * the view model's child view models, and shows or hides parts of it through Auto Layout. The
 * constructor runs CreateViews, which calls CreateTriggerOptionsView and CreateDetailsExtraView to
 * build two inner containers and store their views and swappable constraint sets in fields. It
 * then stacks everything in a details view inside a scroll view. The private visibility properties
 * later hide or collapse single views and add or remove those stored constraints, so the remaining
 * views close the gap. All created views go into one CompositeDisposable, which Dispose releases.
 */
using System.Linq;
using System.Reactive.Disposables;

using AppKit;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.OptionsPanel;

namespace SerialDecodingViews {
  public partial class TriggerOptionsPanelView : ThemedTextView {
    #region fields

    /// <summary>
    /// Source of every child view model; each subview is created from one of its properties.
    /// </summary>
    private readonly TriggerOptionsPanelViewModel _viewModel;
    /// <summary>
    /// Made from the pulse-source view model. It shares its slot below the mode view with
    /// _triggerAINView, so only its Hidden flag changes.
    /// </summary>
    private NSView _triggerPulseWidthView;
    /// <summary>
    /// Made from the analog-source view model. It sits in the same slot as _triggerPulseWidthView,
    /// and only Hidden is toggled.
    /// </summary>
    private NSView _triggerAINView;
    /// <summary>
    /// Cast with as, so it is null when the located view is not a CollapsibleView. The same applies
    /// to the other CollapsibleView fields.
    /// </summary>
    private CollapsibleView _triggerDirectionView;
    private CollapsibleView _triggerConditionView;
    private CollapsibleView _triggerThresholdView;
    private CollapsibleView _triggerThreshold2View;
    private CollapsibleView _triggerHysteresisView;
    private CollapsibleView _triggerPulseTime1View;
    private CollapsibleView _triggerPulseTime2View;

    /// <summary>
    /// Container from CreateDetailsExtraView holding the condition and the two pulse-time views; it
    /// is pinned to the bottom of _detailsView.
    /// </summary>
    private NSView _triggerExtraDetailsView;
    /// <summary>
    /// Container from CreateTriggerOptionsView holding the threshold, second threshold and
    /// hysteresis views.
    /// </summary>
    private NSView _triggerOptionsView;

    /// <summary>
    /// Ties the extra view's bottom to its own top, forcing zero height. PulseTimeVisible adds it
    /// while the pulse times are hidden.
    /// </summary>
    private NSLayoutConstraint _triggerExtraDetailsViewHeight;
    /// <summary>
    /// Puts the extra view 15 points below the options view; used while the direction view is
    /// hidden.
    /// </summary>
    private NSLayoutConstraint _extraDetailsBelowOptionsConstraint;
    /// <summary>
    /// Puts the extra view 15 points below the direction view; used while the direction view is
    /// shown. DirectionVisible keeps at most one of these two installed.
    /// </summary>
    private NSLayoutConstraint _extraDetailsBelowDirectionConstraint;

    /// <summary>
    /// Layout for the options view when the second threshold is hidden: threshold and hysteresis
    /// side by side at equal width.
    /// </summary>
    private NSLayoutConstraint[] _hiddenTriggerConstraints;
    /// <summary>
    /// Layout for the options view when the second threshold is shown: threshold and threshold 2
    /// side by side, hysteresis under the threshold.
    /// </summary>
    private NSLayoutConstraint[] _visibleTriggerConstraints;
    /// <summary>
    /// Pins the condition view 15 points above both pulse-time views; installed only while the
    /// condition view is visible.
    /// </summary>
    private NSLayoutConstraint[] _conditionBottomConstraints;

    /// <summary>
    /// Document view of the scroll view; every panel subview is laid out inside it.
    /// </summary>
    private ResizableView _detailsView;

    /// <summary>
    /// Backing values for the private visibility properties. They only record the last value set;
    /// the setters do the layout work.
    /// </summary>
    private bool _conditionViewVisible;
    private bool _thresholdViewVisible;
    private bool _threshold2ViewVisible;
    private bool _hysteresisViewVisible;
    private bool _pulseTimeViewVisible;
    private bool _pulseTime2ViewVisible;
    private bool _analogSourceVisible;
    private bool _pulseSourceVisible;
    private bool _directionVisible;

    /// <summary>
    /// Owns every view created in CreateViews so that one Dispose call releases them together.
    /// </summary>
    private readonly CompositeDisposable _disposables = new CompositeDisposable();
    private readonly IViewLocator _viewLocator =
      VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

    #endregion

    #region construction and initialisation

    /// <summary>
    /// CreateViews must run first, because the visibility properties dereference the views and
    /// constraint arrays it fills in. The view model is invalidated only after binding is set up.
    /// </summary>
    public TriggerOptionsPanelView(TriggerOptionsPanelViewModel viewModel) {
      _viewModel = viewModel;
      CreateViews();
      PerformBinding();
      _viewModel.Invalidate();
    }

    /// <summary>
    /// Creates every subview, registers each one for disposal and, if all of the checked views
    /// exist, lays them out in a vertical stack. Horizontally each view sits 9 points from the left
    /// edge. Vertical gaps are mostly 15 points.
    /// </summary>
    private void CreateViews() {
      // Each view is found by the runtime type of its view model, and the view model is passed in
      // as the view's data.
      _triggerAINView =
        _viewLocator.CreateView(_viewModel.TriggerAnalogSourceVM.GetType(), _viewModel.TriggerAnalogSourceVM) as
          NSView;

      _triggerPulseWidthView =
        _viewLocator.CreateView(_viewModel.TriggerPulseSourceVM.GetType(), _viewModel.TriggerPulseSourceVM)
        as NSView;

      _triggerDirectionView =
        _viewLocator.CreateView(_viewModel.TriggerDirectionVM.GetType(), _viewModel.TriggerDirectionVM)
        as CollapsibleView;

      NSView triggerTypeView =
        _viewLocator.CreateView(_viewModel.TriggerTypeVM.GetType(), _viewModel.TriggerTypeVM) as NSView;

      NSView triggerModeView =
        _viewLocator.CreateView(_viewModel.TriggerModeVM.GetType(), _viewModel.TriggerModeVM) as NSView;

      NSView triggerPreTriggerView =
        _viewLocator.CreateView(_viewModel.TriggerPreTriggerVM.GetType(), _viewModel.TriggerPreTriggerVM)
        as NSView;

      NSView triggerTimeDelayView =
        _viewLocator.CreateView(_viewModel.TriggerTimeDelayVM.GetType(), _viewModel.TriggerTimeDelayVM)
        as NSView;

      // These two helpers also fill the threshold, hysteresis, condition and pulse-time fields, so
      // they must run before those fields are registered or null-checked below.
      _triggerOptionsView = CreateTriggerOptionsView();
      _triggerExtraDetailsView = CreateDetailsExtraView();

      // Registration comes before the null check, so views that were created are still disposed
      // even when layout is skipped.
      _disposables.Add(_triggerDirectionView);
      _disposables.Add(_triggerAINView);
      _disposables.Add(_triggerPulseWidthView);
      _disposables.Add(triggerTypeView);
      _disposables.Add(triggerModeView);
      _disposables.Add(triggerPreTriggerView);
      _disposables.Add(triggerTimeDelayView);
      _disposables.Add(_triggerConditionView);
      _disposables.Add(_triggerThresholdView);
      _disposables.Add(_triggerThreshold2View);
      _disposables.Add(_triggerHysteresisView);
      _disposables.Add(_triggerPulseTime1View);
      _disposables.Add(_triggerPulseTime2View);
      _disposables.Add(_triggerOptionsView);
      _disposables.Add(_triggerExtraDetailsView);

      // If any listed view is missing, the method stops here. Nothing is then added to ContentView
      // and no layout constraints are created.
      if (_triggerAINView == null || _triggerPulseWidthView == null
                                  || triggerTypeView == null || triggerModeView == null
                                  || triggerPreTriggerView == null || triggerTimeDelayView == null
                                  || _triggerConditionView == null || _triggerThresholdView == null
                                  || _triggerThreshold2View == null || _triggerHysteresisView == null
                                  || _triggerPulseTime1View == null || _triggerPulseTime2View == null) {
        return;
      }

      // A ResizableView is used as the scroll document; it lays out by constraints only.
      _detailsView = new ResizableView {TranslatesAutoresizingMaskIntoConstraints = false};
      _detailsView.AddSubview(_triggerDirectionView);
      _detailsView.AddSubview(_triggerAINView);
      _detailsView.AddSubview(_triggerPulseWidthView);
      _detailsView.AddSubview(triggerTypeView);
      _detailsView.AddSubview(triggerModeView);
      _detailsView.AddSubview(triggerPreTriggerView);
      _detailsView.AddSubview(triggerTimeDelayView);
      _detailsView.AddSubview(_triggerOptionsView);
      _detailsView.AddSubview(_triggerExtraDetailsView);

      // Every direct subview is switched to constraint-only layout. This includes the views
      // returned by the locator, which were not switched when they were created.
      NSView[] subViews = _detailsView.Subviews;
      for (var i = 0; i < subViews.Length; ++i) {
        subViews[i].TranslatesAutoresizingMaskIntoConstraints = false;
      }

      // These two placement constraints are built here but not added. DirectionVisible installs
      // one of them, so the extra view has no top constraint until that property is first set.
      _extraDetailsBelowOptionsConstraint = NSLayoutConstraint.Create(
        _triggerExtraDetailsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _triggerOptionsView,
        NSLayoutAttribute.Bottom, 1f, 15f
      );

      _extraDetailsBelowDirectionConstraint = NSLayoutConstraint.Create(
        _triggerExtraDetailsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _triggerDirectionView,
        NSLayoutAttribute.Bottom, 1f, 15f
      );

      // Vertical order: mode view 10 points from the top, then the analog and pulse source views
      // in the same slot. Next come pre-trigger and time delay side by side, then type, then
      // options directly below type, then direction. The extra details view sits at the bottom.
      // Pre-trigger and time delay use greater-or-equal tops against both source views, so they
      // clear whichever one is taller, even when it is hidden. The direction view's bottom may not
      // pass the details view's bottom.
      _detailsView.AddConstraints(
        new[] {
          NSLayoutConstraint.Create(
            triggerModeView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Top, 1f, 10f
          ),
          NSLayoutConstraint.Create(
            triggerModeView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Left, 1f, 9f
          ),
          NSLayoutConstraint.Create(
            triggerModeView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Right, 1f, ConstantTable.a(121)
          ),
          NSLayoutConstraint.Create(
            _triggerAINView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, triggerModeView,
            NSLayoutAttribute.Bottom, 1f, 15f
          ),
          NSLayoutConstraint.Create(
            _triggerAINView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Left, 1f, 9f
          ),
          NSLayoutConstraint.Create(
            _triggerAINView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Right, 1f, ConstantTable.a(121)
          ),
          NSLayoutConstraint.Create(
            _triggerPulseWidthView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, triggerModeView,
            NSLayoutAttribute.Bottom, 1f, 15f
          ),
          NSLayoutConstraint.Create(
            _triggerPulseWidthView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Left, 1f, 9f
          ),
          NSLayoutConstraint.Create(
            _triggerPulseWidthView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Right, 1f, ConstantTable.a(121)
          ),
          NSLayoutConstraint.Create(
            triggerPreTriggerView, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual,
            _triggerPulseWidthView, NSLayoutAttribute.Bottom, 1f, 15f
          ),
          NSLayoutConstraint.Create(
            triggerPreTriggerView, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, _triggerAINView,
            NSLayoutAttribute.Bottom, 1f, 15f
          ),
          NSLayoutConstraint.Create(
            triggerPreTriggerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Left, 1f, 9f
          ),
          NSLayoutConstraint.Create(
            triggerTimeDelayView, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual,
            _triggerPulseWidthView, NSLayoutAttribute.Bottom, 1f, 15f
          ),
          NSLayoutConstraint.Create(
            triggerTimeDelayView, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, _triggerAINView,
            NSLayoutAttribute.Bottom, 1f, 15f
          ),
          NSLayoutConstraint.Create(
            triggerTimeDelayView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, triggerPreTriggerView,
            NSLayoutAttribute.Right, 1f, 16f
          ),
          NSLayoutConstraint.Create(
            triggerTimeDelayView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Right, 1f, ConstantTable.a(121)
          ),
          NSLayoutConstraint.Create(
            triggerTimeDelayView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, triggerPreTriggerView,
            NSLayoutAttribute.Width, 1f, 0f
          ),
          NSLayoutConstraint.Create(
            triggerTypeView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, triggerTimeDelayView,
            NSLayoutAttribute.Bottom, 1f, 15f
          ),
          NSLayoutConstraint.Create(
            triggerTypeView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Left, 1f, 9f
          ),
          NSLayoutConstraint.Create(
            triggerTypeView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Right, 1f, ConstantTable.a(121)
          ),
          NSLayoutConstraint.Create(
            _triggerOptionsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, triggerTypeView,
            NSLayoutAttribute.Bottom, 1f, 0f
          ),
          NSLayoutConstraint.Create(
            _triggerOptionsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Left, 1f, 9f
          ),
          NSLayoutConstraint.Create(
            _triggerOptionsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Right, 1f, ConstantTable.a(121)
          ),
          NSLayoutConstraint.Create(
            _triggerDirectionView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _triggerOptionsView,
            NSLayoutAttribute.Bottom, 1f, 15f
          ),
          NSLayoutConstraint.Create(
            _triggerDirectionView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Left, 1f, 9f
          ),
          NSLayoutConstraint.Create(
            _triggerDirectionView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Right, 1f, ConstantTable.a(121)
          ),
          NSLayoutConstraint.Create(
            _triggerDirectionView, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, _detailsView,
            NSLayoutAttribute.Bottom, 1f, 0f
          ),
          NSLayoutConstraint.Create(
            _triggerExtraDetailsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Left, 1f, 9f
          ),
          NSLayoutConstraint.Create(
            _triggerExtraDetailsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Right, 1f, ConstantTable.a(121)
          ),
          NSLayoutConstraint.Create(
            _triggerExtraDetailsView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _detailsView,
            NSLayoutAttribute.Bottom, 1f, 0f
          )
        }
      );

      // Only vertical scrolling is offered; the horizontal scroller is turned off and the
      // scrollers stay shown.
      var scrollView = new ThemedScrollView {
        Theme = (ThemeArgs) ConstantTable.a(85), TranslatesAutoresizingMaskIntoConstraints = false,
        HasVerticalScroller = true, HasHorizontalScroller = false, AutohidesScrollers = false,
        DocumentView = _detailsView
      };

      ContentView.AddSubview(scrollView);

      // The scroll view fills ContentView. Tying the details view's width to the scroll view's
      // width means content never overflows sideways, so only its height can grow past the visible
      // area.
      ContentView.AddConstraints(
        new[] {
          NSLayoutConstraint.Create(
            scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView,
            NSLayoutAttribute.Top, 1f, 0f
          ),
          NSLayoutConstraint.Create(
            scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView,
            NSLayoutAttribute.Left, 1f, 0f
          ),
          NSLayoutConstraint.Create(
            scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView,
            NSLayoutAttribute.Right, 1f, 0f
          ),
          NSLayoutConstraint.Create(
            scrollView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView,
            NSLayoutAttribute.Bottom, 1f, 0f
          ),
          NSLayoutConstraint.Create(
            _detailsView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, scrollView,
            NSLayoutAttribute.Width, 1f, 0f
          )
        }
      );
    }

    /// <summary>
    /// Builds the options container and creates the threshold, second threshold and hysteresis
    /// views. It prepares two mutually exclusive constraint sets but installs neither;
    /// Threshold2ViewVisible chooses between them later.
    /// </summary>
    private NSView CreateTriggerOptionsView() {
      var optionsView = new NSView {TranslatesAutoresizingMaskIntoConstraints = false};

      _triggerThresholdView =
        _viewLocator.CreateView(_viewModel.TriggerThreshold1VM.GetType(), _viewModel.TriggerThreshold1VM)
        as CollapsibleView;

      _triggerThreshold2View =
        _viewLocator.CreateView(_viewModel.TriggerThreshold2VM.GetType(), _viewModel.TriggerThreshold2VM)
        as CollapsibleView;

      _triggerHysteresisView =
        _viewLocator.CreateView(_viewModel.TriggerHysteresisVM.GetType(), _viewModel.TriggerHysteresisVM)
        as CollapsibleView;

      // These views are dereferenced without a null check. The null check comes later in
      // CreateViews, after this method returns.
      _triggerThresholdView.TranslatesAutoresizingMaskIntoConstraints = false;
      _triggerThreshold2View.TranslatesAutoresizingMaskIntoConstraints = false;
      _triggerHysteresisView.TranslatesAutoresizingMaskIntoConstraints = false;

      // In this layout, threshold 2 has no constraints at all. The threshold and hysteresis views
      // share one row with a 16-point gap and equal widths, and the threshold view's bottom may
      // not pass the container's bottom.
      _hiddenTriggerConstraints = new[] {
        NSLayoutConstraint.Create(
          _triggerThresholdView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, optionsView,
          NSLayoutAttribute.Top, 1f, 15f
        ),
        NSLayoutConstraint.Create(
          _triggerThresholdView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, optionsView,
          NSLayoutAttribute.Left, 1f, 0f
        ),
        NSLayoutConstraint.Create(
          _triggerThresholdView, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, optionsView,
          NSLayoutAttribute.Bottom, 1f, 0f
        ),
        NSLayoutConstraint.Create(
          _triggerHysteresisView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, optionsView,
          NSLayoutAttribute.Top, 1f, 15f
        ),
        NSLayoutConstraint.Create(
          _triggerHysteresisView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _triggerThresholdView,
          NSLayoutAttribute.Right, 1f, 16f
        ),
        NSLayoutConstraint.Create(
          _triggerHysteresisView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, optionsView,
          NSLayoutAttribute.Right, 1f, 0f
        ),
        NSLayoutConstraint.Create(
          _triggerHysteresisView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, _triggerThresholdView,
          NSLayoutAttribute.Width, 1f, 0f
        )
      };

      // In this layout, the first row is threshold and threshold 2 (16-point gap, equal widths).
      // Hysteresis sits 15 points below, matching the threshold view's left, right and width.
      // Hysteresis's bottom sets the container's bottom.
      _visibleTriggerConstraints = new[] {
        NSLayoutConstraint.Create(
          _triggerThresholdView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, optionsView,
          NSLayoutAttribute.Top, 1f, 15f
        ),
        NSLayoutConstraint.Create(
          _triggerThresholdView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, optionsView,
          NSLayoutAttribute.Left, 1f, 0f
        ),
        NSLayoutConstraint.Create(
          _triggerThreshold2View, NSLayoutAttribute.Top, NSLayoutRelation.Equal, optionsView,
          NSLayoutAttribute.Top, 1f, 15f
        ),
        NSLayoutConstraint.Create(
          _triggerThreshold2View, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _triggerThresholdView,
          NSLayoutAttribute.Right, 1f, 16f
        ),
        NSLayoutConstraint.Create(
          _triggerThreshold2View, NSLayoutAttribute.Right, NSLayoutRelation.Equal, optionsView,
          NSLayoutAttribute.Right, 1f, 0f
        ),
        NSLayoutConstraint.Create(
          _triggerThreshold2View, NSLayoutAttribute.Width, NSLayoutRelation.Equal, _triggerThresholdView,
          NSLayoutAttribute.Width, 1f, 0f
        ),
        NSLayoutConstraint.Create(
          _triggerHysteresisView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _triggerThresholdView,
          NSLayoutAttribute.Bottom, 1f, 15f
        ),
        NSLayoutConstraint.Create(
          _triggerHysteresisView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, optionsView,
          NSLayoutAttribute.Left, 1f, 0f
        ),
        NSLayoutConstraint.Create(
          _triggerHysteresisView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _triggerThresholdView,
          NSLayoutAttribute.Right, 1f, 0f
        ),
        NSLayoutConstraint.Create(
          _triggerHysteresisView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, optionsView,
          NSLayoutAttribute.Bottom, 1f, 0f
        ),
        NSLayoutConstraint.Create(
          _triggerHysteresisView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, _triggerThresholdView,
          NSLayoutAttribute.Width, 1f, 0f
        )
      };

      // The subviews are added after the constraint objects are built. Constraints only take
      // effect when one of the arrays is added to optionsView, after these views are its
      // descendants.
      optionsView.AddSubview(_triggerThresholdView);
      optionsView.AddSubview(_triggerThreshold2View);
      optionsView.AddSubview(_triggerHysteresisView);

      return optionsView;
    }

    /// <summary>
    /// Builds the extra container with the condition view on top and two pulse-time views side by
    /// side below it. It also prepares the zero-height constraint and the condition-spacing
    /// constraints that the visibility properties install.
    /// </summary>
    private NSView CreateDetailsExtraView() {
      var extraView = new NSView {TranslatesAutoresizingMaskIntoConstraints = false};

      _triggerConditionView =
        _viewLocator.CreateView(_viewModel.TriggerConditionVM.GetType(), _viewModel.TriggerConditionVM)
        as CollapsibleView;

      _triggerPulseTime1View =
        _viewLocator.CreateView(_viewModel.TriggerPulseTime1VM.GetType(), _viewModel.TriggerPulseTime1VM)
        as CollapsibleView;

      _triggerPulseTime2View =
        _viewLocator.CreateView(_viewModel.TriggerPulseTime2VM.GetType(), _viewModel.TriggerPulseTime2VM)
        as CollapsibleView;

      _triggerConditionView.TranslatesAutoresizingMaskIntoConstraints = false;
      _triggerPulseTime1View.TranslatesAutoresizingMaskIntoConstraints = false;
      _triggerPulseTime2View.TranslatesAutoresizingMaskIntoConstraints = false;

      // These subviews are added before the permanent constraints below, because a constraint can
      // only be installed when both of its items are in the same view tree.
      extraView.AddSubview(_triggerConditionView);
      extraView.AddSubview(_triggerPulseTime1View);
      extraView.AddSubview(_triggerPulseTime2View);

      // Condition spans the full width at the top. Pulse time 1 and 2 share the bottom row with a
      // 16-point gap and equal widths. Their tops are only greater-or-equal to the container top,
      // so they stay at the bottom unless _conditionBottomConstraints pushes the condition view
      // above them.
      extraView.AddConstraints(
        new[] {
          NSLayoutConstraint.Create(
            _triggerConditionView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, extraView,
            NSLayoutAttribute.Top, 1f, 0f
          ),
          NSLayoutConstraint.Create(
            _triggerConditionView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, extraView,
            NSLayoutAttribute.Left, 1f, 0f
          ),
          NSLayoutConstraint.Create(
            _triggerConditionView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, extraView,
            NSLayoutAttribute.Right, 1f, 0f
          ),
          NSLayoutConstraint.Create(
            _triggerPulseTime1View, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, extraView,
            NSLayoutAttribute.Top, 1f, 0f
          ),
          NSLayoutConstraint.Create(
            _triggerPulseTime1View, NSLayoutAttribute.Left, NSLayoutRelation.Equal, extraView,
            NSLayoutAttribute.Left, 1f, 0f
          ),
          NSLayoutConstraint.Create(
            _triggerPulseTime1View, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, extraView,
            NSLayoutAttribute.Bottom, 1f, 0f
          ),
          NSLayoutConstraint.Create(
            _triggerPulseTime2View, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, extraView,
            NSLayoutAttribute.Top, 1f, 0f
          ),
          NSLayoutConstraint.Create(
            _triggerPulseTime2View, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _triggerPulseTime1View,
            NSLayoutAttribute.Right, 1f, 16f
          ),
          NSLayoutConstraint.Create(
            _triggerPulseTime2View, NSLayoutAttribute.Right, NSLayoutRelation.Equal, extraView,
            NSLayoutAttribute.Right, 1f, 0f
          ),
          NSLayoutConstraint.Create(
            _triggerPulseTime2View, NSLayoutAttribute.Width, NSLayoutRelation.Equal, _triggerPulseTime1View,
            NSLayoutAttribute.Width, 1f, 0f
          )
        }
      );

      // Bottom equals top plus zero, which collapses the container to zero height whenever this
      // constraint is installed.
      _triggerExtraDetailsViewHeight = NSLayoutConstraint.Create(
        extraView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, extraView,
        NSLayoutAttribute.Top, 1f, 0f
      );

      // The constant of -15 puts the condition view's bottom 15 points above the top of each
      // pulse-time view. Both constraints are needed, because the two pulse-time views do not have
      // to share a top edge.
      _conditionBottomConstraints = new[] {
        NSLayoutConstraint.Create(
          _triggerConditionView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _triggerPulseTime1View,
          NSLayoutAttribute.Top, 1f, -15f
        ),
        NSLayoutConstraint.Create(
          _triggerConditionView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _triggerPulseTime2View,
          NSLayoutAttribute.Top, 1f, -15f
        )
      };

      // Neither the zero-height constraint nor the condition constraints are installed yet; the
      // properties below add them.
      return extraView;
    }

    #endregion

    #region properties

    /// <summary>
    /// Besides hiding the condition view, this setter adds or removes the spacing that keeps it
    /// above the pulse-time row. When the condition view is hidden, nothing links it to the
    /// pulse-time views.
    /// </summary>
    private bool ConditionViewVisible {
      get => _conditionViewVisible;
      set {
        _conditionViewVisible = value;
        setVisible(_conditionViewVisible, _triggerConditionView);

        if (_conditionViewVisible == true) {
          _triggerExtraDetailsView.AddConstraints(_conditionBottomConstraints);
        }
        else {
          _triggerExtraDetailsView.RemoveConstraints(_conditionBottomConstraints);
        }
      }
    }

    /// <summary>
    /// Hides and collapses only the threshold view; the options layout is not changed here.
    /// </summary>
    private bool ThresholdViewVisible {
      get => _thresholdViewVisible;
      set {
        _thresholdViewVisible = value;
        setVisible(_thresholdViewVisible, _triggerThresholdView);
      }
    }

    /// <summary>
    /// Swaps the options layout as well as the view's visibility. The old set is removed before the
    /// new one is added, so the two sets are never installed together. Both place the threshold
    /// view, and having both would give the hysteresis view two conflicting positions.
    /// </summary>
    private bool Threshold2ViewVisible {
      get => _threshold2ViewVisible;
      set {
        _threshold2ViewVisible = value;

        setVisible(_threshold2ViewVisible, _triggerThreshold2View);

        if (_threshold2ViewVisible == true) {
          _triggerOptionsView.RemoveConstraints(_hiddenTriggerConstraints);
          _triggerOptionsView.AddConstraints(_visibleTriggerConstraints);
        }
        else {
          _triggerOptionsView.RemoveConstraints(_visibleTriggerConstraints);
          _triggerOptionsView.AddConstraints(_hiddenTriggerConstraints);
        }
      }
    }

    /// <summary>
    /// Hides and collapses only the hysteresis view; its constraints stay in place.
    /// </summary>
    private bool HysteresisViewVisible {
      get => _hysteresisViewVisible;
      set {
        _hysteresisViewVisible = value;
        setVisible(_hysteresisViewVisible, _triggerHysteresisView);
      }
    }

    /// <summary>
    /// Tied to the first pulse-time view only. When it is hidden, the zero-height constraint
    /// collapses the whole extra container, including the second pulse-time view and the condition
    /// view. When it is shown, the constraint is removed and the container takes the height of its
    /// contents.
    /// </summary>
    private bool PulseTimeVisible {
      get => _pulseTimeViewVisible;
      set {
        _pulseTimeViewVisible = value;
        setVisible(_pulseTimeViewVisible, _triggerPulseTime1View);

        if (_pulseTimeViewVisible == true) {
          _triggerExtraDetailsView.RemoveConstraint(_triggerExtraDetailsViewHeight);
        }
        else {
          _triggerExtraDetailsView.AddConstraint(_triggerExtraDetailsViewHeight);
        }
      }
    }

    /// <summary>
    /// Hides and collapses only the second pulse-time view. The extra container's height is left to
    /// PulseTimeVisible.
    /// </summary>
    private bool PulseTime2ViewVisible {
      get => _pulseTime2ViewVisible;
      set {
        _pulseTime2ViewVisible = value;
        setVisible(_pulseTime2ViewVisible, _triggerPulseTime2View);
      }
    }

    /// <summary>
    /// Only Hidden is set. The analog view keeps its place in the layout, so the views below it
    /// stay where they were.
    /// </summary>
    private bool AnalogSourceVisible {
      get => _analogSourceVisible;
      set {
        _analogSourceVisible = value;
        _triggerAINView.Hidden = _analogSourceVisible == false;
      }
    }

    /// <summary>
    /// Only Hidden is set. This mirrors AnalogSourceVisible, because both source views share the
    /// slot below the mode view.
    /// </summary>
    private bool PulseSourceVisible {
      get => _pulseSourceVisible;
      set {
        _pulseSourceVisible = value;
        _triggerPulseWidthView.Hidden = _pulseSourceVisible == false;
      }
    }

    /// <summary>
    /// Shows or hides the direction view and moves the extra details view to match. For example,
    /// setting true makes the old constraint the below-options one and the new constraint the
    /// below-direction one, so the extra view ends up 15 points under the direction view. Setting
    /// false reverses this.
    /// </summary>
    private bool DirectionVisible {
      get => _directionVisible;
      set {
        _directionVisible = value;
        // Set directly rather than through setVisible, with the same effect on both flags.
        _triggerDirectionView.IsCollapsed = _directionVisible == false;
        _triggerDirectionView.Hidden = _directionVisible == false;

        NSLayoutConstraint oldConstraint = _directionVisible == true
                               ? _extraDetailsBelowOptionsConstraint
                               : _extraDetailsBelowDirectionConstraint;

        NSLayoutConstraint newConstraint = _directionVisible == true
                      ? _extraDetailsBelowDirectionConstraint
                      : _extraDetailsBelowOptionsConstraint;

        // Both constraints are checked against the details view's current constraint list.
        // Removing only if present and adding only if absent makes repeated sets of the same value
        // harmless, and it also handles the first set, when neither constraint is installed.
        if (_detailsView.Constraints.Contains(oldConstraint) == true) {
          _detailsView.RemoveConstraint(oldConstraint);
        }

        if (_detailsView.Constraints.Contains(newConstraint) == false) {
          _detailsView.AddConstraint(newConstraint);
        }
      }
    }

    /// <summary>
    /// Sets Hidden and IsCollapsed together, so a collapsible view leaves its space as well as
    /// disappearing from view.
    /// </summary>
    private static void setVisible(bool visible, CollapsibleView view) {
      view.Hidden = visible == false;
      view.IsCollapsed = visible == false;
    }

    #endregion

    #region methods

    /// <summary>
    /// With disposing true, every view registered in CreateViews is released through the composite
    /// before the base class cleans up. Disposing the composite again has no further effect.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        _disposables.Dispose();
      }

      base.Dispose(disposing);
    }

    #endregion
  }
}
