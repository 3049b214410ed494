// Stand-in for the hidden text BraveRel_Max's NaviPage reads under the name Language (messages, the version
// prefix): the obfuscator's string heap again. It decodes nothing: each property is, like the other string-keyed
// lookups, the token "#" + its own name. Declared in the model's namespace, where only these callers see it.
namespace RenraDex.Keyboard.BraveRel_Max
{
	internal static class Language
	{
		public static string CurrentBraveRelMax_1 => "#" + nameof(CurrentBraveRelMax_1);
		public static string Ver => "#" + nameof(Ver);
		public static string s245462 => "#" + nameof(s245462);
		public static string s4718 => "#" + nameof(s4718);
		public static string s5780 => "#" + nameof(s5780);
		public static string s5852 => "#" + nameof(s5852);
		public static string s5904 => "#" + nameof(s5904);
	}
}
