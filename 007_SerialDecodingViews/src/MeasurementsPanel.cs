/*
 * Builds a scrolling options panel with a channel source picker above four measurement groups
 * (basic, spectrum, amplitude and time), each a MeasurementStack under its own heading. The
 * constructor lays out the views, subscribes to the view model's four measurement collections,
 * then calls Invalidate. Each collection change runs on the main thread and adds or removes items
 * in its group. A group is detached when it has no visible items and attached again, at the end of
 * the stack, when an item arrives. Subscriptions, group views and their constraints go into one
 * CompositeDisposable that Dispose releases.
 */
#pragma warning disable 1591

namespace SerialDecodingViews
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Linq;
  using System.Reactive.Disposables;
  using System.Reactive.Linq;
  using AppKit;
  using Velbebex.Interfaces.Measurements;
  using Velbebex.MVVM.Base;
  using Velbebex.MVVM.Cocoa;
  using Velbebex.MVVM.Interfaces;
  using Velbebex.MVVM.IoC;
  using Velbebex.Services.Themes;
  using Velbebex.ViewModels.Measurements;
  using Velbebex.ViewModels.OptionsPanel;

  public class MeasurementsPanel : ThemedTextView
  {
    /// <summary>
    /// Heading keys for the groups. Spectrum takes its name from MeasurementTypes.Spectrum rather
    /// than from its category, so its heading key is Measurements.Spectrum, while the others use
    /// the category name, such as Measurements.BasicMeasurements.
    /// </summary>
    private static readonly string BASIC = MeasurementCategory.BasicMeasurements.ToString();

    private static readonly string SPECTRUM = MeasurementTypes.Spectrum.ToString();

    private static readonly string AMPLITUDE = MeasurementCategory.AmplitudeMeasurements.ToString();

    private static readonly string TIME = MeasurementCategory.TimeMeasurements.ToString();

    private readonly MeasurementsOptionsPanelViewModel measurementsOptionsPanelViewModel;

    private readonly CompositeDisposable disposables = new CompositeDisposable();

    /// <summary>
    /// Resolved once per panel; collection-change handlers use it to move view work onto the main
    /// thread.
    /// </summary>
    private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
    
    /// <summary>
    /// One entry per category: the group view and the constraints that are active only while that
    /// view is an arranged subview of measurementsStackView. The Reset handler replaces an entry in
    /// place.
    /// </summary>
    private readonly Dictionary<MeasurementCategory, (MeasurementStack view, NSLayoutConstraint[] constraints)> viewsByCategory = new Dictionary<MeasurementCategory, (MeasurementStack, NSLayoutConstraint[])>();
    private NSStackView contentStackView;
    private ChoiceGridView sourcesListView;
    private SizeChangedStackView measurementSourceView;
    private NSStackView measurementsStackView;
    
    public MeasurementsPanel(MeasurementsOptionsPanelViewModel viewModel)
    {
      this.measurementsOptionsPanelViewModel = viewModel;
      // Layout must come first, because the subscriptions look groups up in viewsByCategory and
      // would throw on a category that is not there yet. Subscribing before Invalidate means any
      // collection changes raised after that point reach the panel.
      InitialiseContentStackView();
      SetupMeasurementSubscriptions();
      viewModel.Invalidate();
    }
    private void InitialiseContentStackView()
    {
      contentStackView = new ThemedStackView {Orientation = NSUserInterfaceLayoutOrientation.Vertical, Spacing = 6.81f};
      var scrollView = new ThemedScrollView
      {
        Theme = ThemeArgs.OptionsPanelBackground,
        HasVerticalScroller = true,
        HasHorizontalScroller = false,
        AutohidesScrollers = true,
        DocumentView = contentStackView
      };
      // The heading, the sources list and the measurements stack are added to contentStackView in
      // this order, which is their top-to-bottom order on screen; each later step anchors to the
      // view built before it.
      var sourcesHeading = InitialiseMeasurementsHeading();
      InitialiseMeasurementSourcesView(sourcesHeading);
      InitialiseMeasurementsStackView();
      {
        ContentView.AddSubview(scrollView);
        // Ties the stack's width to the panel, so content scrolls only vertically.
        contentStackView.WidthAnchor.ConstraintEqualToAnchor(WidthAnchor).Active = true;
        ViewLayoutHelpers.PinToEdges(scrollView, ContentView);
        ViewLayoutHelpers.LayoutSubviewsRecursively(scrollView);
      }
    }
    private ThemedTextField2 InitialiseMeasurementsHeading()
    {
      var sourcesHeading = CreateSourcesHeading();
      {
        contentStackView.AddArrangedSubview(sourcesHeading);
        sourcesHeading.LeftAnchor.ConstraintEqualToAnchor(contentStackView.LeftAnchor, 13).Active = true;
        sourcesHeading.TopAnchor.ConstraintEqualToAnchor(contentStackView.TopAnchor, 8).Active = true;
      }
      return sourcesHeading;
    }
    private ThemedTextField2 CreateSourcesHeading()
    {
      var sourcesHeading = new ThemedTextField2
      {
        Alignment = NSTextAlignment.Left,
        UsesSingleLineMode = true,
        Font = AppFonts.SystemFont,
        TextTheme = ThemeArgs.LabelNormalLight,
        DrawsBackground = false
      };
      // The binding returned by Localize is handed to the view model's ShouldDispose, not to this
      // panel's disposables.
      measurementsOptionsPanelViewModel.ShouldDispose(sourcesHeading.Localize("Triggers.TriggerSource"));
      return sourcesHeading;
    }
    private void InitialiseMeasurementSourcesView(NSView heading)
    {
      measurementSourceView = InitialiseMeasurementSourcesListView();
      {
        contentStackView.AddArrangedSubview(measurementSourceView);
        measurementSourceView.LeftAnchor.ConstraintEqualToAnchor(contentStackView.LeftAnchor, 13).Active = true;
        measurementSourceView.TopAnchor.ConstraintEqualToAnchor(heading.BottomAnchor, 4).Active = true;
        measurementSourceView.RightAnchor.ConstraintEqualToAnchor(contentStackView.RightAnchor, 13).Active = true;
      }
    }
    private SizeChangedStackView InitialiseMeasurementSourcesListView()
    {
      var sourcesStackView = new SizeChangedStackView
      {
        Orientation = NSUserInterfaceLayoutOrientation.Vertical,
        Alignment = NSLayoutAttribute.Left
      };
      // Choices are read through a lambda each time they are needed, and each choice maps to a key
      // of the form Channel.Sources.<choice>; a choice A gives Channel.Sources.A.
      sourcesListView = new ChoiceGridView(measurementsOptionsPanelViewModel, () => measurementsOptionsPanelViewModel.ChannelChoices, measurementsOptionsPanelViewModel.ChannelColumns, _ => $"Channel.Sources.{_}");
      {
        sourcesStackView.AddArrangedSubview(sourcesListView);
        disposables.Add(sourcesListView);
        disposables.Add(sourcesStackView);
        // The sources stack sits flush with the panel's left edge and 20 points in from its right
        // edge, and the grid spans the full width of the stack.
        AddConstraints(new[]
        {
          NSLayoutConstraint.Create(sourcesStackView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, -20),
          NSLayoutConstraint.Create(sourcesStackView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0),
          NSLayoutConstraint.Create(sourcesListView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, sourcesStackView, NSLayoutAttribute.Right, 1f, 0),
          NSLayoutConstraint.Create(sourcesListView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, sourcesStackView, NSLayoutAttribute.Left, 1f, 0)
        });
      }
      return sourcesStackView;
    }
    private void InitialiseMeasurementsStackView()
    {
      measurementsStackView = new NSStackView
      {
        Orientation = NSUserInterfaceLayoutOrientation.Vertical,
        Alignment = NSLayoutAttribute.Left,
        Spacing = 6.81f
      };
      {
        contentStackView.AddArrangedSubview(measurementsStackView);
        // Places the measurement groups 6.81 points below the sources view.
        measurementsStackView.TopAnchor.ConstraintEqualToAnchor(measurementSourceView.BottomAnchor, 6.81f).Active = true;
        measurementsStackView.LeftAnchor.ConstraintEqualToAnchor(contentStackView.LeftAnchor, 13).Active = true;
        measurementsStackView.RightAnchor.ConstraintEqualToAnchor(contentStackView.RightAnchor, 13).Active = true;
      }

      // All four groups are built here, even empty ones, so that later Add events always find a
      // view to fill.
      viewsByCategory.Add(MeasurementCategory.BasicMeasurements, SetupHeadingAndMeasurementsView(BASIC, SortByOrder(measurementsOptionsPanelViewModel.BasicMeasurements)));
      viewsByCategory.Add(MeasurementCategory.SpectrumMeasurements, SetupHeadingAndMeasurementsView(SPECTRUM, SortByOrder(measurementsOptionsPanelViewModel.SpectrumMeasurements)));
      viewsByCategory.Add(MeasurementCategory.AmplitudeMeasurements, SetupHeadingAndMeasurementsView(AMPLITUDE, SortByOrder(measurementsOptionsPanelViewModel.AmplitudeMeasurements)));
      viewsByCategory.Add(MeasurementCategory.TimeMeasurements, SetupHeadingAndMeasurementsView(TIME, SortByOrder(measurementsOptionsPanelViewModel.TimeMeasurements)));

      // Only groups that already have visible items are attached at start; the others stay
      // detached with their constraint inactive until an Add arrives.
      var activeViews = viewsByCategory.Values.Where(v => v.view.HasVisibleItems).ToArray();

      for (var i = 0; i < activeViews.Length; i++)
      {
        var (measurementAddView, constraints) = activeViews[i];

        ShowMeasurementView(measurementAddView, constraints);
      }
    }
    private void ShowMeasurementView(MeasurementStack heading, NSLayoutConstraint[] constraints)
    {
      // AddArrangedSubview appends, so a group that is shown again lands after the groups already
      // on screen.
      measurementsStackView.AddArrangedSubview(heading);

      // Activated only after the view joins the stack, because AppKit rejects a constraint between
      // views that share no common ancestor.
      for (var j = 0; j < constraints.Length; j++) constraints[j].Active = true;
    }
    private static void HideMeasurementView(NSView heading, NSLayoutConstraint[] constraints)
    {
      for (var j = 0; j < constraints.Length; j++) constraints[j].Active = false;

      // Removing from the superview also drops the view from the stack's arranged subviews, which
      // is what AddMeasurementAddViewSource checks before showing a group again.
      heading.RemoveFromSuperview();
    }
    private (MeasurementStack view, NSLayoutConstraint[] constraints) SetupHeadingAndMeasurementsView(string headingKey, MeasurementAddViewModel[] measurementAddViewModels)
    {
      var measurementAddView = new MeasurementStack(measurementAddViewModels, 0, $"Measurements.{headingKey}", 3, true, 0, "");

      // Created inactive because the group is not yet in the view hierarchy; ShowMeasurementView
      // and HideMeasurementView toggle it from then on.
      var constraint = measurementAddView.LeftAnchor.ConstraintEqualToAnchor(measurementsStackView.LeftAnchor, 0);
      constraint.Active = false;
      disposables.Add(measurementAddView);
      disposables.Add(constraint);

      return (measurementAddView, new[] { constraint });
    }
    private void SetupMeasurementSubscriptions()
    {
      disposables.Add(this.Localize(() => TitleText, "Measurements.AddMeasurement"));
      SubscribeToMeasurements(MeasurementCategory.BasicMeasurements, measurementsOptionsPanelViewModel.BasicMeasurements);
      SubscribeToMeasurements(MeasurementCategory.SpectrumMeasurements, measurementsOptionsPanelViewModel.SpectrumMeasurements);
      SubscribeToMeasurements(MeasurementCategory.AmplitudeMeasurements, measurementsOptionsPanelViewModel.AmplitudeMeasurements);
      SubscribeToMeasurements(MeasurementCategory.TimeMeasurements, measurementsOptionsPanelViewModel.TimeMeasurements);
    }
    private void SubscribeToMeasurements(MeasurementCategory category, INotifyCollectionChanged measurements)
    {
      // FromEventPattern attaches the handler on Subscribe and detaches it when the subscription
      // is disposed, so disposing the panel stops further events.
      var subscription = Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
          handler => measurements.CollectionChanged += handler,
          handler => measurements.CollectionChanged -= handler)
        .Subscribe(pattern => OnMeasurementsCollectionChanged(category, pattern.EventArgs));
      disposables.Add(subscription);
    }
    private void OnMeasurementsCollectionChanged(MeasurementCategory category, NotifyCollectionChangedEventArgs e)
    {
      // View changes run through the synchronizer so that AppKit views are touched on the main
      // thread, whatever thread raised the event.
      synchronizer.InvokeOnMainThread(() =>
      {
        switch (e.Action)
        {
          case NotifyCollectionChangedAction.Add:
            var added = e.NewItems.Cast<MeasurementAddViewModel>().ToArray();
            for (var i = 0; i < added.Length; i++) AddMeasurementAddViewSource(category, added[i]);
            break;
          case NotifyCollectionChangedAction.Remove:
            var removed = e.OldItems.Cast<MeasurementAddViewModel>().ToArray();
            for (var i = 0; i < removed.Length; i++) RemoveMeasurementAddViewSource(category, removed[i]);
            break;
          case NotifyCollectionChangedAction.Reset:
            // Reset detaches the group and replaces it with an empty one. A later Add shows the
            // group again because it is no longer an arranged subview.
            RemoveMeasurementAddView(category);
            // The heading key follows the same rule as the initial build: Spectrum uses SPECTRUM,
            // and TimeMeasurements gives Measurements.TimeMeasurements. The old group stays in
            // disposables until the panel is disposed, and the new one is added there as well.
            viewsByCategory[category] = SetupHeadingAndMeasurementsView(category == MeasurementCategory.SpectrumMeasurements ? SPECTRUM : category.ToString(), new MeasurementAddViewModel[0]);
            break;
          // Replace and Move actions reach this branch and throw inside the main-thread callback.
          default: throw new ArgumentOutOfRangeException();
        }
      });
    }
    protected override void Dispose(bool disposing)
    {
      switch (disposing)
      {
        // On the finaliser path (disposing false), managed objects are left alone and only the
        // base class runs.
        case false:
          break;
        default:
          // Removes the panel's own constraints, including the four added for the sources view,
          // before the subscriptions, groups and group constraints are disposed.
          RemoveConstraints(Constraints);
          disposables.Dispose();
          break;
      }
      base.Dispose(disposing);
    }
    internal static MeasurementAddViewModel[] SortByOrder(IEnumerable<MeasurementAddViewModel> measurements)
    {
      // Ascending by MeasurementSortOrder; OrderBy is stable, so items with equal order keep their
      // incoming order. Orders 3, 1, 1 come out as 1, 1, 3, with the two 1s in their original
      // order.
      return measurements.OrderBy(item => item.MeasurementSortOrder).ToArray();
    }
    private (MeasurementStack view, NSLayoutConstraint[] constraints) GetMeasurementAddViewFor(MeasurementCategory category)
    {
      if (!viewsByCategory.TryGetValue(category, out var entry))
      {
        // Only the four categories registered in InitialiseMeasurementsStackView are found; any
        // other value throws here.
        throw new ArgumentOutOfRangeException(nameof(category), category, null);
      }
      return entry;
    }
    private void RemoveMeasurementAddViewSource(MeasurementCategory category, MeasurementAddViewModel measurement)
    {
      var (measurementAddView, constraints) = GetMeasurementAddViewFor(category);
      switch (measurementAddView)
      {
        case null:
          return;
        default:
          measurementAddView.RemoveItem(measurement);
          break;
      }

      // The group is detached once its last visible item is gone, leaving no empty heading on
      // screen.
      switch (measurementAddView.HasVisibleItems)
      {
        case false:
          HideMeasurementView(measurementAddView, constraints);
          break;
      }
    }
    private void AddMeasurementAddViewSource(MeasurementCategory category, MeasurementAddViewModel measurement)
    {
      var (measurementAddView, constraints) = GetMeasurementAddViewFor(category);
      switch (measurementAddView)
      {
        case null:
          return;
        default:
          measurementAddView.AddItem(measurement);
          break;
      }

      // Shows the group only when it is not already attached, so repeated Adds neither append it
      // twice nor re-activate its constraint.
      switch (measurementsStackView.ArrangedSubviews.Contains(measurementAddView))
      {
        case false:
          ShowMeasurementView(measurementAddView, constraints);
          break;
      }
    }
    private void RemoveMeasurementAddView(MeasurementCategory category)
    {
      var (measurementAddView, constraints) = GetMeasurementAddViewFor(category);
      // Used by Reset. The view is detached here, and the caller then swaps in a new empty group
      // for the category.
      HideMeasurementView(measurementAddView, constraints);
    }
  }
}
