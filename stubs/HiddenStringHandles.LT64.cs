// Stand-in for the hidden text LT64 reads under its own names: Globalization.GetString(id) (the heap by id),
// the resource classes APPResources (FullKeyProgViewModel: page addresses, memory-slot names, file filter) and
// LT64KeyBoardMC (MC_ApmStreamView.xaml.cs). Each gives a token ("#" + id or own name) and decodes nothing. See
// stubs/HiddenStrings.cs.
namespace RenraDex.Keyboard.LT64
{
	public static class Globalization
	{
		public static string GetString(int id) => ObfuscatorRuntime.HiddenStrings.Get(id);
	}

	public static class APPResources
	{
		public static string BinFileFilter => "#BinFileFilter";
		public static string KeyLayerPage => "#KeyLayerPage";
		public static string Mem1 => "#Mem1";
		public static string Mem2 => "#Mem2";
		public static string Mem3 => "#Mem3";
		public static string Mem32 => "#Mem32";
		public static string Mem4 => "#Mem4";
		public static string Mem42 => "#Mem42";
		public static string Mem431 => "#Mem431";
		public static string Mem432 => "#Mem432";
		public static string MideaModePage => "#MideaModePage";
		public static string ModModePage => "#ModModePage";
		public static string NoneText => "#NoneText";
		public static string ProgModePage => "#ProgModePage";
		public static string SelectorReturnCmd => "#SelectorReturnCmd";
		public static string StartPage => "#StartPage";
	}

	public static class LT64KeyBoardMC
	{
		public static string StreamView => "#StreamView";
	}
}
