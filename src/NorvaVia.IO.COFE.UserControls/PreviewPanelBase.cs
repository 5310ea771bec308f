/*
 * Extends ListBox with two kinds of movement. The Navigate methods change SelectedIndex and scroll
 * the new item into view. The Scroll methods move the ScrollViewer found in the template without
 * touching the selection. AutoPlay drives a per-panel DispatcherTimer created on the first change
 * and started or stopped by each change; at the last item the tick turns AutoPlay off, which stops
 * the timer through the same callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace NorvaVia.UserControls
{
    /// <summary>
    /// A strip of items with one selected: navigation moves the selection, scrolling moves the
    /// strip by pages, AutoPlay moves to the next item every AutoPlayInterval (a slideshow).
    /// </summary>
    public class PreviewPanelBase : ListBox
    {
        public static readonly DependencyProperty AutoPlayProperty =
            DependencyProperty.Register("AutoPlay", typeof(bool), typeof(PreviewPanelBase),
            new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnAutoPlayChanged)));

        public static readonly DependencyProperty ChildBackgroundProperty =
            DependencyProperty.Register("ChildBackground", typeof(Brush), typeof(PreviewPanelBase), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ChildForegroundProperty =
            DependencyProperty.Register("ChildForeground", typeof(Brush), typeof(PreviewPanelBase), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Read only when a panel creates its timer, so changing it affects only panels that have
        /// no timer yet.
        /// </summary>
        public static TimeSpan AutoPlayInterval = TimeSpan.FromSeconds(3);

        private DispatcherTimer _timer;

        /// <summary>
        /// With no selection SelectedIndex is -1: back is false, next is true if there is any item,
        /// and NavigateNext selects index 0.
        /// </summary>
        public bool CanNavigateBack() { return SelectedIndex > 0; }
        /// <summary>
        /// With an empty list -1 &lt; -1 is false, so nothing can be navigated.
        /// </summary>
        public bool CanNavigateNext() { return SelectedIndex < Items.Count - 1; }
        public void NavigateBack() { select(SelectedIndex - 1); }
        public void NavigateNext() { select(SelectedIndex + 1); }
        public void NavigateFirst() { select(0); }
        /// <summary>
        /// On an empty list this asks for -1, which select ignores.
        /// </summary>
        public void NavigateLast() { select(Items.Count - 1); }

        private void select(int index)
        {
            // Out-of-range indexes are ignored, so the Navigate methods never throw at either end.
            if (index < 0 || index >= Items.Count) return;
            SelectedIndex = index;
            // Keeps the new selection visible after the move.
            ScrollIntoView(SelectedItem);
        }

        /// <summary>
        /// Before the template is applied no ScrollViewer exists, so the Can methods return false
        /// and the Scroll methods do nothing.
        /// </summary>
        public bool CanScrollLeft() { ScrollViewer sv = scrollViewer(this); return sv != null && sv.HorizontalOffset > 0; }
        /// <summary>
        /// ScrollableWidth is the largest horizontal offset, so this is true until the right end is
        /// reached.
        /// </summary>
        public bool CanScrollRight() { ScrollViewer sv = scrollViewer(this); return sv != null && sv.HorizontalOffset < sv.ScrollableWidth; }
        public void ScrollLeft() { ScrollViewer sv = scrollViewer(this); if (sv != null) sv.PageLeft(); }
        public void ScrollRight() { ScrollViewer sv = scrollViewer(this); if (sv != null) sv.PageRight(); }
        public void ScrollFirst() { ScrollViewer sv = scrollViewer(this); if (sv != null) sv.ScrollToLeftEnd(); }
        public void ScrollLast() { ScrollViewer sv = scrollViewer(this); if (sv != null) sv.ScrollToRightEnd(); }

        /// <summary>
        /// Depth-first walk of the visual tree that returns the first ScrollViewer found; it runs
        /// on every call, with no caching.
        /// </summary>
        private static ScrollViewer scrollViewer(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // A child ScrollViewer is returned at once, before its own children are searched.
                ScrollViewer found = child as ScrollViewer ?? scrollViewer(child);
                if (found != null) return found;
            }
            return null;
        }

        public static void OnAutoPlayChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            PreviewPanelBase panel = (PreviewPanelBase)sender;
            if (panel._timer == null)
            {
                panel._timer = new DispatcherTimer() { Interval = AutoPlayInterval };
                // Ticks run on the dispatcher thread, so the handler may change the selection
                // directly.
                panel._timer.Tick += delegate
                {
                    // The slideshow stops at the last item.
                    if (panel.CanNavigateNext()) panel.NavigateNext(); else panel.AutoPlay = false;
                };
            }
            // Each change starts or stops the one timer, so turning AutoPlay on again resumes from
            // the current item.
            if ((bool)args.NewValue) panel._timer.Start(); else panel._timer.Stop();
        }

        public bool AutoPlay
        {
            get { return (bool)GetValue(AutoPlayProperty); }
            set { SetValue(AutoPlayProperty, value); }
        }

        public Brush ChildBackground
        {
            get { return (Brush)GetValue(ChildBackgroundProperty); }
            set { SetValue(ChildBackgroundProperty, value); }
        }

        public Brush ChildForeground
        {
            get { return (Brush)GetValue(ChildForegroundProperty); }
            set { SetValue(ChildForegroundProperty, value); }
        }
    }

    /// <summary>
    /// Item container of PreviewPanelBase.
    /// </summary>
    public class PreviewPanelBaseItem : ListBoxItem
    {
    }
}
