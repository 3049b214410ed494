// Stand-in for the string handles ID68's view models read their text from (ApplicationString, Strings, LAN, JMString):
// the text is not in the tree and stays hidden, so each property is, like the other string-keyed lookups, the token
// "#" + its own name. It decodes nothing. Declared in ID68's namespace, where only its callers see it.
namespace RenraDex.Keyboard.ID68
{
	internal static class ApplicationString
	{
		public static string CLOSE => "#" + nameof(CLOSE);
		public static string IsNaviEnabled => "#" + nameof(IsNaviEnabled);
		public static string ScrollTipVisible => "#" + nameof(ScrollTipVisible);
	}
	internal static class Strings
	{
		public static string MessageBox_I1 => "#" + nameof(MessageBox_I1);
		public static string MessageBox_I10 => "#" + nameof(MessageBox_I10);
		public static string MessageBox_I11 => "#" + nameof(MessageBox_I11);
		public static string MessageBox_I12 => "#" + nameof(MessageBox_I12);
		public static string MessageBox_I13 => "#" + nameof(MessageBox_I13);
		public static string MessageBox_I14 => "#" + nameof(MessageBox_I14);
		public static string MessageBox_I15 => "#" + nameof(MessageBox_I15);
		public static string MessageBox_I16 => "#" + nameof(MessageBox_I16);
		public static string MessageBox_I17 => "#" + nameof(MessageBox_I17);
		public static string MessageBox_I3 => "#" + nameof(MessageBox_I3);
		public static string MessageBox_I9 => "#" + nameof(MessageBox_I9);
		public static string Message_EqGain_I1 => "#" + nameof(Message_EqGain_I1);
		public static string Nav_RomVer => "#" + nameof(Nav_RomVer);
	}
	internal static class LAN
	{
		public static string Key_prog_total_delay_placeholder => "#" + nameof(Key_prog_total_delay_placeholder);
		public static string Key_prog_full_tip => "#" + nameof(Key_prog_full_tip);
		public static string Tip => "#" + nameof(Tip);
	}
	internal static class JMString
	{
		public static string CAPM => "#" + nameof(CAPM);
		public static string CIsNaviEnabled => "#" + nameof(CIsNaviEnabled);
	}
}
