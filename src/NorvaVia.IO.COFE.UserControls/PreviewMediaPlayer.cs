/*
 * A WPF control that previews a file through a view model it creates for itself. The constructor
 * makes that model both the DataContext and RootModel, builds the commands around this control and
 * the model, and binds PlayerMode one way from the model. Setting Source pushes the control's
 * current size and then the new file into the model. Play/pause goes to the templated player part,
 * which is found once the template is applied.
 */
using NorvaVia.IO.COFE.UserControls.ViewModel;
using NorvaVia.UserControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace NorvaVia.IO.COFE.UserControls
{
    public class PreviewMediaPlayer : Control
    {

        public static readonly DependencyProperty RootModelProperty =
          DependencyProperty.Register("RootModel", typeof(PreviewMediaPlayerViewModel), typeof(PreviewMediaPlayer), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty CommandsProperty =
            DependencyProperty.Register("Commands", typeof(PreviewMediaPlayerCommands), typeof(PreviewMediaPlayer), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty PlayerModeProperty =
            DependencyProperty.Register("PlayerMode", typeof(PlayerMode), typeof(PreviewMediaPlayer));

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(IFileInfoExA), typeof(PreviewMediaPlayer),
            new PropertyMetadata(new PropertyChangedCallback(OnSourceChanged)));

        /// <summary>
        /// Shares BasicMediaPlayer's property through AddOwner, so this control uses the same
        /// property identifier and its metadata.
        /// </summary>
        public static readonly DependencyProperty ShowNullMessageProperty =
            BasicMediaPlayer.ShowNullMessageProperty.AddOwner(typeof(PreviewMediaPlayer));

        static PreviewMediaPlayer()
        {
            // Makes the control look up its default style keyed by its own type, so the theme
            // template that holds PART_Player is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PreviewMediaPlayer), new FrameworkPropertyMetadata(typeof(PreviewMediaPlayer)));
        }

        private BasicMediaPlayer _player;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template has no PART_Player, FindName returns null and _player stays null; an
            // element of another type makes the cast throw.
            _player = (BasicMediaPlayer)this.Template.FindName("PART_Player", this);
        }
        

        public PreviewMediaPlayer() : base()
        {
            // RootModel has to be set first, because the Commands constructor and the binding
            // below both read it.
            this.DataContext = RootModel = new PreviewMediaPlayerViewModel();
            Commands = new PreviewMediaPlayerCommands(this, RootModel);
            // The model drives PlayerMode; a local SetValue on PlayerMode would replace this
            // binding.
            SetBindingToRootModel(PlayerModeProperty, BindingMode.OneWay, "PlayerMode");
        }


        private void SetBindingToRootModel(DependencyProperty property, BindingMode mode, string RootModelPropertyName)
        {
            SetBinding(property, new Binding(RootModelPropertyName) { Source = RootModel, Mode = mode });
        }

        public static void OnSourceChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var player = (PreviewMediaPlayer)sender;

            // Before the first layout pass ActualWidth and ActualHeight are 0, so a Source set
            // that early passes a zero size to the model.
            player.RootModel.Width = player.ActualWidth;
            player.RootModel.Height = player.ActualHeight;

            // Width and Height are set before Source, so the model already has the size when it
            // receives the file.
            player.RootModel.Source = args.NewValue as IFileInfoExA;
        }


        public void TogglePlayPause()
        {
            // Does nothing until OnApplyTemplate has found the player part.
            if (_player != null) _player.TogglePlayPause();
        }

        public PreviewMediaPlayerViewModel RootModel
        {
            get
            {
                return (PreviewMediaPlayerViewModel)GetValue(RootModelProperty);
            }
            set
            {
                SetValue(RootModelProperty, value);
            }
        }

        public PreviewMediaPlayerCommands Commands
        {
            get
            {
                return (PreviewMediaPlayerCommands)GetValue(CommandsProperty);
            }
            set
            {
                SetValue(CommandsProperty, value);
            }
        }

        public PlayerMode PlayerMode
        {
            get
            {
                return (PlayerMode)GetValue(PlayerModeProperty);
            }
            set
            {
                SetValue(PlayerModeProperty, value);
            }
        }

        public IFileInfoExA Source
        {
            get
            {
                return (IFileInfoExA)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }

        public bool ShowNullMessage
        {
            get { return (bool)GetValue(ShowNullMessageProperty); }
            set { SetValue(ShowNullMessageProperty, value); }
        }
    }


}
