// Stand-in for the string table GD64SE's key-programming page (ProgModeViewModel) reads its messages from
// (MenuItems.GlobalStr): the text is not in the tree and stays hidden, so each property is, like the other
// string-keyed lookups, the token "#" + its own name. It decodes nothing.
namespace MenuItems
{
	internal static class GlobalStr
	{
		public static string Str_Save_Tips15 => "#" + nameof(Str_Save_Tips15);
		public static string Str_Window_Error => "#" + nameof(Str_Window_Error);
	}
}

// The same hidden text under GD64SE's name StringResource (MB_EqViewModel's message when the volume mixer fails to open).
namespace RenraDex.Keyboard.GD64SE
{
	internal static class StringResource
	{
		public static string MB_EqPage_FailedToOpenVolumeMixer => "#" + nameof(MB_EqPage_FailedToOpenVolumeMixer);
	}
}
