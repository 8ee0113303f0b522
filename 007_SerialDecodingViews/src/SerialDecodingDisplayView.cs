/*
 * Builds a fixed-width macOS panel that stacks three views vertically: a name option view, a
 * content area and a time ruler view. The content area in turn holds the graph format, table
 * format and table contents views. Each child view comes from the view locator, which is given the
 * matching child view model's runtime type and the view model itself, and is then positioned with
 * Auto Layout constraints. All layout happens once, from the constructor, and every child view
 * created is tracked in one CompositeDisposable that Dispose releases together. If a required
 * child view cannot be created, layout stops early and leaves the panel partly built.
 */
using System;
using AppKit;
using Foundation;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
    public class SerialDecodingDisplayView : NSView
    {
        private readonly SerialDecodingDisplayViewModel viewModel;
        /// <summary>
        /// Created in BuildLayout and used as the anchor in AddTimeRulers, so it stays null if
        /// BuildLayout returns before reaching its creation.
        /// </summary>
        private NSView contentView;

        /// <summary>
        /// Resolved once per instance from the default container, under a named registration key
        /// given as a string literal.
        /// </summary>
        private readonly IViewLocator viewLocator = 
            VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

        /// <summary>
        /// Owns every child view added in BuildLayout and AddTimeRulers, so disposing it releases
        /// all of them at once.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// topMargin and horizontalMargin share the same inset value, while the vertical gaps use a
        /// different one.
        /// </summary>
        private readonly float topMargin = (float) SpacingMetrics.TrailingInset;
        private readonly float verticalSpacing = (float) SpacingMetrics.TopInset;
        private readonly float horizontalMargin = (float) SpacingMetrics.TrailingInset;

        public SerialDecodingDisplayView(SerialDecodingDisplayViewModel viewModel)
        {
            this.viewModel = viewModel;
            // Layout must run here because every child view is built from the view model stored on
            // the previous line.
            BuildLayout();
        }

        public void BuildLayout()
        {
            // Lets the panel be sized by the constraints below, including its fixed width, instead
            // of by an autoresizing mask.
            TranslatesAutoresizingMaskIntoConstraints = false;

            var nameOptionView = viewLocator.CreateView(viewModel.SerialDecodingNameOptionViewModel.GetType(),
                new object[] { viewModel.SerialDecodingNameOptionViewModel }) as NSView;
            // When the locator returns nothing or an object that is not an NSView, the panel keeps
            // no subviews at all.
            if (nameOptionView == null)
            {
                return;
            }

            disposables.Add(nameOptionView);

            // The name option view is inset by horizontalMargin on both sides and by topMargin
            // from the top.
            AddNameOptionConstraints(nameOptionView);
            AddSubview(nameOptionView);

            contentView = new ResizableView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
            };
            AddSubview(contentView);

            // The content area's right edge sits flush with the panel while its left edge is
            // inset, unlike the name option view.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Width,
                    NSLayoutRelation.Equal, 1, (nfloat) ViewSizes.DefaultSize.Width),
                NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, nameOptionView, NSLayoutAttribute.Bottom,
                        1, verticalSpacing),
                NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Left,
                        1, horizontalMargin),
                NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Right,
                        1, 0)
            });

            var graphFormatView = viewLocator.CreateView(viewModel.GraphDisplayFormatViewModel.GetType(),
                new object[] { viewModel.GraphDisplayFormatViewModel }) as NSView;

            var tableFormatView = viewLocator.CreateView(viewModel.TableDisplayFormatViewModel.GetType(),
                new object[] { viewModel.TableDisplayFormatViewModel }) as NSView;

            // This is the only locator call given a second argument after its view model.
            var tableContentsView = viewLocator.CreateView(viewModel.TableContentsViewModel.GetType(),
                new object[] { viewModel.TableContentsViewModel, true }) as NSView;

            // Returning here leaves contentView added but empty and skips the time rulers, and the
            // three views just created are not added to disposables.
            if (graphFormatView == null || tableFormatView == null)
            {
                return;
            }

            // Must come after contentView is created because the rulers are anchored below it.
            AddTimeRulers();

            disposables.Add(graphFormatView);
            disposables.Add(tableFormatView);
            disposables.Add(tableContentsView);

            contentView.AddSubview(graphFormatView);
            contentView.AddSubview(tableFormatView);
            contentView.AddSubview(tableContentsView);

            // Sets the vertical chain inside contentView. The graph view sits at the top, the
            // table format view sits verticalSpacing below it, and the table contents view sits
            // verticalSpacing below that and is pinned to the bottom, so contentView's height
            // follows the three children. With a default width of 600, the table contents view is
            // fixed at 300 points wide and left-aligned.
            contentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(graphFormatView, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Top,
                        1, 0),
                NSLayoutConstraint.Create(graphFormatView, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Left,
                        1, 0),
                NSLayoutConstraint.Create(graphFormatView, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right,
                        1, 0),
                NSLayoutConstraint.Create(tableFormatView, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, graphFormatView, NSLayoutAttribute.Bottom,
                        1, verticalSpacing),
                NSLayoutConstraint.Create(tableFormatView, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Left,
                        1, 0),
                NSLayoutConstraint.Create(tableFormatView, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right,
                        1, 0),
                NSLayoutConstraint.Create(tableContentsView, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, tableFormatView, NSLayoutAttribute.Bottom,
                        1, verticalSpacing),
                NSLayoutConstraint.Create(tableContentsView, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Left,
                        1, 0),
                NSLayoutConstraint.Create(tableContentsView, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Bottom,
                        1, 0),
                NSLayoutConstraint.Create(tableContentsView, NSLayoutAttribute.Width,
                    NSLayoutRelation.Equal, 1, (nfloat) (ViewSizes.DefaultSize.Width / 2))
            });
        }

        #region Constraints
        private void AddNameOptionConstraints(NSView nameOptionView)
        {
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(nameOptionView, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Left,
                        1, horizontalMargin),
                NSLayoutConstraint.Create(nameOptionView, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Top,
                        1, topMargin),
                NSLayoutConstraint.Create(nameOptionView, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Right,
                        1, -horizontalMargin)
            });
        }

        private void AddTimeRulers()
        {
            var timeRulersView = viewLocator.CreateView(viewModel.TimeRulers.GetType(),
                new object[] { viewModel.TimeRulers }) as NSView;

            // Closes the outer vertical chain: topMargin, name option, verticalSpacing, content
            // area, verticalSpacing, rulers, then verticalSpacing to the panel's bottom, which
            // together set the panel's height.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(timeRulersView, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Bottom,
                        1, verticalSpacing),
                NSLayoutConstraint.Create(timeRulersView, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Left,
                        1, horizontalMargin),
                NSLayoutConstraint.Create(timeRulersView, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Right,
                        1, -horizontalMargin),
                NSLayoutConstraint.Create(timeRulersView, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom,
                        1, -verticalSpacing)
            });

            disposables.Add(timeRulersView);
            AddSubview(timeRulersView);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Managed child views are released only on explicit disposal, not on the finalizer
            // path.
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
