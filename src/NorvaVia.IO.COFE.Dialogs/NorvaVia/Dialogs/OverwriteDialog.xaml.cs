using System.Windows;

namespace NorvaVia.Dialogs
{
    /// <summary>
    /// Asks whether an existing entry is replaced. Overwrite and Skip close with true (Overwrite set
    /// or not), Cancel closes with false; ApplyAll follows the check box.
    /// </summary>
    public partial class OverwriteDialog : Window
    {
        public OverwriteDialog()
        {
            InitializeComponent();
            DataContext = this;
            Loaded += (o, e) =>
            {
                tbHeader.Text = IsFolder ? "This folder already exists." : "This file already exists.";
                if (IsFolder)
                    foreach (UIElement element in new UIElement[] { tbDestinationSize, tbDestinationCRC, tbSourceSize, tbSourceCRC })
                        element.Visibility = Visibility.Collapsed;
            };
        }

        // Dependency properties: the bindings show the values set after construction.
        public static readonly DependencyProperty SourceFileProperty = DependencyProperty.Register("SourceFile", typeof(OverwriteInfo), typeof(OverwriteDialog));
        public static readonly DependencyProperty DestinationFileProperty = DependencyProperty.Register("DestinationFile", typeof(OverwriteInfo), typeof(OverwriteDialog));

        public OverwriteInfo SourceFile { get { return (OverwriteInfo)GetValue(SourceFileProperty); } set { SetValue(SourceFileProperty, value); } }
        public OverwriteInfo DestinationFile { get { return (OverwriteInfo)GetValue(DestinationFileProperty); } set { SetValue(DestinationFileProperty, value); } }
        public bool IsFolder { get; set; }
        public bool Overwrite { get; set; }
        public bool ApplyAll { get; set; }

        void Overwrite_Click(object sender, RoutedEventArgs e)
        {
            Overwrite = true;
            DialogResult = true;
        }

        void Skip_Click(object sender, RoutedEventArgs e)
        {
            Overwrite = false;
            DialogResult = true;
        }
    }
}
