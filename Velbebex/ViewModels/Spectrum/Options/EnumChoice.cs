using System;
using System.Collections.ObjectModel;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>
    /// A choice among the names of an enum: the chosen value and the list of names.
    /// </summary>
    public static class EnumChoice
    {
        public static ObservableCollection<string> Names<T>() where T : struct, Enum
        {
            return new ObservableCollection<string>(Enum.GetNames(typeof(T)));
        }

        /// <summary>
        /// The value a name stands for, or the current value when the name is none of them.
        /// </summary>
        public static T Parse<T>(string name, T current) where T : struct, Enum
        {
            return name != null && Enum.IsDefined(typeof(T), name) ? Enum.Parse<T>(name) : current;
        }
    }
}
