namespace Velbebex.Interfaces.UI
{
    /// <summary>
    /// A platform's folder dialog.
    /// </summary>
    public interface IFolderDialog
    {
        string FolderName { get; set; }

        DialogResults ShowDialog();

        DialogResults ShowDialog(object owner);
    }
}
