using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.DigitalChannels.Tabs
{
    /// <summary>
    /// The display tab of a digital group; its view binds nothing.
    /// </summary>
    public class DigitalGroupDisplayTabViewModel : ViewModelBase
    {
    }
}
