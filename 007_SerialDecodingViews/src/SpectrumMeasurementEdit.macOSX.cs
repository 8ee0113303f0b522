/*
 * Specializes the measurement edit panel for spectrum measurements by filling the inherited
 * container with two stacked sections: a localized channel label above a grid of channel choices,
 * and a peak-span settings view that the view locator builds from the view model's PeakSpanVm. The
 * base constructor runs first, so the heading exists and Invalidate has already been called before
 * this class stores its view model or adds content. This class keeps its own CompositeDisposable
 * for the label, grid, localization and located view, and disposes it before the base class
 * releases its own.
 */
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
    public class SpectrumMeasurementEditView : MeasurementEditView
    {
        private readonly SpectrumMeasurementEditViewModel _sivm;

        /// <summary>
        /// Field initializers run before the base constructor, so the locator and this disposable
        /// set exist before any constructor body runs.
        /// </summary>
        private readonly IViewLocator _vl = VelbebexIoC.Default.Resolve<IViewLocator>();
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public SpectrumMeasurementEditView(SpectrumMeasurementEditViewModel sivm) : base(sivm)
        {
            _sivm = sivm;

            // This private Setup is separate from the base one and only adds to containerView,
            // which the base constructor has already placed and constrained.
            Setup();
        }

        private void Setup()
        {
            NSView channelView = CreateChannelView();

            // The view is resolved by the runtime type of PeakSpanVm, so a derived peak-span view
            // model gets the view registered for that type.
            NSView peakSpanSetupView = _vl.CreateView(_sivm.PeakSpanVm.GetType(), _sivm.PeakSpanVm) as NSView;
            _disposables.Add(peakSpanSetupView);

            containerView.AddSubview(channelView);
            containerView.AddSubview(peakSpanSetupView);

            // The channel section is pinned to the top and sides and the peak-span view sits 15
            // points below it and reaches the bottom, so the container's height is channel height
            // + 15 + peak-span height.
            containerView.AddConstraints(
                NSLayoutConstraint.Create(channelView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(channelView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(channelView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Right, 1f, 0),

                NSLayoutConstraint.Create(peakSpanSetupView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(peakSpanSetupView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, channelView, NSLayoutAttribute.Bottom, 1f, 15),
                NSLayoutConstraint.Create(peakSpanSetupView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Right, 1f, 0),
                NSLayoutConstraint.Create(peakSpanSetupView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Bottom, 1f, 0));
        }

        private NSView CreateChannelView()
        {
            NSView channelView = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };

            ThemedTextField channelLabel = new ThemedTextField();
            _disposables.Add(channelLabel);
            _disposables.Add(channelLabel.Localize($"Measurements.channelLabel.Text"));

            // Choices are passed as a delegate, so the grid reads ChannelChoices whenever it
            // invokes it rather than holding a fixed list; each source's text key is prefixed, so
            // source S gives "Channel.Sources.S".
            ChoiceGridView channelGrid = new ChoiceGridView(_sivm, () => _sivm.ChannelChoices, _sivm.ChannelColumns, source => "Channel.Sources." + source) { TranslatesAutoresizingMaskIntoConstraints = false };
            _disposables.Add(channelGrid);

            channelView.AddSubview(channelLabel);
            channelView.AddSubview(channelGrid);

            // The grid hangs 5 points below the label and closes the chain at the bottom, so
            // channelView's height is label + 5 + grid.
            channelView.AddConstraints(
                NSLayoutConstraint.Create(channelLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, channelView, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(channelLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, channelView, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(channelLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, channelView, NSLayoutAttribute.Right, 1f, 0),

                NSLayoutConstraint.Create(channelGrid, NSLayoutAttribute.Top, NSLayoutRelation.Equal, channelLabel, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(channelGrid, NSLayoutAttribute.Left, NSLayoutRelation.Equal, channelView, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(channelGrid, NSLayoutAttribute.Right, NSLayoutRelation.Equal, channelView, NSLayoutAttribute.Right, 1f, 0),
                NSLayoutConstraint.Create(channelGrid, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, channelView, NSLayoutAttribute.Bottom, 1f, 0)
            );

            return channelView;
        }

        protected override void Dispose(bool disposing)
        {
            // On explicit disposal this class's views and subscription go first, then the base
            // releases the heading.
            if (disposing)
            {
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
