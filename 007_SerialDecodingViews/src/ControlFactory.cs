/*
 * Builds AppKit views for settings panels and wires them to view models, with Auto Layout
 * constraints in place of autoresizing masks. Each factory registers the view it creates, and any
 * binding or localisation handle, in the caller's CompositeDisposable, so disposing that one
 * collection releases the whole panel. The plain controls all go through MakeControl, which
 * decides whether the view is attached to a parent and whether a fixed height constraint is added.
 * The Bind methods push view model values into controls through AttachMethodUp and, in some cases,
 * route control events back.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Windows.Input;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.Services.Themes;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;

namespace SerialDecodingViews
{
	/// <summary>
	/// Stateless: every method works only on its arguments, so calls can be made in any order. The
	/// one order that matters is inside each method: a view must be in the hierarchy before
	/// constraints that relate it to its parent are added.
	/// </summary>
	public static class ControlFactory
	{
		#region Controls
		/// <summary>
		/// Returns a themed view that is 1 point high, with a 1 point border, to act as a
		/// horizontal divider line. The height constraint is only added when superView is given,
		/// because MakeControl puts that constraint on the parent.
		/// </summary>
		public static ThemedView MakeDivider(CompositeDisposable disposables, NSView superView = null)
		{
			if (disposables== null)
			{
				throw new System.ArgumentNullException("MakeDivider : Parameter disposables can not be null.");
			}
			ThemedView retVal = MakeControl<ThemedView>(disposables, superView, 1, false);
			retVal.BorderTheme = ThemeArgs.PanelDivider;
			retVal.BorderWidth = 1;
			return retVal;

		}

		/// <summary>
		/// With noInsert left false, the label is added to superView as a normal subview. With
		/// noInsert true, it is added only when superView is an NSStackView, as an arranged
		/// subview. The label is enabled but not editable and has no bezel, border or background,
		/// so it reads as plain static text.
		/// </summary>
		public static ThemedTextField2 MakeLabel(CompositeDisposable disposables, NSView superView = null, bool noInsert = false)
		{
			if (disposables== null)  { throw new System.ArgumentNullException("MakeLabel : Parameter disposables can not be null."); }
			ThemedTextField2 retVal = MakeControl<ThemedTextField2>(disposables, superView, ConstantTable.a(19), noInsert);
			retVal.Enabled = true;
			retVal.Editable = false;
			retVal.DrawsBackground = false;
			retVal.Alignment = NSTextAlignment.Left;
			retVal.Bezeled = false;
			retVal.Bordered = false;
			retVal.Font = AppFonts.SystemFont;
			return retVal;
		}

		/// <summary>
		/// Shorthand for MakeTextBox with the base ThemedTextField2 type. Like MakeTextBox, it
		/// needs a non-null superView.
		/// </summary>
		public static ThemedTextField2 MakeDefaultTextBox(CompositeDisposable disposables, NSView superView)
		{
			return MakeTextBox<ThemedTextField2>(disposables,superView);
		}

		/// <summary>
		/// The new() constraint lets MakeControl build a subclass of ThemedTextField2 with its
		/// parameterless constructor. superView must not be null: SetupTextBox adds constraints
		/// directly on it.
		/// </summary>
		public static T MakeTextBox<T>(CompositeDisposable disposables, NSView superView) where T : ThemedTextField2, new ()
		{
			if (disposables== null) {
				throw new System.ArgumentNullException("MakeTextBox : Parameter disposables can not be null.");
			}
			T retVal = MakeControl<T>(disposables, superView, 20, false);
			SetupTextBox(retVal, superView);
			return retVal;
		}

		/// <summary>
		/// Turns the field into an editable, selectable single-line input. It scrolls horizontally
		/// instead of wrapping, and draws no focus ring. The edge constraints are added last, after
		/// the styling.
		/// </summary>
		static void SetupTextBox(ThemedTextField2 tf, NSView superView)
		{
			tf.DrawsBackground = false;
			tf.TextTheme = ThemeArgs.PanelText;
			tf.Font = AppFonts.SystemFont;
			tf.Selectable = true;
			tf.FocusRingType = NSFocusRingType.None;
			tf.Editable = true;
			tf.Cell.Scrollable = true;
			tf.Cell.UsesSingleLineMode = true;
			tf.Alignment = NSTextAlignment.Left;
			AddTextBoxConstraints(tf, superView);
		}

		/// <summary>
		/// Pins the field to the parent's left edge at SpacingMetrics.LeadingInset and to the
		/// parent's right edge, centres it vertically and gives it a fixed height. The field fills
		/// the parent's width and does not size to its text.
		/// </summary>
		static void AddTextBoxConstraints(ThemedTextField2 tf, NSView superView)
		{
			superView.AddConstraints(new NSLayoutConstraint[] {
				NSLayoutConstraint.Create(tf, NSLayoutAttribute.Left, NSLayoutRelation.Equal, superView, NSLayoutAttribute.Left, 1.0f, SpacingMetrics.LeadingInset),
				NSLayoutConstraint.Create(tf, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, superView, NSLayoutAttribute.CenterY, 1.0f, 0.0f),
				NSLayoutConstraint.Create(tf, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, ConstantTable.a(20)),
				NSLayoutConstraint.Create(tf, NSLayoutAttribute.Right, NSLayoutRelation.Equal, superView, NSLayoutAttribute.Right, 1.0f, 0.0f)
			});
		}

		/// <summary>
		/// MakeButton only creates, attaches and sizes the button. It applies no theme;
		/// ConfigureButton does that and must be called separately.
		/// </summary>
		public static ThemedButton3 MakeButton(CompositeDisposable disposables, NSView superView = null, int height = 22, bool noInsert = false)
		{
			if (disposables== null)  { throw new System.ArgumentNullException("MakeButton : Parameter disposables can not be null."); }
			return MakeControl <ThemedButton3>(disposables, superView, height, noInsert);
		}

		/// <summary>
		/// Applies the panel button theme: text and background themes for the normal and
		/// highlighted states, with no border. It also enables the button. It does not touch title,
		/// size or layout.
		/// </summary>
		public static void ConfigureButton(ThemedButton3 retVal)
		{
			retVal.TextTheme = ThemeArgs.PanelButtonText;
			retVal.BorderWidth = 0;
			retVal.HighlightedTextTheme = ThemeArgs.PanelButtonDisabled;
			retVal.Enabled = true;
			retVal.BackgroundTheme = ThemeArgs.PanelButton;
			retVal.HighlightedBackgroundTheme = ThemeArgs.PanelButtonBox;
		}

		/// <summary>
		/// The colour picker watches viewModelWatch on viewModel, so it stays in step with that
		/// colour property. Unlike the other factories, it does not go through MakeControl and gets
		/// no height constraint. It is attached only when superView is given.
		/// </summary>
		public static ColorPickerView<T> MakeColorWell<T>(T viewModel, Expression<Func<T, Color>> viewModelWatch, CompositeDisposable disposables, NSView superView = null) where T : ViewModelBase
		{
			ColorPickerView<T> retVal = new ColorPickerView<T>(viewModel, viewModelWatch, null);
			retVal.TranslatesAutoresizingMaskIntoConstraints = false;
			disposables.Add(retVal);
			if (superView != null) {
				superView.AddSubview(retVal);
			}
			return retVal;
		}

		/// <summary>
		/// Switch is the check box button type. The empty title leaves only the box, so a caption,
		/// if wanted, has to come from a separate label.
		/// </summary>
		public static NSButton MakeCheckBoxButton(CompositeDisposable disposables, NSView superView = null)
		{
			if (disposables== null)	{ throw new System.ArgumentNullException("MakeCheckBoxButton : Parameter disposables can not be null."); }
			NSButton retVal = MakeControl<NSButton>(disposables, superView, 20, false);
			retVal.Title = "";
			retVal.SetButtonType(NSButtonType.Switch);
			return retVal;
		}

		/// <summary>
		/// A compact 20-point button whose title is truncated when it does not fit. The title
		/// starts empty; the caller sets it or localises it later.
		/// </summary>
		public static ThemedButton3 MakeTextCroppingButton(CompositeDisposable disposables, NSView superView = null)
		{
			if (disposables== null)
			{
				throw new System.ArgumentNullException("MakeTextCroppingButton : Parameter disposables can not be null.");
			}
			ThemedButton3 retVal = MakeButton(disposables, superView, 20, false);
			retVal.Title = "";
			retVal.IsCompact = true;
			retVal.TextPadding = ConstantTable.c(14);
			retVal.TruncatesTail = true;
			retVal.LineBreakMode = NSLineBreakMode.TruncatingMiddle;
			return retVal;
		}

		/// <summary>
		/// Passes true for noInsert, so the button is attached only when superView is an
		/// NSStackView. For any other parent it stays detached, and MakeControl adds no height
		/// constraint. The icon is drawn above the text at TallButtonSize. The non-empty title is
		/// used as the icon name. The fixed width is a constraint on the button itself, so it holds
		/// with or without a parent.
		/// </summary>
		public static ThemedButton3 MakeOptionPanelButton(CompositeDisposable disposables, NSView superView = null, string title = null)
		{
			if (disposables == null) {
				throw new System.ArgumentNullException("MakeOptionPanelButton : Parameter disposables can not be null.");
			}
			ThemedButton3 retVal = MakeButton(disposables, superView, ConstantTable.a(67), true);
			retVal.ImagePosition = NSCellImagePosition.ImageAbove;
			retVal.ImageSize = ButtonDimensions.TallButtonSize;
			if (!string.IsNullOrEmpty (title)) {
				retVal.IconName = title;
			}
			retVal.BorderWidth = 0;
			retVal.Enabled = true;
			retVal.Font = AppFonts.SystemFontExtraSmall;
			NSLayoutConstraint[] constraints = new NSLayoutConstraint[] {
				NSLayoutConstraint.Create (retVal, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, ConstantTable.c(52))
			};
			retVal.AddConstraints (constraints);
			return retVal;
		}

		/// <summary>
		/// Creates a bordered, themed panel view. The height constraint from MakeControl is only
		/// added when superView is given.
		/// </summary>
		public static ThemedView MakeContainer(CompositeDisposable disposables, NSView superView = null)
		{
			if (disposables== null)  { throw new System.ArgumentNullException("MakeContainer : Parameter disposables can not be null."); }
			ThemedView retVal = MakeControl<ThemedView>(disposables, superView, 20, false);
			retVal.BackgroundTheme = ThemeArgs.PanelBackground;
			retVal.BorderTheme = ThemeArgs.ContentBackground;
			retVal.BorderWidth = 1;
			return retVal;
		}
		#endregion

		#region Engineering value fields
		/// <summary>
		/// Wraps the range input in a plain NSView. The input is centred in the wrapper at a fixed
		/// width, and the wrapper is what the caller lays out. Both views go into disposables. The
		/// localisation handle keeps the input's Text set to captionFormatter applied to the value
		/// of label.
		/// </summary>
		public static NSView MakeEngineeringRangeView<T>(T viewModel, Expression<Func<T, EngineeringNumber>> viewModelValueWatch, Expression<Func<T, Range<EngineeringNumber>>> viewModelRangeWatch, Expression<Func<object>> label, Func<object[], string> captionFormatter, CompositeDisposable disposables, NSView superView = null, float width = 100f, bool includeUnits = true, NSTextAlignment labelAlignment = NSTextAlignment.Left) where T : ViewModelBase
		{
			NSView retVal;

			RangeInputView<T> value;
			value = new RangeInputView<T> (viewModel, viewModelValueWatch, viewModelRangeWatch, 3, (ISynchronizedCollection<ViewModelBase>)null) {
					IsPopupEnabled = true,
					IsEnabled = true,
					IsBordered = false,
					TranslatesAutoresizingMaskIntoConstraints = false,
					HasBackground = false,
					TextAlignment = labelAlignment,
					IsReadOnly = includeUnits
			};
			disposables.Add (value);
			retVal = new NSView () {
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			retVal.AddSubview (value);
			retVal.AddConstraints (new NSLayoutConstraint[] { 
					NSLayoutConstraint.Create (value, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, retVal, NSLayoutAttribute.CenterX, 1.0f, 0.0f),
					NSLayoutConstraint.Create (value, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, retVal, NSLayoutAttribute.CenterY, 1.0f, 0.0f),
					NSLayoutConstraint.Create (value, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, width)
				}
			);
			disposables.Add(retVal);

			// value.Text is the property that Localize updates. captionFormatter receives the
			// values produced by the label expressions, here a one-element array, and returns the
			// string to show.
			disposables.Add (CocoaLocalisationExtensions.Localize (value, () => value.Text, viewModel, new Expression<Func<object>>[] { label }, captionFormatter));

			if (superView != null) {
				superView.AddSubview (retVal);
			}

			// Runs after the wrapper is attached, because these constraints relate it to
			// superView. When superView is null, AddSpacerConstraints does nothing.
			AddSpacerConstraints (retVal, superView);

			return retVal;
		}


		/// <summary>
		/// Pins spacer to all four edges of host, inset on the left by SpacingMetrics.LeadingInset,
		/// so spacer fills host. Returns without adding anything when host is null.
		/// </summary>
		private static void AddSpacerConstraints (NSView spacer, NSView host) {
			if (host == null) {
				return;
			}
			NSLayoutConstraint[] constraints = new NSLayoutConstraint[] {
				NSLayoutConstraint.Create (spacer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, host, NSLayoutAttribute.Left, 1.0f, SpacingMetrics.LeadingInset),
				NSLayoutConstraint.Create (spacer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, host, NSLayoutAttribute.Right, 1.0f, 0.0f),
				NSLayoutConstraint.Create (spacer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, host, NSLayoutAttribute.Top, 1.0f, 0.0f),
				NSLayoutConstraint.Create (spacer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, host, NSLayoutAttribute.Bottom, 1.0f, 0.0f) };
			host.AddConstraints (constraints);
		}

		/// <summary>
		/// Builds a range input with step buttons. The input is placed in a private container that
		/// is passed to ScrollButtons, and the ScrollButtons view is what gets returned and
		/// attached to superView. The input is also handed back through ret, so the caller can
		/// reach it directly.
		/// </summary>
		public static StepperView MakeCommandedRangeField<T>(T viewModel, Expression<Func<T, EngineeringNumber>> viewModelValue, Expression<Func<T, Range<EngineeringNumber>>> viewModelRange, Expression<Func<object>> label, Func<object[], string> captionFormatter, ICommand buttonUp, ICommand buttonDown, CompositeDisposable disposables, out RangeInputView<T> ret, NSView superView = null) where T : ViewModelBase
		{
			NSView container = new NSView ();
			disposables.Add (container);

			RangeInputView<T> value = new RangeInputView<T> (viewModel, viewModelValue, viewModelRange, 3, (ISynchronizedCollection<ViewModelBase>)null) {
				IsPopupEnabled = true,
				IsEnabled = true,
				TranslatesAutoresizingMaskIntoConstraints = false,
				HasBackground = false
			};
			disposables.Add (value);
			container.AddSubview (value);
			container.AddConstraints (new NSLayoutConstraint[] {
				NSLayoutConstraint.Create (value, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, container, NSLayoutAttribute.CenterX, 1.0f, 0.0f),
				NSLayoutConstraint.Create (value, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, container, NSLayoutAttribute.CenterY, 1.0f, 0.0f)
			}
			);

			disposables.Add (CocoaLocalisationExtensions.Localize (value, () => value.Text, viewModel, new Expression<Func<object>>[] { label }, captionFormatter));
			// ret is assigned before the buttons exist. That keeps the out parameter set even if
			// building the buttons throws.
			ret = value;

			ScrollButtons buttons = new ScrollButtons (container, true) {
				ButtonWidth = LayoutMetrics.MaxItems,
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			disposables.Add (buttons);
			buttons.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
			buttons.RightButton.BezelStyle = NSBezelStyle.RegularSquare;

			// The left button runs buttonUp and the right button runs buttonDown. Each command
			// binding is disposed along with the panel.
			disposables.Add (CommandBindingExtensions.BindCommand<ThemeSettingsItem> (buttons.LeftButton, buttonUp));
			disposables.Add (CommandBindingExtensions.BindCommand<ThemeSettingsItem> (buttons.RightButton, buttonDown));

			if (superView != null) {
				superView.AddSubview (buttons);
			}
			return buttons;
		}
		#endregion

		#region Container
		/// <summary>
		/// When skipConstraints is true and superView is itself a stack view, the new stack becomes
		/// an arranged subview of it. In that case superView still receives the height constraint,
		/// because MakeControl looks at the actual superview after attaching.
		/// </summary>
		public static NSStackView MakeStackView (CompositeDisposable disposables, NSView superView=null, int height=22, bool skipConstraints=false)
		{
			if (disposables== null)  { throw new System.ArgumentNullException("MakeStackView : Parameter disposables can not be null."); }
			return MakeControl<NSStackView>(disposables,  superView, height, skipConstraints);
		}
        #endregion

        #region NSControl - extension supporting setting up TranslatesAutoresizingMaskIntoConstraints
        /// <summary>
        /// Creates a view and adds it to the disposables collection
        /// </summary>
        public static T MakeControl<T>(CompositeDisposable disposables, NSView superView=null, int height=22, bool skipConstraints=false) where T : NSView, new ()
		{
			if (disposables== null)  { throw new System.ArgumentNullException("MakeControl : Parameter disposables can not be null."); }
			// The view is added to disposables before it is attached. That way it is tracked even
			// if attaching or constraining fails.
			T retVal = new T();
			disposables.Add(retVal);
			// With skipConstraints set, the view is added only if the parent is a stack view,
			// which then positions it as an arranged subview. For any other parent it is left
			// unattached, and no height constraint is added.
			if (skipConstraints){
				if (superView is NSStackView) {
					((NSStackView)superView).AddArrangedSubview (retVal);
				}
			} else {
				if (superView!=null) {
					superView.AddSubview (retVal);
				}
			}
			// Uses retVal.Superview, not the superView argument. A view that was left detached
			// therefore gets no height constraint. Example: skipConstraints true with an ordinary
			// NSView parent leaves Superview null, so no constraint is added.
			SetupControl (retVal.Superview, retVal, height);
			return retVal;
		}

		/// <summary>
		/// Disabling the autoresizing-mask translation keeps AppKit from making implicit
		/// constraints. Those could conflict with the explicit ones added here and by the callers.
		/// </summary>
		static void SetupControl (NSView superView, NSView retVal, int height)
		{
			retVal.TranslatesAutoresizingMaskIntoConstraints = false;
			SetHeightConstraintPixels(superView, retVal, height);
		}

		/// <summary>
		/// The constraint is owned by the parent, not the control, and fixes the control's height
		/// at height points. With no parent it is skipped entirely.
		/// </summary>
		static void SetHeightConstraintPixels (NSView superView, NSView control, int height)
		{
			if (superView!=null) {
				superView.AddConstraint(NSLayoutConstraint.Create(control,NSLayoutAttribute.Height,NSLayoutRelation.Equal, 1.0f, (nfloat)height));
			}
		}
		#endregion


		#region ScrollContainer
		/// <summary>
		/// Returns a scroll view that shows content stacked vertically. Only vertical scrolling is
		/// available. margins receives the gap constraints from BuildSectionConstraints, and is
		/// null when content is empty.
		/// </summary>
		public static ThemedScrollView MakeScrollSection(NSView[] content, CompositeDisposable disposables, out List<ConstraintSpacing> margins, bool useMargins=false, int margin=0)
		{
			if (disposables== null)  { throw new System.ArgumentNullException("MakeScrollSection : Parameter disposables can not be null."); }

			ResizableView documentView;
			NSLayoutConstraint docViewHeight;

			// Create and setup the scroll view.
			var retVal = new ThemedScrollView {
				Theme = ThemeArgs.PanelBackground,
				HasVerticalScroller = true,
				HasHorizontalScroller = false,
				AutohidesScrollers = true,
				TranslatesAutoresizingMaskIntoConstraints = false
			};

			disposables.Add(retVal);

			// Create and setup the view that acts as documentView.
			documentView = new ResizableView { 
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				TranslatesAutoresizingMaskIntoConstraints = false 
			};

			disposables.Add(documentView);
			// The content views must be subviews of documentView before BuildSectionConstraints
			// relates them to documentView.
			foreach (NSView view in content) {
				documentView.AddSubview(view);
			}
			margins = BuildSectionConstraints(documentView, content, useMargins, margin);

			// Height of the scroll view follows the documentView, with low priority.
			docViewHeight = NSLayoutConstraint.Create(retVal, NSLayoutAttribute.Height, NSLayoutRelation.Equal, documentView, NSLayoutAttribute.Height, 1, 0);
			// Because this height equality is not required, other constraints on the scroll view
			// can hold it shorter than the document. The vertical scroller then lets the user
			// reach the rest.
			docViewHeight.Priority = ConstantTable.c(34);

			// Left and right edges of documentView match the scroll view, to disable horizontal scrolling.
			retVal.AddConstraints(new[] {
				NSLayoutConstraint.Create(documentView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, retVal, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(documentView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, retVal, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(documentView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, retVal, NSLayoutAttribute.Right, 1, 0),
				docViewHeight
			});

			// Assign the view as documentView of the scroll view.
			retVal.DocumentView = documentView;
			return retVal;
		}

		/// <summary>
		/// Stacks the entries of content from top to bottom inside filling, using layout constraints.
		/// </summary>
		/// <returns>The spacing constraints between consecutive entries, or null when content is empty.</returns>
		/// <param name="filling">The view holding the entries.</param>
		/// <param name="content">The entries.</param>
		public static List<ConstraintSpacing> BuildSectionConstraints(NSView filling, NSView[] content, bool useMargins=false, int margin=0)
		{
			// An empty array returns null, and no constraints are added to filling.
			if (content.Length == 0) return null;
			List<ConstraintSpacing> retVal=new List<ConstraintSpacing> ();
			NSView prev=null;
			// Each entry is pinned to the left and right edges of filling. The first entry's top
			// is pinned to filling's top. Each later entry's top sits a gap below the previous
			// entry's bottom, and after the loop the last entry's bottom is pinned to filling's
			// bottom. The content therefore defines filling's height.
			foreach (NSView ct in content) {
				if (prev == null) {
					filling.AddConstraint (NSLayoutConstraint.Create (ct, NSLayoutAttribute.Top, NSLayoutRelation.Equal, filling, NSLayoutAttribute.Top, 1, 0));
				} else {
					int marginToUse;
					// The gap is margin for every pair when useMargins is true. Otherwise it
					// depends on the lower view: ConstantTable.a(19) above an NSTextField and 5
					// above anything else. Example: [button, button, text field] with useMargins
					// false gives gaps of 5 and ConstantTable.a(19).
					if (useMargins) {
						marginToUse = margin;
					} else {
						if (ct is NSTextField) {
							marginToUse = ConstantTable.a(19);
						} else {
							marginToUse = 5;
						}
					}

					NSLayoutConstraint c = NSLayoutConstraint.Create(ct, NSLayoutAttribute.Top, NSLayoutRelation.Equal, prev, NSLayoutAttribute.Bottom, 1, marginToUse);
					// Only the gap constraints are recorded, with the gap each one was created
					// with, so n entries yield n - 1 items. Keeping the constraint object lets a
					// caller change that gap later.
					retVal.Add(new ConstraintSpacing(c, marginToUse));
					filling.AddConstraint(c);
				}

				filling.AddConstraints(new[] {
					NSLayoutConstraint.Create(ct, NSLayoutAttribute.Right, NSLayoutRelation.Equal, filling, NSLayoutAttribute.Right, 1, 0),
					NSLayoutConstraint.Create(ct, NSLayoutAttribute.Left, NSLayoutRelation.Equal, filling, NSLayoutAttribute.Left, 1, 0)
				});
				prev = ct;
			}

			filling.AddConstraint(NSLayoutConstraint.Create(prev, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, filling, NSLayoutAttribute.Bottom, 1, 0));
			return retVal;
		}

		#endregion


		#region ToolTip Support
		/// <summary>
		/// Places subView and popup side by side, bottom-aligned in a new container. subView starts
		/// at the left edge and ends 8 points before the popup. The popup's right edge may not pass
		/// the container's right edge, but it is not pinned there. Both views are subviews of the
		/// returned container, but only the container is added to disposables here.
		/// </summary>
		public static NSView MakeToolTipView(NSView subView, InfoPopoverButton popup, CompositeDisposable disposables)
		{
			if (disposables== null)  { throw new System.ArgumentNullException("MakeToolTipView : Parameter disposables can not be null."); }
			NSView retVal = new NSView()
			{
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			disposables.Add(retVal);
			retVal.AddSubview(subView);
			retVal.AddSubview(popup);
			retVal.AddConstraints(new NSLayoutConstraint[]{		
				NSLayoutConstraint.Create(subView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, retVal, NSLayoutAttribute.Bottom, 1.0f, 0.0f ),
				NSLayoutConstraint.Create(subView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, retVal, NSLayoutAttribute.Left, 1.0f, 0.0f ),
				NSLayoutConstraint.Create(subView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, popup, NSLayoutAttribute.Left, 1.0f, -8 ),
				NSLayoutConstraint.Create(popup, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, retVal, NSLayoutAttribute.Bottom, 1.0f, 0.0f ),
				NSLayoutConstraint.Create(popup, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, retVal, NSLayoutAttribute.Right, 1.0f, 0.0f )
			});
			return retVal;
		}
		#endregion

		#region Binders
		/// <summary>
		/// Returns the callback that copies view model strings into textField. Null values are
		/// ignored, so the field keeps its last text. A value equal to the current text is not
		/// written again, so when the view model echoes the user's own edit back, the field is left
		/// as it is.
		/// </summary>
		static Action<string> MakeTextSetter<T>(T textField) where T : NSTextField
		{
			return (string value) => {
				if (value != null) {
					if (!string.Equals (textField.StringValue, value)) {
						textField.StringValue = value;
					}
				}
			};
		}

		/// <summary>
		/// Works in both directions. View model changes reach the field through MakeTextSetter.
		/// Each Changed event on the field sends StringValue down to the view model property that
		/// label identifies. Both handles go into disposables, so disposing them stops syncing in
		/// both directions.
		/// </summary>
		public static void BindTextBoxTwoWay(ViewModelBase viewModel, ThemedTextField2 textBox, Expression<Func<string>> viewModelWatch, Expression<Func<object>> label, CompositeDisposable disposables)
		{ 
			if (disposables== null)  { throw new System.ArgumentNullException("BindTextBox : Parameter disposables can not be null."); }
			System.IDisposable watch=viewModel.AttachMethodUp(viewModelWatch, MakeTextSetter(textBox));
			disposables.Add(watch);
			IObservable<EventPattern<EventArgs>> changed = Observable.FromEventPattern<EventHandler, EventArgs>(x => textBox.Changed += x, x => textBox.Changed -= x);
			NSObjectBindingSpec<string> binding = NSObjectBindingExtensions.AttachPropertyDown<string>(textBox, viewModel, () => textBox.StringValue, changed, label);
			disposables.Add(binding);
		}

		/// <summary>
		/// View model changes update the field. Edits made in the field are not written back to the
		/// view model; each Changed event is passed to handlerAction with the sender and event args
		/// instead.
		/// </summary>
		public static void BindTextBoxOneWay(ViewModelBase viewModel, ThemedTextField2 textField, Expression<Func<string>> viewModelWatch, Action<object, EventArgs> handlerAction, CompositeDisposable disposables)
		{
			if (disposables== null)  { throw new System.ArgumentNullException("BindTextBox : Parameter disposables can not be null."); }
			disposables.Add(viewModel.AttachMethodUp(viewModelWatch, MakeTextSetter(textField)));
			disposables.Add(Observable.FromEventPattern<EventHandler, EventArgs>(x => textField.Changed += x, x => textField.Changed -= x).Subscribe(x => handlerAction(x.Sender,x.EventArgs)));
		}

		/// <summary>
		/// One direction only: view model strings are shown in the field through MakeTextSetter,
		/// and edits made in the field are not reported.
		/// </summary>
		public static void BindTextBoxSimple<T>(ViewModelBase viewModel, T textField, Expression<Func<string>> viewModelWatch, CompositeDisposable disposables) where T : NSTextField
		{ 
			if (disposables== null) {
				throw new System.ArgumentNullException("BindTextBox : Parameter disposables can not be null.");
			}
			disposables.Add(viewModel.AttachMethodUp(viewModelWatch, MakeTextSetter(textField)));
		}


		/// <summary>
		/// Maps true to On and false to Off. The Mixed state is never set.
		/// </summary>
		static Action<bool> MakeCheckStateSetter<T>(T button)
			where T : NSButton
		{
			return (bool val) => {
				button.State = val ? NSCellStateValue.On : NSCellStateValue.Off;
			};
		}

		/// <summary>
		/// The view model's bool drives the check state. A click calls receiveAction with no
		/// arguments; the new state is not written back, so the action has to update the view model
		/// itself.
		/// </summary>
		public static void BindCheckButton(ViewModelBase viewModel, NSButton button, Expression<Func<bool>> watchedField, Action receiveAction, CompositeDisposable disposables)
		{
			if (disposables == null) {
				throw new System.ArgumentNullException("BindCheckButton : Parameter disposables can not be null.");
			}

			System.IDisposable watch=viewModel.AttachMethodUp(watchedField, MakeCheckStateSetter(button));
			disposables.Add(watch);
			disposables.Add(Observable.FromEventPattern(x => button.Activated += x, x => button.Activated -= x).Subscribe(x => receiveAction()));
		}

		/// <summary>
		/// Switches the border theme between the valid and error themes each time the watched bool
		/// changes: true gives PanelBorderValid, false gives PanelBorderError.
		/// </summary>
		public static void BindBorderValidity(ViewModelBase viewModel, ThemedView box, Expression<Func<bool>> watchBool, CompositeDisposable disposables)
		{ 
			if (disposables== null)  { throw new System.ArgumentNullException("BindBorderValidity : Parameter disposables can not be null."); }
			System.IDisposable disp = viewModel.AttachMethodUp(watchBool, (bool value) => {
						box.BorderTheme = value ? ThemeArgs.PanelBorderValid : ThemeArgs.PanelBorderError;
					});
			disposables.Add(disp);
		}


		/// <summary>
		/// Calls receiveAction with each new value of watchedField until disposables is disposed.
		/// </summary>
		public static void BindBoolAction(ViewModelBase viewModel, Expression<Func<bool>> watchedField, Action<bool> receiveAction, CompositeDisposable disposables)
		{
			disposables.Add(viewModel.AttachMethodUp(watchedField, receiveAction));
		}
		#endregion

		#region Support methods for Localization of TEXT_FIELDS and NSButton's
		/// <summary>
		/// Localises the button's text with resourceKey. The handle goes into disposables, so the
		/// localisation is released with the panel.
		/// </summary>
		public static void LocalizeButton(NSButton button, string resourceKey, CompositeDisposable disposables)
		{
			if (disposables== null)  { throw new System.ArgumentNullException("Localize : Parameter disposables can not be null."); }
			disposables.Add( CocoaLocalisationExtensions.Localize(button, resourceKey));
		}
			
		/// <summary>
		/// Localises the text field with resourceKey. As with buttons, the handle is released when
		/// disposables is disposed.
		/// </summary>
		public static void LocalizeTextField(NSTextField textbox, string resourceKey, CompositeDisposable disposables)
		{
			if (disposables== null)  { throw new System.ArgumentNullException("Localize : Parameter disposables can not be null."); }
			disposables.Add( CocoaLocalisationExtensions.Localize(textbox, resourceKey));
		}
			
		#endregion
    }
}
