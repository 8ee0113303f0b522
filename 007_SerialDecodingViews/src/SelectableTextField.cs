/*
 * A text field that keeps a selection range even while it has no field editor, holding it in
 * fields and applying it once the field becomes first responder. Setting SelectedRange raises the
 * start, length and range events only for the parts that differ, then either writes the range to
 * the editor or marks it pending. While editing, it observes the editor's selection and text
 * notifications until editing ends.
 */
using System;
using System.Reactive.Disposables;

using AppKit;
using Foundation;
using Velbebex.MVVM.Cocoa;

namespace SerialDecodingViews;

public class SelectableTextField : ThemedTextField2 {
	public event Action<nint> SelectionStartChanged;
	public event Action<nint> SelectionLengthChanged;
	public event Action<NSRange> SelectedRangeChanged;
	public event Action<string> TextChanged;

	private CompositeDisposable disposable;

	private bool HasEditor => CurrentEditor != null;

	/// <summary>
	/// Hold the last range that was set; SelectedRange reads them back whenever there is no editor.
	/// </summary>
	private nint _selectionPosition, _selectionLength;
	/// <summary>
	/// Set when a range arrives without an editor, and cleared only after setPendingSelection
	/// applies it.
	/// </summary>
	private bool hasPendingSelection;

	public nint SelectionStart {
		get => SelectedRange.Location;
		set {
			if (value != SelectionStart) {
				// Keeps the current length, so setting the start to 3 with a length of 5 gives the
				// range (3, 5).
				SelectedRange = new NSRange(value, SelectionLength);
			}
		}
	}

	public nint SelectionLength {
		get => SelectedRange.Length;
		set {
			if (value != SelectionLength) {
				SelectedRange = new NSRange(SelectionStart, value);
			}
		}
	}

	public NSRange SelectedRange {
		get => HasEditor ? CurrentEditor.SelectedRange : new NSRange(_selectionPosition, _selectionLength);
		set {
			// Events fire only for the parts that differ from the current range; an equal range
			// raises nothing and changes nothing.
			NSRange current = SelectedRange;
			bool hasPosition = (value.Location != current.Location);
			bool hasLength = (value.Length != current.Length);
			if (hasPosition) {
				SelectionStartChanged?.Invoke(value.Location);
			}
			if (hasLength) {
				SelectionLengthChanged?.Invoke(value.Length);
			}
			if (hasPosition || hasLength) {
				_selectionPosition = value.Location;
				_selectionLength = value.Length;
				if (!HasEditor) {
					hasPendingSelection = true;
				} else {
					CurrentEditor.SelectedRange = value;
				}
				SelectedRangeChanged?.Invoke(value);
			}
		}
	}

	public SelectableTextField() {
		SelectText(this);
	}

	public override bool BecomeFirstResponder() {
		bool result = base.BecomeFirstResponder();
		observeEditor();
		// Runs after the base call, so the field editor is in place when the stored range is
		// applied.
		setPendingSelection();
		return result;
	}

	private void observeEditor() {
		// Subscribes once per editing session: a non-null disposable blocks re-subscribing until
		// editing ends, and nothing happens until the current editor is an NSTextView.
		if (disposable != null || CurrentEditor is not NSTextView editor) {
			return;
		}

		disposable = new CompositeDisposable {
			NSTextView.Notifications.ObserveDidChangeSelection(editor, TextEditor_DidChangeSelection),
			NSText.Notifications.ObserveDidChange(editor, TextEditor_DidChange),
		};
	}

	public override void DidEndEditing(NSNotification notification) {
		base.DidEndEditing(notification);
		disposable?.Dispose();
		// Cleared so the next BecomeFirstResponder subscribes again.
		disposable = null;
	}

	private void setPendingSelection() {
		if (!hasPendingSelection) {
			return;
		}
		if (HasEditor) {
			CurrentEditor.SelectedRange = new NSRange(_selectionPosition, _selectionLength);
			hasPendingSelection = false;
		}
	}

	protected override void Dispose(bool disposing) {
		if (disposing) {
			disposable?.Dispose();
		}
		base.Dispose(disposing);
	}

	private void TextEditor_DidChangeSelection(object sender, NSTextViewDidChangeSelectionEventArgs e) {
		// Only the range event fires for selection changes made in the editor; the start and
		// length events do not.
		SelectedRangeChanged?.Invoke(SelectedRange);
	}

	private void TextEditor_DidChange(object sender, NSNotificationEventArgs e) {
		TextChanged?.Invoke(StringValue);
	}
}
