// Stand-in for the string handle Pro96's macro-light page (ME_CustomViewModel) reads its text from (Strings):
// the text is not in the tree and stays hidden, so each property is, like the other string-keyed lookups, the token
// "#" + its own name. It decodes nothing. Declared in Pro96's namespace, where only its callers see it.
namespace RenraDex.Keyboard.Pro96
{
	internal static class Strings
	{
		public static string IsRecording => "#" + nameof(IsRecording);
		public static string IsRightOpen => "#" + nameof(IsRightOpen);
		public static string IsRoll => "#" + nameof(IsRoll);
		public static string IsTipShow => "#" + nameof(IsTipShow);
		public static string ProgFullTipShow => "#" + nameof(ProgFullTipShow);
		public static string ProgList => "#" + nameof(ProgList);
		public static string RollDelay => "#" + nameof(RollDelay);
		public static string TotalDelay => "#" + nameof(TotalDelay);
	}
}
