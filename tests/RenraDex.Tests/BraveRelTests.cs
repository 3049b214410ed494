using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.BraveRel;
using Xunit;

namespace RenraDex.Tests
{
	public class BraveRelTests
	{
		// HidRcvProc also names the light-sync list, a class with WPF-typed fields: under Mono the method's first
		// compile fails to load that class, the next compiles it with only that (fast-connect) branch unreachable.
		static BraveRelTests()
		{
			var d = new byte[21];
			try { new NavigationViewModel().HidRcvProc("", ref d); } catch (TypeLoadException) { } catch (System.IO.FileNotFoundException) { }
		}

		// A BraveRel on the page, opened ahead by the scan, its rings empty.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("braverel") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// The device's init reply, 12 bytes a packet: report id, 08 00 <stage>, count, number, length, data.
		static void Send(NavigationViewModel nav, byte stage, byte[] payload)
		{
			int all = (payload.Length + 11) / 12;
			for (int n = 1; n <= all; n++)
			{
				var d = new byte[21];
				d[1] = 8;
				d[3] = stage;
				d[4] = (byte)all;
				d[6] = (byte)n;
				int len = Math.Min(12, payload.Length - (n - 1) * 12);
				d[8] = (byte)len;
				Array.Copy(payload, (n - 1) * 12, d, 9, len);
				nav.HidRcvProc("braverel", ref d);
			}
		}

		static byte[] LastRow(byte[,] ring, int writeAddr, int len)
		{
			int row = (writeAddr + ring.GetLength(0) - 1) % ring.GetLength(0);
			var r = new byte[len];
			for (int i = 0; i < len; i++) r[i] = ring[row, i];
			return r;
		}

		static byte NextStage(USBLib.UsbDevice dev) => LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2];

		[Fact]
		public void KeyTableTakesVirtualKeysToTheirCells()
		{
			Assert.Equal(new byte[] { 3, 1 }, new[] { KeyList.VK_TO_INDEX[65, 0], KeyList.VK_TO_INDEX[65, 1] });   // A
			Assert.Equal(new byte[] { 1, 13 }, new[] { KeyList.VK_TO_INDEX[8, 0], KeyList.VK_TO_INDEX[8, 1] });    // backspace
			Assert.Equal(255, KeyList.VK_TO_INDEX[0, 0]);
			Assert.Equal("", KeyList.keyStr[0, 1]);
		}

		// Num Lock, Scroll Lock and the bracket, backslash and quote keys sit at their own codes.
		[Fact]
		public void KeyTableFindsLockAndBracketKeysAtTheirCodes()
		{
			Assert.Equal(new byte[] { 1, 14 }, new[] { KeyList.VK_TO_INDEX[144, 0], KeyList.VK_TO_INDEX[144, 1] });
			Assert.Equal(new byte[] { 1, 18 }, new[] { KeyList.VK_TO_INDEX[145, 0], KeyList.VK_TO_INDEX[145, 1] });
			Assert.Equal(new byte[] { 2, 11 }, new[] { KeyList.VK_TO_INDEX[219, 0], KeyList.VK_TO_INDEX[219, 1] });
			Assert.Equal(new byte[] { 3, 11 }, new[] { KeyList.VK_TO_INDEX[222, 0], KeyList.VK_TO_INDEX[222, 1] });
		}

		[Fact]
		public void OpenStartsTheInitChainOnTheOpenedDevice()
		{
			var (nav, dev) = OpenPage();
			nav.tPage = new Thread(() => { }) { IsBackground = true };   // its page thread as a later OPEN finds it
			nav.mre = new ManualResetEvent(false);
			nav.PageCmd.Execute("OPEN");
			Assert.Equal(USBLib.UsbDevice.Mode.INIT, dev.ConnMode);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.INIT_START }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void PairingIdReplyFillsTheAddressAndAsksForTheVersion()
		{
			var (nav, dev) = OpenPage();
			Send(nav, 0x00, new byte[] { 0x78, 0x56, 0x34, 0x12, 4 });
			Assert.Equal("12345678", nav.G24_ADDR);
			Assert.Equal(5, nav.G24_CHANNEL_TEXT);
			Assert.Equal((byte)INIT_CMD.DEV_INFO, NextStage(dev));
		}

		[Fact]
		public void ConfigReplyFillsDevCfgAndTheConnection()
		{
			var (nav, dev) = OpenPage();
			Send(nav, 0x01, new byte[] { 200, 2, 1, 0, 1, 0, 0x2C, 0x01, 0x10, 0x00, 0, 0 });
			Assert.Equal(200, nav.Bright);
			Assert.Equal(2, nav.DevMode);
			Assert.Equal(1, nav.MixButtomActived);
			Assert.Equal(300, nav.devCfg.breath_speed);
			Assert.Equal(1, nav.fastConnList[0].is_mb_actived);
			Assert.Equal((byte)INIT_CMD.MB_INIT, NextStage(dev));
		}

		[Fact]
		public void BacklightReplyOverFivePacketsHandsItsEqToTheConnection()
		{
			var (nav, dev) = OpenPage();
			var mb = new byte[Marshal.SizeOf(typeof(MixButtom))];
			mb[0] = (byte)MB_MODE_CMD.EQ;
			mb[4] = 0xE0; mb[5] = 0x2E;                     // eq.stream_speed 12000
			mb[9] = 0xFD;                                   // eq.main_gain -3
			mb[10] = 2; mb[15] = 0xFF;                      // eq.spec_gain1 2, eq.spec_gain6 -1
			mb[mb.Length - 2] = 0x34;                       // apm_hit.speed1, in the last packet
			Send(nav, 0x06, mb);
			Assert.Equal(0x34, nav.mix_buttom.apm_hit.speed1);
			Assert.Equal(1, nav.MB_Mode);
			FastConn fc = nav.fastConnList[0];
			Assert.Equal((1, 12000, -3, 6), (fc.mb_mode, fc.eq_stream_speed, fc.main_gain, fc.spec_gain.Length));
			Assert.Equal(new sbyte[] { 2, 0, 0, 0, 0, -1 }, fc.spec_gain);
			Assert.Equal((byte)INIT_CMD.MT_INIT, NextStage(dev));
		}

		[Fact]
		public void TopLightReplyFillsItsEightLeds()
		{
			var (nav, dev) = OpenPage();
			var mt = new byte[8 * 8];
			mt[7 * 8] = 1; mt[7 * 8 + 1] = 2; mt[7 * 8 + 7] = 0x99;   // led 7: on, breath, breath.b
			Send(nav, 0x07, mt);
			Assert.Equal((1, 2, 0x99), (nav.mix_top.led[7].actived, nav.mix_top.led[7].mode, nav.mix_top.led[7].breath.b));
			Assert.Equal((byte)INIT_CMD.ME_INIT, NextStage(dev));
		}

		[Fact]
		public void EnterLightReplyEndsTheInit()
		{
			var (nav, dev) = OpenPage();
			Send(nav, 0x08, new byte[] { 2, 0, 1, 0xFF, 0, 0, 0x2C, 0x01, 0x64, 0, 0, 0 });
			Assert.Equal(2, nav.ME_Mode);
			Assert.Equal((0xFF, 300, 100), (nav.mix_enter.breath.r, nav.mix_enter.breath.speed1, nav.mix_enter.stream.speed1));
			Assert.Equal((byte)INIT_CMD.INIT_END, NextStage(dev));
		}

		[Fact]
		public void OversizedPacketIsDropped()
		{
			var (nav, dev) = OpenPage();
			var d = new byte[21];
			d[1] = 8; d[3] = 0x01; d[4] = 2; d[6] = 2; d[8] = 12;        // second of two 12-byte packets of a 12-byte config
			d[9] = 0xAA;
			nav.HidRcvProc("braverel", ref d);
			Assert.Equal(0, nav.Bright);
			Assert.Equal(0, dev.sendBuf.writeAddr);
		}

		[Fact]
		public void ConfigRowCarriesTheLightSettings()
		{
			var (nav, dev) = OpenPage();
			nav.devCfg.bright = 150; nav.devCfg.top_actived = 1; nav.devCfg.gradient_speed = 0x0203;
			nav.PageThread_Proc();
			Assert.Equal(new byte[] { 8, 2, 150, 0, 0, 0, 1, 0, 0, 0, 3, 2 }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 12));
		}

		[Fact]
		public void LeavingSavesAndTheDeviceCommandsGoOnTheNaviRing()
		{
			var (nav, dev) = OpenPage();
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(new byte[] { 8, 0xF2 }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
			nav.PageCmd.Execute("FACTORY_RESET");
			Assert.Equal(new byte[] { 8, 0xCC }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
			nav.PageCmd.Execute("IAP_MODE");
			Assert.Equal(new byte[] { 8, 0xDD }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
		}

		[Fact]
		public void EnterStreamRowCarriesModeAndSpeed()
		{
			var (nav, dev) = OpenPage();
			nav.ME_Mode = (int)ME_MODE_CMD.STREAM;
			var page = new ME_StreamViewModel { StreamSpeed = 0x0150 };
			page.PageThread_Proc();
			Assert.Equal(new byte[] { 8, 9, 2, 0x50, 0x01 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 5));
		}

		// The shift, control and alt keys and the punctuation from semicolon to backquote sit at their own codes.
		[Fact]
		public void KeyTableFindsModifierAndPunctuationKeysAtTheirCodes()
		{
			Assert.Equal(new byte[] { 4, 0 }, new[] { KeyList.VK_TO_INDEX[0xA0, 0], KeyList.VK_TO_INDEX[0xA0, 1] });   // left shift
			Assert.Equal(new byte[] { 5, 9 }, new[] { KeyList.VK_TO_INDEX[0xA5, 0], KeyList.VK_TO_INDEX[0xA5, 1] });   // right alt
			Assert.Equal(new byte[] { 3, 10 }, new[] { KeyList.VK_TO_INDEX[0xBA, 0], KeyList.VK_TO_INDEX[0xBA, 1] });  // semicolon
			Assert.Equal(new byte[] { 1, 0 }, new[] { KeyList.VK_TO_INDEX[0xC0, 0], KeyList.VK_TO_INDEX[0xC0, 1] });   // backquote
		}
	}
}
