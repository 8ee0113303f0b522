/*
 * Builds a fixed-size row that shows a reference waveform group's name next to a colour swatch
 * tinted with the group colour, both inside a transparent button wrapped in a StepperView.
 * Clicking the button runs the view model's ShowPanel command. The constructor builds the subviews
 * first, then binds the name and colour to the view model, then calls Invalidate on it. Every
 * binding and the button's event unhook go into one CompositeDisposable, which Dispose releases.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.Common.Types.Drawing;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
	public class ReferenceWaveformGroupView : NSView
	{
		/// <summary>
		/// Supplies the group name, the colour, ChannelIndex and the ShowPanel command.
		/// </summary>
		private readonly ReferenceWaveformGroupViewModel _myGroupViewModel;

		/// <summary>
		/// Collects the bindings and the handler unhook so Dispose can release them in one call.
		/// </summary>
		private readonly CompositeDisposable _myDisposables;

		public ReferenceWaveformGroupView(ReferenceWaveformGroupViewModel theGroupViewModel)
		{
			this._myGroupViewModel = theGroupViewModel;

			this._myDisposables = new CompositeDisposable();

			// setupView must run before the bindings, because they write into the label and the
			// swatch it creates.
			this.setupView();
			this._updateGroupName();
			this._myGroupViewModel.Invalidate();
		}

		#region Sub - views

		private EllipsizedLabel _myGroupNameLabel;
		private CachedIconImage _myGroupColourSwatch;
		private StepperView _myManageSection;

		private void setupView()
		{
			this.TranslatesAutoresizingMaskIntoConstraints = false;

			this._myGroupNameLabel = new EllipsizedLabel(AppFonts.SystemFontLarge, ConstantTable.c(14))
			{
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				UsesSingleLineMode = true,
				Font = AppFonts.SystemFontLarge,
				TranslatesAutoresizingMaskIntoConstraints = false,
				TextColor = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.a(73)),
				TruncateEnabled = true,
				LineBreakMode = NSLineBreakMode.TruncatingMiddle
			};

			// The swatch starts with the view model's current colour, so it is tinted even before
			// the colour binding in _updateGroupName reports a change.
			_myGroupColourSwatch = new CachedIconImage("IconsImages.General_RefWaveformAddedChannel_alpha_64x64", UpDownGroupMetrics.SmallImageHeightAndWidth, UpDownGroupMetrics.SmallImageHeightAndWidth)
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Tint = this._myGroupViewModel.Colour
			};

			var groupButton = new NSButton
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Transparent = true
			};
			groupButton.AddSubview(this._myGroupNameLabel);
			groupButton.AddSubview(this._myGroupColourSwatch);

			groupButton.Activated += this._onManageButtonClicked;
			// Removes the Activated handler when the view is disposed, so the button no longer
			// holds a delegate back to this view.
			this._myDisposables.Add(Disposable.Create(() =>
			{
				groupButton.Activated -= this._onManageButtonClicked;
			}));

			// The swatch is a square of SmallImageHeightAndWidth, one margin in from the button's
			// left edge. The label runs from one margin past the swatch's right edge to one margin
			// short of the button's right edge. Both are centred vertically.
			groupButton.AddConstraints(new[]
			{
				// Colour swatch.
				NSLayoutConstraint.Create(_myGroupColourSwatch,
					NSLayoutAttribute.Height,
					NSLayoutRelation.Equal,
					1,
					(nfloat)UpDownGroupMetrics.SmallImageHeightAndWidth),
				NSLayoutConstraint.Create(_myGroupColourSwatch,
					NSLayoutAttribute.CenterY,
					NSLayoutRelation.Equal,
					groupButton,
					NSLayoutAttribute.CenterY,
					1,
					0),
				NSLayoutConstraint.Create(_myGroupColourSwatch,
					NSLayoutAttribute.Left,
					NSLayoutRelation.Equal,
					groupButton,
					NSLayoutAttribute.Left,
					1,
					this._myTextFieldLeftMargin),
				NSLayoutConstraint.Create(_myGroupColourSwatch,
					NSLayoutAttribute.Width,
					NSLayoutRelation.Equal,
					1,
					(nfloat)UpDownGroupMetrics.SmallImageHeightAndWidth),
				// Group name.
				NSLayoutConstraint.Create(_myGroupNameLabel,
					NSLayoutAttribute.Left,
					NSLayoutRelation.Equal,
					_myGroupColourSwatch,
					NSLayoutAttribute.Right,
					1,
					this._myTextFieldLeftMargin),
				NSLayoutConstraint.Create(_myGroupNameLabel,
					NSLayoutAttribute.CenterY,
					NSLayoutRelation.Equal,
					groupButton,
					NSLayoutAttribute.CenterY,
					1,
					0),
				NSLayoutConstraint.Create(_myGroupNameLabel,
					NSLayoutAttribute.Right,
					NSLayoutRelation.Equal,
					groupButton,
					NSLayoutAttribute.Right,
					1,
					-this._myTextFieldLeftMargin)
			});

			// StepsOnScrollWheel is turned off, so scroll-wheel input does not step this control.
			this._myManageSection = new StepperView(groupButton, false, false, false, true)
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				StepsOnScrollWheel = false
			};
			this.AddSubview(this._myManageSection);
			// The stepper fills this view edge to edge, and this view is pinned to the fixed Width
			// by Height that IntrinsicContentSize also reports.
			this.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(_myManageSection,
					NSLayoutAttribute.Top,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Top,
					1,
					0),
				NSLayoutConstraint.Create(_myManageSection,
					NSLayoutAttribute.Left,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Left,
					1,
					0),
				NSLayoutConstraint.Create(_myManageSection,
					NSLayoutAttribute.Right,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Right,
					1,
					0),
				NSLayoutConstraint.Create(_myManageSection,
					NSLayoutAttribute.Bottom,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Bottom,
					1,
					0),
				NSLayoutConstraint.Create(this,
					NSLayoutAttribute.Width,
					NSLayoutRelation.Equal,
					1,
					Width),
				NSLayoutConstraint.Create(this,
					NSLayoutAttribute.Height,
					NSLayoutRelation.Equal,
					1,
					Height)
			});

			// Runs after every constraint is added, so the first layout pass sees the finished
			// constraint set.
			ViewLayoutHelpers.LayoutSubviewsRecursively(this);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Only forwards the click; the command runs with a null parameter.
		/// </summary>
		private void _onManageButtonClicked(object sender, EventArgs e)
		{
			this._myGroupViewModel.ShowPanel.Execute(null);
		}

		private void _updateGroupName()
		{
			ControlFactory.BindTextBoxSimple(this._myGroupViewModel, this._myGroupNameLabel, () => this._myGroupViewModel.VirtualChannelName, this._myDisposables);
			// Pushes the view model's Colour into the private Colour property below, whose setter
			// retints the swatch.
			_myDisposables.Add(this.AttachPropertyUp<Color>(this._myGroupViewModel, () => Colour, () => this._myGroupViewModel.Colour));
		}

		#endregion

		#region Properties

		/// <summary>
		/// Setter and getter both go through the swatch's Tint, which carries the
		/// group colour here.
		/// </summary>
		private Color Colour
		{
			get => _myGroupColourSwatch.Tint.Value;
			set => _myGroupColourSwatch.Tint = value;
		}

		/// <summary>
		/// Reports the same fixed size that the constraints in setupView apply.
		/// </summary>
		public override CGSize IntrinsicContentSize => new CGSize((float)Width, (float)Height);

		public int ChannelIndex => _myGroupViewModel.ChannelIndex;

		/// <summary>
		/// These are field initialisers, so they already hold their values when setupView reads
		/// them from inside the constructor.
		/// </summary>
		private readonly int Width = (int)UpDownGroupMetrics.NormalWidth;
		private readonly int Height = (int)UpDownGroupMetrics.NormalHeight;

		private readonly float _myTextFieldLeftMargin = (float)SpacingMetrics.LeadingInset;

		#endregion

		#region Disposation

		protected override void Dispose(bool disposing) {
			if (disposing)
			{
				// Unhooks the button handler and ends both bindings before the base view is
				// released.
				this._myDisposables.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
