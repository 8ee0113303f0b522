/*
 * Groups the display page's child view models, which all edit the same decoder, and copies the
 * name option's validity into the page's own IsValid. Validity is copied once when the page is
 * built, then again on each property change the name view model raises. Dispose releases that
 * subscription and every child.
 */
using Velbebex.GarraRio.SerialDecoding;
using System;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    /// <summary>
    /// The display page: the decoder's name, its packet formats in the graph and the table, the
    /// table's contents and the time rulers; it is complete while the name is valid.
    /// </summary>
    public class SerialDecodingDisplayViewModel : ValidatingTabViewModelBase
    {
        private readonly IDisposable nameChanges;

        public SerialDecodingDisplayViewModel(SerialDecoder decoder, SerialDecodingEngine engine)
            : base("SerialDecoding.Display", "IconsImages.SerialDecoding_Display")
        {
            SerialDecodingNameOptionViewModel = new SerialDecodingNameOptionViewModel(decoder, engine);
            GraphDisplayFormatViewModel = new GraphPacketDisplayFormatViewModel(decoder);
            TableDisplayFormatViewModel = new TablePacketDisplayFormatViewModel(decoder);
            TableContentsViewModel = new SerialDecodingTableContentsViewModel(decoder);
            // The time rulers list the engine's views, so they need the engine as well as the
            // decoder.
            TimeRulers = new SerialDecodingTimeRulersViewModel(decoder, engine);
            // Sets the first validity, because the subscription fires only on later changes.
            IsValid = SerialDecodingNameOptionViewModel.IsValid;
            // Any property change of the name view model, not only IsValid, triggers a recheck.
            nameChanges = SerialDecodingNameOptionViewModel.WhenPropertyChanged.Subscribe(_ => IsValid = SerialDecodingNameOptionViewModel.IsValid);
        }

        public SerialDecodingNameOptionViewModel SerialDecodingNameOptionViewModel { get; }

        public PacketDisplayFormatViewModelBase GraphDisplayFormatViewModel { get; }

        public PacketDisplayFormatViewModelBase TableDisplayFormatViewModel { get; }

        public SerialDecodingTableContentsViewModel TableContentsViewModel { get; }

        public SerialDecodingTimeRulersViewModel TimeRulers { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The subscription is released before the name view model it watches is disposed.
                nameChanges.Dispose();
                SerialDecodingNameOptionViewModel.Dispose();
                GraphDisplayFormatViewModel.Dispose();
                TableDisplayFormatViewModel.Dispose();
                TableContentsViewModel.Dispose();
                TimeRulers.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
