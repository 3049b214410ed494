// Stand-in for the hidden text U98's files read as the string resource Lang (each property gives "#" + its own
// name). It decodes nothing. See stubs/HiddenStrings.cs.
namespace RenraDex.Keyboard.U98
{
	public static class Lang
	{
		public static string TOTAL_STEP_OVER_TIP => "#TOTAL_STEP_OVER_TIP";
		public static string ERROR => "#ERROR";
	}
}
