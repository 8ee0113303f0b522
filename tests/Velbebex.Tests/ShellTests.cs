using System.Linq;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Toolbars;
using Xunit;

namespace Velbebex.Tests
{
    [Collection("Host")]
    public class ShellTests
    {
        [Fact]
        public void MoreToolsButtonOpensPanelListingEveryTool()
        {
            var main = new MainWindowViewModel();
            var moreTools = main.ToolbarTray.Toolbars.OfType<MoreToolsToolbarViewModel>().Single();

            moreTools.ShowPanel.Execute(null);

            var panel = Assert.IsType<MoreToolsOptionsPanelViewModel>(main.OptionsPanel.CurrentOption);
            Assert.Equal(27, panel.Items.Count);
            main.OptionsPanel.Close.Execute(null);
            Assert.Null(main.OptionsPanel.CurrentOption);
        }

        [Fact]
        public void StarredToolJoinsFavouritesInToolOrder()
        {
            var main = new MainWindowViewModel();
            var panel = (MoreToolsOptionsPanelViewModel)OpenMoreTools(main);
            var favourites = main.ToolbarTray.Toolbars.OfType<FavouritesToolbarTrayViewModel>().Single().FilteredFavouritesList;

            panel.Items[5].PressFavourite.Execute(null);
            panel.Items[2].PressFavourite.Execute(null);

            Assert.Equal(new[] { panel.Items[2].Tool, panel.Items[5].Tool }, favourites.Select(f => f.Tool));
            Assert.True(panel.Items[2].IsFavourite);
            Assert.Equal(2, main.PropertiesSheet.ToolsPanelViewModel.FilteredFavouritesList.Count);

            panel.Items[2].PressFavourite.Execute(null);
            Assert.Equal(panel.Items[5].Tool, Assert.Single(favourites).Tool);
        }

        [Fact]
        public void SettingsToolOpensSettingsPanel()
        {
            var main = new MainWindowViewModel();
            var panel = (MoreToolsOptionsPanelViewModel)OpenMoreTools(main);

            panel.Items.Single(i => i.Tool.Name == "Settings").PressButton.Execute(null);

            Assert.IsType<SettingsOptionPanelViewModel>(main.OptionsPanel.CurrentOption);
        }

        [Fact]
        public void ShutDownDisposesMainWindowViewModelOnce()
        {
            Velbebex.ViewModels.Bootstrap.Initialise();
            var main = new MainWindowViewModel();

            Velbebex.ViewModels.Bootstrap.ShutDown();
            Velbebex.ViewModels.Bootstrap.ShutDown();

            Assert.True(main.IsDisposed);
            Assert.True(main.ToolbarTray.IsDisposed);
        }

        private static object OpenMoreTools(MainWindowViewModel main)
        {
            main.ToolbarTray.Toolbars.OfType<MoreToolsToolbarViewModel>().Single().ShowPanel.Execute(null);
            return main.OptionsPanel.CurrentOption;
        }
    }
}
