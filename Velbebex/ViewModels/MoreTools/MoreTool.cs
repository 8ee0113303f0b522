using System;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MoreTools
{
    /// <summary>
    /// One tool of More Tools, shared by its toolbar button, its options panel item and its tools
    /// panel tile: whether it is a favourite, and what pressing it does. A tool with no press
    /// action cannot be pressed.
    /// </summary>
    public class MoreTool : ViewModelBase
    {
        private bool isFavourite;

        public MoreTool(string name, Action press)
        {
            Name = name;
            Press = press;
        }

        public string Name { get; }

        public Action Press { get; }

        public bool IsFavourite
        {
            get => isFavourite;
            set => SetProperty(ref isFavourite, value);
        }
    }
}
