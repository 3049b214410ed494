/*
 * Turns a ListViewItem container into its 1-based row number for display, by asking the owning
 * ListView's ItemContainerGenerator where that container sits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Helpers
{
    /// <summary>
    /// ListView 绘制序号  绑定使用
    /// </summary>
    [ValueConversion(typeof(int), typeof(System.Windows.Controls.ListViewItem))]
    public class ListViewIndexConverter : IValueConverter
    {
        public object Convert(object value, Type TargetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ListViewItem item = (ListViewItem)value;
            ListView listView = ItemsControl.ItemsControlFromItemContainer(item) as ListView;

            // IndexFromContainer is zero-based, so the first row becomes 1; a container the
            // generator does not know gives -1, which shows as 0.
            int index = listView.ItemContainerGenerator.IndexFromContainer(item) + 1;

            return index;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }


    }
}
