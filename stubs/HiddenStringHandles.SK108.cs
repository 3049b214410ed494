// Stand-in for the hidden text SK108's view models read as DynaStr.infoNN and LanguageManager.Instance.X
// (handles of the obfuscator's string heap): each gives the token "#" + its own name. It decodes nothing.
// See stubs/HiddenStrings.cs.
namespace RenraDex.Keyboard.SK108
{
	public static class DynaStr
	{
		public static string info24 => "#info24";
		public static string info25 => "#info25";
		public static string info26 => "#info26";
		public static string info36 => "#info36";
		public static string info38 => "#info38";
		public static string info44 => "#info44";
		public static string info46 => "#info46";
		public static string info47 => "#info47";
		public static string info48 => "#info48";
		public static string info67 => "#info67";
	}

	public class LanguageManager
	{
		public static LanguageManager Instance { get; } = new LanguageManager();
		public string DataGrid_GetProgListError => "#DataGrid_GetProgListError";
		public string DataGrid_ProgListMoreApply => "#DataGrid_ProgListMoreApply";
		public string Alert => "#Alert";
	}
}
