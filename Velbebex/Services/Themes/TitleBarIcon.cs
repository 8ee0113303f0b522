namespace Velbebex.Services.Themes
{
    public abstract class TitleBarIcon<T> : ThemedIcon<T>
    {
        protected TitleBarIcon(string resourceId)
            : base(resourceId)
        {
        }
    }
}
