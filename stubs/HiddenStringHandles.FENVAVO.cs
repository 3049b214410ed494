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
