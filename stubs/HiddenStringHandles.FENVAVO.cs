// Stand-in for the string resources (resx) FENVAVO_MINI's and FENVAVO_PRO's 2.4 GHz ID pages read their messages
// from (Language.MK_KEYBOARD, Resource): the resource text is not in the tree and stays hidden, so each property is,
// like the other string-keyed lookups, the token "#" + its own name. Declared in each model's namespace, where only
// these callers see it.
namespace RenraDex.Keyboard.FENVAVO_MINI
{
	internal static class Language
	{
		internal static class MK_KEYBOARD
		{
			public static string FENVAVOMINI_G24_INVALID => "#" + nameof(FENVAVOMINI_G24_INVALID);
			public static string FENVAVOMINI_G24_NO_CHANGE => "#" + nameof(FENVAVOMINI_G24_NO_CHANGE);
			public static string FENVAVOMINI_TIP => "#" + nameof(FENVAVOMINI_TIP);
		}
	}
}

namespace RenraDex.Keyboard.FENVAVO_PRO
{
	internal static class Resource
	{
		public static string CommandParameter_Open => "#" + nameof(CommandParameter_Open);
		public static string str_Bat_Level => "#" + nameof(str_Bat_Level);
		public static string str_Group_Num => "#" + nameof(str_Group_Num);
		public static string str_Group_Num2 => "#" + nameof(str_Group_Num2);
		public static string str_Group_Num3 => "#" + nameof(str_Group_Num3);
		public static string str_Hit_Nochange_Warn => "#" + nameof(str_Hit_Nochange_Warn);
		public static string str_ID_Format_Error => "#" + nameof(str_ID_Format_Error);
		public static string str_IsNaviEnabled => "#" + nameof(str_IsNaviEnabled);
		public static string str_IsPlaying => "#" + nameof(str_IsPlaying);
		public static string str_NewChannel => "#" + nameof(str_NewChannel);
		public static string str_NewID => "#" + nameof(str_NewID);
		public static string str_Num => "#" + nameof(str_Num);
		public static string str_QQ_Num => "#" + nameof(str_QQ_Num);
		public static string str_SaveEnable => "#" + nameof(str_SaveEnable);
		public static string str_Title_Prompts => "#" + nameof(str_Title_Prompts);
		public static string str_ellipsis => "#" + nameof(str_ellipsis);
	}
}
