using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using RenraDex.Keyboard.Class;
using RenraDex.Keyboard.LT67;
using Xunit;

namespace RenraDex.Tests
{
	public class LT67Tests
	{
		// An LT67 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("lt67") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// One init reply as the device sends it: report id, 08 00 <stage>, count, number, length, 12 bytes.
		static byte[] Reply(INIT_CMD stage, int all, int cur, byte[] payload, int from)
		{
			var data = new byte[21];
			data[1] = 8;
			data[3] = (byte)stage;
			data[4] = (byte)all; data[5] = (byte)(all >> 8);
			data[6] = (byte)cur; data[7] = (byte)(cur >> 8);
			int len = Math.Min(12, payload.Length - from);
			data[8] = (byte)len;
			Array.Copy(payload, from, data, 9, len);
			return data;
		}

		static void Send(NavigationViewModel nav, INIT_CMD stage, byte[] payload)
		{
			int all = (payload.Length + 11) / 12;
			for (int n = 1; n <= all; n++)
			{
				var d = Reply(stage, all, n, payload, (n - 1) * 12);
				nav.HidRcvProc("lt67", ref d);
			}
		}

		static byte[] LastRow(byte[,] ring, int writeAddr, int len)
		{
			int row = (writeAddr + ring.GetLength(0) - 1) % ring.GetLength(0);
			var r = new byte[len];
			for (int i = 0; i < len; i++) r[i] = ring[row, i];
			return r;
		}

		[Fact]
		public void KeyTableMapsAVirtualKeyToAPhysicalKeyAndItsTriggerBit()
		{
			byte row = KeyList.VK_TO_INDEX[0x41, 0], col = KeyList.VK_TO_INDEX[0x41, 1];
			Assert.Equal("a", KeyList.keyStr[row, col]);
			Assert.True(KeyList.IsPhyKey(row, col));
			KeyList.AppToPhyIndex(ref row, ref col);
			Assert.Equal(2, row);
			Assert.False(KeyList.IsPhyKey(0, 3));      // the F-key row is not on the board
			Assert.False(KeyList.IsPhyKey(2, 15));     // right of the 15 columns
			Assert.True(KeyList.IsPhyKey(5, 14));
			uint all = 0;
			for (int c = 0; c < 15; c++) { Assert.Equal(0u, all & KeyList.ScanValueList[c]); all |= KeyList.ScanValueList[c]; }
		}

		[Fact]
		public void NumpadEnterIsToldApartFromEnter()
		{
			byte row = 3, col = 13;
			KeyList.EnterDetected(0x0D, ref row, ref col);
			Assert.Equal((3, 13), (row, col));
			KeyList.EnterDetected(0x10D, ref row, ref col);
			Assert.Equal((4, 20), (row, col));
		}

		[Fact]
		public void DeviceConfigOverTwoPacketsFillsDevCfgAndAsksForTheReceiver()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[16];
			cfg[1] = 1; cfg[2] = 200; cfg[8] = 0x34; cfg[9] = 0x12; cfg[15] = 5;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.devCfg.bright);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(5, nav.devCfg.multiPlexConfig3);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.G24_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void KeyTableAndItsMacroStepsRebuildTheProgrammedKey()
		{
			var (nav, dev) = OpenPage();
			int size = Marshal.SizeOf(typeof(KeyStruct));
			var table = new byte[8 + 5 * 15 * size];
			table[4] = 2;                                   // allStep
			int at = 8 + (1 * 15 + 3) * size;               // physical row 1, column 3
			table[at] = 1;                                  // mode: macro
			table[at + 16] = 2;                             // prog.step

			Send(nav, INIT_CMD.KEY_M1_INIT, table);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.KEY_M1_SEQ_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));

			for (int s = 0; s < 2; s++)
			{
				var d = new byte[21];
				d[1] = 8; d[3] = (byte)INIT_CMD.KEY_M1_SEQ_INIT;
				d[4] = 2; d[6] = (byte)(s + 1);
				d[9] = 3; d[10] = 1;                        // key col, row
				d[13] = (byte)(10 * (s + 1));               // interval
				d[18] = 4; d[19] = 2; d[20] = (byte)(1 - s); // step col, row, status
				nav.HidRcvProc("lt67", ref d);
			}

			var key = nav.fullKeyProgM1.key[1, 3];
			Assert.Equal(1, key.mode);
			Assert.Equal(new uint[] { 10, 20 }, key.prog.interval);
			Assert.Equal(new byte[] { 1, 0 }, key.prog.status);
			Assert.Equal(4, key.prog.keyCol[1]);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.KEY_M2_CRC_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void APacketLongerThanAPacketCanHoldIsDropped()
		{
			var buf = new byte[64];
			var d = new byte[20];
			d[3] = 2; d[5] = 2; d[7] = 13;                  // last of two, claiming 13 bytes
			Assert.False(InitReply.Collect(buf, d));
			d[7] = 3; d[8] = 9;
			Assert.True(InitReply.Collect(buf, d));
			Assert.Equal(9, buf[12]);
		}

		[Fact]
		public void PageThreadSendsTheDeviceConfigRow()
		{
			var (nav, dev) = OpenPage();
			nav.devCfg.bright = 150;
			nav.devCfg.keyDelay = 4;
			nav.devCfg.meSpreadSpeed = 0x0102;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 14);
			Assert.Equal(new byte[] { 8, 2 }, new[] { row[0], row[1] });
			Assert.Equal(150, row[(int)DEV_INDEX.BRIGHT]);
			Assert.Equal(4, row[(int)DEV_INDEX.KEY_DELAY]);
			Assert.Equal(new byte[] { 2, 1 }, new[] { row[12], row[13] });
		}

		[Fact]
		public void IapModeAndTheUnloadSaveQueueTheirMasterCommands()
		{
			var (nav, dev) = OpenPage();
			nav.IAP_MODE_CMD();
			Assert.Equal(new byte[] { 8, 0xDD }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(new byte[] { 8, 0xF2 }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
		}

		[Fact]
		public void FastConnectReportFillsTheConnection()
		{
			var (nav, dev) = OpenPage();
			var d = new byte[21];
			d[1] = (byte)HEAD_CMD.FAST_CONN;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_MB_MODE] = 3;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_EQ_SPEC_COUNT] = 14;
			FastConnectReply.Send(() => nav.HidRcvProc("lt67", ref d));
			Assert.Equal(3, nav.fastConnList[0].mb_mode);
			Assert.Equal(14, nav.fastConnList[0].spec_count);
		}

		// Loading the steady-light page runs OPEN.
		[Fact]
		public void NormallyPageOpensOnLoad()
		{
			var page = new MB_NormallyViewModel();
			page.LoadedCmd.Execute(null);
			Assert.True(page.IsEnabled);
		}

		// The rows of the effect pages the MixBottom and MixCircleSetting frames open: mode, then speed low and high.
		[Fact]
		public void EffectPagesQueueTheirModeAndSpeed()
		{
			var (nav, dev) = OpenPage();
			var gradient = new MB_GradientViewModel();
			gradient.GradientSpeed = 500;
			nav.MB_Mode = 4;
			gradient.PageThread_Proc();
			Assert.Equal(new byte[] { 8, 5, 4, 0, 0xF4, 0x01 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 6));
			Assert.Equal(4, nav.fastConnList[0].mb_mode);

			var apm = new MC_ApmGradientViewModel();
			apm.StreamSpeed = 0x0203;
			apm.PageThread_Proc();
			Assert.Equal(new byte[] { 8, 0x0B, 0, 1, 3, 2 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 6));
		}

		// The About page's channel setting queues the receiver channel row.
		[Fact]
		public void AboutChannelQueuesTheReceiverChannelRow()
		{
			var (nav, dev) = OpenPage();
			var about = new AboutViewModel();
			about.G24_Channel = 7;
			about.PageThread_Proc();
			Assert.Equal(new byte[] { (byte)HEAD_CMD.MASTER_PROC, (byte)MASTER_CMD.G24_SET, 7 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		// The Setting page's light-mode buttons reach the device config row.
		[Fact]
		public void SettingLightModeReachesTheDeviceConfigRow()
		{
			var (nav, dev) = OpenPage();
			var setting = new SettingViewModel();
			uint task = nav.newTaskID;
			setting.PageCmd.Execute("PWM");
			Assert.NotEqual(task, nav.newTaskID);
			nav.PageThread_Proc();
			Assert.Equal(3, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 14)[(int)DEV_INDEX.LIGHT_MODE]);
		}
	}
}
