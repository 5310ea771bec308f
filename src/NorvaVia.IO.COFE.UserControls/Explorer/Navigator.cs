/*
 * Back, forward and up buttons over a NavigatorViewModel. Each is enabled from CanGoBack,
 * CanGoForward and CanGoUp on every view model property change and when the template is applied.
 * Once EnableJumpList has run, each such change with a current folder also adds a jump list task.
 * The task starts the entry assembly with the folder's quoted parse name.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shell;
using NorvaVia.IO.COFE.UserControls.ViewModel;

namespace NorvaVia.IO.COFE.UserControls
{
    /// <summary>
    /// Back, forward and up buttons (parts PART_Back, PART_Forward, PART_Up) over a
    /// NavigatorViewModel.
    /// </summary>
    public class Navigator : Control
    {
        private bool _jumpList = false;

        static Navigator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Navigator), new FrameworkPropertyMetadata(typeof(Navigator)));
        }

        public Navigator()
        {
            this.DataContext = RootModel = new NavigatorViewModel();
            RootModel.PropertyChanged += (o, e) =>
            {
                updateButtons();
                // Added on every property change of the view model while a folder is current. The
                // quotes keep a parse name with spaces as one command-line argument.
                if (_jumpList && RootModel.CurrentDirectory != null)
                    JumpList.AddToRecentCategory(new JumpTask()
                    {
                        Title = RootModel.CurrentDirectory.Label,
                        ApplicationPath = Assembly.GetEntryAssembly().Location,
                        Arguments = "\"" + RootModel.CurrentDirectory.ParseName + "\""
                    });
            };
        }

        public NavigatorViewModel RootModel { get; private set; }

        /// <summary>
        /// Each folder visited from now on goes into the program's jump list (Recent), opening it
        /// in a new window.
        /// </summary>
        public void EnableJumpList()
        {
            _jumpList = true;
            // An existing jump list of the application is kept; only when none is set is a new one
            // made that shows the Recent category.
            if (JumpList.GetJumpList(Application.Current) == null)
                JumpList.SetJumpList(Application.Current, new JumpList() { ShowRecentCategory = true });
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ((ButtonBase)GetTemplateChild("PART_Back")).Click += (o, e) => RootModel.GoBack();
            ((ButtonBase)GetTemplateChild("PART_Forward")).Click += (o, e) => RootModel.GoForward();
            ((ButtonBase)GetTemplateChild("PART_Up")).Click += (o, e) => RootModel.GoUp();
            updateButtons();
        }

        void updateButtons()
        {
            // Property changes can arrive before the template exists; OnApplyTemplate sets the
            // buttons later.
            if (Template == null) return;
            UIElement back = GetTemplateChild("PART_Back") as UIElement;
            if (back == null) return;
            back.IsEnabled = RootModel.CanGoBack;
            ((UIElement)GetTemplateChild("PART_Forward")).IsEnabled = RootModel.CanGoForward;
            ((UIElement)GetTemplateChild("PART_Up")).IsEnabled = RootModel.CanGoUp;
        }
    }
}
