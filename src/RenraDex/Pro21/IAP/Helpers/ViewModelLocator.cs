/*
 * Exposes NavigationViewModel.Instance through an instance property, so bindings can reach that
 * shared object.
 */
using System.Windows;
using System.Runtime.CompilerServices;

namespace RenraDex.Pro21.IAP.Helpers
{
    public class ViewModelLocator
    {
        public NavigationViewModel NavigationViewModel => NavigationViewModel.Instance;

        public ViewModelLocator()
        {
        }
    }
}
