/*
 * Creates the player's play/pause command, bound to MediaCommands.TogglePlayPause, and registers
 * it on the player. Whether it can run is read from the view model's PlayerMode on each query, so
 * it is enabled only in pmPlay.
 */
using System.Windows.Input;
using NorvaVia.IO.COFE.UserControls.ViewModel;
using NorvaVia.UserControls;

namespace NorvaVia.IO.COFE.UserControls
{
    /// <summary>
    /// The media player's command: play/pause, offered while a video or audio file is loaded.
    /// </summary>
    public class PreviewMediaPlayerCommands
    {
        public PreviewMediaPlayerCommands(PreviewMediaPlayer player, PreviewMediaPlayerViewModel rootModel)
        {
            // Both delegates capture player and rootModel, so the command follows the view model's
            // current mode rather than a copy.
            TogglePlayPauseCommand = new SimpleRoutedCommand(MediaCommands.TogglePlayPause)
            {
                CanExecuteDelegate = delegate(object x) { return rootModel.PlayerMode == PlayerMode.pmPlay; },
                ExecuteDelegate = delegate(object x) { player.TogglePlayPause(); }
            };
            SimpleRoutedCommand.Register(player, TogglePlayPauseCommand);
        }

        public SimpleRoutedCommand TogglePlayPauseCommand { get; set; }
    }
}
