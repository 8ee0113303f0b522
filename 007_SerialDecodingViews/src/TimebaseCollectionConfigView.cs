/*
 * Builds a vertical AppKit stack that shows timebase choices grouped by engineering magnitude,
 * above three child views created from sub-view-models through a view locator. The constructor
 * builds the layout before it wires the bindings, because the scope-selection handler sets
 * visibility on child views that only exist once layout has run. The choice groups are rebuilt by
 * AddTimebaseChoicesToStackView, which is also registered through AttachMethodUp for the view
 * model's Choices. Each group is a label, a paged table of TimebaseConfigField cells and a
 * one-point separator. Subscriptions, child views and tables are collected in one
 * CompositeDisposable that is released when the view is disposed.
 */
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.GarraRio;
using Velbebex.Common.Types.Engineering;
using Velbebex.Interfaces;
using Velbebex.ViewModels.Timebase;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    /// <summary>
    /// Root vertical stack whose arranged subviews, top to bottom, are the choice groups, the
    /// timebase info, the spectrum info and the spectrum zoom view.
    /// </summary>
    public class TimebaseCollectionConfigView : NSStackView
    {
        /// <summary>
        /// Supplies the choices and the three sub-view-models, and is handed to every
        /// TimebaseConfigField cell.
        /// </summary>
        private readonly TimebaseCollectionConfigViewModel viewModel;
        /// <summary>
        /// Resolved in the field initializer, so it is available before the constructor body calls
        /// SetupViewLayout.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        /// <summary>
        /// Holds every binding, child view, table and localization handle registered here, so that
        /// one Dispose call releases them all.
        /// </summary>
        private readonly System.Reactive.Disposables.CompositeDisposable disposables = new System.Reactive.Disposables.CompositeDisposable();
        private NSStackView choicesStackView;
        private NSView spectrumZoomView;
        private NSView timebaseInfoView;
        private NSView spectrumInfoView;

        public TimebaseCollectionConfigView(TimebaseCollectionConfigViewModel viewModel)
        {
            this.viewModel = viewModel;

            // Layout must come first: SetupViewModelBindings calls OnScopeIsSelectedChanged at
            // once, which dereferences the child view fields assigned here.
            SetupViewLayout();
            SetupViewModelBindings();
        }

        private void SetupViewLayout()
        {
            Orientation = NSUserInterfaceLayoutOrientation.Vertical;
            Spacing = SpacingMetrics.TrailingInset;
            Distribution = NSStackViewDistribution.Fill;
            // Hidden arranged subviews are detached from the stack, so the info views hidden by
            // OnScopeIsSelectedChanged take up no vertical space.
            DetachesHiddenViews = true;
            TranslatesAutoresizingMaskIntoConstraints = false;
            Alignment = NSLayoutAttribute.Left;

            choicesStackView = new NSStackView
            {
                Orientation = NSUserInterfaceLayoutOrientation.Vertical,
                Distribution = NSStackViewDistribution.Fill,
                Spacing = SpacingMetrics.TrailingInset,
                Alignment = NSLayoutAttribute.Left,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // Fills the groups from the current Choices before any binding exists, so the view is
            // populated even if Choices never changes.
            AddTimebaseChoicesToStackView(viewModel.Choices);

            spectrumZoomView = viewLocator.CreateView(viewModel.SpectrumDisplayZoomOptionVm.GetType(), viewModel.SpectrumDisplayZoomOptionVm) as NSView;

            timebaseInfoView = viewLocator.CreateView(viewModel.TimebaseCurrentSettingsInfoVm.GetType(), viewModel.TimebaseCurrentSettingsInfoVm) as NSView;
            spectrumInfoView = viewLocator.CreateView(viewModel.SpectrumCurrentSettingsInfoVm.GetType(), viewModel.SpectrumCurrentSettingsInfoVm) as NSView;

            // The located views are owned by this view, and each one is added to the disposables
            // as soon as it has been created.
            disposables.Add(spectrumZoomView);
            spectrumZoomView.TranslatesAutoresizingMaskIntoConstraints = false;

            disposables.Add(timebaseInfoView);
            timebaseInfoView.TranslatesAutoresizingMaskIntoConstraints = false;

            disposables.Add(spectrumInfoView);
            spectrumInfoView.TranslatesAutoresizingMaskIntoConstraints = false;

            // Order of these calls fixes the vertical order: choices, timebase info, spectrum
            // info, spectrum zoom.
            AddArrangedSubview(choicesStackView);
            AddArrangedSubview(timebaseInfoView);
            AddArrangedSubview(spectrumInfoView);
            AddArrangedSubview(spectrumZoomView);

            // Each child is pinned to the stack's left edge and to its right edge minus one point,
            // so a 300-point-wide stack gives every child a width of 299 points.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(choicesStackView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0),
                NSLayoutConstraint.Create(choicesStackView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, -1),
              
                NSLayoutConstraint.Create(spectrumZoomView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0),
                NSLayoutConstraint.Create(spectrumZoomView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, -1), 
                
                NSLayoutConstraint.Create(this.spectrumInfoView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0),
                NSLayoutConstraint.Create(this.spectrumInfoView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, -1),
                
                NSLayoutConstraint.Create(this.timebaseInfoView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0),
                NSLayoutConstraint.Create(this.timebaseInfoView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, -1)
            });
        }

        private void SetupViewModelBindings()
        {
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.Choices, AddTimebaseChoicesToStackView));
            // Called once directly so that visibility matches the current value before the binding
            // below is attached.
            OnScopeIsSelectedChanged(viewModel.ScopeIsSelected);
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.ScopeIsSelected, OnScopeIsSelectedChanged));
        }

        /// <summary>
        /// Exactly one info view is visible at a time: with true, the timebase info shows while
        /// spectrum zoom and spectrum info are hidden, and with false the reverse.
        /// </summary>
        private void OnScopeIsSelectedChanged(bool scopeIsSelected)
        {
            spectrumZoomView.Hidden = scopeIsSelected;
            spectrumInfoView.Hidden = scopeIsSelected;
            timebaseInfoView.Hidden = !scopeIsSelected;
        }

        private void AddTimebaseChoicesToStackView(IList<EngineeringNumber> choices)
        {
            // Clears the groups from any earlier call, so a second call rebuilds the list and does
            // not append to it.
            foreach (var view in choicesStackView.Subviews)
            {
                view.RemoveFromSuperview();
            }

            // GroupBy keeps first-seen order and First picks one representative per magnitude: for
            // magnitudes ordered A, A, B, A this yields two groups, A then B, and the Where filter
            // below still places the fourth choice in group A.
            var groups = choices.GroupBy(a => a.EngineeringMagnitude).Select(b => b.First()).ToArray();

            for (int i = 0; i < groups.Length; i++)
            {
                var number = groups[i];

                var groupView = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
                // The text starts as the representative number's string and is then localized
                // using its unit resource string.
                var label = new ThemedTextField2
                {
                    StringValue = number.ToString(),
                    Bordered = false,
                    Enabled = true,
                    DrawsBackground = false,
                    Bezeled = false,
                    Editable = false,
                    Alignment = NSTextAlignment.Left,
                    TextTheme = ThemeArgs.TimebaseEnumLabel,
                    TranslatesAutoresizingMaskIntoConstraints = false
                };

                // The handle returned by Localize is kept so that it is released together with the
                // view.
                disposables.Add(label.Localize(number.JustUnitsToResourceString()));

                groupView.AddSubview(label);

                // Every choice sharing this group's magnitude, kept in its input order.
                var list = choices.Where(a => a.EngineeringMagnitude == number.EngineeringMagnitude).ToList();
                var item125Index = list.Return125Index();
                // The list is copied into a new ObservableCollection for the table. Cells come
                // from CreateTimebaseConfigField, and whatever Return125Index yields becomes the
                // page size, with rows 25 points high and a target of three columns.
                var table = new DataTableView<EngineeringNumber>(new System.Collections.ObjectModel.ObservableCollection<EngineeringNumber>(list), CreateTimebaseConfigField, false) { TranslatesAutoresizingMaskIntoConstraints = false, PageSize = item125Index, RowHeight = 25, ColumnWidth = 1, TargetColumnCount = 3 };
                disposables.Add(table);
                groupView.AddSubview(table);

                // A bordered view used as a horizontal rule. The height constraint below keeps it
                // at one point.
                var separator = new ThemedView { BorderWidth = 1, BorderTheme = ThemeArgs.TimebaseEnumSeparator, TranslatesAutoresizingMaskIntoConstraints = false };
                groupView.AddSubview(separator);

                // Label on top, table five points below the label, and both stretched to the
                // group's full width.
                groupView.AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, groupView, NSLayoutAttribute.Top, 1.0f, 0),
                    NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, groupView, NSLayoutAttribute.Left, 1.0f, 0),
                    NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, groupView, NSLayoutAttribute.Right, 1.0f, 0),
                    NSLayoutConstraint.Create(table, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1.0f, 5),
                    NSLayoutConstraint.Create(table, NSLayoutAttribute.Left, NSLayoutRelation.Equal, groupView, NSLayoutAttribute.Left, 1.0f, 0),
                    NSLayoutConstraint.Create(table, NSLayoutAttribute.Right, NSLayoutRelation.Equal, groupView, NSLayoutAttribute.Right, 1.0f, 0)
                });

                // Separator ten points below the table, with its bottom pinned to the group's
                // bottom. This closes the vertical chain that gives the group view its height.
                groupView.AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(separator, NSLayoutAttribute.Top, NSLayoutRelation.Equal, table, NSLayoutAttribute.Bottom, 1.0f, 10),
                    NSLayoutConstraint.Create(separator, NSLayoutAttribute.Left, NSLayoutRelation.Equal, groupView, NSLayoutAttribute.Left, 1.0f, 0),
                    NSLayoutConstraint.Create(separator, NSLayoutAttribute.Right, NSLayoutRelation.Equal, groupView, NSLayoutAttribute.Right, 1.0f, 0),
                    NSLayoutConstraint.Create(separator, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, groupView, NSLayoutAttribute.Bottom, 1.0f, 0),
                    NSLayoutConstraint.Create(separator, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 1)
                });

                choicesStackView.AddArrangedSubview(groupView);

                // Groups use the same one-point right inset as the root stack's children.
                choicesStackView.AddConstraints(new[]
                {
                     NSLayoutConstraint.Create(groupView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, choicesStackView, NSLayoutAttribute.Left, 1.0f, 0),
                     NSLayoutConstraint.Create(groupView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, choicesStackView, NSLayoutAttribute.Right, 1.0f, -1)
                });
            }
        }

        /// <summary>
        /// Table cell factory. Every cell receives the shared view model rather than a per-row one.
        /// </summary>
        private NSView CreateTimebaseConfigField(EngineeringNumber number)
        {
            return new TimebaseConfigField(number, viewModel);
        }

        /// <summary>
        /// Managed resources are disposed only when disposing is true, while the base class is
        /// always called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
