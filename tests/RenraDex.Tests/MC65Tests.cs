using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using RenraDex.Keyboard.MC65;
using Xunit;

namespace RenraDex.Tests
{
	public class MC65Tests
	{
		// An MC65 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("mc65") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// One init reply packet: report id, 08 00 <stage>, count, number, length, 12 bytes.
		static byte[] Reply(INIT_CMD stage, int all, int cur, byte[] payload, int from)
		{
			var data = new byte[21];
			data[1] = 8;
			data[3] = (byte)stage;
			data[4] = (byte)all;
			data[6] = (byte)cur;
			int len = Math.Min(12, payload.Length - from);
			data[8] = (byte)len;
			Array.Copy(payload, from, data, 9, len);
			return data;
		}

		static byte[] LastRow(byte[,] ring, int writeAddr, int len)
		{
			int row = (writeAddr + ring.GetLength(0) - 1) % ring.GetLength(0);
			var r = new byte[len];
			for (int i = 0; i < len; i++) r[i] = ring[row, i];
			return r;
		}

		[Fact]
		public void DeviceConfigSpreadOverTwoPacketsFillsDevCfgAndAsksForTheLayerKeys()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[16];
			cfg[1] = 1; cfg[2] = 200; cfg[8] = 0x34; cfg[9] = 0x12; cfg[15] = 7;

			var first = Reply(INIT_CMD.DEV_INIT, 2, 1, cfg, 0);
			nav.HidRcvProc("mc65", ref first);
			Assert.Equal(0, dev.sendBuf.writeAddr);
			var last = Reply(INIT_CMD.DEV_INIT, 2, 2, cfg, 12);
			nav.HidRcvProc("mc65", ref last);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.devCfg.bright);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(7, nav.devCfg.multiPlexConfig3);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LAYER_KEY_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void LayerKeysReplyFillsTheFourLayerKeys()
		{
			var (nav, dev) = OpenPage();
			var keys = new byte[16];
			keys[12] = 1; keys[13] = 3; keys[14] = 9;

			var d = Reply(INIT_CMD.LAYER_KEY_INIT, 2, 1, keys, 0);
			nav.HidRcvProc("mc65", ref d);
			d = Reply(INIT_CMD.LAYER_KEY_INIT, 2, 2, keys, 12);
			nav.HidRcvProc("mc65", ref d);

			Assert.Equal(1, nav.layer_key[3].is_actived);
			Assert.Equal(3, nav.layer_key[3].row);
			Assert.Equal(9, nav.layer_key[3].col);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.KEY_M1_CRC_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void APacketThatWouldRunPastTheBufferIsRefused()
		{
			var buf = new byte[16];
			var d = Reply(INIT_CMD.DEV_INIT, 3, 3, new byte[12], 0);
			Assert.False(InitReply.Collect(buf, d));
			d = Reply(INIT_CMD.DEV_INIT, 1, 0, new byte[12], 0);
			Assert.False(InitReply.Collect(buf, d));
		}

		[Fact]
		public void AReplyOfAnotherCommandIsIgnored()
		{
			var (nav, dev) = OpenPage();
			var d = Reply(INIT_CMD.INIT_START, 1, 1, new byte[4], 0);
			d[2] = (byte)MASTER_CMD.DEV;
			nav.HidRcvProc("mc65", ref d);
			Assert.Equal(0, dev.sendBuf.writeAddr);
		}

		[Fact]
		public void FastConnectReplyHandsTheEqSettingsToTheConnection()
		{
			var fc = new FastConn("mc65");
			var f = new byte[20];
			f[(int)FAST_CONN_CMD_INDEX.FC_MB_ACTIVE] = 1;
			f[(int)FAST_CONN_CMD_INDEX.FC_MB_MODE] = 4;
			f[(int)FAST_CONN_CMD_INDEX.FC_EQ_STREAM_SPEED] = 0x10;
			f[(int)FAST_CONN_CMD_INDEX.FC_EQ_MAIN_GAIN] = 0xFE;
			f[(int)FAST_CONN_CMD_INDEX.FC_EQ_SPEC_GAIN + 5] = 3;
			f[(int)FAST_CONN_CMD_INDEX.FC_LIGHT_SYNC_ACTIVE] = 1;

			NavigationViewModel.FastConnState(fc, f);

			Assert.Equal(4, fc.mb_mode);
			Assert.Equal(0x10, fc.eq_stream_speed);
			Assert.Equal(-2, fc.main_gain);
			Assert.Equal(3, fc.spec_gain[5]);
			Assert.Equal(1, fc.light_sync_state);
		}

		[Fact]
		public void PageThreadSendsTheSettingsRow()
		{
			var (nav, dev) = OpenPage();
			nav.devCfg.keyMemNum = 1;
			nav.devCfg.keyDelay = 5;
			nav.devCfg.meArgbSpeed = 0x0203;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 12);
			Assert.Equal(new byte[] { 8, 2, 0, 1, 0, 0, 0, 0, 0, 5, 3, 2 }, row);
		}

		[Fact]
		public void IapModeAndLeavingSendTheirCommands()
		{
			var (nav, dev) = OpenPage();
			nav.IAP_MODE_CMD();
			Assert.Equal(new byte[] { 8, 0xDD }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(new byte[] { 8, 0xF2 }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
		}

		// The circle page's SUB_CLOSE sends the open effect page its CLOSE, which disables it.
		[Fact]
		public void CircleSubCloseClosesTheOpenEffectPage()
		{
			var (_, dev) = OpenPage();
			var host = MixCircleViewModel.Instance;
			host.PageCmd.Execute("MC_STREAM");
			MC_StreamViewModel.Instance.LoadedCmd.Execute(null);
			// the page's thread sends its row before the close, so none lands in a later test's ring
			Assert.True(SpinWait.SpinUntil(() => dev.sendBuf.writeAddr > 0, 2000));
			host.PageCmd.Execute("SUB_CLOSE");
			Assert.False(MC_StreamViewModel.Instance.IsEnabled);
		}

		// A cloned combo keeps its combo-mode flag, as ComboKeyProg's shift on removal relies on.
		[Fact]
		public void ComboCloneKeepsTheComboModeFlag()
		{
			var ck = new ComboKey { isComboMode = 1, mod = new ModKey(), prog = new ProgKey(), media = new MediaKey() };

			Assert.Equal(1, ck.Clone().isComboMode);
		}
	}
}
