/*
 * Plays a Uri in the MediaElement found in the control's template, starting it when the template
 * is applied and again after each Source change. OnSourceChanged defers the start through the
 * dispatcher. play resets the recorded state and toggles once. TogglePlayPause alternates Play and
 * Pause, and the only record of which one ran last is _playing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NorvaVia.UserControls
{
    /// <summary>
    /// Plays Source (video or audio) in the MediaElement of its template (PART_Media); the template
    /// shows a message for MediaTypeInfo.NotSupported and, if ShowNullMessage, for no source.
    /// </summary>
    public class BasicMediaPlayer : Control
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(BasicMediaPlayer),
            new PropertyMetadata(null, new PropertyChangedCallback(OnSourceChanged)));

        /// <summary>
        /// Defaults to true; PreviewMediaPlayer shares this property through AddOwner.
        /// </summary>
        public static readonly DependencyProperty ShowNullMessageProperty =
            DependencyProperty.Register("ShowNullMessage", typeof(bool), typeof(BasicMediaPlayer), new FrameworkPropertyMetadata(true));

        static BasicMediaPlayer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BasicMediaPlayer), new FrameworkPropertyMetadata(typeof(BasicMediaPlayer)));
        }

        private MediaElement _media;
        /// <summary>
        /// Changed only by play and TogglePlayPause, never by media events.
        /// </summary>
        private bool _playing;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as-cast gives null when PART_Media is missing or of another type, so play and
            // TogglePlayPause then do nothing.
            _media = this.Template.FindName("PART_Media", this) as MediaElement;
            play();
        }

        public static void OnSourceChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // Played after the template's MediaElement has taken the new source.
            BasicMediaPlayer player = (BasicMediaPlayer)sender;
            player.Dispatcher.BeginInvoke(new Action(player.play));
        }

        // A new playable source starts playing.
        private void play()
        {
            // Cleared first so the following toggle calls Play; an unplayable source leaves it
            // false, so a later TogglePlayPause also starts with Play.
            _playing = false;
            if (_media != null && Source != null && Source != MediaTypeInfo.NotSupported)
                TogglePlayPause();
        }

        public void TogglePlayPause()
        {
            if (_media == null) return;
            if (_playing) _media.Pause(); else _media.Play();
            // Example: false runs Play and becomes true; the next call runs Pause and returns to
            // false.
            _playing = !_playing;
        }

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public bool ShowNullMessage
        {
            get { return (bool)GetValue(ShowNullMessageProperty); }
            set { SetValue(ShowNullMessageProperty, value); }
        }
    }
}
