/*
 * Builds the pin-group view for a GroupPinsViewModel: a table of included pins with an MSB label
 * above it, a reverse button with an LSB label beside it, and a table of excluded pins at the
 * bottom. The constructor first creates and constrains the subviews, then binds the label texts
 * and the button command, then calls Invalidate on the view model. Whenever the included table
 * reloads, the labels and the button are hidden if there are no included pins. Every control,
 * binding and event unsubscription is gathered in one CompositeDisposable, which Dispose(true)
 * releases.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;

using AppKit;

using CoreGraphics;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.DigitalChannels.Groups;

namespace SerialDecodingViews
{
    public class GroupPinsView : NSView
    {
        #region Fields

        /// <summary>
        /// These three values are set once by the static constructor at the end of the class and
        /// are shared by every instance.
        /// </summary>
        private static readonly nfloat LabelHeight;
        private static readonly nfloat RadioButtonWidth;
        private static readonly nfloat RadioButtonXPadding;

        /// <summary>
        /// Supplies the included and excluded pin collections and the command that reverses pin
        /// significance.
        /// </summary>
        private readonly GroupPinsViewModel _viewModel;

        /// <summary>
        /// Holds the subviews, the bindings and the DataReloaded unsubscription so that
        /// Dispose(true) can release them all in one call.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        private ThemedTextField2 _msbLabel;
        private ThemedTextField2 _lsbLabel;
        private ThemedButton3 _msbRadioButton;
        #endregion

        #region Constructors

        /// <summary>
        /// The order matters: Localisation uses the fields that AddSubviews assigns, so calling it
        /// first would dereference null fields.
        /// </summary>
        public GroupPinsView(GroupPinsViewModel viewModel)
        {
            _viewModel = viewModel;

            AddSubviews();
            Localisation();
            _viewModel.Invalidate();
        }

        #endregion

        #region Methods

        private void AddSubviews()
        {
            // Lets the parent place this view with constraints instead of an autoresizing mask.
            TranslatesAutoresizingMaskIntoConstraints = false;

            _lsbLabel = CreateTextField();
            _msbLabel = CreateTextField();

            // The icon is inset by RadioButtonXPadding on both axes: its width is RadioButtonWidth
            // minus the padding, and its height is 22 minus the padding, where 22 is the button's
            // height constraint below.
            _msbRadioButton = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                IconName = "IconsImages.MSO_Reverse_Alpha_76x64",
                Title = "",
                ImageSize = new CGSize(RadioButtonWidth - RadioButtonXPadding, 22 - RadioButtonXPadding),
            };

            _compositeDisposable.Add(_msbRadioButton);

            var includedTable = CreatePane(_viewModel.IncludedPinViewModels);
            includedTable.DataReloaded += OnIncludedDataReloaded;
            // Detaches the handler on dispose, so a table that outlives the view no longer calls
            // OnIncludedDataReloaded.
            _compositeDisposable.Add(Disposable.Create(() => includedTable.DataReloaded -= OnIncludedDataReloaded));

            var excludedTable = CreatePane(_viewModel.ExcludedPinViewModels);

            AddSubview(_lsbLabel);
            AddSubview(includedTable);
            AddSubview(_msbLabel);
            AddSubview(_msbRadioButton);
            AddSubview(excludedTable);

            // The layout stacks from top to bottom: MSB label, included table, the button row with
            // the LSB label to its left, then the excluded table. The links from the included
            // table to the LSB label and from the button to the excluded table are
            // less-than-or-equal constraints, so those gaps may stretch. The excluded table's
            // bottom equals this view's bottom, which anchors the whole stack.
            AddConstraints(new[]
            {
                    //Place msb at top right
                    NSLayoutConstraint.Create(_msbLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(_msbLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(_msbLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, LabelHeight),
                    NSLayoutConstraint.Create(_msbLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, RadioButtonWidth),

                    //Included pins below msb
                    NSLayoutConstraint.Create(includedTable, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _msbLabel, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                    NSLayoutConstraint.Create(includedTable, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(includedTable, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(includedTable, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, _lsbLabel, NSLayoutAttribute.Top, 1, 0),

                    //Place lsb left of the reverse button
                    NSLayoutConstraint.Create(_lsbLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _msbRadioButton, NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(_lsbLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _msbRadioButton, NSLayoutAttribute.Left, 1, -SpacingMetrics.LeadingInset),
                    NSLayoutConstraint.Create(_lsbLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, LabelHeight),
                    NSLayoutConstraint.Create(_lsbLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, RadioButtonWidth),

                    //Reverse button below the included pins
                    NSLayoutConstraint.Create(_msbRadioButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, includedTable, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                    NSLayoutConstraint.Create(_msbRadioButton, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, _lsbLabel, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(_msbRadioButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(_msbRadioButton, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, excludedTable, NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(_msbRadioButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, RadioButtonWidth),
                    NSLayoutConstraint.Create(_msbRadioButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),

                    //Excluded pins at the bottom
                    NSLayoutConstraint.Create(excludedTable, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _msbRadioButton, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                    NSLayoutConstraint.Create(excludedTable, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(excludedTable, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(excludedTable, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
            });
        }

        /// <summary>
        /// Each call returns a disposable that is kept so the binding ends with the view; the
        /// button runs the view model's ReversePinSignificance command.
        /// </summary>
        private void Localisation()
        {
            _compositeDisposable.Add(_lsbLabel.Localize("DigitalPorts.Lsb"));
            _compositeDisposable.Add(_msbLabel.Localize("DigitalPorts.Msb"));
            _compositeDisposable.Add(_msbRadioButton.BindCommand(_viewModel.ReversePinSignificance));
        }

        /// <summary>
        /// Turns off editing, the bezel, the border and the background so the field draws as a
        /// plain centred label; the field is registered for disposal here.
        /// </summary>
        private ThemedTextField2 CreateTextField()
        {
            var textField = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,

                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,

                Alignment = NSTextAlignment.Center,
                Font = AppFonts.SystemFontSmall,
                StringValue = "Test"
            };

            _compositeDisposable.Add(textField);

            return textField;
        }

        /// <summary>
        /// Gives a single-column table with 22-point rows, matching the button height, and vertical
        /// cell spacing of LeadingInset.
        /// </summary>
        private DataTableView<GroupPinViewModel> CreatePane(ISynchronizedCollection<GroupPinViewModel> vms)
        {
            var pin = new DataTableView<GroupPinViewModel>(vms, null, false)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,

                RowHeight = 22,

                TargetColumnCount = 1,
                IntercellSpacing = new CGSize(0, SpacingMetrics.LeadingInset)
            };

            _compositeDisposable.Add(pin);

            return pin;
        }

        /// <summary>
        /// Reads the view model collection rather than the sender. For example, once the included
        /// collection is empty, Any() is false, so hidden is true and the MSB label, the LSB label
        /// and the reverse button are hidden, while both tables stay visible.
        /// </summary>
        private void OnIncludedDataReloaded(object sender, EventArgs e)
        {
            bool hidden = !_viewModel.IncludedPinViewModels.Any();
            _msbRadioButton.Hidden = hidden;
            _msbLabel.Hidden = hidden;
            _lsbLabel.Hidden = hidden;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:AppKit.NSView"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Managed objects are released only on the disposing path; the base class still runs
            // in both cases.
            if (disposing)
            {
                _compositeDisposable.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Runs once, before the first instance is built, so the constraints and the image size
        /// read already-set values.
        /// </summary>
        static GroupPinsView()
        {
            RadioButtonXPadding = (nfloat)ConstantTable.GetReal(10);
            RadioButtonWidth = (nfloat)ConstantTable.GetReal(16);
            LabelHeight = 11;
        }
    }
}
