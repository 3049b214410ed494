using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using RenraDex.Keyboard.LT64;
using Xunit;

namespace RenraDex.Tests
{
	public class LT64Tests
	{
		// An LT64 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("lt64") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// An init reply split as the device sends it: report id, 08 00 <stage>, count, number, length, 12 bytes a packet.
		static void Send(NavigationViewModel nav, INIT_CMD stage, byte[] payload)
		{
			int all = (payload.Length + 11) / 12;
			for (int n = 1; n <= all; n++)
			{
				var d = new byte[21];
				d[1] = 8; d[3] = (byte)stage;
				d[4] = (byte)all; d[5] = (byte)(all >> 8);
				d[6] = (byte)n; d[7] = (byte)(n >> 8);
				int len = Math.Min(12, payload.Length - (n - 1) * 12);
				d[8] = (byte)len;
				Array.Copy(payload, (n - 1) * 12, d, 9, len);
				nav.HidRcvProc("lt64", ref d);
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
		public void KeyTableOfFourteenColumnsAndItsMacroStepsRebuildTheProgrammedKey()
		{
			var (nav, dev) = OpenPage();
			int size = Marshal.SizeOf(typeof(KeyStruct));
			var table = new byte[8 + 5 * 14 * size];
			table[4] = 2;                                   // allStep
			int at = 8 + (2 * 14 + 13) * size;              // physical row 2, column 13
			table[at] = 1;                                  // mode: macro
			table[at + 16] = 2;                             // prog.step
			Send(nav, INIT_CMD.KEY_M1_INIT, table);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.KEY_M1_SEQ_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
			for (int s = 0; s < 2; s++)
			{
				var d = new byte[21];
				d[1] = 8; d[3] = (byte)INIT_CMD.KEY_M1_SEQ_INIT;
				d[4] = 2; d[6] = (byte)(s + 1);
				d[9] = 13; d[10] = 2;                       // key col, row
				d[13] = (byte)(10 * (s + 1));               // interval
				d[17] = 1; d[18] = 3; d[20] = (byte)(1 - s); // a mouse click: button 3
				nav.HidRcvProc("lt64", ref d);
			}
			var key = nav.fullKeyProgM1.key[2, 13];
			Assert.Equal(1, key.mode);
			Assert.Equal(new uint[] { 10, 20 }, key.prog.interval);
			Assert.Equal(new byte[] { 1, 0 }, key.prog.status);
			Assert.Equal(3, key.prog.mouseButton[1]);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.KEY_M2_CRC_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void MixTopTableFillsFourteenColumnsOfLeds()
		{
			var (nav, dev) = OpenPage();
			int size = Marshal.SizeOf(typeof(MT_Led));
			var table = new byte[14 * 5 * size];
			table[(13 * 5 + 4) * size + 1] = 2;            // column 13, row 4: mode
			Send(nav, INIT_CMD.MT_INIT, table);
			Assert.Equal(2, nav.mixTop.led[13, 4].mode);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.ME_CRC_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void ComboKeyTableFillsTheBindingsAndSkipsStepsWhenThereAreNone()
		{
			var (nav, dev) = OpenPage();
			int size = Marshal.SizeOf(typeof(CBKStruct));
			var table = new byte[8 + 2 * size];
			table[7] = 2;                                   // key_cnt
			int at = 8 + size;                              // the second binding
			table[at] = 1;                                  // is_actived
			table[at + 1] = (byte)KEY_MODE.MEDIA;
			table[at + 2] = 7;                              // media index
			Send(nav, INIT_CMD.CBK_M1_INIT, table);
			Assert.Equal(2, nav.cbkProg.key_cnt);
			Assert.Equal(1, nav.cbkProg.key[1].is_actived);
			Assert.Equal(KEY_MODE.MEDIA, nav.cbkProg.key[1].mode);
			Assert.Equal(7, nav.cbkProg.key[1].media.index);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.MB_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void InitReplyBeforeThePageOpensIsIgnored()
		{
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			Send(nav, INIT_CMD.DEV_INIT, new byte[] { 0, 1, 200 });
			Assert.Equal(0, nav.devCfg.bright);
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
			FastConnectReply.Send(() => nav.HidRcvProc("lt64", ref d));
			Assert.Equal(3, nav.fastConnList[0].mb_mode);
			Assert.Equal(14, nav.fastConnList[0].spec_count);
			Assert.Equal(USBLib.UsbDevice.Mode.FAST_CONN, dev.ConnMode);
		}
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

		// Loading the donut page runs OPEN.
		[Fact]
		public void DonutPageOpensOnLoad()
		{
			var page = new MB_DonutViewModel();
			page.LoadedCmd.Execute(null);
			Assert.True(page.IsEnabled);
		}
	}
}
