/*
 * Checks the AppKit bindings from Velbebex.MVVM.Cocoa against small view models, commands and
 * resources defined here. These cover a text field, a button with a command, a localised button, a
 * localised combo box and a menu built from menu item view models. The constructor puts this
 * class's Localizer into VelbebexIoC.Default, and the bindings under test are expected to find it
 * there. Dispose puts back the culture the localizer started with and removes the registrations
 * the tests made. Being in the "Host" xUnit collection keeps these tests from running alongside
 * other classes that change the same default container.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Windows.Input;
using AppKit;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Menus;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Xunit;

namespace Velbebex.Tests
{
    [Collection("Host")]
    public class MvvmCocoaTests : IDisposable
    {
        /// <summary>
        /// The culture the tests switch to, so that FrenchOnlyResources starts returning texts.
        /// </summary>
        private static readonly CultureInfo French = new CultureInfo("fr");

        /// <summary>
        /// A fresh localizer for each test instance, since xUnit builds a new instance for every
        /// test.
        /// </summary>
        private readonly Localizer _localizer = new Localizer(new FrenchOnlyResources());
        private readonly CultureInfo _culture;

        public MvvmCocoaTests()
        {
            // Saved so Dispose can undo the switch to French that two of the tests make.
            _culture = _localizer.Culture;
            // The factory hands back this instance, so anything that resolves Localizer from the
            // default container during the test sees the same culture changes the test makes.
            VelbebexIoC.Default.Register<Localizer>().Factory(type => _localizer);
        }

        public void Dispose()
        {
            _localizer.Culture = _culture;
            VelbebexIoC.Default.UnRegister<Localizer>();
            // The locator is registered only by the menu test, and removing it here keeps it from
            // reaching later tests.
            VelbebexIoC.Default.UnRegister<IViewLocator>();
        }

        /// <summary>Resources holding a text only for French: "fr:" and the key.</summary>
        private sealed class FrenchOnlyResources : ResourceManager
        {
            public override object GetObject(string name, CultureInfo culture)
            {
                // For any other culture this returns null. The tests then expect the key itself to
                // be shown, as in the first assertion of the localised button test.
                return culture.TwoLetterISOLanguageName == "fr" ? "fr:" + name : null;
            }
        }

        /// <summary>
        /// Its properties go through SetProperty, and the bindings in these tests are expected to
        /// follow changes made that way.
        /// </summary>
        private sealed class SampleViewModel : ViewModelBase
        {
            private string _name;
            private string _selected;
            private IList<string> _choices;

            public string Name { get => _name; set => SetProperty(ref _name, value); }

            public string Selected { get => _selected; set => SetProperty(ref _selected, value); }

            public IList<string> Choices { get => _choices; set => SetProperty(ref _choices, value); }
        }

        /// <summary>
        /// Starts unable to execute because _canExecute defaults to false. It counts executions so
        /// the tests can check whether a click reached it.
        /// </summary>
        private sealed class SampleCommand : ICommand
        {
            private bool _canExecute;

            public int Executed { get; private set; }

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter) => _canExecute;

            /// <summary>
            /// Counts even when CanExecute is false, so an Executed count of 0 after a click shows
            /// the control itself declined to call it.
            /// </summary>
            public void Execute(object parameter) => Executed++;

            public void Allow(bool canExecute)
            {
                _canExecute = canExecute;
                // Raising the event lets a bound control ask CanExecute again; the button test
                // expects Enabled to flip after this.
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [Fact]
        public void TextFieldBoundBothWays()
        {
            var viewModel = new SampleViewModel();
            var field = new NSTextField();
            // Disposing the returned object ends the binding. After the using block, a view model
            // change no longer reaches the field, so it still shows "typed".
            using (field.AttachProperty(viewModel, () => viewModel.Name))
            {
                viewModel.Name = "from the view model";
                Assert.Equal("from the view model", field.StringValue);

                field.HostType("typed");
                Assert.Equal("typed", viewModel.Name);
            }
            viewModel.Name = "after dispose";
            Assert.Equal("typed", field.StringValue);
        }

        [Fact]
        public void CommandEnablesTheButtonAndRunsOnClick()
        {
            var command = new SampleCommand();
            var button = new NSButton();
            using (button.AttachObserver(command))
            {
                Assert.False(button.Enabled);
                button.PerformClick(null);
                Assert.Equal(0, command.Executed);

                command.Allow(true);
                Assert.True(button.Enabled);
                button.PerformClick(null);
                Assert.Equal(1, command.Executed);
            }
        }

        [Fact]
        public void LocalisedButtonShowsTheKeyThenFollowsTheCulture()
        {
            var button = new NSButton();
            using (button.Localize("Toolbars.About.Label"))
            {
                Assert.Equal("Toolbars.About.Label", button.Title);

                _localizer.Culture = French;
                Assert.Equal("fr:Toolbars.About.Label", button.Title);
            }
        }

        [Fact]
        public void ComboBoxListsLocalisedChoicesAndSelectsBothWays()
        {
            var viewModel = new SampleViewModel { Selected = "b" };
            var comboBox = new NSComboBox();
            // The choices a, b and c become Choice.a, Choice.b and Choice.c, and inverse
            // alphabetical order lists them as c, b, a. That is why selecting "c" gives index 0.
            // Selected is set to "b" before any choices exist, and the box is expected to show
            // Choice.b once the choices arrive.
            using (comboBox.LocalizeSelection(viewModel, () => viewModel.Selected, () => viewModel.Choices, "Choice.{0}", SortMode.InverseAlphabetical))
            {
                viewModel.Choices = new[] { "a", "b", "c" };
                Assert.Equal(3, (int)comboBox.Count);
                Assert.Equal("Choice.b", comboBox.StringValue);

                viewModel.Selected = "c";
                Assert.Equal(0, (int)comboBox.SelectedIndex);

                // Typing a displayed text is expected to map back to the bare choice it was made
                // from.
                comboBox.HostType("Choice.a");
                Assert.Equal("a", viewModel.Selected);

                _localizer.Culture = French;
                Assert.Equal("fr:Choice.a", comboBox.StringValue);
            }
        }

        [Fact]
        public void MenuItemViewMakesItsSubmenuAndRunsTheItemsCommand()
        {
            // Registers a locator in the default container and maps MenuItemViewModel to
            // MenuItemView in it before the menu view is built; Dispose removes the locator.
            VelbebexIoC.Default.Register<IViewLocator, ViewLocator>();
            VelbebexIoC.Default.Resolve<IViewLocator>().Register<MenuItemViewModel, MenuItemView>();
            var command = new SampleCommand();
            // Enabled first, so activating the item can reach Execute.
            command.Allow(true);
            // The test expects the "AltQ" shortcut text to become key equivalent "Q" with the
            // Alternate modifier mask.
            var quit = new MenuItemViewModel("Quit", "Toolbars.QuitLabel", command, "AltQ");

            // The outer item has no command and no shortcut, and its only child is the Quit item,
            // so its submenu should hold exactly one item.
            var menu = new MenuItemView(new MenuItemViewModel("App", "Toolbars.App", null, null, quit));
            var item = Assert.Single(menu.Submenu.Items);
            item.PerformActivate();

            Assert.Equal("Toolbars.QuitLabel", item.Title);
            Assert.Equal("Q", item.KeyEquivalent);
            Assert.Equal(NSEventModifierMask.AlternateKeyMask, item.KeyEquivalentModifierMask);
            Assert.Equal(1, command.Executed);
        }
    }
}
