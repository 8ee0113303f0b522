/*
 * Builds the AppKit views for a trigger-type setting and for a row of "more tools" toolbar items.
 * TriggerTypeView lays out a caption, an image button showing the current trigger and a text
 * button, and both buttons run the view model's browse command. Trigger changes from the view
 * model go through a write-only private property, which posts new image and title keys to the
 * button on the main thread. Its bindings and subviews all sit in one CompositeDisposable released
 * on Dispose. Each toolbar item passes its own label key, image key and sizes to MoreToolsItem,
 * which puts the image above the title and uses a small font before calling Invalidate on the view
 * model.
 */
using System;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.ViewModels.Triggers;
using Velbebex.Services;
using AppKit;
using System.Reactive.Disposables;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.Interfaces;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.MVVM.Cocoa;
using Foundation;

namespace SerialDecodingViews
{
	public class TriggerTypeView : NSView
	{
		/// <summary>
		/// Owns the command bindings, the localisation subscriptions and the three subviews, so
		/// disposing it releases them together; anything added here must be owned by this view.
		/// </summary>
		private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
		/// <summary>
		/// Resolved once for the type from the default container; the CurrentTriggerName setter
		/// posts its button updates through it so they run on the main thread.
		/// </summary>
		private static readonly ISynchronizer Sync = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);

		private TriggerTypeOptionViewModel _vm;
		private ThemedButton3 _cmdButton;

		private ThemedTextField2 _label;
		private ThemedButton _typeButton;

		/// <summary>
		/// CreateViews must run before CreateBindings, because the bindings read _label, _cmdButton
		/// and _typeButton and would meet nulls otherwise.
		/// </summary>
		public TriggerTypeView(TriggerTypeOptionViewModel vm)
		{
			_vm = vm;
			CreateViews();
			CreateBindings();
		}

		/// <summary>
		/// The subscriptions are released only on an explicit dispose (disposing true), not on the
		/// finalizer path.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
				_subscriptions.Dispose();

			base.Dispose(disposing);
		}

		private void CreateViews()
		{
			// Not editable, with no bezel, border or background, so the field reads as plain
			// caption text.
			_label = new ThemedTextField2 {
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				Font = AppFonts.SystemFontMedium
			};

			// The empty title is replaced by the localised text attached in CreateBindings.
			_cmdButton = new ThemedButton3 ()
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Title = "",
				Font = AppFonts.SystemFontMedium
			};

			// The first image and title come from the trigger current at construction; later
			// changes arrive through the CurrentTriggerName setter.
			_typeButton = new ThemedButton (TriggerLocalisationHelper.TriggerTitle (_vm.CurrentTrigger), TriggerLocalisationHelper.TriggerImageId (_vm.CurrentTrigger))
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				ImagePosition = NSCellImagePosition.ImageAbove,
				ImageWidth = 57,
				ImageHeight = 37,
				BorderWidth = 0,
				Font = AppFonts.SystemFontExtraSmall
			};

			AddSubview (_label);
			AddSubview (_typeButton);
			AddSubview (_cmdButton);

			// The label spans the top edge, and the 67 by 67 type button sits 5 points below it,
			// pinned left and bottom, so the view's height is the label height plus 72 (a 17-point
			// label gives 89). The command button is 25 high, centred on the type button, 5 points
			// to its right and stretched to the right edge.
			AddConstraints (new []{
				NSLayoutConstraint.Create (_label, NSLayoutAttribute.Top , NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create (_label, NSLayoutAttribute.Left , NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create (_label, NSLayoutAttribute.Right , NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create (_typeButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _label, NSLayoutAttribute.Bottom, 1, 5),
				NSLayoutConstraint.Create (_typeButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create (_typeButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create (_typeButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 67),
				NSLayoutConstraint.Create (_typeButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 67),
				NSLayoutConstraint.Create (_cmdButton, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _typeButton, NSLayoutAttribute.CenterY, 1, 0),
				NSLayoutConstraint.Create (_cmdButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _typeButton, NSLayoutAttribute.Right, 1, 5),
				NSLayoutConstraint.Create (_cmdButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create (_cmdButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 25),
			});
				 
		}

		private void CreateBindings()
		{
			// Runs the setter once with the current trigger, so the button keys are set through
			// the same path later changes take.
			CurrentTriggerName = _vm.CurrentTrigger;
			// The getter always returns an empty string; only the setter does work, applying each
			// new trigger value to the type button.
			this.AttachPropertyUp (_vm, () => CurrentTriggerName, () => _vm.CurrentTrigger);
			// Both buttons run the same browse command, and each returned disposable removes its
			// binding when _subscriptions is disposed.
			_subscriptions.Add (CommandBindingExtensions.BindCommand (_cmdButton, _vm.BrowseTriggersCommand));
			_subscriptions.Add (CommandBindingExtensions.BindCommand (_typeButton, _vm.BrowseTriggersCommand));
			_subscriptions.Add (_label.Localize("Triggers.Type"));
			_subscriptions.Add (_cmdButton.Localize("Triggers.ChangeType"));
			// The subviews are added so that disposing this view also disposes them.
			_subscriptions.Add (_label);
			_subscriptions.Add (_cmdButton);
			_subscriptions.Add (_typeButton);
		}

		private String CurrentTriggerName
		{
			get
			{
				return String.Empty;
			}
			set
			{
				var tmp = value;
				// A null or empty trigger leaves the button showing its previous image and title.
				if (String.IsNullOrEmpty (tmp))
					return;
				
				// Sets keys rather than resolved text, so the button looks up the localised title
				// and image itself.
				Sync.InvokeOnMainThread (() => {
					_typeButton.ImageKey = TriggerLocalisationHelper.TriggerImageId (tmp);
					_typeButton.TitleKey = TriggerLocalisationHelper.TriggerTitle (tmp);
				});
			}
		}

	}

	public class InstrumentsToolbarItem : MoreToolsItem
	{
		private const string LabelLocalizationKey = "Toolbars.Instruments.Label";
		private const string ImageLocalization = "IconsImages.MoreTools_Instruments_alpha_216x88";

		/// <summary>
		/// Passes width 57 and height 28 to MoreToolsItem, along with this item's keys.
		/// </summary>
		public InstrumentsToolbarItem(InstrumentsToolbarViewModel vm)
			: base(vm, LabelLocalizationKey, ImageLocalization, 57f, 28)
		{
			// Among the items here, only this one sets ShowsImage.
			ShowsImage = true;

			vm.Invalidate();
		}
	}

	public class AboutToolbarItem : MoreToolsItem
	{
		private const string LabelLocalizationKey = "Toolbars.About.Label";
		private const string ImageLocalization = "IconsImages.MoreTools_AboutGarraRio_alpha_216x88";

		public AboutToolbarItem(AboutToolbarViewModel vm)
			: base(vm, LabelLocalizationKey, ImageLocalization, 57f, 28)
		{
			vm.Invalidate();
		}
	}

	public class AutoSetupToolbarItem : MoreToolsItem
	{
		private const string LabelLocalizationKey = "Toolbars.AutoSetup.Label";
		private const string ImageLocalization = "IconsImages.MoreTools_AutoSetup_alpha_216x88";

		/// <summary>
		/// Passes a width of 3, where the other items pass between 57 and 59.
		/// </summary>
		public AutoSetupToolbarItem(AutoSetupToolbarViewModel vm)
			: base(vm, LabelLocalizationKey, ImageLocalization, 3f, 28)
		{
			vm.Invalidate();
		}
	}

	public class ConnectDeviceToolbarItem : MoreToolsItem
	{
		private const string LabelLocalizationKey = "Toolbars.ConnectDevice.Label";
		private const string ImageLocalization = "IconsImages.MoreTools_ConnectDevice_alpha_216x88";

		public ConnectDeviceToolbarItem(ConnectDeviceToolbarViewModel vm)
			: base(vm, LabelLocalizationKey, ImageLocalization, 58, 28)
		{
			vm.Invalidate();
		}
	}

	public class CopyAsImageToolbarItem : MoreToolsItem
	{
		private const string LabelLocalizationKey = "Toolbars.CopyAsImage.Label";
		private const string ImageLocalization = "IconsImages.MoreTools_CopyAsImage_alpha_216x88";

		public CopyAsImageToolbarItem(CopyAsImageToolbarViewModel vm)
			: base(vm, LabelLocalizationKey, ImageLocalization, 59, 28)
		{
			vm.Invalidate();
		}
	}

	public class CopyAsTextToolbarItem : MoreToolsItem
	{
		private const string LabelLocalizationKey = "Toolbars.CopyAsText.Label";
		private const string ImageLocalization = "IconsImages.MoreTools_CopyAsText_alpha_216x88";

		public CopyAsTextToolbarItem(CopyAsTextToolbarViewModel vm)
			: base(vm, LabelLocalizationKey, ImageLocalization, 59, 28)
		{
			vm.Invalidate();
		}
	}

	public class MoreToolsItem : MoreToolsItemBase
	{
		/// <summary>
		/// The base constructor takes the image key before the label key, the reverse of this
		/// constructor's own parameter order.
		/// </summary>
		public MoreToolsItem(MoreToolsViewModelBase vm, String labelKey, String imageKey, float width, Int32 height) : base(vm, imageKey, labelKey)
		{
			Init();	
			vm.Invalidate();
		}

		/// <summary>
		/// button comes from MoreToolsItemBase; it is cast to NSControl to reach the Font property.
		/// </summary>
		private void Init()
		{
			button.ImagePosition = NSCellImagePosition.ImageAbove;
			((NSControl)button).Font = AppFonts.SystemFontExtraSmall;
		}
	}

	public class GuidedTestsToolbarItem : MoreToolsItem
	{
		private const string LabelLocalizationKey = "Toolbars.GuidedTests.Label";
		private const string ImageLocalization = "IconsImages.MoreTools_GuidedTests_alpha_216x88";

		/// <summary>
		/// Same pattern as the other items: keys and a 59 by 28 size go to MoreToolsItem, then the
		/// view model is invalidated.
		/// </summary>
		public GuidedTestsToolbarItem(GuidedTestsToolbarViewModel vm)
			: base(vm, LabelLocalizationKey, ImageLocalization, 59, 28)
		{
			vm.Invalidate();
		}
	}

	public class HelpToolbarItem : MoreToolsItem
	{
		private const string LabelLocalizationKey = "Toolbars.Help.Label";
		private const string ImageLocalization = "IconsImages.MoreTools_Help_alpha_216x88";

		public HelpToolbarItem(HelpToolbarViewModel vm)
			: base(vm, LabelLocalizationKey, ImageLocalization, 59, 28)
		{
			vm.Invalidate();
		}
	}

	public class MasksToolbarItem : MoreToolsItem
	{
		private const string LabelLocalizationKey = "Toolbars.Masks.Label";
		private const string ImageLocalization = "IconsImages.MoreTools_Masks_alpha_216x88";

		public MasksToolbarItem(MasksToolbarViewModel vm)
			: base(vm, LabelLocalizationKey, ImageLocalization, 59, 28)
		{
			vm.Invalidate();
		}
	}

	public class MathChannelsToolbarItem : MoreToolsItem
	{
		private const string LabelLocalizationKey = "Toolbars.MathChannels.Label";
		private const string ImageLocalization = "IconsImages.MoreTools_MathsChannels_alpha_216x88";

		/// <summary>
		/// The image key uses "Maths" while the label key uses "Math"; each must match its own
		/// resource entry.
		/// </summary>
		public MathChannelsToolbarItem(MathChannelsToolbarViewModel vm)
			: base(vm, LabelLocalizationKey, ImageLocalization, 57f, 28)
		{
			vm.Invalidate();
		}
	}

	public class MeasurementsToolbarItem : MoreToolsItem
	{
		private const string LabelLocalizationKey = "Toolbars.Measurements.Label";
		private const string ImageLocalization = "IconsImages.MoreTools_Measurements_alpha_216x88";

		public MeasurementsToolbarItem(MeasurementsToolbarViewModel vm)
			: base(vm, LabelLocalizationKey, ImageLocalization, 57f, 28)
		{
			vm.Invalidate();
		}
	}
}
