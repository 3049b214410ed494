using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.SK75;
using Xunit;

namespace RenraDex.Tests
{
	public class SK75Tests
	{
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 65];
			dev.naviSendBuf.data = new byte[8, 65];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("sk75") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// One init reply pack: report id, 08 00 <stage>, pack count, pack number, last size, payload from offset 9.
		static byte[] Reply(INIT_CMD stage, int all, int cur, byte[] payload)
		{
			var data = new byte[65];
			data[1] = 8;
			data[3] = (byte)stage;
			data[4] = (byte)all;
			data[6] = (byte)cur;
			data[8] = (byte)payload.Length;
			Array.Copy(payload, 0, data, 9, payload.Length);
			return data;
		}

		[Fact]
		public void DevInitReplyFillsDevCfgAndAsksForLight()
		{
			var (nav, dev) = OpenPage();
			var data = Reply(INIT_CMD.DEV_INIT, 1, 0, new byte[] { 1, 2, 77, 0, 0, 0, 0, 0, 5 });
			nav.HidRcvProc("sk75", ref data);
			Assert.Equal(77, nav.devCfg.bright);
			Assert.Equal(5, nav.devCfg.keyDelay);
			Assert.Equal((byte)INIT_CMD.LIGHT_INIT, dev.sendBuf.data[0, 2]);
		}

		[Fact]
		public void PacksOfOneStepAreJoinedInOrder()
		{
			var buf = new byte[200];
			var first = new byte[64]; first[3] = 2; first[5] = 0; first[8] = 0xAA;
			var second = new byte[64]; second[3] = 2; second[5] = 1; second[7] = 1; second[8] = 0xBB; second[9] = 0xCC;
			Assert.False(NavigationViewModel.InitPack(first, buf));
			Assert.True(NavigationViewModel.InitPack(second, buf));
			Assert.Equal(0xAA, buf[0]);
			Assert.Equal(0xBB, buf[56]);
			Assert.Equal(0, buf[57]);
		}

		[Fact]
		public void PageThreadSendsDevCfgRow()
		{
			var (nav, dev) = OpenPage();
			nav.devCfg.bright = 9;
			nav.devCfg.keyDelay = 3;
			nav.PageThread_Proc();
			Assert.Equal(0x08, dev.naviSendBuf.data[0, 0]);
			Assert.Equal(0x02, dev.naviSendBuf.data[0, 1]);
			Assert.Equal(9, dev.naviSendBuf.data[0, 4]);
			Assert.Equal(3, dev.naviSendBuf.data[0, 10]);
			Assert.Equal(1, (int)dev.naviSendBuf.writeAddr);
		}

		[Fact]
		public void UnloadSaveQueuesDriverEnd()
		{
			var (nav, dev) = OpenPage();
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(0xF2, dev.naviSendBuf.data[0, 1]);
		}

		[Fact]
		public void RepliesOfAnotherMasterAreIgnored()
		{
			var (nav, dev) = OpenPage();
			var data = Reply(INIT_CMD.DEV_INIT, 1, 0, new byte[] { 1, 2, 77 });
			data[2] = (byte)MASTER_CMD.BAT;
			nav.HidRcvProc("sk75", ref data);
			Assert.Equal(0, nav.devCfg.bright);
			Assert.Equal(0, (int)dev.sendBuf.writeAddr);
		}

		// Switching circle sync on closes the open effect page (SUB_CLOSE) and gives navigation back.
		[Fact]
		public void CircleSyncClosesTheOpenEffectPage()
		{
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			var circle = MixCircleViewModel.Instance;
			circle.PageCmd.Execute("MC_STREAM");
			MC_StreamViewModel.Instance.LoadedCmd.Execute(null);
			nav.MC_Sync = true;
			Assert.True(circle.IsNaviEnabled);
			Assert.False(MC_StreamViewModel.Instance.IsEnabled);
		}
	}
}
