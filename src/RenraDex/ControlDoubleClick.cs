/*
 * Lets XAML bind a command to a control's double-click through the Command attached property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex
{
    public class ControlDoubleClick : DependencyObject
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(ControlDoubleClick), new PropertyMetadata(OnCommandChanged));

        public static ICommand GetCommand(Control target)
        {
            return (ICommand)target.GetValue(CommandProperty);
        }

        public static void SetCommand(Control target, ICommand value)
        {
            target.SetValue(CommandProperty, value);
        }

        private static void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var command = GetCommand(sender as Control);

            // The command runs with a null parameter, and the event is marked handled only when it
            // actually executed, so otherwise the double-click continues to other handlers.
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each change of the attached value adds OnMouseDoubleClick to the control's
        /// PreviewMouseDoubleClick; the handler reads whatever command is set at the moment of the
        /// click.
        /// </summary>
        private static void OnCommandChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            (dependencyObject as Control).PreviewMouseDoubleClick += OnMouseDoubleClick;
        }
    }
}
