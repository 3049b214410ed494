using System.Threading;
using RenraDex;
using Xunit;

namespace RenraDex.Tests
{
	public class HookTests
	{
		[Fact]
		public void MacroStepDelayCountsFromTheFirstEvent()
		{
			Hook.ProgTimer progTim = new Hook.ProgTimer();
			Thread.Sleep(60);
			uint first = progTim.GetDelay();
			Thread.Sleep(60);
			uint later = progTim.GetDelay();

			Assert.True(first < 50);
			Assert.InRange(later, 55u, 5000u);
		}
	}
}
