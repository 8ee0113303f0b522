/*
 * Builds one measurement row for a frequency ruler: a small white square marker at the left and a
 * bordered box holding a fixed "1/Δ" caption, a frequency heading and an rpm label. The
 * constructor's steps must run in order, because the constraint and binding steps use the fields
 * that SetupViews fills. Bindings pass vm.Frequency and vm.RpmValue through the two formatting
 * methods into the heading and rpm texts, and vm.AreBothActive sets the row's height to 25 or 0.
 * Every subscription goes into one CompositeDisposable, which Dispose releases.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Graph;
namespace SerialDecodingViews
{
	public class FrequencyRulerView : NSView
	{
		/// <summary>
		/// Source of every bound value. Invalidate is called on it only after the bindings are
		/// attached.
		/// </summary>
		private readonly FrequencyRulerMeasurementViewModel vm;

		private ThemedView tv;
		private NSView stackViewer;
		private ThemedTextField2 heading;
		private ThemedTextField2 _rpmLabel;
		private ThemedTextField2 _rpmView;

		/// <summary>
		/// The only height rule on this view, so its constant alone decides the row height: 25 when
		/// shown, 0 when collapsed.
		/// </summary>
		private NSLayoutConstraint rpmDisabledHeightContstraint;
		/// <summary>
		/// Two alternative right edges for the heading. Only one may be installed in stackViewer at
		/// a time, because the heading's right edge cannot equal both the box's right edge and its
		/// centre. The half-width rule is the one installed first.
		/// </summary>
		private NSLayoutConstraint headingFullWidthConstraint;
		private NSLayoutConstraint headingHalfWidthConstraint;

		/// <summary>
		/// Holds the binding subscriptions so that Dispose can end them together.
		/// </summary>
		private readonly CompositeDisposable compositeDisposable;

		public FrequencyRulerView(FrequencyRulerMeasurementViewModel vm)
		{
			this.vm = vm;

			compositeDisposable = new CompositeDisposable();

			TranslatesAutoresizingMaskIntoConstraints = false;
			SetupViews();
			SettingConstraints();
			Localizing();
			BindingToViewModel();
			// Called last, after the bindings are attached to the view model.
			vm.Invalidate();
		}

		private void SetupViews()
		{
			// Marker square. Its white fill is set later in Localizing, which needs the layer that
			// WantsLayer provides.
			tv = new ThemedView
			{
				WantsLayer = true,
				TranslatesAutoresizingMaskIntoConstraints = false,
				BackgroundTheme = ThemeArgs.BackgroundView0,
			};

			stackViewer = new ThemedView
			{
				BorderTheme = ThemeArgs.BorderedView0,
				BorderWidth = 1,
				BackgroundTheme = ThemeArgs.BackgroundView1
			};

			heading = new ThemedTextField2
			{
				StringValue = "frequency",
				Editable = false,
				Bordered = false,
				Alignment = NSTextAlignment.Right,
				TextTheme = ThemeArgs.ContentPrimary,
				BackgroundTheme = ThemeArgs.BackgroundView1
			};
			stackViewer.AddSubview(heading);

			// Fixed caption pinned between x = 3 and x = 30 inside the box, so it is 27 points
			// wide and full height.
			var rpmValueField = new ThemedTextField2
			{
				StringValue = "1/Δ",
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				TextTheme = ThemeArgs.ContentPrimary,
				BackgroundTheme = ThemeArgs.BackgroundView1
			};
			_rpmView = rpmValueField;
			stackViewer.AddSubview(_rpmView);

			_rpmLabel = new ThemedTextField2
			{
				Editable = false,
				StringValue = "rpm",
				Alignment = NSTextAlignment.Right,
				Bordered = false,
				TextTheme = ThemeArgs.ContentPrimary,
				BackgroundTheme = ThemeArgs.BackgroundView1
			};

			stackViewer.AddSubview(_rpmLabel);

			// Fills the same right half as _rpmLabel, so its border frames the rpm text.
			var rpmBorder = new ThemedView
			{
				BorderTheme = ThemeArgs.BorderedView0,
				BorderWidth = 1
			};
			stackViewer.AddSubview(rpmBorder);

			// Only the half-width rule is added below; the full-width rule stays detached until
			// rpmLabelsShown is set to false.
			headingFullWidthConstraint = NSLayoutConstraint.Create(heading, NSLayoutAttribute.Right, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.Right, 1f, 0);
			headingHalfWidthConstraint = NSLayoutConstraint.Create(heading, NSLayoutAttribute.Right, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.CenterX, 1f, 0);

			stackViewer.AddConstraints(new[]
			{
			NSLayoutConstraint.Create(rpmValueField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.Top, 1f, 0),
			NSLayoutConstraint.Create(rpmValueField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.Left, 1f, 3),
			NSLayoutConstraint.Create(rpmValueField, NSLayoutAttribute.Right, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.Left, 1f, 30),
			NSLayoutConstraint.Create(rpmValueField, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.Bottom, 1f, 0),

			headingHalfWidthConstraint,
			NSLayoutConstraint.Create(heading, NSLayoutAttribute.Top, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.Top, 1f, 0),
			NSLayoutConstraint.Create(heading, NSLayoutAttribute.Left, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.Left, 1f, 0),
			NSLayoutConstraint.Create(heading, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.Bottom, 1f, 0),

			NSLayoutConstraint.Create(_rpmLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.Top, 1f, 0),
			NSLayoutConstraint.Create(_rpmLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.Right, 1f, 0),
			NSLayoutConstraint.Create(_rpmLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.CenterX, 1f, 0),
			NSLayoutConstraint.Create(_rpmLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.Bottom, 1f, 0),

			NSLayoutConstraint.Create(rpmBorder, NSLayoutAttribute.Top, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.Top, 1f, 0),
			NSLayoutConstraint.Create(rpmBorder, NSLayoutAttribute.Right, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.Right, 1f, 0),
			NSLayoutConstraint.Create(rpmBorder, NSLayoutAttribute.Left, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.CenterX, 1f, 0),
			NSLayoutConstraint.Create(rpmBorder, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, stackViewer, NSLayoutAttribute.Bottom, 1f, 0),

		});
			AddSubview(tv);
			AddSubview(stackViewer);

			// Both loops turn off autoresizing-mask translation for every view placed by explicit
			// constraints. Without this, the generated mask constraints would conflict with the
			// ones above.
			foreach (NSView view in Subviews)
				view.TranslatesAutoresizingMaskIntoConstraints = false;
			foreach (NSView view in stackViewer.Subviews)
				view.TranslatesAutoresizingMaskIntoConstraints = false;
		}

		private void SettingConstraints()
		{
			rpmDisabledHeightContstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 25);

			AddConstraints(new []
			{
				NSLayoutConstraint.Create(tv, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1f, 0),
				NSLayoutConstraint.Create(tv, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 7.5f),
				NSLayoutConstraint.Create(tv, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 10),
				NSLayoutConstraint.Create(tv, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 10),

				NSLayoutConstraint.Create(stackViewer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0),
				NSLayoutConstraint.Create(stackViewer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 15),
				NSLayoutConstraint.Create(stackViewer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, -5),
				NSLayoutConstraint.Create(stackViewer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0),

				rpmDisabledHeightContstraint,
			});
		}

		private void Localizing()
		{
			// Works here because SetupViews created tv with WantsLayer set.
			tv.Layer.BackgroundColor = NSColor.White.CGColor;
		}

		private void BindingToViewModel()
		{
			compositeDisposable.Add(heading.Localize(
				() => heading.StringValue,
				vm,
				new Expression<Func<object>>[] { () => vm.Frequency },
				FrequencyToString
			));

			// Sets the row height from AreBothActive, through RpmFieldControl.
			compositeDisposable.Add(vm.AttachMethodUp(
				() => vm.AreBothActive,
				RpmFieldControl
			));

			compositeDisposable.Add(_rpmLabel.Localize(
				() => _rpmLabel.StringValue,
				vm,
				new Expression<Func<object>>[] { () => vm.RpmValue },
				GetRpmString
			));
		}

		/// <summary>
		/// Reads visibility from _rpmLabel. Setting it shows or hides the label and moves the
		/// heading's right edge to the box centre when shown, or to the box's right edge when
		/// hidden.
		/// </summary>
		private bool rpmLabelsShown
		{
			get { return !_rpmLabel.Hidden; }
			set
			{
				_rpmLabel.Hidden = !value;

				if (value)
				{
					// The constraint is removed before its alternative is added, so the two are
					// never installed together. The Contains checks make repeated sets add no
					// duplicates and remove nothing absent.
					if (stackViewer.Constraints.Contains(headingFullWidthConstraint))
						stackViewer.RemoveConstraint(headingFullWidthConstraint);
					if (!stackViewer.Constraints.Contains(headingHalfWidthConstraint))
						stackViewer.AddConstraint(headingHalfWidthConstraint);
				}
				else
				{
					if (stackViewer.Constraints.Contains(headingHalfWidthConstraint))
						stackViewer.RemoveConstraint(headingHalfWidthConstraint);
					if (!stackViewer.Constraints.Contains(headingFullWidthConstraint))
						stackViewer.AddConstraint(headingFullWidthConstraint);
				}
			}
		}

		private string FrequencyToString(object[] i)
		{
			// Uses only the first bound value. A null array, a null value or a value that is not
			// an EngineeringNumber all give the placeholder key.
			var frequency = (i != null ? i[0] : null) as EngineeringNumber;

			if (frequency == null)
				return "CommonTerms.--.--";

			return frequency.ToResourceString();
		}

		private static string GetRpmString(object[] i)
		{
			var value = i != null ? i[0] : null;

			if (value == null)
				return "CommonTerms.--.--";

			// This is an unboxing cast, so a non-null value must be a boxed float.
			var rpm = (float)value;

			// Only values strictly between 0 and 1,000,000 are formatted. Zero, negative values
			// and values of 1,000,000 or more give the placeholder.
			if (rpm > 0 && rpm < 1000000f)
			{
				// Values below 10 keep one decimal and larger ones keep none: 7.44 gives "7.4",
				// and 1234.6 gives "1235".
				string prefix = rpm < 10 ? $"{rpm:F1}" : $"{rpm:F0}";

				return prefix + " {SIUnits.Units_Revolutions_Per_Minute_ShortName}";
			}

			return "CommonTerms.--.--";
		}

		private void RpmFieldControl(bool areBothActive)
		{
			// True restores the 25-point height; false collapses the row to zero height.
			rpmDisabledHeightContstraint.Constant = areBothActive ? 25 : 0;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Ends the view-model subscriptions only on an explicit dispose, then lets the
				// base view release its own resources.
				compositeDisposable.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
