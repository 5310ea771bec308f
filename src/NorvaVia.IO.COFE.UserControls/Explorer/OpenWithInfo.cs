namespace NorvaVia.UserControls
{
    /// <summary>
    /// One "Open with" entry: the text shown and the program run with the file's path.
    /// </summary>
    public class OpenWithInfo
    {
        public string Description { get; set; }
        public string OpenCommand { get; set; }
    }
}
