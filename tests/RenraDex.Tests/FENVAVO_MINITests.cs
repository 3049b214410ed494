using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.FENVAVO_MINI;
using Xunit;

namespace RenraDex.Tests
{
	public class FENVAVO_MINITests
	{
		// A FENVAVO_MINI on the page, its rings empty, as LoadedCmd leaves it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("mini") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		static byte[] LastRow(byte[,] ring, int writeAddr, int len)
		{
			int row = (writeAddr + ring.GetLength(0) - 1) % ring.GetLength(0);
			var r = new byte[len];
			for (int i = 0; i < len; i++) r[i] = ring[row, i];
			return r;
		}

		// HidRcvProc (the init reassembly) names LightSync's SyncDeviceViewModel, whose fields are WPF types: under Mono
		// it does not load, so the reassembly is checked through the bounds rule it copies by.
		[Fact]
		public void ReassemblyCopiesOnlyPacketsThatFitTheStruct()
		{
			var fits = typeof(NavigationViewModel).GetMethod("CopyFits", BindingFlags.NonPublic | BindingFlags.Static);
			Func<int, int, bool> copy = (offset, count) => (bool)fits.Invoke(null, new object[] { offset, count, 14, 12 });
			Assert.True(copy(12, 2));
			Assert.False(copy(12, 3));
			Assert.False(copy(24, 12));
			Assert.False(copy(0, 13));
		}

		[Fact]
		public void DeviceConfigRowCarriesTheSettings()
		{
			var (nav, dev) = OpenPage();
			nav.Bright = 128;
			nav.DevMode = 2;
			nav.MixTopActived = 1;
			nav.devCfg.gradient_speed = 0x0102;

			nav.PageThread_Proc();

			Assert.Equal(new byte[] { 8, 2, 128, 2, 0, 0, 1, 0, 0, 0, 2, 1 }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 12));
		}

		[Fact]
		public void PageCommandsSendIapResetAndSaveRows()
		{
			var (nav, dev) = OpenPage();
			nav.PageCmd_Execute("IAP_MODE");
			Assert.Equal(new byte[] { 8, 0xDD }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
			nav.PageCmd_Execute("factory_reset");
			Assert.Equal(new byte[] { 8, 0xCC }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(new byte[] { 8, 0xF2 }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
		}

		[Fact]
		public void SavedIdGoesOutLittleEndianWithTheChannel()
		{
			var (nav, dev) = OpenPage();
			var g24 = G24IDViewModel.Instance = new G24IDViewModel();
			var id = typeof(G24IDViewModel).GetMethod("HexStringToBytes", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(g24, new object[] { "aa bbccdd" });
			typeof(G24IDViewModel).GetField("idCmdToSend", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(g24, id);
			g24.NewChannel = 7;

			g24.PageThread_Proc();

			Assert.Equal(new byte[] { 8, 0x0F, 0xDD, 0xCC, 0xBB, 0xAA, 7 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 7));
			Assert.Null(typeof(G24IDViewModel).GetMethod("HexStringToBytes", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(g24, new object[] { "xyz" }));
		}
	}
}
