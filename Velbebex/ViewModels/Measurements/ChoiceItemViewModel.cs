using System;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// One named choice; choosing it tells its owner the name.
    /// </summary>
    public class ChoiceItemViewModel : SynchronizedChoiceItemViewModelBase
    {
        private readonly Action<string> choose;

        public ChoiceItemViewModel(string name, Action<string> choose)
            : base(name)
        {
            this.choose = choose;
        }

        protected override void OnSelect()
        {
            choose(Name);
        }
    }
}
