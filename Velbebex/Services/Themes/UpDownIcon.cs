namespace Velbebex.Services.Themes
{
    public abstract class UpDownIcon<T> : ThemedIcon<T>
    {
        protected UpDownIcon(string resourceId)
            : base(resourceId)
        {
        }
    }
}
