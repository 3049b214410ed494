using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using RenraDex.Keyboard.M96F;
using Xunit;

namespace RenraDex.Tests
{
	public class M96FTests
	{
		// An M96F on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("m96f") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// One init reply packet as the device sends it: report id, 08 00 <stage>, count, number, length, 12 bytes.
		static byte[] Reply(INIT_CMD stage, int all, int cur, byte[] payload, int from)
		{
			var data = new byte[21];
			data[1] = 8;
			data[3] = (byte)stage;
			data[4] = (byte)all;
			data[5] = (byte)(all >> 8);
			data[6] = (byte)cur;
			data[7] = (byte)(cur >> 8);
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
				nav.HidRcvProc("m96f", ref d);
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
		public void DeviceConfigSpreadOverTwoPacketsFillsDevCfgAndAsksForTheLightConfig()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[16];
			cfg[1] = 1; cfg[2] = 200; cfg[7] = 9; cfg[15] = 7;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.devCfg.bright);
			Assert.Equal(9, nav.devCfg.keyDelay);
			Assert.Equal(7, nav.devCfg.multiPlexConfig3);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LIGHT_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		// The board is 18 columns wide: the key, light and Enter tables reach column 17.
		[Fact]
		public void KeyAndLightTablesFillTheLastColumn()
		{
			var (nav, dev) = OpenPage();
			int keySize = InitReply.Size<KeyStruct>();
			var keys = new byte[8 + 6 * 18 * keySize];
			keys[8 + (2 * 18 + 17) * keySize] = 2;           // row 2, column 17: media
			Send(nav, INIT_CMD.KEY_M1_INIT, keys);
			Assert.Equal(2, nav.fullKeyProgM1.key[2, 17].mode);

			int ledSize = InitReply.Size<MT_Led>();
			var leds = new byte[18 * 6 * ledSize];
			leds[(17 * 6 + 5) * ledSize] = 1;               // column 17, row 5: on
			Send(nav, INIT_CMD.MT_INIT, leds);
			Assert.Equal(1, nav.mixTop.led[17, 5].actived);
		}

		[Fact]
		public void RadioReplyFillsTheIdAndChannelTheAboutPageShowsAndAsksForTheDeviceConfig()
		{
			var (nav, dev) = OpenPage();
			Send(nav, INIT_CMD.G24_INIT, new byte[] { 0, 0, 0, 7, 0x78, 0x56, 0x34, 0x12 });
			Assert.Equal(7, nav.g24.channel);
			Assert.Equal(0x12345678u, nav.g24.addr);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.DEV_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void ComboKeyTableAndItsMacroStepsRebuildTheComboKeyThenAskForTheBacklight()
		{
			var (nav, dev) = OpenPage();
			int size = InitReply.Size<CBKStructR6>();
			var table = new byte[8 + 32 * size];
			table[4] = 2;                                   // allStep
			table[7] = 2;                                   // key_cnt
			int key = 8 + size;                             // combo key 1
			table[key] = 1;                                 // is_actived
			table[key + 1] = 1;                             // mode: macro
			table[key + 4 + 5 * 4] = 0x10;                  // trigger, row 5
			table[key + 40] = 2;                            // prog.step
			Send(nav, INIT_CMD.CBK_M1_INIT, table);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.CBK_M1_SEQ_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));

			// intervals 300 and 5, types, columns, rows, buttons, states
			Send(nav, INIT_CMD.CBK_M1_SEQ_INIT, new byte[] { 0x2C, 1, 5, 0, 0, 0, 4, 4, 2, 2, 0, 0, 1, 0 });

			ComboKey k = nav.cbkProg.key[1];
			Assert.Equal(2, nav.cbkProg.key_cnt);
			Assert.True(k.IsActived);
			Assert.Equal(0x10u, k.trig_key[5]);
			Assert.Equal(new uint[] { 300, 5 }, k.prog.interval);
			Assert.Equal(new byte[] { 4, 4 }, k.prog.keyCol);
			Assert.Equal(new byte[] { 1, 0 }, k.prog.status);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.MB_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void LeavingThePageSendsSaveAndLeave()
		{
			var (nav, dev) = OpenPage();

			nav.NAVI_OFF_SAVE_CMD();

			Assert.Equal(new byte[] { 8, (byte)MASTER_CMD.DRIVER_ED }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
		}

		// Loading the donut page runs OPEN.
		[Fact]
		public void DonutPageOpensOnLoad()
		{
			var page = new MB_DonutViewModel();
			page.LoadedCmd.Execute(null);
			Assert.True(page.IsEnabled);
		}

		// The stream and wind pages keep their direction in their own record, not in the ladder's.
		[Fact]
		public void StreamAndWindDirectionsStayInTheirOwnRecords()
		{
			var (nav, _) = OpenPage();
			nav.mixButtom.ladder.dir = 1;
			MB_StreamViewModel.Instance.Dir = 2;
			MB_WindViewModel.Instance.Dir = 3;
			Assert.Equal(new byte[] { 1, 2, 3 }, new[] { nav.mixButtom.ladder.dir, nav.mixButtom.stream.dir, nav.mixButtom.wind.dir });
			Assert.Equal(new byte[] { 2, 3 }, new[] { MB_StreamViewModel.Instance.Dir, MB_WindViewModel.Instance.Dir });
		}

		// Leaving the backlight page while an effect page is open, then coming back, leaves the effect list usable.
		[Fact]
		public void BacklightPageLeftWithAnEffectOpenFreesTheEffectListOnReturn()
		{
			// The state MB_BREATH leaves (its page command also reaches a WPF-typed page, so it is set here).
			var mb = MixButtomViewModel.Instance = new MixButtomViewModel();
			mb.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_BreathPage.xaml", UriKind.Relative);
			mb.IsNaviEnabled = false;

			mb.UnloadedCmd.Execute(null);

			Assert.Null(mb.CurPage);
			Assert.True(mb.IsNaviEnabled);
		}
	}
}
