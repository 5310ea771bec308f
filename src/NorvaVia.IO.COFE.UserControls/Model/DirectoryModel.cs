namespace NorvaVia.IO.COFE.UserControls.Model
{
    /// <summary>
    /// Contains information about a folder; a redirected folder (a link) is also Redirect.
    /// </summary>
    public class DirectoryModel : ExAModel
    {
        public DirectoryModel(IDirectoryInfoExA dir) : base(dir)
        {
            this.EntryType = EntryType.Directory;
            if (dir is WrapFileSystemInfoExA)
                this.EntryType |= EntryType.Redirect;
        }
    }
}
