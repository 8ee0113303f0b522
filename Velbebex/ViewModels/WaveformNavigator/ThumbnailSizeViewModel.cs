/*
 * Offers the ThumbnailSize enum's names as string choices and keeps the selected one, which starts
 * as Medium. Size exposes the same choice as the enum value.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.Common.Types.WaveformNavigator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>
    /// The navigator's thumbnail size, picked from <see cref="ThumbnailSize"/>.
    /// </summary>
    public class ThumbnailSizeViewModel : ViewModelBase
    {
        private ThumbnailSize size = ThumbnailSize.Medium;

        public ObservableCollection<string> AvailableChoices { get; } = new ObservableCollection<string>(Enum.GetNames(typeof(ThumbnailSize)));

        public string CurrentSize
        {
            get => size.ToString();
            set
            {
                // Strings that don't parse as a ThumbnailSize are ignored. Size is raised only
                // when the parsed value differs from the current one.
                if (Enum.TryParse(value, out ThumbnailSize parsed) && SetProperty(ref size, parsed))
                    RaisePropertyChanged(nameof(Size));
            }
        }

        public ThumbnailSize Size => size;
    }
}
