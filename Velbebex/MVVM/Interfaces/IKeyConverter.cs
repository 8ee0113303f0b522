using System.Collections.Generic;

namespace Velbebex.MVVM.Interfaces
{
    /// <summary>
    /// Turns the key descriptions of key -> command mappings into the platform's own.
    /// </summary>
    public interface IKeyConverter
    {
        Dictionary<string, string> ConvertToPlatformSpecific(Dictionary<string, string> bindingList);
    }
}
