/*
 * Exposes NavigationViewModel.Instance through an instance property.
 */
using System.Runtime.CompilerServices;

namespace RenraDex.MIX64_562.IAP.Helpers
{
    public class ViewModelLocator
    {
        public NavigationViewModel NavigationViewModel => NavigationViewModel.Instance;
    }
}
