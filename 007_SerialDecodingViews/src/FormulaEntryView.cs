/*
 * A macOS formula-entry row: a text field inside a bordered container, followed by a backspace
 * button and a clear button, all placed with Auto Layout. The view model's Formula, SelectionStart
 * and SelectionLength are pushed into the text field on the main thread. The user's edits and
 * selection changes flow back into the view model. m_IsViewInputEnabled is cleared while the view
 * model writes into the field, so the events those writes raise are not echoed back. Bindings and
 * subscriptions are handed to one CompositeDisposable, which is released in Dispose.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MathsChannels.FormulaEditor;

namespace SerialDecodingViews
{
    public class FormulaEntryView : NSView
    {
        private readonly MathsFormulaEntryViewModel m_ViewModel;
        private ThemedView m_TextContainer;
        private SelectableTextField m_TextView;
        private ThemedButton3 m_BackspaceButton;
        private ThemedButton3 m_ClearButton;
        /// <summary>
        /// Gate for text and selection events coming from the field. It starts false, is false
        /// while SetTextFromViewModel runs an action, and is true otherwise.
        /// </summary>
        private bool m_IsViewInputEnabled;
        private readonly ISynchronizer m_Synchronizer;
        private readonly CompositeDisposable m_CompositeDisposable;

        [IoCConstructor]
        public FormulaEntryView(MathsFormulaEntryViewModel viewModel)
        {
            // Used only by SetTextFromViewModel to run view-model-driven updates on the main
            // thread, where AppKit controls must be touched.
            m_Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
            m_ViewModel = viewModel;
            m_CompositeDisposable = new CompositeDisposable();

            InitialiseView();
            BindViewModel();

            // Called after BindViewModel, so any change notifications it raises reach the handlers
            // attached there. A SetTextFromViewModel action that runs synchronously here already
            // resets the gate to true in its finally block.
            m_ViewModel.Invalidate();
            m_IsViewInputEnabled = true;
        }

        private void InitialiseView()
        {
            // The view is positioned by constraints from its parent, not by an autoresizing mask.
            TranslatesAutoresizingMaskIntoConstraints = false;
            InitialiseControls();
            CreateViewConstraints();
        }

        private void InitialiseControls()
        {
            m_TextContainer = ControlFactory.MakeContainer(m_CompositeDisposable, this);
            // Strips the constraints on the container, so the text field's placement comes only
            // from CreateTextViewConstraints.
            m_TextContainer.RemoveConstraints(m_TextContainer.Constraints);

            m_TextView = ControlFactory.MakeTextBox<SelectableTextField>(m_CompositeDisposable, m_TextContainer);
            m_TextView.Font = AppFonts.SystemFontLarge;
            CreateTextViewConstraints(m_TextView, m_TextContainer);

            m_BackspaceButton = ControlFactory.MakeButton(m_CompositeDisposable, this, 32, false);
            m_BackspaceButton.Title = "";
            m_BackspaceButton.IconName = "IconsImages.Backspace_alpha_88x64";
            m_BackspaceButton.ImagePosition = NSCellImagePosition.ImageOnly;
            m_BackspaceButton.ImageSize = new CGSize(22, 16);

            m_ClearButton = ControlFactory.MakeButton(m_CompositeDisposable, this, 32, false);

            // Clears this view's own constraints before CreateViewConstraints adds the row layout,
            // so this step must run first.
            RemoveConstraints(Constraints);
        }

        private void CreateViewConstraints()
        {
            // One row, 32 points high, pinned to the top and bottom: container, 4-point gap,
            // backspace button (48 wide), 4-point gap, clear button (48 wide) flush right. The
            // container takes the leftover width: in a 400-point view it gets 400 − 104 = 296.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(m_TextContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(m_TextContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(m_TextContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 32),
                NSLayoutConstraint.Create(m_TextContainer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0),
                NSLayoutConstraint.Create(m_BackspaceButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(m_BackspaceButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, m_TextContainer, NSLayoutAttribute.Right, 1f, 4),
                NSLayoutConstraint.Create(m_BackspaceButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 48),
                NSLayoutConstraint.Create(m_BackspaceButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 32),
                NSLayoutConstraint.Create(m_BackspaceButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0),
                NSLayoutConstraint.Create(m_ClearButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(m_ClearButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 48),
                NSLayoutConstraint.Create(m_ClearButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, m_BackspaceButton, NSLayoutAttribute.Right, 1f, 4),
                NSLayoutConstraint.Create(m_ClearButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 32),
                NSLayoutConstraint.Create(m_ClearButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0),
                NSLayoutConstraint.Create(m_ClearButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0)
            });
        }

        private void CreateTextViewConstraints(ThemedTextField2 textField, NSView container)
        {
            // The field is inset from the container's left by SpacingMetrics.LeadingInset, centred
            // vertically with a 1-point downward offset, 32 high, and flush to the right edge.
            container.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(textField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, container, NSLayoutAttribute.Left, 1f, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(textField, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, container, NSLayoutAttribute.CenterY, 1f, 1),
                NSLayoutConstraint.Create(textField, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 32),
                NSLayoutConstraint.Create(textField, NSLayoutAttribute.Right, NSLayoutRelation.Equal, container, NSLayoutAttribute.Right, 1f, 0)
            });
        }

        private void BindViewModel()
        {
            m_CompositeDisposable.Add(
                m_ViewModel.AttachMethodUp(() => m_ViewModel.Formula, OnDocumentViewModelFormulaChanged));
            m_CompositeDisposable.Add(
                m_ViewModel.AttachMethodUp(() => m_ViewModel.SelectionStart, OnSelectionStartChanged));
            m_CompositeDisposable.Add(
                m_ViewModel.AttachMethodUp(() => m_ViewModel.SelectionLength, OnSelectionLengthChanged));
            // Wraps the field's SelectedRangeChanged event as an observable. Disposing the
            // subscription removes the handler again.
            m_CompositeDisposable.Add(
                Observable.FromEvent<NSRange>(
                    handler => m_TextView.SelectedRangeChanged += handler,
                    handler => m_TextView.SelectedRangeChanged -= handler)
                    .Subscribe(OnSelectionChanged));
            m_CompositeDisposable.Add(
                Observable.FromEvent<string>(
                    handler => m_TextView.TextChanged += handler,
                    handler => m_TextView.TextChanged -= handler)
                    .Subscribe(OnTextChanged));

            // The clear button's title comes from the localization key. The backspace button is
            // icon-only, with its title emptied in InitialiseControls.
            m_CompositeDisposable.Add(CommandBindingExtensions.BindCommand(m_ClearButton, m_ViewModel.ClearFormulaCommand));
            m_CompositeDisposable.Add(m_ClearButton.Localize("MathsChannels.EditorClearFormula"));
            m_CompositeDisposable.Add(CommandBindingExtensions.BindCommand(m_BackspaceButton, m_ViewModel.BackspaceCommand));

            // The container's border reflects IsFormulaValid.
            ControlFactory.BindBorderValidity(m_ViewModel, m_TextContainer, () => m_ViewModel.IsFormulaValid, m_CompositeDisposable);
        }

        private void OnDocumentViewModelFormulaChanged(string formula)
        {
            // Text and selection are set in one gated action, so the field events they trigger are
            // ignored. The selection is applied after the text, so it refers to the new string.
            SetTextFromViewModel(() =>
            {
                m_TextView.StringValue = formula;
                m_TextView.SelectedRange = new NSRange(m_ViewModel.SelectionStart, m_ViewModel.SelectionLength);
            });
        }

        private void OnTextChanged(string text)
        {
            // Skips echoes of text the view model itself just wrote.
            if (!m_IsViewInputEnabled)
            {
                return;
            }

            // Formula is written first. The caret position read next already reflects the edited
            // text.
            m_ViewModel.Formula = text;
            UpdateSelection();
        }

        private void OnSelectionChanged()
        {
            if (m_IsViewInputEnabled)
            {
                UpdateSelection();
            }
        }

        /// <summary>
        /// Copies the field's selection into the view model, writing only the parts that differ.
        /// The length is written before the start. Example: the user selects two characters from
        /// index 3, giving the range (3,2), which sets SelectionLength to 2 and SelectionStart to
        /// 3.
        /// </summary>
        private void UpdateSelection()
        {
            var selectedRange = m_TextView.SelectedRange;
            if (selectedRange.Length != m_ViewModel.SelectionLength)
            {
                m_ViewModel.SelectionLength = (int)selectedRange.Length;
            }

            if (selectedRange.Location != m_ViewModel.SelectionStart)
            {
                m_ViewModel.SelectionStart = (int)selectedRange.Location;
            }
        }

        /// <summary>
        /// Shared by the SelectionStart and SelectionLength handlers. It moves only the field's
        /// selection, under the same gate as text updates.
        /// </summary>
        private void OnSelectionChanged(int selectionStart, int selectionLength)
        {
            SetTextFromViewModel(() => m_TextView.SelectedRange = new NSRange(selectionStart, selectionLength));
        }

        /// <summary>
        /// Clears the gate, runs the action and restores the gate in finally, so an exception
        /// cannot leave user input permanently ignored.
        /// </summary>
        private void SetTextFromViewModel(Action action)
        {
            m_Synchronizer.InvokeOnMainThread(() =>
            {
                try
                {
                    m_IsViewInputEnabled = false;
                    action();
                }
                finally
                {
                    m_IsViewInputEnabled = true;
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the bindings and subscriptions, which detaches the handlers from the
                // view model and the text field.
                m_CompositeDisposable.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Adapter for the SelectedRangeChanged event. The range argument is unused because
        /// UpdateSelection re-reads SelectedRange from the field.
        /// </summary>
        private void OnSelectionChanged(NSRange range)
        {
            OnSelectionChanged();
        }

        /// <summary>
        /// Pairs the new start with the view model's current length.
        /// </summary>
        private void OnSelectionStartChanged(int selectionStart)
        {
            OnSelectionChanged(selectionStart, m_ViewModel.SelectionLength);
        }

        /// <summary>
        /// Pairs the new length with the view model's current start.
        /// </summary>
        private void OnSelectionLengthChanged(int selectionLength)
        {
            OnSelectionChanged(m_ViewModel.SelectionStart, selectionLength);
        }
    }
}
