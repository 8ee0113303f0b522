namespace Velbebex.Services.Themes
{
    public abstract class OptionsPanelTabIcon<T> : ThemedIcon<T>
    {
        protected OptionsPanelTabIcon(string resourceId)
            : base(resourceId)
        {
        }
    }
}
