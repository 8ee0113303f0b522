/*
 * Shows a localized title above a grid of options bound to the view model's current scale option
 * and its collection of scale options. The constructor stores the view model and then calls Build.
 * Build registers the label, its localization subscription and the grid in one
 * CompositeDisposable, and Dispose releases them together when disposing is true.
 */
using System.Linq.Expressions;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Spectrum.Options;

namespace SerialDecodingViews
{
    internal sealed class SpectrumYAxisScaleView : NSView
    {
        /// <summary>
        /// Must be assigned before Build runs, because the grid is created from it.
        /// </summary>
        private readonly SpectrumYAxisScaleOptionViewModel _mViewModel;
        private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new System.Reactive.Disposables.CompositeDisposable();

        public SpectrumYAxisScaleView(SpectrumYAxisScaleOptionViewModel viewModel)
        {
            _mViewModel = viewModel;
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
            _disposables.Add(YAxisScaleTitleLabel);
            // Keeping this subscription means disposing the view also stops the label's
            // localization updates.
            _disposables.Add(YAxisScaleTitleLabel.Localize("Spectrum.YAxisScale"));
            AddSubview(YAxisScaleTitleLabel);

            
            // The grid binds its selection to CurrentScaleOption, and the third lambda turns each
            // option text into a "Spectrum."-prefixed key.
            var YAxisScale = new CollectionGridView<SpectrumYAxisScaleOptionViewModel>(_mViewModel,
                vm => vm.CurrentScaleOption,
                vm => vm.ScaleOptionsCollection,
                text => "Spectrum." + text,
                null,
                default(BindingMode),
                true,
                2,
                null,
                -1,
                -1);

            // Turned off before the constraints are added so that autoresizing-mask constraints do
            // not conflict with them.
            YAxisScale.TranslatesAutoresizingMaskIntoConstraints = false;
            _disposables.Add(YAxisScale);
            AddSubview(YAxisScale);
            
            // The label spans the full width and is 19 points tall. The grid starts 5 points below
            // it, is 28 points tall and is pinned to the bottom, so the view's height resolves to
            // 19 + 5 + 28 = 52.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(YAxisScaleTitleLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(YAxisScaleTitleLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(YAxisScaleTitleLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(YAxisScaleTitleLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 19),
                
                NSLayoutConstraint.Create(YAxisScale, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(YAxisScale, NSLayoutAttribute.Top, NSLayoutRelation.Equal, YAxisScaleTitleLabel, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(YAxisScale, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(YAxisScale, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(YAxisScale, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 28)
            });
            
        }
        
        protected override void Dispose(bool disposing)
        {
            // Child views and subscriptions are released only when disposing is true.
            if (disposing)
            {
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }
        
        
    }
}
