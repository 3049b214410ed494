using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// IsDragScrollEnabled on a ListView lets the user scroll the list by dragging it with the
    /// left mouse button.
    /// </summary>
    public static class ListViewHelper
    {
        public static readonly DependencyProperty IsDragScrollEnabledProperty = DependencyProperty.RegisterAttached(
            "IsDragScrollEnabled", typeof(bool), typeof(ListViewHelper), new PropertyMetadata(false, OnIsDragScrollEnabledChanged));

        private static readonly DependencyProperty DragStartProperty = DependencyProperty.RegisterAttached(
            "DragStart", typeof(Point?), typeof(ListViewHelper), new PropertyMetadata(null));

        public static bool GetIsDragScrollEnabled(DependencyObject target)
        {
            return (bool)target.GetValue(IsDragScrollEnabledProperty);
        }

        public static void SetIsDragScrollEnabled(DependencyObject target, bool value)
        {
            target.SetValue(IsDragScrollEnabledProperty, value);
        }

        private static void OnIsDragScrollEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ListView list)) return;
            if ((bool)e.NewValue)
            {
                list.PreviewMouseLeftButtonDown += OnDown;
                list.PreviewMouseMove += OnMove;
                list.PreviewMouseLeftButtonUp += OnUp;
            }
            else
            {
                list.PreviewMouseLeftButtonDown -= OnDown;
                list.PreviewMouseMove -= OnMove;
                list.PreviewMouseLeftButtonUp -= OnUp;
            }
        }

        private static void OnDown(object sender, MouseButtonEventArgs e)
        {
            var list = (ListView)sender;
            list.SetValue(DragStartProperty, e.GetPosition(list));
        }

        private static void OnUp(object sender, MouseButtonEventArgs e)
        {
            ((ListView)sender).ClearValue(DragStartProperty);
        }

        private static void OnMove(object sender, MouseEventArgs e)
        {
            var list = (ListView)sender;
            var start = (Point?)list.GetValue(DragStartProperty);
            ScrollViewer viewer = FindScrollViewer(list);
            if (start == null || viewer == null || e.LeftButton != MouseButtonState.Pressed) return;
            Point now = e.GetPosition(list);
            // With item scrolling the offset counts items, not pixels.
            double pixelsPerUnit = viewer.CanContentScroll && viewer.ViewportHeight > 0 ? viewer.ActualHeight / viewer.ViewportHeight : 1;
            viewer.ScrollToVerticalOffset(viewer.VerticalOffset - (now.Y - start.Value.Y) / pixelsPerUnit);
            list.SetValue(DragStartProperty, now);
        }

        private static ScrollViewer FindScrollViewer(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                ScrollViewer found = child as ScrollViewer ?? FindScrollViewer(child);
                if (found != null) return found;
            }
            return null;
        }
    }
}
