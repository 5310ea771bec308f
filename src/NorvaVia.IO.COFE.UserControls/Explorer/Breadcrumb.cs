/*
 * Path bar control that keeps its SelectedDirectory dependency property and a BreadcrumbViewModel
 * in step in both directions; the view model is also its DataContext. The template's folder and
 * shortcut buttons run SelectCommand, whose binding writes the picked folder into the view model.
 * The view model's change notice then copies that folder back into the dependency property. A path
 * typed into the template's text box is parsed when Return is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorvaVia.IO.COFE.UserControls.ViewModel;

namespace NorvaVia.IO.COFE.UserControls
{
    /// <summary>
    /// Path bar: a button per folder from the root down, the shortcut folders, a refresh button
    /// and a text box (part PART_TextBox) where a typed path + Return navigates.
    /// </summary>
    public class Breadcrumb : Control
    {
        /// <summary>
        /// Binds two-way by default, and each new value is written into RootModel. RootModel's
        /// setter ignores null and an equal folder, so the round trip through the view model's
        /// change notice ends there.
        /// </summary>
        public static readonly DependencyProperty SelectedDirectoryProperty = DependencyProperty.Register("SelectedDirectory",
            typeof(IDirectoryInfoExA), typeof(Breadcrumb),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((Breadcrumb)d).RootModel.SelectedDirectory = (IDirectoryInfoExA)e.NewValue));
        public static readonly DependencyProperty IsTextBoxEnabledProperty = DependencyProperty.Register("IsTextBoxEnabled",
            typeof(bool), typeof(Breadcrumb), new PropertyMetadata(true));
        public static readonly DependencyProperty IsRefreshButtonEnabledProperty = DependencyProperty.Register("IsRefreshButtonEnabled",
            typeof(bool), typeof(Breadcrumb), new PropertyMetadata(true));

        /// <summary>
        /// Run by the folder and shortcut buttons with their folder as parameter.
        /// </summary>
        public static readonly RoutedUICommand SelectCommand = new RoutedUICommand("Select", "Select", typeof(Breadcrumb));

        static Breadcrumb()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Breadcrumb), new FrameworkPropertyMetadata(typeof(Breadcrumb)));
        }

        public Breadcrumb()
        {
            this.DataContext = RootModel = new BreadcrumbViewModel();
            RootModel.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "SelectedDirectory")
                    SelectedDirectory = RootModel.SelectedDirectory;
            };
            // A parameter that is not an IDirectoryInfoExA becomes null, which the view model
            // ignores.
            CommandBindings.Add(new CommandBinding(SelectCommand,
                (o, e) => RootModel.SelectedDirectory = e.Parameter as IDirectoryInfoExA));
        }

        public BreadcrumbViewModel RootModel { get; private set; }

        public IDirectoryInfoExA SelectedDirectory
        {
            get { return (IDirectoryInfoExA)GetValue(SelectedDirectoryProperty); }
            set { SetValue(SelectedDirectoryProperty, value); }
        }

        public bool IsTextBoxEnabled
        {
            get { return (bool)GetValue(IsTextBoxEnabledProperty); }
            set { SetValue(IsTextBoxEnabledProperty, value); }
        }

        public bool IsRefreshButtonEnabled
        {
            get { return (bool)GetValue(IsRefreshButtonEnabledProperty); }
            set { SetValue(IsRefreshButtonEnabledProperty, value); }
        }

        public void SetBackground(Brush brush)
        {
            Background = brush;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must supply a TextBox named PART_TextBox, or the cast and the handler
            // attachment fail.
            TextBox textBox = (TextBox)GetTemplateChild("PART_TextBox");
            textBox.KeyDown += (o, e) =>
            {
                if (e.Key == Key.Return)
                {
                    // Marked handled so Return reaches no other handler. When the text is not a
                    // folder, the box goes back to the current folder's parse name, or to empty
                    // when no folder is selected.
                    e.Handled = true;
                    if (!RootModel.Parse(textBox.Text))
                        textBox.Text = RootModel.SelectedDirectory == null ? "" : RootModel.SelectedDirectory.ParseName;
                }
            };
        }
    }
}
