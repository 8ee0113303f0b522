/*
 * Two Cocoa views for measurements. MeasurementAddView is a fixed 108 by 108 button whose two base
 * strings are built from the view model's Name, and clicking it runs the model's add command.
 * SpectrumMeasurementWithHarmonicsEditView fills the inherited containerView with a vertical
 * stack: a labelled channel grid above a settings view that the view locator builds for the
 * model's peak-span view model. Each view keeps its bindings and child views in a
 * CompositeDisposable, which is released only on explicit disposal and before base cleanup.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AppKit;
using Velbebex.MVVM;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;
using System.Linq.Expressions;
using Velbebex.Common.Types.Collections;
using Velbebex.ViewModels.Base;
using Velbebex.MVVM.ViewLocation;

namespace SerialDecodingViews
{
    public class MeasurementAddView : ThemedButton
    {
		private readonly MeasurementAddViewModel _measurementAddViewModel;
		private readonly CompositeDisposable _disposables = new CompositeDisposable();

		/// <summary>
		/// Name is read in the base call before any field is set. For example, Name "Rms" gives
		/// "Measurements.Rms" and "IconsImages.Measurements_Rms_alpha_216x136".
		/// </summary>
		public MeasurementAddView(MeasurementAddViewModel measurementAddViewModel) 
            : base("Measurements." + measurementAddViewModel.Name,
                "IconsImages.Measurements_" + measurementAddViewModel.Name + "_alpha_216x136")
        {
			// With autoresizing-mask translation off, the width and height constraints added in
			// SetUpShape alone set the button's size.
			TranslatesAutoresizingMaskIntoConstraints = false;

			_measurementAddViewModel = measurementAddViewModel; 
            
			// The field must be assigned before SetupAction, which reads the command from it.
			SetUpShape();
			SetupAction();
		}
		
		private void SetUpShape()
		{
			ImagePosition = NSCellImagePosition.ImageAbove;
			// The 108 by 68 image sits above the title inside the 108-point square, which leaves
			// 40 points of height below it.
			ImageHeight = 68;
			Font = AppFonts.SystemFontExtraSmall;
			ImageWidth = 108;
			BorderWidth = 0;
			AddConstraints(new[]
			{
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 108),
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 108),
			});
		}

		private void SetupAction()
		{
			// The binding's disposable is kept so the command stays wired until this view is
			// disposed.
			_disposables.Add(CommandBindingExtensions.BindCommand(this, _measurementAddViewModel.AddMeasurementCommand));
		}

		protected override void Dispose(bool disposing)
		{
			// Managed bindings are released only on explicit disposal, not on the finalizer path.
			if (disposing)
			{
				_disposables.Dispose();
			}
			base.Dispose(disposing);
		}
    }

	public class SpectrumMeasurementWithHarmonicsEditView : MeasurementEditView
	{
		private readonly SpectrumMeasurementWithHarmonicsEditViewModel _viewModel;
		private readonly CompositeDisposable _disposables = new CompositeDisposable();
		/// <summary>
		/// This is resolved from the default container at field initialization, before the
		/// constructor body runs.
		/// </summary>
		private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
		
		public SpectrumMeasurementWithHarmonicsEditView(SpectrumMeasurementWithHarmonicsEditViewModel viewModel) : base(viewModel)
		{
			_viewModel = viewModel;

			// This runs before CreateGUI, so whatever state it refreshes is in place when the
			// channel grid and settings view read the view model.
			_viewModel.Invalidate();

			CreateGUI();
		}

		private void CreateGUI()
		{
			
			var spectrumMeasurementsViewStack = new NSStackView
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Orientation = NSUserInterfaceLayoutOrientation.Vertical,
				DetachesHiddenViews = true,
				Spacing = 20,
			};

            var channelSelector = BuildChannelSelector();

			spectrumMeasurementsViewStack.AddArrangedSubview(channelSelector);

            // The view is located by the runtime type of PeakSpanVm, so a derived view model gets
            // its own view.
            var spectrumSettingsView = _viewLocator.CreateView(_viewModel.PeakSpanVm.GetType(), _viewModel.PeakSpanVm) as NSView;

            // Ownership passes to this view, which disposes the settings view together with its
            // own bindings.
            _disposables.Add(spectrumSettingsView);
            spectrumMeasurementsViewStack.AddArrangedSubview(spectrumSettingsView);
            

            containerView.AddSubview(spectrumMeasurementsViewStack);


            // Pinning all four edges makes the container's size follow the stack's content.
            containerView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(spectrumMeasurementsViewStack, NSLayoutAttribute.Left, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(spectrumMeasurementsViewStack, NSLayoutAttribute.Top, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(spectrumMeasurementsViewStack, NSLayoutAttribute.Right, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(spectrumMeasurementsViewStack, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Bottom, 1, 0),
            });

            // Both rows are stretched to the stack's full width.
            spectrumMeasurementsViewStack.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(channelSelector, NSLayoutAttribute.Left, NSLayoutRelation.Equal, spectrumMeasurementsViewStack, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(channelSelector, NSLayoutAttribute.Right, NSLayoutRelation.Equal, spectrumMeasurementsViewStack, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(spectrumSettingsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, spectrumMeasurementsViewStack, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(spectrumSettingsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, spectrumMeasurementsViewStack, NSLayoutAttribute.Right, 1, 0),
            });
		}

		private NSView BuildChannelSelector()
		{
            // This is a plain NSView, not a stack view; its label and grid are placed by the
            // constraints below.
            var channelStackView = new NSView
            {
				TranslatesAutoresizingMaskIntoConstraints = false
            };

            var channelLabel = new ThemedTextField();
            // The returned disposable ends the localization binding when this view is disposed.
            _disposables.Add(channelLabel.Localize("Measurements.channelLabel.Text"));
            _disposables.Add(channelLabel);

            // Choices are passed as a lambda so the grid can read the collection again. Each
            // source s maps to the key "Channel.Sources.{s}", so "A" gives "Channel.Sources.A".
            var channelView = new ChoiceGridView(_viewModel, () => _viewModel.ChannelChoices, _viewModel.ChannelColumns, s => $"Channel.Sources.{s}")
			                  {
				                  TranslatesAutoresizingMaskIntoConstraints = false
			                  };

            _disposables.Add(channelView);
            channelStackView.AddSubview(channelView);
            channelStackView.AddSubview(channelLabel);
            
			// The label sits on top, and the grid starts 5 points below it and reaches the bottom,
			// so the container's height is the label's height plus 5 plus the grid's height.
			channelStackView.AddConstraints(new []
			{
				NSLayoutConstraint.Create(channelLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, channelStackView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(channelLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, channelStackView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(channelLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, channelStackView, NSLayoutAttribute.Right, 1, 0),
				
				NSLayoutConstraint.Create(channelView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, channelLabel, NSLayoutAttribute.Bottom, 1, 5),
				NSLayoutConstraint.Create(channelView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, channelStackView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(channelView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, channelStackView, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(channelView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, channelStackView, NSLayoutAttribute.Bottom, 1, 0)
			});

			return channelStackView;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The grid, label and settings view are disposed here before the base class tears
				// down containerView.
				_disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
