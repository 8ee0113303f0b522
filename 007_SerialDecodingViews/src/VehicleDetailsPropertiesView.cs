/*
 * Builds an AppKit form that shows and edits one vehicle-details view model. The form has a
 * recent-vehicles row with a clear button, two columns of captioned fields, a channel-label panel
 * and a notes box. The constructor runs a fixed sequence: it sizes the channel area, creates the
 * controls, assembles the view hierarchy, adds the Auto Layout constraints block by block, and
 * then binds. Initial values are copied from the view model into the controls, and the bindings
 * then keep the text boxes, notes, choice grids and auto-complete list boxes in step with it.
 * Every control and subscription is collected in one CompositeDisposable, which is released in
 * Dispose.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.VehicleDetails;

namespace SerialDecodingViews
{
    /// <summary>
    /// View for <see cref="VehicleDetailsPropertiesViewModel"/>
    /// </summary>
    /// <seealso cref="AppKit.NSView" />
    public partial class VehicleDetailsPropertiesView : ResizableView
    {
        /// <summary>
        /// Standard row height. It is the fixed height of each single-line field, list box and the
        /// clear button. It is also the vertical gap above the columns and above the notes and
        /// channel titles, and the per-row unit that InitializeChannels multiplies by the channel
        /// count.
        /// </summary>
        private const int ROW_HEIGHT = 22;
        /// <summary>
        /// Fixed height of the notes scroll view. Together with the notes caption, the 22 top
        /// offset and the LeadingInset gap, it sets the height of the notes block (see
        /// CreateConstraintsNotes).
        /// </summary>
        private const int NOTES_HEIGHT = 52;

        /// <summary>
        /// Supplied by the constructor and read throughout: initial values, list-box view models,
        /// validation keys, channel collection and the source of every binding.
        /// </summary>
        private readonly VehicleDetailsPropertiesViewModel _vm;

        /// <summary>
        /// Plain text boxes for the free-text properties. CreateFields seeds them from the view
        /// model and BindVehicleDetails keeps them bound. Each sits in its own ThemedView
        /// container, and the row constraints size and place those containers rather than the text
        /// boxes.
        /// </summary>
        private ThemedTextField2 _vehicleId;
        private ThemedTextField2 _generation;
        private ThemedTextField2 _engineCode;
        private ThemedTextField2 _ecu;
        /// <summary>
        /// Bound to the view model's ClearSelection command. It sits at the top right of the
        /// details container, level with the recent-vehicles list.
        /// </summary>
        private ThemedButton3 _clearSelection;
        /// <summary>
        /// Choice grids built in CreateFields over a view-model collection and a selected-value
        /// property. Both fuel grids read the same FuelTypes collection but write to different
        /// properties.
        /// </summary>
        private CollectionGridView<VehicleDetailsPropertiesViewModel> _transmission;
        private CollectionGridView<VehicleDetailsPropertiesViewModel> _primaryFuel;
        private CollectionGridView<VehicleDetailsPropertiesViewModel> _secondaryFuel;
        /// <summary>
        /// Captions, one per row. All but the channel title go through CreateLabel, so required
        /// ones can carry the validation marker.
        /// </summary>
        private ThemedTextField2 _recentVehiclesLabel;
        private ThemedTextField2 _vehicleIdLabel;
        private ThemedTextField2 _makeLabel;
        private ThemedTextField2 _modelLabel;
        private ThemedTextField2 _generationLabel;
        private ThemedTextField2 _yearLabel;
        private ThemedTextField2 _transmissionLabel;
        private ThemedTextField2 _testConditionsLabel;
        private ThemedTextField2 _engineCodeLabel;
        private ThemedTextField2 _primaryFuelLabel;
        private ThemedTextField2 _secondaryFuelLabel;
        private ThemedTextField2 _cylindersLabel;
        private ThemedTextField2 _configurationLabel;
        private ThemedTextField2 _engineCapacityMetricLabel;
        private ThemedTextField2 _engineCapacityImperialLabel;
        private ThemedTextField2 _ecuMakeLabel;
        private ThemedTextField2 _ecuModelLabel;
        /// <summary>
        /// Title above the channel panel. It is created with MakeLabel and localized in
        /// LocalizeControls, so it does not pass through CreateLabel's marker check.
        /// </summary>
        private ThemedTextField2 _channelLabelsTitle;
        /// <summary>
        /// Editable plain-text notes view. It is the document view of _notesHolder rather than a
        /// direct subview of any container.
        /// </summary>
        private ThemedTextView2 _notes;
        private ThemedTextField2 _notesLabel;
        private ThemedScrollView _notesHolder;
        /// <summary>
        /// Holds the channel title and panel. It is always added to the view and always part of the
        /// outer vertical chain, but it gets inner constraints only when
        /// ChannelLabelsAndNotesVisible is true.
        /// </summary>
        private ResizableView _channelLabelsContainer;
        private ChannelLabelPanel _channelsTrackView;
        /// <summary>
        /// Layout containers. The details container holds the recent-vehicles row and both columns,
        /// and each column's size comes from its chain of row constraints. The notes container
        /// holds the notes caption and scroll view.
        /// </summary>
        private ResizableView _vehicleDetailContainer;
        private ResizableView _columnFirst;
        private ResizableView _columnSecond;
        private ResizableView _notesContainer;
        /// <summary>
        /// Wrappers for the four text boxes. The column constraints size and position these
        /// wrappers.
        /// </summary>
        private ThemedView _vehicleIdContainer;
        private ThemedView _generationContainer;
        private ThemedView _engineCodeContainer;
        private ThemedView _ecuModelContainer;
        /// <summary>
        /// Views the locator builds from the year and engine-capacity view models. Each is cast
        /// with as, so the field is null if the located view is not a ResizableView.
        /// </summary>
        private ResizableView _yearView;
        private ResizableView _litresView;
        private ResizableView _cubicInchesView;
        /// <summary>
        /// Auto-complete list boxes. Each is produced by UpdateListBoxView, which receives the
        /// field by ref so it can store a new instance. The same call runs again from
        /// BindVehicleDetails whenever the matching view-model property changes.
        /// </summary>
        private ConfigurationAutoCompleteListBox _configurationListBox;
        private CylindersAutoCompleteListBox _cylindersListBox;
        private EcuMakeAutoCompleteListBox _ecuMakeListBox;
        private MakesAutoCompleteListBox _makesListBox;
        private ModelsAutoCompleteListBox _modelsListBoxView;
        private RecentVehicleAutoCompleteListBox _recentVehicleView;
        private TestConditionsAutoCompleteListBox _testConditionsListBox;
        /// <summary>
        /// Channel panel height computed by InitializeChannels. It stays zero when the channel area
        /// is hidden, because that method is then not called.
        /// </summary>
        private nfloat _channelsHeight;
        /// <summary>
        /// Extra height added to _channelsHeight to form the channel container's minimum height. It
        /// is ROW_HEIGHT for one to four channels and zero otherwise.
        /// </summary>
        private nfloat _channelsSpacing;
        /// <summary>
        /// True only when the view model supplies a RequireValidation collection. It guards every
        /// Contains call on that collection and is passed on to the channel panel.
        /// </summary>
        private readonly bool _validationRequired;
        private readonly IViewLocator _locator;
        /// <summary>
        /// Owns each control and subscription this view creates, so disposing it in Dispose
        /// releases them all at once. CompositeDisposable also disposes any item added after it has
        /// itself been disposed.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Resolved once, at type initialization, from the shared container. If no Localizer is
        /// registered by then, the failure surfaces as a TypeInitializationException on first use
        /// of the class.
        /// </summary>
        private static readonly Localizer L = VelbebexIoC.Default.Resolve<Localizer>();
        /// <summary>
        /// Vertical gap between the details block and the channel container: LeadingInset minus 2.
        /// </summary>
        private static readonly nfloat ROW_CELL_SIZING_OFFSET = SpacingMetrics.LeadingInset - 2;
        /// <summary>
        /// Caption and field widths shared by every row in both columns. With captions pinned left
        /// and fields pinned right, each column is LABEL_WIDTH + TrailingInset + FIELD_WIDTH wide.
        /// </summary>
        private static readonly nfloat LABEL_WIDTH = ConstantTable.a(9);
        private static readonly nfloat FIELD_WIDTH = ConstantTable.a(11);

        /// <summary>
        /// Localized suffix appended to the captions of required fields.
        /// </summary>
        private readonly string _validationMarker;

        /// <summary>
        /// Order matters here. The validation flag and marker must be set before CreateLabel reads
        /// them, and the channel sizes before the constraint methods read them. Controls must exist
        /// before InitializeLayout places them. Constraints come after the hierarchy is built,
        /// because AppKit rejects constraints between views without a common ancestor. Bindings
        /// come last so they attach to finished controls.
        /// </summary>
        public VehicleDetailsPropertiesView(VehicleDetailsPropertiesViewModel vm)
        {
            // Resolved here because CreateFields uses the locator to build the year, capacity and
            // recent-vehicle views.
            _locator = VelbebexIoC.Default.Resolve<IViewLocator>();
            // Read before CreateControls so CreateLabel can append it.
            _validationMarker = L.GetString("LoadAndSave.ValidationMarker");

            // Insert view model
            this._vm = vm;

            // Any non-null collection turns validation on, even an empty one. The flag then spares
            // later code a null check before calling Contains.
            if (_vm.RequireValidation != null)
            {
                _validationRequired = true;
            }

            // Read once. The flag decides both channel sizing and whether the notes and channel
            // containers get inner constraints, but the views inside them are created and added
            // either way.
            var showControls = this._vm.ChannelLabelsAndNotesVisible;

            if (showControls)
            {
                // Must run before CreateConstraintsMain and CreateConstraintsChannelLabels, which
                // read the computed heights. When it is skipped, both values stay zero, and the
                // channel container only needs a height of at least zero.
                InitializeChannels();
            }

            //Setup main UI
            CreateControls();
            // Runs after CreateControls, since it adds the created views to their containers and
            // clears their autoresizing translation.
            InitializeLayout();
            if (showControls)
            {
                // Inner constraints for the notes and channel blocks are added only when they are
                // shown. Otherwise their captions, scroll view and panel stay in the hierarchy
                // without placement constraints.
                CreateConstraintsNotes();
                CreateConstraintsChannelLabels();
            }

            // The details constraints refer to views inside the columns, such as the year view and
            // the engine-code container. This is valid because the details container is their
            // common ancestor. The outer vertical chain is added last, in CreateConstraintsMain.
            CreateConstraintsVehicleDetails();
            CreateConstraintsRightColumn();
            CreateConstraintsLeftColumn();
            CreateConstraintsMain();
            // Localizes the captions and button, then wires the notes, text boxes, list boxes and
            // clear command to the view model.
            InitializeBindings();
        }

        /// <summary>
        /// Calculates the height of the channel labels area from the number of channels.
        /// </summary>
        private void InitializeChannels()
        {
            // The channel count picks one of three sizing cases. The panel height is a number of
            // rows times (ROW_HEIGHT + LeadingInset).
            var count = this._vm.ChannelsCollection.Count;

            // Two to four channels get one row each. For example, 3 channels give a panel 3 × (22
            // + LeadingInset) high, and the container minimum adds 22 more for spacing.
            if (count > 1 && count <= 4)
            {
                this._channelsHeight = count * (ROW_HEIGHT + SpacingMetrics.LeadingInset);
                this._channelsSpacing = ROW_HEIGHT;
                return;
            }

            // A single channel gets the same two-row height as two channels, so the panel is never
            // shorter than two rows while it holds one to four channels.
            if (count == 1)
            {
                this._channelsHeight = 2 * (ROW_HEIGHT + SpacingMetrics.LeadingInset);
                this._channelsSpacing = ROW_HEIGHT;
                return;
            }

            // Zero channels, and more than four, fall through to here. The panel is capped at four
            // rows with no extra spacing; for example, 10 channels give 4 × (22 + LeadingInset)
            // and a spacing of 0.
            this._channelsHeight = 4 * (ROW_HEIGHT + SpacingMetrics.LeadingInset);
            this._channelsSpacing = 0;
        }

        /// <summary>
        /// Creates the containers and controls.
        /// </summary>
        private void CreateControls()
        {
            // The details container and the two columns are created first, because CreateLabels
            // and CreateFields pass them as parents.
            _vehicleDetailContainer = new ResizableView();
            _columnFirst = new ResizableView();
            _columnSecond = new ResizableView();
            _disposables.Add(_vehicleDetailContainer);
            _disposables.Add(_columnSecond);
            _disposables.Add(_columnFirst);

            // Captions are created before the fields. Both use containers created just above.
            CreateLabels();
            CreateFields();

            _channelLabelsContainer = new ResizableView();
            // The panel receives the channel collection and the validation flag, and it is created
            // even when the channel area is hidden.
            _channelsTrackView = new ChannelLabelPanel(this._vm.ChannelsCollection, this._validationRequired);
            _channelLabelsTitle = ControlFactory.MakeLabel(_disposables, _channelLabelsContainer, false);
            _disposables.Add(_channelLabelsContainer);
            _disposables.Add(_channelsTrackView);

            // Scroll view around the notes, with an autohiding vertical scroller only. Its layer
            // draws the theme background with a one-point border in the theme hint colour. The
            // autoresizing mask set here stops placing it once InitializeLayout clears the
            // translation flag for the notes container's subviews.
            _notesHolder = new ThemedScrollView()
            {
                DrawsBackground = false,
                HasVerticalScroller = true,
                HasHorizontalScroller = false,
                AutohidesScrollers = true,
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
                BorderType = NSBorderType.LineBorder,
                WantsLayer = true,
                Layer = new CALayer()
                {
                    BackgroundColor = ThemeColorExtensions.ToCGColor(ThemeArgs.BackgroundColor),
                    BorderColor = ThemeColorExtensions.ToCGColor(ThemeArgs.TextHintColor),
                    BorderWidth = 1,
                }
            };
            _disposables.Add(_notesHolder);

            _notesContainer = new ResizableView();
            _notesLabel = ControlFactory.MakeLabel(_disposables, _notesContainer, false);
            // Plain-text, editable notes view that may resize in both directions between the
            // minimum and maximum sizes given here. It takes its font from AppFonts and has the
            // font panel and image editing turned off.
            _notes = new ThemedTextView2()
            {
                MinSize = new CGSize(ConstantTable.c(2), ConstantTable.c(3)),
                MaxSize = new CGSize(ConstantTable.c(4), ConstantTable.c(4)),
                VerticallyResizable = true,
                HorizontallyResizable = true,
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
                RichText = false,
                UsesFontPanel = false,
                AllowsImageEditing = false,
                Font = AppFonts.SystemFontMedium,
                Selectable = true,
                Editable = true
            };
            // The text container follows the text view's width, so lines wrap at the visible width
            // instead of running on sideways.
            _notes.TextContainer.WidthTracksTextView = true;
            _disposables.Add(_notes);
            // Seeded before any binding exists, so a null Notes shows as empty text. Later changes
            // arrive through BindNotes.
            _notes.Value = this._vm.Notes ?? string.Empty;
        }

        /// <summary>
        /// Creates the captions of all fields.
        /// </summary>
        private void CreateLabels()
        {
            // Captions given a second key are checked against RequireValidation under that key.
            // Several captions share a key: both engine-capacity captions use EngineCapacity, so
            // they get the marker together.
            _recentVehiclesLabel = CreateLabel(_disposables, _vehicleDetailContainer, "VehicleDetails.RecentVehicles");
            _vehicleIdLabel = CreateLabel(_disposables, _columnFirst, "VehicleDetails.VehicleID");
            _makeLabel = CreateLabel(_disposables, _columnFirst, "VehicleDetails.Make", "Make");
            _modelLabel = CreateLabel(_disposables, _columnFirst, "VehicleDetails.Model", "Model");
            _generationLabel = CreateLabel(_disposables, _columnFirst, "VehicleDetails.Generation");
            _yearLabel = CreateLabel(_disposables, _columnFirst, "VehicleDetails.Year", "Year");
            _transmissionLabel = CreateLabel(_disposables, _columnFirst, "VehicleDetails.Transmission");
            _testConditionsLabel = CreateLabel(_disposables, _columnFirst, "VehicleDetails.TestConditions");
            _engineCodeLabel = CreateLabel(_disposables, _columnSecond, "VehicleDetails.EngineCode");
            _primaryFuelLabel = CreateLabel(_disposables, _columnSecond, "VehicleDetails.PrimaryFuel", "PrimaryFuelType");
            _secondaryFuelLabel = CreateLabel(_disposables, _columnSecond, "VehicleDetails.SecondaryFuel");
            _cylindersLabel = CreateLabel(_disposables, _columnSecond, "VehicleDetails.Cylinders");
            _configurationLabel = CreateLabel(_disposables, _columnSecond, "VehicleDetails.Configuration");
            _engineCapacityMetricLabel = CreateLabel(_disposables, _columnSecond, "VehicleDetails.EngineCapacityMetric", "EngineCapacity");
            _engineCapacityImperialLabel = CreateLabel(_disposables, _columnSecond, "VehicleDetails.EngineCapacityImperial", "EngineCapacity");
            _ecuMakeLabel = CreateLabel(_disposables, _columnSecond, "VehicleDetails.ECUMake");
            _ecuModelLabel = CreateLabel(_disposables, _columnSecond, "VehicleDetails.ECUModel");
        }

        /// <summary>
        /// Creates a caption, marked when its value is required.
        /// </summary>
        private ThemedTextField2 CreateLabel(CompositeDisposable disposables, NSView parent, string key, string requirementKey = "")
        {
            // Localizes the caption by its key, then appends the marker when validation is on and
            // RequireValidation contains the requirement key. For example, with Make in the
            // collection, the Make caption shows its localized text followed by the marker.
            var label = ControlFactory.MakeLabel(disposables, parent, false);
            ControlFactory.LocalizeTextField(label, key, disposables);

            // The && short-circuits, so Contains is never reached when RequireValidation is null.
            if (this._validationRequired && this._vm.RequireValidation.Contains(requirementKey))
            {
                // The marker is appended to whatever text the label holds at this point, so this
                // step must follow the localization call above.
                label.StringValue += this._validationMarker;
            }

            return label;
        }

        /// <summary>
        /// Creates the input fields.
        /// </summary>
        private void CreateFields()
        {
            // Each text box is created inside its own container, and the container is placed in a
            // column. A null view-model string shows as empty text until BindVehicleDetails takes
            // over.
            _vehicleIdContainer = ControlFactory.MakeContainer(_disposables, _columnFirst);
            _vehicleId = ControlFactory.MakeDefaultTextBox(_disposables, _vehicleIdContainer);
            _vehicleId.StringValue = this._vm.VehicleId ?? string.Empty;

            _generationContainer = ControlFactory.MakeContainer(_disposables, _columnFirst);
            _generation = ControlFactory.MakeDefaultTextBox(_disposables, _generationContainer);
            _generation.StringValue = this._vm.Generation ?? string.Empty;

            _engineCodeContainer = ControlFactory.MakeContainer(_disposables, _columnSecond);
            _engineCode = ControlFactory.MakeDefaultTextBox(_disposables, _engineCodeContainer);
            _engineCode.StringValue = this._vm.EngineCode ?? string.Empty;

            _ecuModelContainer = ControlFactory.MakeContainer(_disposables, _columnSecond);
            _ecu = ControlFactory.MakeDefaultTextBox(_disposables, _ecuModelContainer);
            _ecu.StringValue = this._vm.EcuModel ?? string.Empty;

            // Grid over the Transmission collection, with its selection bound to
            // SelectedTransmission. Each item's caption key is built from its value: an item
            // formatting as X gives VehicleDetails.TransmissionType.X. Autoresizing translation is
            // off, so only the column constraints place it.
            this._transmission = new CollectionGridView<VehicleDetailsPropertiesViewModel>(
                this._vm,
                vm => vm.SelectedTransmission,
                vm => vm.Transmission,
                x => $"VehicleDetails.TransmissionType.{x}",
                null,
                default(BindingMode),
                true,
                3,
                null,
                -1,
                -1)
            { TranslatesAutoresizingMaskIntoConstraints = false };

            this._disposables.Add(this._transmission);

            // Primary fuel grid over FuelTypes, bound to PrimaryFuelType. Item captions use keys
            // of the form VehicleDetails.FuelType.X.
            this._primaryFuel = new CollectionGridView<VehicleDetailsPropertiesViewModel>(
                this._vm,
                vm => vm.PrimaryFuelType,
                vm => vm.FuelTypes,
                x => $"VehicleDetails.FuelType.{x}",
                null,
                default(BindingMode),
                true,
                3,
                null,
                -1,
                -1)
            { TranslatesAutoresizingMaskIntoConstraints = false };

            this._disposables.Add(this._primaryFuel);

            // Secondary fuel grid over the same FuelTypes collection, bound to SecondaryFuelType.
            // Changing one fuel grid's selection writes only its own property.
            this._secondaryFuel = new CollectionGridView<VehicleDetailsPropertiesViewModel>(
                this._vm,
                vm => vm.SecondaryFuelType,
                vm => vm.FuelTypes,
                x => $"VehicleDetails.FuelType.{x}",
                null,
                default(BindingMode),
                true,
                3,
                null,
                -1,
                -1)
            { TranslatesAutoresizingMaskIntoConstraints = false };

            this._disposables.Add(this._secondaryFuel);

            // The locator builds the view for each view model's runtime type, passing the view
            // model as the single constructor argument. If the result is not the expected type,
            // the as cast yields null, and CompositeDisposable.Add throws ArgumentNullException on
            // null, so construction stops there.
            _yearView = _locator.CreateView(_vm.YearViewModel.GetType(), new object[] { _vm.YearViewModel }) as ResizableView;
            this._disposables.Add(this._yearView);

            _litresView = _locator.CreateView(_vm.LitresViewModel.GetType(), new object[] { _vm.LitresViewModel }) as ResizableView;
            this._disposables.Add(this._litresView);

            _cubicInchesView = _locator.CreateView(_vm.CubicInchesViewModel.GetType(), new object[] { _vm.CubicInchesViewModel }) as ResizableView;
            this._disposables.Add(this._cubicInchesView);

            _recentVehicleView = _locator.CreateView(_vm.RecentVehicleListBoxVm.GetType(), new object[] { _vm.RecentVehicleListBoxVm }) as RecentVehicleAutoCompleteListBox;
            this._disposables.Add(this._recentVehicleView);

            // Initial creation of the six auto-complete list boxes. BindVehicleDetails re-runs the
            // same calls whenever the matching view-model property is replaced.
            UpdateListBoxView<ConfigurationAutoCompleteListBox>(_vm.ConfigurationVm, ref _configurationListBox);
            UpdateListBoxView<CylindersAutoCompleteListBox>(_vm.CylindersVm, ref _cylindersListBox);
            UpdateListBoxView<EcuMakeAutoCompleteListBox>(_vm.EcuMakeVm, ref _ecuMakeListBox);
            UpdateListBoxView<MakesAutoCompleteListBox>(_vm.MakesListVm, ref _makesListBox);
            UpdateListBoxView<ModelsAutoCompleteListBox>(_vm.ModelsListVm, ref _modelsListBoxView);
            UpdateListBoxView<TestConditionsAutoCompleteListBox>(_vm.TestConditionVm, ref _testConditionsListBox);

            // Created with the details container as parent and ROW_HEIGHT as its height. Its
            // caption and command are attached later in InitializeBindings.
            _clearSelection = ControlFactory.MakeButton(_disposables, _vehicleDetailContainer, ROW_HEIGHT, false);
        }

        /// <summary>
        /// Builds the view hierarchy.
        /// </summary>
        private void InitializeLayout()
        {
            // The notes view becomes the scroll view's document view before the scroll view is
            // placed. Because it is not a direct subview of any container looped over below, its
            // own autoresizing mask stays in force.
            _notesHolder.DocumentView = _notes;

            // The columns and the recent-vehicles list go in first, so the details container is
            // complete before it joins this view.
            AddVehicleDetailsSubviews();

            _notesContainer.AddSubview(_notesHolder);
            _notesContainer.AddSubview(_notesLabel);
            _channelLabelsContainer.AddSubview(_channelLabelsTitle);
            _channelLabelsContainer.AddSubview(_channelsTrackView);
            // Three blocks, which CreateConstraintsMain stacks from top to bottom: details,
            // channel labels, notes.
            this.AddSubview(_vehicleDetailContainer);
            this.AddSubview(_channelLabelsContainer);
            this.AddSubview(_notesContainer);

            // Autoresizing translation is switched off for each direct subview of this view and of
            // each container, so the explicit constraints alone place them. If it were left on,
            // the generated constraints would conflict with the ones added later.
            foreach (NSView o in this.Subviews)
            {
                o.TranslatesAutoresizingMaskIntoConstraints = false;
            }

            foreach (NSView o in _channelLabelsContainer.Subviews)
            {
                o.TranslatesAutoresizingMaskIntoConstraints = false;
            }

            // This also reaches into the channel panel's own children, whose arrangement belongs
            // to ChannelLabelPanel.
            foreach (NSView o in _channelsTrackView.Subviews)
            {
                o.TranslatesAutoresizingMaskIntoConstraints = false;
            }

            foreach (NSView o in _notesContainer.Subviews)
            {
                o.TranslatesAutoresizingMaskIntoConstraints = false;
            }
        }

        /// <summary>
        /// Adds the columns and the recent vehicle list to the details container.
        /// </summary>
        private void AddVehicleDetailsSubviews()
        {
            // Both columns are filled before they are added to the details container.
            AddSubviewsToColumnOne();
            AddSubviewsToColumnTwo();

            // The recent-vehicles list sits directly in the details container, above both columns.
            _vehicleDetailContainer.AddSubview(_recentVehicleView);
            _vehicleDetailContainer.AddSubview(_columnFirst);
            _vehicleDetailContainer.AddSubview(_columnSecond);

            // Same treatment as in InitializeLayout, applied one level deeper: to the details
            // container and to each column.
            foreach (NSView o in _vehicleDetailContainer.Subviews)
            {
                o.TranslatesAutoresizingMaskIntoConstraints = false;
            }

            foreach (NSView o in _columnFirst.Subviews)
            {
                o.TranslatesAutoresizingMaskIntoConstraints = false;
            }

            foreach (NSView o in _columnSecond.Subviews)
            {
                o.TranslatesAutoresizingMaskIntoConstraints = false;
            }
        }

        /// <summary>
        /// Adds the subviews to column one.
        /// </summary>
        private void AddSubviewsToColumnOne()
        {
            // Adds the list boxes, year view, transmission grid and some captions. The other
            // captions and the text-box containers were given _columnFirst as parent when they
            // were created.
            _columnFirst.AddSubview(_makesListBox);
            _columnFirst.AddSubview(_modelsListBoxView);
            _columnFirst.AddSubview(_generationLabel);
            _columnFirst.AddSubview(_yearView);
            _columnFirst.AddSubview(_transmission);
            _columnFirst.AddSubview(_testConditionsLabel);
            _columnFirst.AddSubview(_testConditionsListBox);
        }

        /// <summary>
        /// Adds the subviews to column two.
        /// </summary>
        private void AddSubviewsToColumnTwo()
        {
            // Adds the fuel grids, list boxes and capacity views. The column-two captions and the
            // engine-code and ECU containers were given _columnSecond as parent when created.
            _columnSecond.AddSubview(_primaryFuel);
            _columnSecond.AddSubview(_secondaryFuel);
            _columnSecond.AddSubview(_cylindersListBox);
            _columnSecond.AddSubview(_configurationListBox);
            _columnSecond.AddSubview(_litresView);
            _columnSecond.AddSubview(_cubicInchesView);
            _columnSecond.AddSubview(_ecuMakeListBox);
        }

        /// <summary>
        /// Localizes the controls and binds them to the view model.
        /// </summary>
        private void InitializeBindings()
        {
            // Localization runs first, then the notes binding, then the detail bindings. Every
            // resulting subscription is stored in _disposables.
            LocalizeControls();
            BindNotes();
            BindVehicleDetails();
        }

        /// <summary>
        /// Localizes the button and captions.
        /// </summary>
        private void LocalizeControls()
        {
            ControlFactory.LocalizeButton(_clearSelection, "VehicleDetails.ClearDetails", _disposables);
            ControlFactory.LocalizeTextField(_notesLabel, "CommonTerms.Notes", _disposables);
            ControlFactory.LocalizeTextField(_channelLabelsTitle, "ChannelLabels.ChannelLabelsToolWindowTitle", _disposables);
        }

        /// <summary>
        /// Binds the notes in both directions.
        /// </summary>
        private void BindNotes()
        {
            IObservable<EventPattern<EventArgs>> noteEvents = default;

            // Up direction: when the view model's Notes changes, Notes_OnPropertyChanged_Handler
            // receives the new value and copies it into the text view.
            this._disposables.Add(_vm.AttachMethodUp(() => _vm.Notes, Notes_OnPropertyChanged_Handler));

            // Wraps the text view's TextDidChange event as an observable. The handler is attached
            // on subscription and detached when the subscription is disposed.
            noteEvents = Observable.FromEventPattern<EventHandler, EventArgs>(
                handler => this._notes.TextDidChange += handler,
                handler => this._notes.TextDidChange -= handler);

            // Down direction: each TextDidChange emission pushes the text view's Value into the
            // view model's Notes. The subscription lives as long as the view.
            this._disposables.Add(_notes.AttachPropertyDown(_vm, () => _notes.Value, noteEvents, () => _vm.Notes));
        }

        /// <summary>
        /// Binds the text boxes, list boxes and the clear button.
        /// </summary>
        private void BindVehicleDetails()
        {
            // The four free-text boxes are bound through ControlFactory, each reading and writing
            // the same view-model property.
            ControlFactory.BindTextBoxTwoWay(_vm, _vehicleId, () => _vm.VehicleId, () => _vm.VehicleId, _disposables);
            ControlFactory.BindTextBoxTwoWay(_vm, _generation, () => _vm.Generation, () => _vm.Generation, _disposables);
            ControlFactory.BindTextBoxTwoWay(_vm, _engineCode, () => _vm.EngineCode, () => _vm.EngineCode, _disposables);
            ControlFactory.BindTextBoxTwoWay(_vm, _ecu, () => _vm.EcuModel, () => _vm.EcuModel, _disposables);

            // When a list-box view model is replaced, the matching field is rebuilt through
            // UpdateListBoxView. The lambda passes the field by ref, so the new instance replaces
            // the stored one.
            this._disposables.Add(_vm.AttachMethodUp(() => _vm.ConfigurationVm,
                vm => UpdateListBoxView<ConfigurationAutoCompleteListBox>(vm, ref _configurationListBox)));
            this._disposables.Add(_vm.AttachMethodUp(() => _vm.CylindersVm,
                vm => UpdateListBoxView<CylindersAutoCompleteListBox>(vm, ref _cylindersListBox)));
            this._disposables.Add(_vm.AttachMethodUp(() => _vm.EcuMakeVm,
                vm => UpdateListBoxView<EcuMakeAutoCompleteListBox>(vm, ref _ecuMakeListBox)));
            this._disposables.Add(_vm.AttachMethodUp(() => _vm.MakesListVm,
                vm => UpdateListBoxView<MakesAutoCompleteListBox>(vm, ref _makesListBox)));
            this._disposables.Add(_vm.AttachMethodUp(() => _vm.ModelsListVm,
                vm => UpdateListBoxView<ModelsAutoCompleteListBox>(vm, ref _modelsListBoxView)));
            this._disposables.Add(_vm.AttachMethodUp(() => _vm.TestConditionVm,
                vm => UpdateListBoxView<TestConditionsAutoCompleteListBox>(vm, ref _testConditionsListBox)));

            // The clear button runs the view model's ClearSelection command. The binding is
            // disposed with the view.
            this._disposables.Add(CommandBindingExtensions.BindCommand<ThemedButton3>(_clearSelection, _vm.ClearSelection));
        }

        /// <summary>
        /// Receives the view model's new Notes value. After a user edit flows down into the view
        /// model and comes back up, the text already matches, so the equality check skips the write
        /// rather than replacing the view's content with an identical string.
        /// </summary>
        private void Notes_OnPropertyChanged_Handler(string f)
        {
            if (!string.Equals(this._notes.Value, f))
            {
                this._notes.Value = f;
            }
        }

        /// <summary>
        /// Stacks the three blocks. The details block is at the top; the channel container starts
        /// LeadingInset − 2 below it; the notes block sits directly under the channels and is
        /// pinned to this view's bottom. The view's height is therefore the sum of the three blocks
        /// plus that gap. All left edges share the CaptionHeight offset. The details and notes
        /// blocks stop Column3Offset short of the right edge, while the channel container runs to
        /// it. The channel container's minimum height is _channelsHeight + _channelsSpacing; for 3
        /// channels that is 3 × (22 + LeadingInset) + 22.
        /// </summary>
        private void CreateConstraintsMain()
        {
            this.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this._vehicleDetailContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionHeight),
                NSLayoutConstraint.Create(this._vehicleDetailContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this._vehicleDetailContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, -SpacingMetrics.Column3Offset),
                NSLayoutConstraint.Create(this._channelLabelsContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._vehicleDetailContainer, NSLayoutAttribute.Bottom, 1, ROW_CELL_SIZING_OFFSET),
                NSLayoutConstraint.Create(this._channelLabelsContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionHeight),
                NSLayoutConstraint.Create(this._channelLabelsContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this._channelLabelsContainer, NSLayoutAttribute.Height, NSLayoutRelation.GreaterThanOrEqual, 1, this._channelsHeight + this._channelsSpacing),
                NSLayoutConstraint.Create(this._notesContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._channelLabelsContainer, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(this._notesContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionHeight),
                NSLayoutConstraint.Create(this._notesContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, -SpacingMetrics.Column3Offset),
                NSLayoutConstraint.Create(this._notesContainer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
            });
        }

        /// <summary>
        /// Top row: the caption sits at the top left, and the recent-vehicles list spans from the
        /// year view's left edge to the engine-code box's left edge. The clear button sits at the
        /// top right, with its width taken from the metrics. Both columns start ROW_HEIGHT below
        /// that row, column one pinned left and column two pinned right. Only column two's bottom
        /// is tied to the container, so the container's height comes from column two.
        /// </summary>
        private void CreateConstraintsVehicleDetails()
        {
            this._vehicleDetailContainer.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this._recentVehiclesLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._vehicleDetailContainer, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this._recentVehiclesLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._vehicleDetailContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._recentVehiclesLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._recentVehicleView, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._recentVehicleView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._recentVehiclesLabel, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this._recentVehicleView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._yearView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._recentVehicleView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._engineCodeContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._recentVehicleView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ROW_HEIGHT),
                NSLayoutConstraint.Create(this._clearSelection, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._recentVehicleView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this._clearSelection, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._vehicleDetailContainer, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this._clearSelection, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, (nfloat)(UpDownGroupMetrics.SingleWidthScaling * ConstantTable.c(1))),
                NSLayoutConstraint.Create(this._clearSelection, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ROW_HEIGHT),
                NSLayoutConstraint.Create(this._columnFirst, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._recentVehicleView, NSLayoutAttribute.Bottom, 1, ROW_HEIGHT),
                NSLayoutConstraint.Create(this._columnFirst, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._vehicleDetailContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._columnSecond, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._recentVehicleView, NSLayoutAttribute.Bottom, 1, ROW_HEIGHT),
                NSLayoutConstraint.Create(this._columnSecond, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._vehicleDetailContainer, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this._columnSecond, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._vehicleDetailContainer, NSLayoutAttribute.Bottom, 1, 0),
            });
        }

        /// <summary>
        /// The caption sits 22 below the container's top and LeadingInset above the 52-high scroll
        /// view, which spans the full width and is pinned to the bottom. The block is therefore 22
        /// + caption height + LeadingInset + 52 tall.
        /// </summary>
        private void CreateConstraintsNotes()
        {
            this._notesContainer.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this._notesLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._notesContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._notesLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._notesContainer, NSLayoutAttribute.Top, 1, ROW_HEIGHT),
                NSLayoutConstraint.Create(this._notesLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._notesHolder, NSLayoutAttribute.Top, 1, -SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._notesHolder, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._notesContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._notesHolder, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._notesContainer, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this._notesHolder, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._notesContainer, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(this._notesHolder, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, NOTES_HEIGHT),
            });
        }

        /// <summary>
        /// Same pattern as the notes block: the title sits ROW_HEIGHT below the top and
        /// LeadingInset above the panel. The panel spans the full width, is pinned to the bottom
        /// and is exactly _channelsHeight high. The title's 22 offset matches _channelsSpacing in
        /// the container's minimum height.
        /// </summary>
        private void CreateConstraintsChannelLabels()
        {
            this._channelLabelsContainer.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this._channelLabelsTitle, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._channelLabelsContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._channelLabelsTitle, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._channelLabelsContainer, NSLayoutAttribute.Top, 1, ROW_HEIGHT),
                NSLayoutConstraint.Create(this._channelLabelsTitle, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._channelsTrackView, NSLayoutAttribute.Top, 1, -SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._channelsTrackView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._channelLabelsContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._channelsTrackView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._channelLabelsContainer, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this._channelsTrackView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._channelLabelsContainer, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(this._channelsTrackView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, this._channelsHeight),
            });
        }

        /// <summary>
        /// Seven rows. Each caption is pinned to the column's left, LABEL_WIDTH wide and
        /// TrailingInset before its field. Each field is FIELD_WIDTH wide and reaches the column's
        /// right edge. Each row starts LeadingInset below the previous field. Every field except
        /// the transmission grid is ROW_HEIGHT high; the grid sets its own height.
        /// </summary>
        private void CreateConstraintsLeftColumn()
        {
            var column = this._columnFirst;

            // The test-conditions box is pinned to the column's bottom, so the column height works
            // out to 6 × 22 + grid height + 6 × LeadingInset. The year view is left-aligned with
            // the generation box above it, and the recent-vehicles list aligns to that same edge.
            column.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this._vehicleIdLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, column, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this._vehicleIdLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._vehicleIdLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._vehicleIdContainer, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._vehicleIdLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._vehicleIdContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ROW_HEIGHT),
                NSLayoutConstraint.Create(this._vehicleIdContainer, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),
                NSLayoutConstraint.Create(this._vehicleIdContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, column, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this._vehicleIdContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, column, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create(this._makeLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._vehicleIdContainer, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._makeLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._makeLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._makesListBox, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._makeLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._makesListBox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._makeLabel, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this._makesListBox, NSLayoutAttribute.Right, NSLayoutRelation.Equal, column, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this._makesListBox, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),
                NSLayoutConstraint.Create(this._makesListBox, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ROW_HEIGHT),

                NSLayoutConstraint.Create(this._modelLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._makesListBox, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._modelLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._modelLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._modelsListBoxView, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._modelLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._modelsListBoxView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._modelLabel, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this._modelsListBoxView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, column, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this._modelsListBoxView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),
                NSLayoutConstraint.Create(this._modelsListBoxView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ROW_HEIGHT),

                NSLayoutConstraint.Create(this._generationLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._modelsListBoxView, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._generationLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._generationLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._generationContainer, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._generationLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._generationContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ROW_HEIGHT),
                NSLayoutConstraint.Create(this._generationContainer, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),
                NSLayoutConstraint.Create(this._generationContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._modelsListBoxView, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._generationContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, column, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create(this._yearLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._generationContainer, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._yearLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._yearLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._yearView, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._yearLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._yearView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ROW_HEIGHT),
                NSLayoutConstraint.Create(this._yearView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),
                NSLayoutConstraint.Create(this._yearView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._generationContainer, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._yearView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._generationContainer, NSLayoutAttribute.Left, 1, 0),

                NSLayoutConstraint.Create(this._transmissionLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._yearView, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._transmissionLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._transmissionLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._transmission, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._transmissionLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._transmission, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),
                NSLayoutConstraint.Create(this._transmission, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._yearView, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._transmission, NSLayoutAttribute.Right, NSLayoutRelation.Equal, column, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this._transmission, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._transmissionLabel, NSLayoutAttribute.Right, 1, SpacingMetrics.TrailingInset),

                NSLayoutConstraint.Create(this._testConditionsLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._transmission, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._testConditionsLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._testConditionsLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._testConditionsListBox, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._testConditionsLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._testConditionsListBox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._testConditionsLabel, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this._testConditionsListBox, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, column, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(this._testConditionsListBox, NSLayoutAttribute.Right, NSLayoutRelation.Equal, column, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this._testConditionsListBox, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),
                NSLayoutConstraint.Create(this._testConditionsListBox, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ROW_HEIGHT),
            });
        }

        /// <summary>
        /// Nine rows follow the same caption-then-field pattern as column one. The two fuel grids
        /// set their own heights, and every other field is ROW_HEIGHT high.
        /// </summary>
        private void CreateConstraintsRightColumn()
        {
            var column = this._columnSecond;

            // The ECU model box is pinned to the column's bottom, so the height is 7 × 22 + both
            // grid heights + 8 × LeadingInset. Because this bottom also fixes the details
            // container's bottom, adding or removing a row here changes the height of the whole
            // view.
            column.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this._engineCodeLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, column, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this._engineCodeLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._engineCodeContainer, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._engineCodeLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._engineCodeLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._engineCodeContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ROW_HEIGHT),
                NSLayoutConstraint.Create(this._engineCodeContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, column, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this._engineCodeContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, column, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this._engineCodeContainer, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),

                NSLayoutConstraint.Create(this._primaryFuelLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._engineCodeContainer, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._primaryFuelLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._primaryFuel, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._primaryFuelLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._primaryFuelLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._primaryFuel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._engineCodeContainer, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._primaryFuel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),
                NSLayoutConstraint.Create(this._primaryFuel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, column, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create(this._secondaryFuelLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._primaryFuel, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._secondaryFuelLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._secondaryFuel, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._secondaryFuelLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._secondaryFuelLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._secondaryFuel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._primaryFuel, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._secondaryFuel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),
                NSLayoutConstraint.Create(this._secondaryFuel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, column, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create(this._cylindersLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._secondaryFuel, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._cylindersLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._cylindersListBox, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._cylindersLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._cylindersLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._cylindersListBox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._cylindersLabel, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this._cylindersListBox, NSLayoutAttribute.Right, NSLayoutRelation.Equal, column, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this._cylindersListBox, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),
                NSLayoutConstraint.Create(this._cylindersListBox, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ROW_HEIGHT),

                NSLayoutConstraint.Create(this._configurationLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._cylindersListBox, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._configurationLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._configurationListBox, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._configurationLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._configurationLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._configurationListBox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._configurationLabel, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this._configurationListBox, NSLayoutAttribute.Right, NSLayoutRelation.Equal, column, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this._configurationListBox, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),
                NSLayoutConstraint.Create(this._configurationListBox, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ROW_HEIGHT),

                NSLayoutConstraint.Create(this._engineCapacityMetricLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._configurationListBox, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._engineCapacityMetricLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._litresView, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._engineCapacityMetricLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._engineCapacityMetricLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._litresView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ROW_HEIGHT),
                NSLayoutConstraint.Create(this._litresView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),
                NSLayoutConstraint.Create(this._litresView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._configurationListBox, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._litresView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._configurationListBox, NSLayoutAttribute.Left, 1, 0),

                NSLayoutConstraint.Create(this._engineCapacityImperialLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._litresView, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._engineCapacityImperialLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._cubicInchesView, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._engineCapacityImperialLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._engineCapacityImperialLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._cubicInchesView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ROW_HEIGHT),
                NSLayoutConstraint.Create(this._cubicInchesView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),
                NSLayoutConstraint.Create(this._cubicInchesView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._litresView, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._cubicInchesView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._litresView, NSLayoutAttribute.Left, 1, 0),

                NSLayoutConstraint.Create(this._ecuMakeLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._cubicInchesView, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._ecuMakeLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._ecuMakeListBox, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._ecuMakeLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._ecuMakeLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._ecuMakeListBox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._ecuMakeLabel, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this._ecuMakeListBox, NSLayoutAttribute.Right, NSLayoutRelation.Equal, column, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this._ecuMakeListBox, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),
                NSLayoutConstraint.Create(this._ecuMakeListBox, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ROW_HEIGHT),

                NSLayoutConstraint.Create(this._ecuModelLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._ecuMakeListBox, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._ecuModelLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._ecuModelContainer, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this._ecuModelLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, column, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this._ecuModelLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LABEL_WIDTH),
                NSLayoutConstraint.Create(this._ecuModelContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ROW_HEIGHT),
                NSLayoutConstraint.Create(this._ecuModelContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._ecuMakeListBox, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this._ecuModelContainer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, column, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(this._ecuModelContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, column, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this._ecuModelContainer, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, FIELD_WIDTH),
            });
        }

        /// <summary>
        /// When disposing is true, the composite releases every control and subscription added
        /// during construction before the base class runs. On the finalizer path only the base
        /// runs, so other managed objects are left alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
