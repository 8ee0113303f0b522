/*
 * Keeps a vehicle's details as bindable properties and child list view models, and lets them be
 * saved and brought back as recent vehicles. Remember copies the current values into a fixed-order
 * string array. It keeps that array under a name built from make, model and year, and adds the
 * name to the recent-vehicles list. Choosing that name in the list later calls Restore, which
 * writes the array back in the same order. Clear empties the details and the recent selection.
 * Engine capacity lives in one shared object that both the litres and cubic-inch view models are
 * given.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.VehicleDetails.Properties;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// The details of the vehicle under test: its identity, engine and fuel, the conditions of the
    /// test, notes and the channels' labels. Choosing a recent vehicle fills its details in again.
    /// </summary>
    public class VehicleDetailsPropertiesViewModel : ViewModelBase
    {
        /// <summary>
        /// Recent vehicles by display name. Each array holds the 15 values Snapshot writes, and a
        /// later Remember with the same name replaces the earlier array.
        /// </summary>
        private readonly Dictionary<string, string[]> _recent = new Dictionary<string, string[]>();
        /// <summary>
        /// One capacity instance is handed to both the litres and cubic-inch view models, so
        /// Restore and Clear set the capacity once through it.
        /// </summary>
        private readonly VehicleDetailsCapacity _capacity = new VehicleDetailsCapacity();
        private string _vehicleId, _generation, _engineCode, _ecuModel, _notes;
        private string _selectedTransmission, _primaryFuelType, _secondaryFuelType;

        /// <summary>
        /// requireValidation may be null when no detail must be given.
        /// </summary>
        public VehicleDetailsPropertiesViewModel(ISynchronizedCollection<ChannelLabelInformationViewModel> channels, bool channelLabelsAndNotesVisible, IList<string> requireValidation)
        {
            ChannelsCollection = channels;
            ChannelLabelsAndNotesVisible = channelLabelsAndNotesVisible;
            RequireValidation = requireValidation;
            YearViewModel = new VehicleDetailsYearViewModel();
            LitresViewModel = new VehicleDetailsCapacityLitresViewModel(_capacity);
            CubicInchesViewModel = new VehicleDetailsCapacityCubicInchesViewModel(_capacity);
            ClearSelection = new ActionCommand(Clear);
            // Whenever the recent-vehicle selection changes, the selected item's name is restored.
            // A cleared selection gives a null name, which Restore ignores. The subscription is
            // passed to ShouldDispose.
            ShouldDispose(RecentVehicleListBoxVm.AttachMethodUp(() => RecentVehicleListBoxVm.SelectedItem, item => Restore(item?.Name)));
        }

        /// <summary>
        /// The keys of the details that must be given (Make, Model, Year, PrimaryFuelType,
        /// EngineCapacity), or null when none must.
        /// </summary>
        public IList<string> RequireValidation { get; }

        public bool ChannelLabelsAndNotesVisible { get; }

        public ISynchronizedCollection<ChannelLabelInformationViewModel> ChannelsCollection { get; }

        public string VehicleId { get => _vehicleId; set => SetProperty(ref _vehicleId, value); }

        public string Generation { get => _generation; set => SetProperty(ref _generation, value); }

        public string EngineCode { get => _engineCode; set => SetProperty(ref _engineCode, value); }

        public string EcuModel { get => _ecuModel; set => SetProperty(ref _ecuModel, value); }

        public string Notes { get => _notes; set => SetProperty(ref _notes, value); }

        /// <summary>
        /// The choices are the names of the TransmissionType members, and SelectedTransmission
        /// holds one of these strings rather than an enum value.
        /// </summary>
        public ObservableCollection<string> Transmission { get; } = new ObservableCollection<string>(Enum.GetNames(typeof(TransmissionType)));

        public string SelectedTransmission { get => _selectedTransmission; set => SetProperty(ref _selectedTransmission, value); }

        /// <summary>
        /// As with Transmission, the fuel types are the FuelType member names, and both fuel
        /// selections hold those strings.
        /// </summary>
        public ObservableCollection<string> FuelTypes { get; } = new ObservableCollection<string>(Enum.GetNames(typeof(FuelType)));

        public string PrimaryFuelType { get => _primaryFuelType; set => SetProperty(ref _primaryFuelType, value); }

        public string SecondaryFuelType { get => _secondaryFuelType; set => SetProperty(ref _secondaryFuelType, value); }

        public VehicleDetailsYearViewModel YearViewModel { get; }

        public VehicleDetailsCapacityLitresViewModel LitresViewModel { get; }

        public VehicleDetailsCapacityCubicInchesViewModel CubicInchesViewModel { get; }

        public RecentVehicleAutoCompleteListBoxViewModel RecentVehicleListBoxVm { get; } = new RecentVehicleAutoCompleteListBoxViewModel();

        public ConfigurationAutoCompleteListBoxViewModel ConfigurationVm { get; } = new ConfigurationAutoCompleteListBoxViewModel();

        public CylindersAutoCompleteListBoxViewModel CylindersVm { get; } = new CylindersAutoCompleteListBoxViewModel();

        public EcuMakeAutoCompleteListBoxViewModel EcuMakeVm { get; } = new EcuMakeAutoCompleteListBoxViewModel();

        public MakesAutoCompleteListBoxViewModel MakesListVm { get; } = new MakesAutoCompleteListBoxViewModel();

        public ModelsAutoCompleteListBoxViewModel ModelsListVm { get; } = new ModelsAutoCompleteListBoxViewModel();

        public TestConditionsAutoCompleteListBoxViewModel TestConditionVm { get; } = new TestConditionsAutoCompleteListBoxViewModel();

        public ICommand ClearSelection { get; }

        /// <summary>
        /// Keeps these details among the recent vehicles, named by make, model and year.
        /// </summary>
        public void Remember()
        {
            var details = Snapshot();
            // Empty parts are left out, so make "Ford", an empty model and year 2012 give the name
            // "Ford 2012".
            var name = string.Join(" ", new[] { MakesListVm.Selected, ModelsListVm.Selected, YearViewModel.Year.Value.ToString() }.Where(s => !string.IsNullOrEmpty(s)));
            // The snapshot is stored before the name is added to the list, so a selection that
            // follows the Add can already find it.
            _recent[name] = details;
            RecentVehicleListBoxVm.Add(name);
        }

        /// <summary>
        /// Each value's position is its key: Restore reads index 0 as VehicleId up to index 14 as
        /// litres, so any change here must be mirrored there. Litres are written with the invariant
        /// culture, matching the parse in Restore.
        /// </summary>
        private string[] Snapshot() => new[]
        {
            VehicleId, Generation, EngineCode, EcuModel, SelectedTransmission, PrimaryFuelType, SecondaryFuelType,
            MakesListVm.Selected, ModelsListVm.Selected, EcuMakeVm.Selected, ConfigurationVm.Selected, CylindersVm.Selected, TestConditionVm.Selected,
            YearViewModel.Year.Value.ToString(), _capacity.Litres.ToString(System.Globalization.CultureInfo.InvariantCulture),
        };

        private void Restore(string name)
        {
            // A null or unknown name leaves every detail as it is.
            if (name == null || !_recent.TryGetValue(name, out var d))
                return;
            VehicleId = d[0]; Generation = d[1]; EngineCode = d[2]; EcuModel = d[3];
            SelectedTransmission = d[4]; PrimaryFuelType = d[5]; SecondaryFuelType = d[6];
            MakesListVm.Selected = d[7]; ModelsListVm.Selected = d[8]; EcuMakeVm.Selected = d[9];
            ConfigurationVm.Selected = d[10]; CylindersVm.Selected = d[11]; TestConditionVm.Selected = d[12];
            // The year is stored as text and parsed back as a number with no unit.
            YearViewModel.Year = new Common.Types.Engineering.EngineeringNumber(double.Parse(d[13]), Common.Types.Engineering.EngineeringUnit.Empty);
            _capacity.Litres = double.Parse(d[14], System.Globalization.CultureInfo.InvariantCulture);
        }

        private void Clear()
        {
            VehicleId = Generation = EngineCode = EcuModel = null;
            SelectedTransmission = PrimaryFuelType = SecondaryFuelType = null;
            // Setting the recent list's selection to null here also fires the constructor's
            // subscription, which finds no name and restores nothing.
            foreach (var list in new VehicleDetailsListViewModel[] { MakesListVm, ModelsListVm, EcuMakeVm, ConfigurationVm, CylindersVm, TestConditionVm, RecentVehicleListBoxVm })
                list.SelectedItem = null;
            _capacity.Litres = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // _capacity is disposed together with the two capacity view models that were given
                // it.
                foreach (var vm in new ViewModelBase[] { YearViewModel, LitresViewModel, CubicInchesViewModel, RecentVehicleListBoxVm, ConfigurationVm, CylindersVm, EcuMakeVm, MakesListVm, ModelsListVm, TestConditionVm, _capacity })
                    vm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
