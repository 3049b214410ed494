// Stand-in for the string table IFDNL68's macro page (ProgModeViewModel) reads its texts and one command name from
// (StringLanguageTable.strLangTable[(int)StringTableIndex.X]): the text is not in the tree and stays hidden, so each
// entry is, like the other lookups, the token "#" + its own index. It decodes nothing.
namespace RenraDex.Keyboard.IFDNL68
{
	internal enum StringTableIndex
	{
		STI_PROG_OPT,
		STI_KEY_WARN,
		STI_PROG_INTERVAL_TIME_INIT,
		PROG_TEXT_KEY_STEP_ERROR,
		PROG_TEXT_KEY_ALL_STEP_ERROR,
	}

	internal static class StringLanguageTable
	{
		public static readonly Table strLangTable = new Table();

		internal sealed class Table
		{
			public string this[int index] => "#" + index;
		}
	}
}
