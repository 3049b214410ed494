using RenraDex.Keyboard.Class;
using Xunit;

namespace RenraDex.Tests
{
	public class MacroTests
	{
		[Fact]
		public void CloneOfARecordedMacroIsIndependentOfIt()
		{
			ProgKey macro = new ProgKey(2) { step = 2, rollDelay = 30 };
			macro.keyRow[1] = 3;
			macro.interval[0] = 120;

			ProgKey copy = macro.Clone();
			copy.keyRow[1] = 4;
			copy.interval[0] = 5;

			Assert.Equal(2, copy.step);
			Assert.Equal(30, copy.rollDelay);
			Assert.Equal(3, macro.keyRow[1]);
			Assert.Equal(120u, macro.interval[0]);
		}

		[Fact]
		public void CloneOfAnEmptyMacroKeepsNoSteps()
		{
			ProgKey copy = new ProgKey().Clone();

			Assert.Equal(0, copy.step);
			Assert.Null(copy.keyRow);
		}
	}
}
