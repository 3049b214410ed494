/*
 * Shows a stored message once per process in a message box. If that throws, the message is written
 * to the current HTTP response when one exists, and any failure there is ignored.
 */
using System.Windows.Forms;
using System.Web;

namespace RenraDex.Base
{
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
					MessageBox.Show(ObfuscatorRuntime.HiddenStrings.Get(248730));
				}
				catch
				{
					try
					{
						if (HttpContext.Current != null && HttpContext.Current.Response != null)
						{
							HttpContext.Current.Response.Write(ObfuscatorRuntime.HiddenStrings.Get(248896));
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
