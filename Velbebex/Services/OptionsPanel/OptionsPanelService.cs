using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.Services.OptionsPanel
{
    /// <summary>
    /// Closes the options panel it is given.
    /// </summary>
    public class OptionsPanelService : IOptionsPanelService
    {
        private readonly OptionsPanelViewModel panel;

        public OptionsPanelService(OptionsPanelViewModel panel)
        {
            this.panel = panel;
        }

        public void Close()
        {
            panel.Close.Execute(null);
        }
    }
}
