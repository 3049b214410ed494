// Stand-in for the hidden text U87's NavigationViewModel reads as StringResource.sNNN (a resource class of the
// obfuscator, the property names it announces): each property gives the token "#" + its own name. It decodes
// nothing. See stubs/HiddenStrings.cs.
namespace QuareNoEntityFramework.Sign
{
	public static class StringResource
	{
		public static string s011 => "#s011";
		public static string s012 => "#s012";
		public static string s013 => "#s013";
		public static string s014 => "#s014";
		public static string s015 => "#s015";
		public static string s016 => "#s016";
		public static string s017 => "#s017";
		public static string s018 => "#s018";
		public static string s019 => "#s019";
		public static string s020 => "#s020";
		public static string s021 => "#s021";
		public static string s022 => "#s022";
		public static string s023 => "#s023";
		public static string s024 => "#s024";
		public static string s025 => "#s025";
		public static string s026 => "#s026";
		public static string s027 => "#s027";
		public static string s028 => "#s028";
		public static string s029 => "#s029";
		public static string s030 => "#s030";
		public static string s031 => "#s031";
		public static string s032 => "#s032";
		public static string s033 => "#s033";
		public static string s034 => "#s034";
		public static string s035 => "#s035";
		public static string s036 => "#s036";
		public static string s037 => "#s037";
		public static string s038 => "#s038";
		public static string s039 => "#s039";
		public static string s040 => "#s040";
		public static string s041 => "#s041";
		public static string s042 => "#s042";
		public static string s043 => "#s043";
		public static string s045 => "#s045";
	}
}
