/*
 * Shows a localized title with an info popover button beside it, and below them a grid of options
 * bound to the view model's current display mode and its collection of available modes. The
 * constructor stores the view model and then calls Build. Build creates the subviews, adds each of
 * them and the label's localization subscription to one shared CompositeDisposable, and pins them
 * with Auto Layout constraints. Dispose releases everything in that composite when disposing is
 * true.
 */
using System.Linq.Expressions;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Spectrum.Options;

namespace SerialDecodingViews
{
    public class SpectrumYAxisDisplayModeView : NSView
    {
        /// <summary>
        /// Passed to the grid in Build, so it must be assigned before Build runs.
        /// </summary>
        private readonly SpectrumYAxisDisplayModeOptionViewModel _mViewModel;
        /// <summary>
        /// Owns the subviews and the localization subscription, so one Dispose call releases all of
        /// them.
        /// </summary>
        private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new System.Reactive.Disposables.CompositeDisposable();

        public SpectrumYAxisDisplayModeView(SpectrumYAxisDisplayModeOptionViewModel ViewModel)
        {
            // Set first because Build reads the field when it creates the grid.
            _mViewModel = ViewModel;
            Build();
        }

        private void Build()
        {
            var YAxisScaleTitleLabel = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable =  false,
                Bezeled =  false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFont,
            };
            AddSubview(YAxisScaleTitleLabel);
            // The returned subscription is kept so that disposing the view ends the localization
            // binding.
            _disposables.Add(YAxisScaleTitleLabel.Localize("Spectrum.YAxisDisplayMode"));
            _disposables.Add(YAxisScaleTitleLabel);
            
            var Info = new InfoPopoverButton("Spectrum.YAxisDisplayModeInfo", "IconsImages.General_InfoButton_alpha_40x40");
            _disposables.Add(Info);
            AddSubview(Info);

            // The third lambda prefixes each option's text with "Spectrum.", the same key form
            // passed to Localize, and the grid binds its selection to CurrentDisplayMode.
            var YAxisScale = new CollectionGridView<SpectrumYAxisDisplayModeOptionViewModel>(_mViewModel,
                vm => vm.CurrentDisplayMode,
                vm => vm.AvailableDisplayModeCollection,
                text => "Spectrum." + text,
                null,
                default(BindingMode),
                true,
                3,
                null,
                -1,
                -1);


            AddSubview(YAxisScale);
            _disposables.Add(YAxisScale);
            // Turned off before AddConstraints; otherwise AppKit adds autoresizing-mask
            // constraints that would conflict with the explicit ones below.
            YAxisScale.TranslatesAutoresizingMaskIntoConstraints = false;
            
            // The label and the info button share the top edge, with the button 8 points right of
            // the label and kept inside the right edge. The grid sits 5 points below the button,
            // is 28 points tall and is pinned to the bottom, so the view's height works out to the
            // button's height plus 33.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(YAxisScaleTitleLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(YAxisScaleTitleLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(YAxisScaleTitleLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 19),
                NSLayoutConstraint.Create(Info, NSLayoutAttribute.Left, NSLayoutRelation.Equal, YAxisScaleTitleLabel, NSLayoutAttribute.Right, 1, 8),
                NSLayoutConstraint.Create(Info, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                
                NSLayoutConstraint.Create(Info, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, 0),
                
                NSLayoutConstraint.Create(YAxisScale, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(YAxisScale, NSLayoutAttribute.Top, NSLayoutRelation.Equal, Info, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(YAxisScale, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(YAxisScale, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(YAxisScale, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 28)
            });
            
        }
        
        protected override void Dispose(bool disposing)
        {
            // Managed children are released only on an explicit dispose, not from the finalizer
            // path.
            if (disposing)
            {
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
