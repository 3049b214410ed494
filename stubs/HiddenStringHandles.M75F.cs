// Stand-in for the string handle M75F's combo-key trigger page (CBKTrigViewModel) reads its text and page addresses from
// (System.StringRes): the text is not in the tree and stays hidden, so each property is, like the other string-keyed
// lookups, the token "#" + its own name. It decodes nothing. Declared where its callers name it.
namespace System
{
	internal static class StringRes
	{
		public static string gotomedia_StringRes => "#" + nameof(gotomedia_StringRes);
		public static string gotomod_StringRes => "#" + nameof(gotomod_StringRes);
		public static string gotoprog_StringRes => "#" + nameof(gotoprog_StringRes);
		public static string modPage_StringRes => "#" + nameof(modPage_StringRes);
		public static string mod_StringRes => "#" + nameof(mod_StringRes);
		public static string recordChange_StringRes => "#" + nameof(recordChange_StringRes);
		public static string sV_StringRes => "#" + nameof(sV_StringRes);
		public static string showAd_StringRes => "#" + nameof(showAd_StringRes);
		public static string tFTS_StringRes => "#" + nameof(tFTS_StringRes);
		public static string trig_StringRes => "#" + nameof(trig_StringRes);
		public static string ToGetSettingApp => "#" + nameof(ToGetSettingApp); // M96F MB_EqViewModel
	}
}

// The key labels M75F's MixTop page reads from the resource class WebImageLinker.Resources.KeyName (not in the tree):
// the same token rule, "#" + the property's own name.
namespace WebImageLinker.Resources
{
	internal static class KeyName
	{
		public static string Ctrl => "#" + nameof(Ctrl);
		public static string Fn => "#" + nameof(Fn);
	}
}
