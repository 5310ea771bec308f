namespace NorvaVia.UserControls
{
    /// <summary>
    /// What PreviewMediaPlayer shows: nothing (or a message), a still preview, or the player.
    /// </summary>
    public enum PlayerMode { pmNone, pmPreview, pmPlay }
}
