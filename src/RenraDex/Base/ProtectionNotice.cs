using System.Windows.Forms;
using System.Web;

namespace RenraDex.Base
{
	/// <summary>
	/// Shows a notice at most once per process; later calls do nothing.
	/// </summary>
	internal class ProtectionNotice
	{
		private static bool shown = false;

		internal static void ShowOnce()
		{
			if (!ProtectionNotice.shown)
			{
				ProtectionNotice.shown = true;
				try
				{
					// If the message box cannot be shown, the notice falls back to the current web
					// response, when there is one.
					MessageBox.Show(MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(248730));
				}
				catch
				{
					try
					{
						if (HttpContext.Current != null && HttpContext.Current.Response != null)
						{
							HttpContext.Current.Response.Write(MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(248896));
						}
					}
					catch
					{
					}
				}
			}
		}
	}
}
