using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Dialogs.GuidedFlow
{
    /// <summary>
    /// A step of a guided flow: its tab's label and icon keys, and whether what it holds is valid,
    /// which the flow needs before it moves on.
    /// </summary>
    public abstract class ValidatingTabViewModelBase : TabHasScrollbarViewModelBase
    {
        private bool isValid = true;

        protected ValidatingTabViewModelBase(string tabLabelResourceId, string tabIconResourceId)
        {
            TabLabelResourceId = tabLabelResourceId;
            TabIconResourceId = tabIconResourceId;
        }

        public string TabLabelResourceId { get; }

        public string TabIconResourceId { get; }

        public bool IsValid
        {
            get => isValid;
            protected set => SetProperty(ref isValid, value);
        }
    }
}
