using RenraDex.Keyboard.LT64;
using Xunit;

namespace RenraDex.Tests
{
	public class LT64Tests
	{
		[Fact]
		public void KeyTableMapsAVirtualKeyToItsRowAndColumn()
		{
			Assert.Equal(3, KeyList.VK_TO_INDEX[0x41, 0]);
			Assert.Equal(1, KeyList.VK_TO_INDEX[0x41, 1]);
			Assert.Equal(255, KeyList.VK_TO_INDEX[0x10, 0]);
		}

		[Fact]
		public void FnRepliesSetAndClearTheFnState()
		{
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			var d = new byte[21];
			d[1] = 8; d[2] = (byte)MASTER_CMD.FN_OP;
			nav.HidRcvProc("lt64", ref d);
			Assert.True(nav.IsFnPressed);
			d[2] = (byte)MASTER_CMD.FN_ED;
			nav.HidRcvProc("lt64", ref d);
			Assert.False(nav.IsFnPressed);
		}
	}
}
