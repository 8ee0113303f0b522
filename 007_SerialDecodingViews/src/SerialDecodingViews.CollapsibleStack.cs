/*
 * Builds a clickable header row, a title button beside a narrow arrow button, that shows or hides
 * the views of a separate NSStackView it is given. A click on either button runs Expand or
 * Collapse, chosen by the shared isDefaultExpanded flag. Both methods set each arranged view of
 * that stack, other than CollapsibleStack headers, to MustHold or NotVisible and then report a
 * count through VisibleCountChanged.
 */
using System;
using System.Linq;

using AppKit;

using CoreGraphics;

using Velbebex.Helpers;
using Velbebex.Services.Themes;

namespace SerialDecodingViews {
	public class CollapsibleStack : NSStackView {

		readonly ThemedButton3 label;
		readonly ThemedButton3 arrow;
		readonly NSStackView stack;

		bool isDefaultExpanded;

		static readonly string collapseArrow;
		static readonly string expandArrow;

		/// <summary>
		/// Receives Count() after Expand and its negation after Collapse; the constructor's own
		/// Expand call reaches no handler, since none can be assigned before construction ends.
		/// </summary>
		public Action<int> VisibleCountChanged;

		public string HeaderTitle
		{
			get { return label.Title; }
			set {
				label.Title = value;
				SetFrameSize();
			}
		}

		static CollapsibleStack() {
			collapseArrow = "▼";
			expandArrow = "△";
		}

		public CollapsibleStack(NSStackView stack) {
			this.stack = stack;

			Orientation = NSUserInterfaceLayoutOrientation.Horizontal;

			label = CreateLabel();
			arrow = CreateAndAddArrow();

			AddArrangedSubview(label);

			SetFrameSize();

			AddArrangedSubview(arrow);

			Distribution = NSStackViewDistribution.FillEqually;

			Spacing = 4;

			Expand();

			ViewLayoutHelpers.LayoutSubviewsRecursively(this);

			CreateGestureRecognizers();

			stack.NeedsDisplay = true;
		}

		public void Collapse() {
			isDefaultExpanded = false;
			arrow.Title = collapseArrow;

			// Headers are skipped so nested CollapsibleStack rows in the same stack stay visible
			// and clickable.
			foreach ( var item in from v in stack.ArrangedSubviews where !(v is CollapsibleStack) select v)
				stack.SetVisibilityPriority(NSStackViewVisibilityPriority.NotVisible, item);
		
			if ( !( VisibleCountChanged is null ) ) VisibleCountChanged(-Count());
		}

		public void Expand() {
			isDefaultExpanded = true;
			arrow.Title = expandArrow;

			foreach ( var item in from v in stack.ArrangedSubviews where !(v is CollapsibleStack) select v)
				stack.SetVisibilityPriority(NSStackViewVisibilityPriority.MustHold, item);

			if ( !( VisibleCountChanged is null ) ) VisibleCountChanged(Count());
		}
		/// <summary>
		/// Counts only horizontal NSStackView rows that are not headers, so other views whose
		/// visibility changes are left out of the number.
		/// </summary>
		int Count() => stack.ArrangedSubviews.Count(v => v is NSStackView s && s.Orientation == NSUserInterfaceLayoutOrientation.Horizontal && !(v is CollapsibleStack));

		ThemedButton3 CreateArrow() => new() {
			BorderWidth = 0,
			Alignment = NSTextAlignment.Center,
			Font = AppFonts.SystemFont,
			Enabled = true,
		};
		ThemedButton3 CreateAndAddArrow() {
			var bja = CreateArrow();

			// Fixes the arrow at 35 points wide; the label gets 144 by 33 in SetFrameSize.
			bja.AddConstraints(new[] {
				NSLayoutConstraint.Create(
					bja,
					NSLayoutAttribute.Width,
					NSLayoutRelation.Equal,
					multiplier: 1f,
					constant: 35
				)
			});

			return bja;
		}

		ThemedButton3 CreateLabel() => new() {
			BorderWidth = 0,
			Alignment = NSTextAlignment.Left,
			Font = AppFonts.SystemFont,
			Enabled = true,

			BackgroundTheme = ThemeArgs.settings_primaryText,
			HighlightedBackgroundTheme = ThemeArgs.settings_primaryText,
			TextTheme = ThemeArgs.settings_selectedRowText,
		};

		void SetFrameSize() {
			label.WidthAnchor.ConstraintEqualToConstant(144).Active = true;
			label.HeightAnchor.ConstraintEqualToConstant(33).Active = true;
		}
		void CreateGestureRecognizers() {
			arrow.Clicked += Arrow_Click;
			label.Clicked += Arrow_Click;
		}
		/// <summary>
		/// Label and arrow both route here, so a click anywhere on the header toggles.
		/// </summary>
		void Arrow_Click(object? sender, EventArgs e) {
			if ( !isDefaultExpanded )
				Expand();
			else
				Collapse();
		}

		/// <summary>
		/// Handlers are removed before the buttons are disposed; the stack passed to the
		/// constructor is not disposed here.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if ( disposing ) {
				arrow.Clicked -= Arrow_Click;
				arrow.Dispose();

				label.Clicked -= Arrow_Click;
				label.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
