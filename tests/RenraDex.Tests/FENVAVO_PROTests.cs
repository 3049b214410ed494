using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.FENVAVO_PRO;
using Xunit;

namespace RenraDex.Tests
{
	public class FENVAVO_PROTests
	{
		// A FENVAVO_PRO dongle on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("pro") { hidDev = dev });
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
		// HidRcvProc (the init reassembly) names LightSync's SyncDeviceViewModel, whose fields are WPF types: under Mono
		// it does not load, so the reassembly is checked through the bounds rule it copies by.
		[Fact]
		public void ReassemblyCopiesOnlyPacketsThatFitTheStruct()
		{
			var fits = typeof(NavigationViewModel).GetMethod("PktInRange", BindingFlags.NonPublic | BindingFlags.Static);
			Func<int, int, bool> copy = (offset, count) => (bool)fits.Invoke(null, new object[] { offset, count, 14 });
			Assert.True(copy(12, 2));
			Assert.False(copy(12, 3));
			Assert.False(copy(-12, 12));
		}

		[Fact]
		public void DeviceConfigRowCarriesTheSettings()
		{
			var (nav, dev) = OpenPage();
			nav.Bright = 128;
			nav.DevMode = 2;
			nav.MixEnterActived = 1;
			nav.devCfg.breath_speed = 0x0304;

			nav.PageThread_Proc();

			Assert.Equal(new byte[] { 8, 2, 128, 2, 0, 1, 0, 0, 4, 3, 0, 0 }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 12));
		}

		[Fact]
		public void PageCommandsSendIapResetAndSaveRows()
		{
			var (nav, dev) = OpenPage();
			nav.PageCmd_Execute("IAP_MODE");
			Assert.Equal(new byte[] { 8, 0xDD }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
			nav.PageCmd_Execute("FACTORY_RESET");
			Assert.Equal(new byte[] { 8, 0xCC }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(new byte[] { 8, 0xF2 }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
		}

		[Fact]
		public void GradientPageRowCarriesModeAndSpeed()
		{
			var (nav, dev) = OpenPage();
			nav.mix_buttom.mode = 4;
			nav.mix_buttom.gradient.speed1 = 500;

			new MB_GradientViewModel().PageThread_Proc();

			Assert.Equal(new byte[] { 8, 5, 4, 0xF4, 0x01 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 5));
		}

		// Loading the gradient page runs OPEN, as its Star, Stream and Roll pages do.
		[Fact]
		public void GradientPageOpensOnLoad()
		{
			var page = new MB_GradientViewModel();
			page.LoadedCmd.Execute(null);
			Assert.True(page.IsEnabled);
		}

		// The bracket, backslash and quote keys sit at their own codes (0xDB to 0xDE), as in every other model's table.
		[Fact]
		public void KeyTableFindsBracketBackslashAndQuoteAtTheirCodes()
		{
			foreach (var (code, row, col) in new[] { (0xDB, 2, 11), (0xDC, 2, 13), (0xDD, 2, 12), (0xDE, 3, 11) })
				Assert.Equal(new byte[] { (byte)row, (byte)col }, new[] { KeyList.VK_TO_INDEX[code, 0], KeyList.VK_TO_INDEX[code, 1] });
		}
	}
}
