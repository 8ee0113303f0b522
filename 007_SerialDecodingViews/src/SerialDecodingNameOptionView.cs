/*
 * A Cocoa view with a label and a single-line text box, kept in step both ways with the view
 * model's Name, whose border turns to a warning theme when the view model reports the name
 * invalid. The constructor builds the controls and constraints, then wires the text-box event and
 * the view-model subscriptions, and only then calls the view model's Invalidate. Every control,
 * the localisation handle and both subscriptions go into one CompositeDisposable that Dispose
 * releases.
 */
using System.Linq;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

namespace SerialDecodingViews
{
	public class SerialDecodingNameOptionView : NSView
	{
		private readonly SerialDecodingNameOptionViewModel serialDecodingNameOptionViewModel;
		private ThemedTextField2 lblName;
		private ThemedTextField2 edtName;
		private ThemedView containerView;
		/// <summary>
		/// Holds the three controls, the label's localisation handle and both view-model
		/// subscriptions, so a single Dispose call releases them together.
		/// </summary>
		private readonly CompositeDisposable disposables = new CompositeDisposable();

		/// <summary>
		/// Initializes a new instance of the <see cref="SerialDecodingNameOptionView"/> class.
		/// </summary>
		/// <param name="serialDecodingNameOptionViewModel">Serial decoding name option view model.</param>
		public SerialDecodingNameOptionView(SerialDecodingNameOptionViewModel serialDecodingNameOptionViewModel)
		{
			this.serialDecodingNameOptionViewModel = serialDecodingNameOptionViewModel;

			// InitializeControls must run before LocalisationTranslations, because the latter
			// localises lblName and hooks edtName, both of which are created here.
			InitializeControls();
			LocalisationTranslations();
			serialDecodingNameOptionViewModel.Invalidate();
		}

		/// <summary>
		/// Initializes the controls.
		/// </summary>
		void InitializeControls()
		{
			// The view is placed by auto layout constraints rather than an autoresizing mask.
			TranslatesAutoresizingMaskIntoConstraints = false;

			// The container draws the visible border around the edit box, and
			// OnNameValidityChanged swaps its BorderTheme.
			containerView = new ThemedView
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				BackgroundTheme = ThemeArgs.All,
				BorderTheme = ThemeArgs.PanelAComponent,
				BorderWidth = 1
			};

			lblName = new ThemedTextField2()
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				Font = AppFonts.SystemFontMedium
			};

			edtName = new ThemedTextField2
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Editable = true,
				Selectable = true,
				TextTheme = ThemeArgs.DefaultEditable,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				Font = AppFonts.SystemFontMedium,
				FocusRingType = NSFocusRingType.None,
				AllowsEditingTextAttributes = false,
				MaximumNumberOfLines = 1,
				UsesSingleLineMode = true
			};

			disposables.Add(containerView);
			disposables.Add(edtName);
			disposables.Add(lblName);

			AddSubview(lblName);
			containerView.AddSubview(edtName);
			((NSTextFieldCell)edtName.Cell).Scrollable = true;
			AddSubview(containerView);

			InitializeConstraints();
		}

		/// <summary>
		/// Localises the translations.
		/// </summary>
		void LocalisationTranslations()
		{
			disposables.Add(lblName.Localize("SerialDecoding.Name"));

			edtName.Changed += NameEditorTextChanged;

			disposables.Add(serialDecodingNameOptionViewModel.AttachMethodUp(() => serialDecodingNameOptionViewModel.Name, OnNameChanged));
			disposables.Add(serialDecodingNameOptionViewModel.AttachMethodUp(() => serialDecodingNameOptionViewModel.IsValid, OnNameValidityChanged));
		}

		/// <summary>
		/// Initializes the constraints.
		/// </summary>
		void InitializeConstraints()
		{
			// The label is 25 high at the top, and the container sits 5 below it at half the
			// view's width with a fixed 20 height, pinned to the bottom. That makes the view's own
			// height 25 + 5 + 20 = 50.
			AddConstraints(new[] {
				NSLayoutConstraint.Create(lblName, NSLayoutAttribute.Top, 0, this, NSLayoutAttribute.Top, 1, 0), 
				NSLayoutConstraint.Create(lblName, NSLayoutAttribute.Left, 0, this, NSLayoutAttribute.Left, 1, 0), 
				NSLayoutConstraint.Create(lblName, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, 0), 
				NSLayoutConstraint.Create(lblName, NSLayoutAttribute.Height, 0, 1, 25), 
				
				NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Top, 0, lblName, NSLayoutAttribute.Bottom, 1, 5), 
				NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Left, 0, this, NSLayoutAttribute.Left, 1, 0), 
				NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Width, 0, this, NSLayoutAttribute.Width, 0.5f, 0), 
				NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Bottom, 0, this, NSLayoutAttribute.Bottom, 1, 0), 
				NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Height, 0, 1, 20)
			});

			// Edit box.
			containerView.AddConstraints(new[] { 
				NSLayoutConstraint.Create(edtName, NSLayoutAttribute.Left, 0, containerView, NSLayoutAttribute.Left, 1, 3), 
				NSLayoutConstraint.Create(edtName, NSLayoutAttribute.Right, 0, containerView, NSLayoutAttribute.Right, 1, -3), 
				NSLayoutConstraint.Create(edtName, NSLayoutAttribute.CenterY, 0, containerView, NSLayoutAttribute.CenterY, 1, 0), 
				NSLayoutConstraint.Create(edtName, NSLayoutAttribute.Height, 0, 1, 20)
			});
		}

		/// <summary>
		/// Occurs when name changed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event data.</param>
		void NameEditorTextChanged(object sender, System.EventArgs e)
		{
			// The comparison stops an echo loop: setting Name fires OnNameChanged, which finds the
			// text already equal and leaves the box alone. Name must be non-null here, since
			// Equals is called on it.
			if (!serialDecodingNameOptionViewModel.Name.Equals(edtName.StringValue))
				serialDecodingNameOptionViewModel.Name = edtName.StringValue;
		}

		/// <summary>
		/// Occurs when the view model name changed.
		/// </summary>
		/// <param name="name">Name.</param>
		void OnNameChanged(string name)
		{
			// This skips rewriting a box that already shows the value, which would otherwise
			// re-enter NameEditorTextChanged and could disturb the caret while typing.
			if (!edtName.StringValue.Equals(name))
				edtName.StringValue = name;
		}

		/// <summary>
		/// Occurs when the name validity changed.
		/// </summary>
		/// <param name="isValid">If set to <c>true</c> is valid.</param>
		void OnNameValidityChanged(bool isValid)
		{
			// A true value restores the default PanelAComponent border, and a false one shows
			// WarningHighlight.
			containerView.BorderTheme = isValid ? ThemeArgs.PanelAComponent : ThemeArgs.WarningHighlight;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The handler is detached before the controls are disposed, so no Changed event
				// can reach the view model during teardown.
				edtName.Changed -= NameEditorTextChanged;

				disposables.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
