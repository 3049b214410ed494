using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using RenraDex.Keyboard.M64F;
using Xunit;

namespace RenraDex.Tests
{
	public class M64FTests
	{
		// An M64F on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("m64f") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// One init reply packet as the device sends it: report id, 08 00 <stage>, count, number, length, 12 bytes.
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
				nav.HidRcvProc("m64f", ref d);
			}
		}

		static byte[] LastRow(byte[,] ring, int writeAddr, int len)
		{
			int row = (writeAddr + ring.GetLength(0) - 1) % ring.GetLength(0);
			var r = new byte[len];
			for (int i = 0; i < len; i++) r[i] = ring[row, i];
			return r;
		}

		static int Off(Type t, string field) => (int)Marshal.OffsetOf(t, field);

		[Fact]
		public void DeviceConfigOverTwoPacketsFillsDevCfgAndAsksForTheDongleSettings()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[16];
			cfg[1] = 1; cfg[2] = 200; cfg[8] = 0x34; cfg[9] = 0x12; cfg[15] = 7;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.devCfg.bright);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(7, nav.devCfg.multiPlexConfig3);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.G24_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void KeyTableAndItsMacroStepsRebuildTheProgrammedKey()
		{
			var (nav, dev) = OpenPage();
			int size = InitReply.Size<KeyStruct>();
			int prog = Off(typeof(KeyStruct), "prog"), mod = Off(typeof(KeyStruct), "mod");
			var table = new byte[8 + 5 * 14 * size];
			table[4] = 2;                                       // allStep
			int k = 8 + (2 * 14 + 3) * size;                    // row 2, col 3
			table[k] = (byte)KEY_MODE.PROG;
			table[k + prog] = 2;                                // prog.step
			table[k + prog + 2] = 1;                            // prog.isRoll
			int m = 8 + (4 * 14 + 13) * size;                   // last key
			table[m + mod + 1] = 3; table[m + mod + 2] = 9;     // mod: to row 3, col 9
			table[m + 2] = 2; table[m + 3] = 0x40;              // media index, data

			Send(nav, INIT_CMD.KEY_M1_INIT, table);
			Assert.Equal((byte)INIT_CMD.KEY_M1_SEQ_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);

			// intervals 300, 40; types; columns; rows; buttons; states
			Send(nav, INIT_CMD.KEY_M1_SEQ_INIT, new byte[] { 0x2C, 1, 40, 0, 0, 0, 3, 3, 2, 2, 0, 0, 1, 0 });

			ProgKey p = nav.fullKeyProgM1.key[2, 3].prog;
			Assert.Equal(new uint[] { 300, 40 }, p.interval);
			Assert.Equal(new byte[] { 3, 3 }, p.keyCol);
			Assert.Equal(new byte[] { 1, 0 }, p.status);
			Assert.Equal(1, p.isRoll);
			Assert.Equal(9, nav.fullKeyProgM1.key[4, 13].mod.keyCol);
			Assert.Equal(0x40, nav.fullKeyProgM1.key[4, 13].media.data);
			Assert.Equal((byte)INIT_CMD.KEY_M2_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void KeyTableWithoutMacrosSkipsTheStepRequest()
		{
			var (nav, dev) = OpenPage();
			Send(nav, INIT_CMD.KEY_M2_INIT, new byte[8 + 5 * 14 * InitReply.Size<KeyStruct>()]);
			Assert.Equal((byte)INIT_CMD.CBK_M1_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void MixEnterTableKeepsItsTwelveByteHeaderApartFromTheCells()
		{
			var (nav, _) = OpenPage();
			int size = InitReply.Size<ME_KeyStruct>();
			var table = new byte[12 + 14 * 5 * size];
			table[6] = 4; table[8] = 0xFF;                      // entire mode, R
			int c = 12 + (13 * 5 + 4) * size;                   // last cell
			table[c + 1] = 1; table[c + 5] = 0x80;              // mode, r

			Send(nav, INIT_CMD.ME_INIT, table);

			Assert.Equal(4, nav.mixEnter.entireMode);
			Assert.Equal(0xFF, nav.mixEnter.entireR);
			Assert.Equal(1, nav.mixEnter.key[13, 4].mode);
			Assert.Equal(0x80, nav.mixEnter.key[13, 4].r);
		}

		[Fact]
		public void APacketPastTheBufferIsDropped()
		{
			var buf = new byte[24];
			var nine = new byte[12] { 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9 };
			Assert.False(InitReply.Collect(buf, Reply(INIT_CMD.MB_INIT, 3, 3, nine, 0).AsSpanSkip1()));
			Assert.True(InitReply.Collect(buf, Reply(INIT_CMD.MB_INIT, 2, 2, new byte[] { 9 }, 0).AsSpanSkip1()));
			Assert.Equal(9, buf[12]);
			Assert.Equal(0, buf[13]);
		}

		[Fact]
		public void DeviceConfigRowCarriesTheSettingsAtTheirOffsets()
		{
			var (nav, dev) = OpenPage();
			nav.devCfg.bright = 90;
			nav.devCfg.keyMemNum = 1;
			nav.devCfg.meSpreadSpeed = 0x0312;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 18);
			Assert.Equal(new byte[] { 8, 2 }, new[] { row[0], row[1] });
			Assert.Equal(1, row[3]);
			Assert.Equal(90, row[4]);
			Assert.Equal(new byte[] { 0x12, 0x03 }, new[] { row[12], row[13] });
		}

		[Fact]
		public void LeavingThePageAndEnteringIapSendTheirCommands()
		{
			var (nav, dev) = OpenPage();
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(new byte[] { 8, 0xF2 }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
			nav.IAP_MODE_CMD();
			Assert.Equal(new byte[] { 8, 0xDD }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
		}

		[Fact]
		public void FastConnectReplyHandsTheEqSettingsToTheConnection()
		{
			var (nav, _) = OpenPage();
			var d = new byte[21];
			d[1] = (byte)HEAD_CMD.FAST_CONN;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_DEV_MODE] = 0x10;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_MB_MODE] = 1;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_EQ_SPEC_GAIN + 5] = 0xFF;

			FastConnectReply.Send(() => nav.HidRcvProc("m64f", ref d));

			FastConn fc = nav.fastConnList[0];
			Assert.Equal(1, fc.is_low_power);
			Assert.Equal(1, fc.mb_mode);
			Assert.Equal(-1, fc.spec_gain[5]);
			Assert.Equal(USBLib.UsbDevice.Mode.FAST_CONN, fc.hidDev.ConnMode);
		}

		[Fact]
		public void CircleStreamRowCarriesItsSpeedLowByteFirst()
		{
			var (nav, dev) = OpenPage();
			nav.mixCircle.stream.speed1 = 0x0201;
			MC_StreamViewModel.Instance.PageThread_Proc();
			var row = LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 6);
			Assert.Equal(new byte[] { 8, (byte)MASTER_CMD.MC, 0, 5, 1, 2 }, row);
		}

		// A copy of a combo binding keeps its combo-mode flag.
		[Fact]
		public void ComboKeyCloneKeepsItsComboMode()
		{
			var cbk = new ComboKey { isComboMode = 1, mod = new ModKey(), prog = new ProgKey(), media = new MediaKey() };
			Assert.Equal(1, cbk.Clone().isComboMode);
		}

		// Each table the export writes reads back through the import's binder, which every model's import shares; a file holding another type is refused.
		[Fact]
		public void ExportedTablesLoadThroughTheImportBinder()
		{
			var binder = (SerializationBinder)Activator.CreateInstance(typeof(NavigationViewModel).Assembly.GetType("RenraDex.ImportBinder"));
			var asso = new FastConn.AssociateIO { list = new System.Collections.ObjectModel.ObservableCollection<MixButtomAssociate> { new MixButtomAssociate(0, "a.exe", "a", 1) } };
			foreach (object table in new object[] { new FullKeyProg(), new ComboKeyProg(), new MixEnter(), new MixTopIO { led = new MT_Led[14, 5] }, asso })
			{
				var s = new MemoryStream();
				new BinaryFormatter().Serialize(s, table);
				s.Position = 0;
				Assert.IsType(table.GetType(), new BinaryFormatter { Binder = binder }.Deserialize(s));
			}
			// On .NET Framework the reader also binds each field's declared type (Mono skips the class-typed ones).
			foreach (Type t in new[] { typeof(ComboKey), typeof(MixButtomAssociate), typeof(System.Collections.ObjectModel.ObservableCollection<MixButtomAssociate>) })
				foreach (FieldInfo f in FormatterServices.GetSerializableMembers(t))
					Assert.Equal(f.FieldType, binder.BindToType(f.FieldType.Assembly.FullName, f.FieldType.FullName));
			var foreign = new MemoryStream();
			new BinaryFormatter().Serialize(foreign, new System.Collections.ArrayList());
			foreign.Position = 0;
			Assert.Throws<SerializationException>(() => new BinaryFormatter { Binder = binder }.Deserialize(foreign));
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

	static class M64FReply
	{
		public static byte[] AsSpanSkip1(this byte[] data)
		{
			var f = new byte[data.Length - 1];
			Array.Copy(data, 1, f, 0, f.Length);
			return f;
		}
	}
}
