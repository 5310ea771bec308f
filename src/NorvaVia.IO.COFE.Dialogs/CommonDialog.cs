/*
 * Provides the base window for the file dialogs: dependency properties for scale, a bottom
 * template slot, multi-select, virtual-entry display and an entry-type filter, plus a default
 * style key so the dialog's look comes from a theme style. The constructor lets buttons inside the
 * template end the dialog through their IsCancel and IsDefault flags. FolderBrowserDialog
 * overrides the defaults in its own constructor and calls base.OnApplyTemplate before wiring its
 * template parts.
 */
using NorvaVia.IO.COFE.UserControls.Model;
using RGSamples;
using System.Windows;
using System.Windows.Controls;

namespace NorvaVia.IO.COFE.Dialogs
{
    public abstract class CommonDialog : Window
    {
        /// <summary>
        /// The value defaults to 1.0, and the change callback is empty, so this class itself does
        /// nothing when the scale changes.
        /// </summary>
        public static DependencyProperty UIScaleProperty = DependencyProperty.Register("UIScale", typeof(double), typeof(CommonDialog),
           new PropertyMetadata(1.0d,
               (DependencyObject o, DependencyPropertyChangedEventArgs e) =>
               {
               }

               ));
        public static DependencyProperty BottomContentTemplateProperty = DependencyProperty.Register("BottomContentTemplate", typeof(ControlTemplate), typeof(CommonDialog), new PropertyMetadata());
        public static readonly DependencyProperty MultiSelectProperty =
            DependencyProperty.Register(
                "MultiSelect",
                typeof(bool),
                typeof(CommonDialog),
                new FrameworkPropertyMetadata(true)
        );
        public static readonly DependencyProperty ShowVirtualProperty =
           DependencyProperty.Register(
               "ShowVirtual",
               typeof(bool),
               typeof(CommonDialog),
               new FrameworkPropertyMetadata(true)
        );

        /// <summary>
        /// This property is registered without metadata, so it starts at the default EntryType
        /// value until a subclass sets it, as FolderBrowserDialog does with Directory.
        /// </summary>
        public static readonly DependencyProperty EntryFilterProperty =
            DependencyProperty.Register("EntryFilter",
                typeof(EntryType),
                typeof(CommonDialog));

        /// <summary>
        /// Points the default style key at CommonDialog so WPF looks up a theme style keyed by this
        /// type. FolderBrowserDialog repeats this with its own type.
        /// </summary>
        static CommonDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CommonDialog), new FrameworkPropertyMetadata(typeof(CommonDialog)));
        }

        public CommonDialog() : base()
        {
            this.Title = "Dont Panic!";
                       
            // Catches Button.Click events that bubble up unhandled from any button in the window.
            // A cancel button sets DialogResult to false and a default button sets it to true. In
            // WPF, assigning DialogResult on a window opened with ShowDialog closes it, which is
            // what lets templated buttons end the dialog.
            this.AddHandler(Button.ClickEvent, new RoutedEventHandler((object sender, RoutedEventArgs args) =>
            {
                if (args.OriginalSource is Button)
                {
                    Button button = (Button)args.OriginalSource;

                    if (button != null)
                    {
                        if (button.IsCancel) DialogResult = false;
                        if (button.IsDefault) DialogResult = true;
                    }
                }
            })); 
        }

        protected virtual void OnCurrentDirectoryChanged()
        {

        }

        protected virtual void OnSelectedEntriesChanged()
        {

        }

        public double UIScale
        {
            get { return (double)this.GetValue(UIScaleProperty); }
            set { this.SetValue(UIScaleProperty, value); }
        }

        public ControlTemplate BottomContentTemplate
        {
            get { return (ControlTemplate)this.GetValue(BottomContentTemplateProperty); }
            set { this.SetValue(BottomContentTemplateProperty, value); }
        }

        public bool MultiSelect
        {
            get { return (bool)this.GetValue(MultiSelectProperty); }
            set { this.SetValue(MultiSelectProperty, value); }
        }

        public bool ShowVirtual
        {
            get { return (bool)this.GetValue(ShowVirtualProperty); }
            set { this.SetValue(ShowVirtualProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Turns the glass effect on only after the template exists, since this runs after
            // base.OnApplyTemplate.
            GlassEffect.SetIsEnabled(this, true);
        }




        public EntryType EntryFilter
        {
            get { return (EntryType)this.GetValue(EntryFilterProperty); }
            set { this.SetValue(EntryFilterProperty, value); }
        }


    }
}
