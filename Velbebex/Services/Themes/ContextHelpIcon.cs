namespace Velbebex.Services.Themes
{
    public abstract class ContextHelpIcon<T> : ThemedIcon<T>
    {
        protected ContextHelpIcon(string resourceId)
            : base(resourceId)
        {
        }
    }
}
