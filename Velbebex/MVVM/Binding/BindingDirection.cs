namespace Velbebex.MVVM.Binding
{
    public enum BindingDirection
    {
        /// <summary>View-model changes reach the view, view changes reach the view model.</summary>
        TwoWay,
        /// <summary>View-model changes reach the view only.</summary>
        OneWay,
        /// <summary>View changes reach the view model only.</summary>
        OneWayToSource
    }
}
