namespace RenraDex.M64F.IAP.Helpers
{
	/// <summary>
	/// Hands the shared NavigationViewModel.Instance to bindings instead of creating one per view.
	/// </summary>
	public class ViewModelLocator
	{

		/// <summary>
		/// The Navigation View Model property.
		/// </summary>
		public NavigationViewModel NavigationViewModel
		{
			get
			{
				return NavigationViewModel.Instance;
			}
		}

	}
}
