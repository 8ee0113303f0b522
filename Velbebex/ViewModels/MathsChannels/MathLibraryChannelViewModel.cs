using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MathsChannels
{
    /// <summary>
    /// A maths channel's row in the library panel: in the library, or in the loaded section with
    /// a button that saves it to the library. Its check box shows the channel or hides it.
    /// </summary>
    public class MathLibraryChannelViewModel : ViewModelBase
    {
        private readonly MathChannelCollectionsViewModel owner;
        private readonly IDisposable changes;
        private bool selected;

        public MathLibraryChannelViewModel(MathsChannelOptionsViewModel channel, bool inLoadedSection, MathChannelCollectionsViewModel owner)
        {
            Channel = channel;
            InLoadedSection = inLoadedSection;
            this.owner = owner;
            SelectMathMathChannelCommand = new ActionCommand(() => owner.Select(this));
            EditCommand = new ActionCommand(() => owner.Edit(this));
            SaveToLibraryCommand = new ActionCommand(() => owner.SaveToLibrary(this));
            changes = channel.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(MathsChannelOptionsViewModel.Name))
                    RaisePropertyChanged(nameof(Name));
            });
        }

        public MathsChannelOptionsViewModel Channel { get; }

        public bool InLoadedSection { get; }

        public string Name => Channel.Name;

        /// <summary>
        /// Whether the channel is shown in the properties sheet.
        /// </summary>
        public bool Active
        {
            get => owner.IsActive(Channel);
            set
            {
                if (value == Active)
                    return;
                owner.SetActive(Channel, value);
                RaisePropertyChanged();
            }
        }

        public bool Selected
        {
            get => selected;
            set => SetProperty(ref selected, value);
        }

        public ICommand SelectMathMathChannelCommand { get; }

        public ICommand EditCommand { get; }

        public ICommand SaveToLibraryCommand { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                changes.Dispose();
            base.Dispose(disposing);
        }
    }
}
