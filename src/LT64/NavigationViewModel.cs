/*
 * Drives the settings pages for one connected keyboard at a time. conn_index picks the active
 * entry in fastConnList, and devCfg's packed bit flags are exposed as bindable properties. Most
 * setters advance newTaskID, and PageThread_Proc packs all of devCfg into one report in the
 * connection's naviSendBuf ring, while init and master commands use the separate sendBuf ring. Key
 * programs, combo keys, mix-enter, mix-top LEDs, associations and EQ gain are saved with
 * BinaryFormatter, each stamped with a uid that is checked on import. LoadedCmd_Execute must set
 * conn_index before PageCmd "OPEN" runs, and Hid_Disconnected keeps that index pointing at the
 * same device when entries are removed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Threading;
using RenraDex.Helpers;
using RenraDex.LightSync;

namespace RenraDex.Keyboard.LT64
{
	public partial class NavigationViewModel : ViewModelBase
	{
		/// <summary>
		/// Picks which saved block ReadMemery, MemToBinFile and BinFileToMem handle. KEY_M1 and
		/// KEY_M2 are 0 and 1 and the rest are explicit values from 16 to 128; those methods use
		/// them only as switch labels, never as offsets into memory.
		/// </summary>
		public enum MEM_NUM
		{
			KEY_M1,
			KEY_M2,
			ME_M1 = 16,
			MT_M1 = 32,
			MB_ASSOCIATE_M1 = 48,
			CBK_M1 = 64,
			EQ_GAIN = 128
		}

		/// <summary>
		/// Backing field for the lazily created singleton; many members below go through Instance
		/// rather than this, so a replacement set via the setter is what they touch.
		/// </summary>
		private static NavigationViewModel instance;

		public G24_Config g24;

		/// <summary>
		/// Byte fields of this configuration back the setting properties below and are copied one
		/// by one into the report that PageThread_Proc builds.
		/// </summary>
		public DevCfg devCfg;

		public layer_key_t[] layer_key = new layer_key_t[4];

		private byte[] memBuf = new byte[24576];

		/// <summary>
		/// Binds the C runtime memcpy with the Cdecl convention: it copies count bytes from src to
		/// dst through raw pointers, so both regions must hold at least count bytes and the caller
		/// must be in an unsafe context.
		/// </summary>
		[DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
		public unsafe static extern void memcpy(void* dst, void* src, int count);

		public static NavigationViewModel Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new NavigationViewModel();
				}
				return instance;
			}
			set
			{
				instance = value;
			}
		}

		private FullKeyProgStruct keyProgStruct = default(FullKeyProgStruct);

		/// <summary>
		/// Set by BinFileToMem to whichever of fullKeyProgM1 or fullKeyProgM2 was just imported.
		/// </summary>
		public FullKeyProg fullKeyProg;

		public FullKeyProg fullKeyProgM1;

		public FullKeyProg fullKeyProgM2;

		private CBKProgStruct cbkProgStruct = default(CBKProgStruct);

		public ComboKeyProg cbkProg;

		private MixEnterStruct meProgStruct = default(MixEnterStruct);

		public MixEnter mixEnter;

		/// <summary>
		/// Scratch targets for BinFileToMem's first, validating pass; only their uid is checked
		/// before the file is read again into the live fields.
		/// </summary>
		public FullKeyProg importKeyprog;

		public ComboKeyProg importCBKProg;

		public MixEnter importMixEnter;

		public MixButtom mixButtom;

		public MixCircle mixCircle;

		public MixTop mixTop;

		/// <summary>
		/// Serializable copy of mixTop's 14 by 5 LED grid used for MT_M1 export and import;
		/// BinFileToMem replaces the whole object when it reads a file.
		/// </summary>
		private MixTopIO mixTopIO = new MixTopIO();

		public EqGainData eqGainData = new EqGainData();

		private CBKProgStruct111 cpStruct = default(CBKProgStruct111);

		public List<FastConn> fastConnList = new List<FastConn>();

		/// <summary>
		/// Index of the active entry in fastConnList, or -1 when none is active; every send helper
		/// checks it first, and Hid_Disconnected shifts it down when an earlier entry is removed so
		/// it keeps naming the same device.
		/// </summary>
		public int conn_index = -1;

		private uint[,] chipIdTable = new uint[,]
		{
			{ 7340106u, 876040464u, 825832500u },
			{ 6619211u, 876040464u, 825832500u },
			{ 6946891u, 876040464u, 825832500u }
		};

		private byte[] chipIdBuf = new byte[10];

		private string baseDir;

		/// <summary>
		/// Folder holding the k1, k2, me1, cbk1, asc1 and eqg1 .bin files; ReadMemery and
		/// MemToBinFile show a message and end the process when it is null, while EqGainSave just
		/// skips.
		/// </summary>
		private string configDir;

		private bool isFnPressed;

		private bool isLoading;

		private bool isFirstLoad;

		private bool isHitTestVisible;

		private string romVer;

		private bool stateFlag1;

		private bool stateFlag2;

		private bool stateFlag3;

		private bool stateFlag4;

		public bool IsFnPressed
		{
			get
			{
				return isFnPressed;
			}
			set
			{
				isFnPressed = value;
				RaisePropertyChanged("IsFnPressed");
			}
		}

		public bool IsLoading
		{
			get
			{
				return isLoading;
			}
			set
			{
				isLoading = value;
				RaisePropertyChanged("IsLoading");
			}
		}

		public bool IsFirstLoad
		{
			get
			{
				return isFirstLoad;
			}
			set
			{
				isFirstLoad = value;
				RaisePropertyChanged("IsFirstLoad");
			}
		}

		public bool IsHitTestVisible
		{
			get
			{
				return isHitTestVisible;
			}
			set
			{
				isHitTestVisible = value;
				RaisePropertyChanged("IsHitTestVisible");
			}
		}

		/// <summary>
		/// Only a real change raises the notification and advances newTaskID, so writing the
		/// current value again leaves the counter alone.
		/// </summary>
		public byte KeyDelay
		{
			get
			{
				return devCfg.keyDelay;
			}
			set
			{
				if (devCfg.keyDelay != value)
				{
					devCfg.keyDelay = value;
					RaisePropertyChanged("KeyDelay");
					newTaskID++;
				}
			}
		}

		/// <summary>
		/// Unlike most setters here it writes without a change check and does not touch newTaskID;
		/// IsUsbMode and IsLowPower derive from this byte but raise no notification of their own.
		/// </summary>
		public byte DevPlexConfig
		{
			get
			{
				return devCfg.devPlexConfig;
			}
			set
			{
				devCfg.devPlexConfig = value;
				RaisePropertyChanged("DevPlexConfig");
			}
		}

		public bool IsUsbMode
		{
			get
			{
				// The low three bits form a mode field and 5 is treated as USB; for example 0x0D
				// has low bits 5, so it counts as USB even though bit 3 is also set.
				if ((devCfg.devPlexConfig & 7) == 5)
				{
					return true;
				}
				return false;
			}
		}

		public bool IsLowPower
		{
			get
			{
				// Bit 3 counts only outside USB mode: 0x0C has low bits 4 and bit 3 set, so it
				// reports low power, while 0x0D does not.
				if (!IsUsbMode && (devCfg.devPlexConfig & 8) == 8)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Writes both the shared mixButtom and the active connection's mb_mode so the two stay in
		/// step; the int is truncated to a byte, so 256 would store 0, and newTaskID is not
		/// advanced.
		/// </summary>
		public int MB_Mode
		{
			get
			{
				return Instance.mixButtom.mode;
			}
			set
			{
				Instance.mixButtom.mode = (byte)value;
				if (conn_index != -1)
				{
					fastConnList[conn_index].mb_mode = (byte)value;
				}
				RaisePropertyChanged("MB_Mode");
			}
		}

		public int MC_Mode
		{
			get
			{
				return Instance.mixCircle.mode;
			}
			set
			{
				if (Instance.mixCircle.mode != value)
				{
					Instance.mixCircle.mode = (byte)value;
					RaisePropertyChanged("MC_Mode");
				}
			}
		}

		/// <summary>
		/// circleSync is stored as 0 or 1 through Convert.ToByte; switching it on also executes
		/// SUB_CLOSE on MixCircleViewModel's page command.
		/// </summary>
		public bool MC_Sync
		{
			get
			{
				return Convert.ToBoolean(Instance.devCfg.circleSync);
			}
			set
			{
				if (Instance.devCfg.circleSync != Convert.ToByte(value))
				{
					Instance.devCfg.circleSync = Convert.ToByte(value);
					RaisePropertyChanged("MC_Sync");
					newTaskID++;
					if (Instance.devCfg.circleSync == 1)
					{
						MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
					}
				}
			}
		}

		/// <summary>
		/// Truncated to a byte like MB_Mode; raises no property notification and only advances
		/// newTaskID on an actual change.
		/// </summary>
		public int Bright
		{
			get
			{
				return Instance.devCfg.bright;
			}
			set
			{
				if (Instance.devCfg.bright != value)
				{
					Instance.devCfg.bright = (byte)value;
					Instance.newTaskID++;
				}
			}
		}

		public byte LightMode
		{
			get
			{
				return Instance.devCfg.light_mode;
			}
			set
			{
				if (Instance.devCfg.light_mode != value)
				{
					Instance.devCfg.light_mode = value;
					Instance.newTaskID++;
				}
			}
		}

		/// <summary>
		/// Bit 0 of multiPlexConfig, cleared with mask 254. Clearing it also zeroes the active
		/// connection's light_sync_state, and there is no change check, so every write advances
		/// newTaskID.
		/// </summary>
		public bool MixButtomActived
		{
			get
			{
				if ((devCfg.multiPlexConfig & 1) != 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					devCfg.multiPlexConfig |= 1;
					if (conn_index != -1)
					{
						fastConnList[conn_index].is_mb_actived = 1;
					}
				}
				else
				{
					devCfg.multiPlexConfig &= 254;
					if (conn_index != -1)
					{
						fastConnList[conn_index].is_mb_actived = 0;
						fastConnList[conn_index].light_sync_state = 0;
					}
				}
				newTaskID++;
			}
		}

		/// <summary>
		/// The flag properties from here on share one pattern: OR with the bit sets it, AND with
		/// 255 minus the bit clears it (2 and 253 here), and every write advances newTaskID even
		/// when the value is unchanged.
		/// </summary>
		public bool MixTopActived
		{
			get
			{
				if ((devCfg.multiPlexConfig & 2) != 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					devCfg.multiPlexConfig |= 2;
				}
				else
				{
					devCfg.multiPlexConfig &= 253;
				}
				newTaskID++;
			}
		}

		public bool MixEnterActived
		{
			get
			{
				if ((devCfg.multiPlexConfig & 4) != 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					devCfg.multiPlexConfig |= 4;
				}
				else
				{
					devCfg.multiPlexConfig &= 251;
				}
				newTaskID++;
			}
		}

		/// <summary>
		/// Bit 4 of multiPlexConfig; the only flag property in this group that also raises a
		/// property notification.
		/// </summary>
		public bool MixEnterEntire
		{
			get
			{
				if ((devCfg.multiPlexConfig & 0x10) != 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					devCfg.multiPlexConfig |= 16;
				}
				else
				{
					devCfg.multiPlexConfig &= 239;
				}
				RaisePropertyChanged("MixEnterEntire");
				newTaskID++;
			}
		}

		public bool MixCircleActived
		{
			get
			{
				if ((devCfg.multiPlexConfig & 8) != 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					devCfg.multiPlexConfig |= 8;
				}
				else
				{
					devCfg.multiPlexConfig &= 247;
				}
				newTaskID++;
			}
		}

		/// <summary>
		/// multiPlexConfig bits used by these properties are 0 through 5 and bit 7; this one is bit
		/// 5.
		/// </summary>
		public bool WirelessSleep
		{
			get
			{
				if ((devCfg.multiPlexConfig & 0x20) != 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					devCfg.multiPlexConfig |= 32;
				}
				else
				{
					devCfg.multiPlexConfig &= 223;
				}
				newTaskID++;
			}
		}

		public bool PowerLimit
		{
			get
			{
				if ((devCfg.multiPlexConfig & 0x80) != 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					devCfg.multiPlexConfig |= 128;
				}
				else
				{
					devCfg.multiPlexConfig &= 127;
				}
				newTaskID++;
			}
		}

		public byte MixCircleBright
		{
			get
			{
				return Instance.devCfg.circleBright;
			}
			set
			{
				if (Instance.devCfg.circleBright != value)
				{
					Instance.devCfg.circleBright = value;
					Instance.newTaskID++;
				}
			}
		}

		/// <summary>
		/// Low nibble of multiPlexConfig2, which shares the byte with the flags in bits 4 to 7. The
		/// setter keeps the high nibble with &amp; 0xF0 and then ORs in the value; for example 0x35
		/// set to 9 becomes 0x30 | 9 = 0x39. Values must stay within 0 to 15, because 0x12 would
		/// also set bit 4, which IsHighFPS reads.
		/// </summary>
		public byte SleepTime
		{
			get
			{
				return (byte)(devCfg.multiPlexConfig2 & 0xF);
			}
			set
			{
				if ((byte)(devCfg.multiPlexConfig2 & 0xF) != value)
				{
					devCfg.multiPlexConfig2 = (byte)(devCfg.multiPlexConfig2 & 0xF0);
					devCfg.multiPlexConfig2 |= value;
					Instance.newTaskID++;
				}
			}
		}

		/// <summary>
		/// Bits 4 to 7 of multiPlexConfig2 are IsHighFPS (0x10), ComboWakeUp (0x20), IsWinLock
		/// (0x40) and CBKActived (0x80).
		/// </summary>
		public bool IsHighFPS
		{
			get
			{
				if ((devCfg.multiPlexConfig2 & 0x10) != 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					devCfg.multiPlexConfig2 |= 16;
				}
				else
				{
					devCfg.multiPlexConfig2 &= 239;
				}
				newTaskID++;
			}
		}

		public bool ComboWakeUp
		{
			get
			{
				if ((devCfg.multiPlexConfig2 & 0x20) != 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					devCfg.multiPlexConfig2 |= 32;
				}
				else
				{
					devCfg.multiPlexConfig2 &= 223;
				}
				newTaskID++;
			}
		}

		public bool IsWinLock
		{
			get
			{
				if ((devCfg.multiPlexConfig2 & 0x40) != 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					devCfg.multiPlexConfig2 |= 64;
				}
				else
				{
					devCfg.multiPlexConfig2 &= 191;
				}
				newTaskID++;
			}
		}

		public bool CBKActived
		{
			get
			{
				if ((devCfg.multiPlexConfig2 & 0x80) != 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					devCfg.multiPlexConfig2 |= 128;
				}
				else
				{
					devCfg.multiPlexConfig2 &= 127;
				}
				newTaskID++;
			}
		}

		/// <summary>
		/// multiPlexConfig3 bits 0, 2 and 3 are FnAltSwap, AutoLightOff and DynBright; bit 1 is not
		/// touched by any property here.
		/// </summary>
		public bool FnAltSwap
		{
			get
			{
				if ((devCfg.multiPlexConfig3 & 1) != 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					devCfg.multiPlexConfig3 |= 1;
				}
				else
				{
					devCfg.multiPlexConfig3 &= 254;
				}
				newTaskID++;
			}
		}

		public bool AutoLightOff
		{
			get
			{
				if ((devCfg.multiPlexConfig3 & 4) != 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					devCfg.multiPlexConfig3 |= 4;
				}
				else
				{
					devCfg.multiPlexConfig3 &= 251;
				}
				newTaskID++;
			}
		}

		public bool DynBright
		{
			get
			{
				if ((devCfg.multiPlexConfig3 & 8) != 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					devCfg.multiPlexConfig3 |= 8;
				}
				else
				{
					devCfg.multiPlexConfig3 &= 247;
				}
				newTaskID++;
			}
		}

		/// <summary>
		/// Always prefixes "v", so a null romVer reads as just "v".
		/// </summary>
		public string RomVer
		{
			get
			{
				return "v" + romVer;
			}
			set
			{
				romVer = value;
				RaisePropertyChanged("RomVer");
			}
		}

		public override bool LoadedCmd_CanExecute(object parameter)
		{
			return true;
		}

		/// <summary>
		/// Ends a session. With a valid active entry that has an open HID device it queues the
		/// off-save report; it then resets mre and copies newTaskID into oldTaskID so the two
		/// counters match, clears conn_index and sends DISCONNECTED to the main window.
		/// </summary>
		public override void UnloadedCmd_Execute(object parameter)
		{
			if (conn_index != -1)
			{
				// Guards the indexing below: an index past the list end goes through
				// MainWindowViewModel.Restart with a tag string instead of reading the list.
				if (conn_index > fastConnList.Count - 1)
				{
					MainWindowViewModel.Restart("断连时序异常_navi_t1");
				}
				else if (fastConnList[conn_index].hidDev != null)
				{
					NAVI_OFF_SAVE_CMD();
				}
			}
			if (tPage != null)
			{
				mre.Reset();
				oldTaskID = newTaskID;
			}
			conn_index = -1;
			MainWindowViewModel.Instance.PageCmd.Execute("DISCONNECTED");
		}

		/// <summary>
		/// Finds the entry whose dev_path matches the sender, unregisters it from sync and music,
		/// and removes it. It then repairs conn_index: if the lost entry was active, the page is
		/// cleared and the main page shown; if it came earlier, the index moves down one (active 2,
		/// entry 0 lost, conn_index becomes 1). When nothing matches, lostIndex stays -1, which
		/// equals conn_index when no device is active, so the page is cleared then too.
		/// </summary>
		public void Hid_Disconnected(object sender, EventArgs e)
		{
			int lostIndex = -1;
			for (int i = 0; i < fastConnList.Count; i++)
			{
				if ((sender as USBLib.UsbDevice).DevPath == fastConnList[i].dev_path)
				{
					lostIndex = i;
					break;
				}
			}
			if (lostIndex != -1)
			{
				SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[lostIndex].dev_path);
				CommonMusic.Instance.DisConnect(fastConnList[lostIndex]);
				fastConnList.RemoveAt(lostIndex);
			}
			if (lostIndex == conn_index)
			{
				conn_index = -1;
				CurPage = null;
				IsEnabled = false;
				MainWindowViewModel.Instance.IsPageShow = true;
			}
			else if (lostIndex < conn_index)
			{
				conn_index--;
			}
		}

		/// <summary>
		/// Picks the entry whose dev_path equals the main window's newDevPath and opens a UsbDevice
		/// for it on first use, with HidRcvProc and Hid_Disconnected as callbacks. It then shares
		/// that device as curUsbDev and runs OPEN. If no path matches, conn_index keeps its
		/// previous value, and an out-of-range value restarts the app.
		/// </summary>
		public override void LoadedCmd_Execute(object parameter)
		{
			IsLoading = true;
			for (int i = 0; i < fastConnList.Count; i++)
			{
				if (fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath)
				{
					conn_index = i;
					break;
				}
			}
			if (conn_index < 0 || conn_index > fastConnList.Count - 1)
			{
				MainWindowViewModel.Restart("slot not exists3");
			}
			// A connection keeps its UsbDevice across page loads, so the device and its music link
			// are created only once per entry.
			if (fastConnList[conn_index].hidDev == null)
			{
				bool test_result = false;
				fastConnList[conn_index].hidDev = new USBLib.UsbDevice(MainWindowViewModel.Instance.mainHandle, MainWindowViewModel.Instance.newDevPath, MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.LT64, 3], HidRcvProc, Hid_Disconnected, out test_result);
				CommonMusic.Instance.Connect(fastConnList[conn_index]);
			}
			MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;
			PageCmd.Execute("OPEN");
		}

		public override bool PageCmd_CanExecute(object parameter)
		{
			return true;
		}

		/// <summary>
		/// Maps the current page Uri back to the command that opens it, so PageCmd_Execute can skip
		/// a command for the page already shown; a null or unknown Uri gives NULL.
		/// </summary>
		private NaviPageCMD GetCMD(Uri uri)
		{
			if (uri == null)
			{
				return NaviPageCMD.NULL;
			}
			switch (uri.ToString())
			{
			case "Keyboard/LT64/KeyProg.xaml":
				return NaviPageCMD.KEY_PROG;
			case "Keyboard/LT64/ComboKeyProg.xaml":
				return NaviPageCMD.COMBO_KEY_PROG;
			case "Keyboard/LT64/MixButtom.xaml":
				return NaviPageCMD.MIX_BUTTOM;
			case "Keyboard/LT64/MixCircle.xaml":
				return NaviPageCMD.MIX_CIRCLE;
			case "Keyboard/LT64/MixEnter.xaml":
				return NaviPageCMD.MIX_ENTER;
			case "Keyboard/LT64/MixTop.xaml":
				return NaviPageCMD.MIX_TOP;
			case "Keyboard/LT64/Setting.xaml":
				return NaviPageCMD.SETTING;
			case "Keyboard/LT64/About.xaml":
				return NaviPageCMD.ABOUT;
			default:
				return NaviPageCMD.NULL;
			}
		}

		/// <summary>
		/// Parses the string case-insensitively into NaviPageCMD, and Enum.Parse throws on a name
		/// that is not a member.
		/// </summary>
		public override void PageCmd_Execute(object parameter)
		{
			NaviPageCMD cmd = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, ignoreCase: true);
			if (cmd == GetCMD(CurPage))
			{
				return;
			}
			switch (cmd)
			{
			// Creates fresh key, combo and mix-enter models and starts the page thread through
			// PageThreadInit only when tPage is null. It sets mre, puts the active device into
			// INIT mode and queues INIT_START on sendBuf.
			case NaviPageCMD.OPEN:
				fullKeyProgM1 = new FullKeyProg();
				fullKeyProgM2 = new FullKeyProg();
				cbkProg = new ComboKeyProg();
				mixEnter = new MixEnter();
				if (tPage == null)
				{
					PageThreadInit(30);
				}
				mre.Set();
				IsEnabled = true;
				IsHitTestVisible = true;
				if (conn_index != -1)
				{
					fastConnList[conn_index].hidDev.ConnMode = USBLib.UsbDevice.Mode.INIT;
				}
				else
				{
					MainWindowViewModel.Restart("slot not exists4");
				}
				SendInitCmd(INIT_CMD.INIT_START);
				break;
			case NaviPageCMD.KEY_PROG:
				FullKeyProgViewModel.Instance.CurPage = null;
				CurPage = new Uri("Keyboard/LT64/KeyProg.xaml", UriKind.Relative);
				break;
			case NaviPageCMD.COMBO_KEY_PROG:
				FullKeyProgViewModel.Instance.CurPage = null;
				CurPage = new Uri("Keyboard/LT64/ComboKeyProg.xaml", UriKind.Relative);
				break;
			case NaviPageCMD.MIX_BUTTOM:
				// Zeroes the active connection's light_sync_state and clears the child view
				// model's CurPage before switching to the mix-buttom page.
				fastConnList[conn_index].light_sync_state = 0;
				MixButtomViewModel.Instance.CurPage = null;
				CurPage = new Uri("Keyboard/LT64/MixButtom.xaml", UriKind.Relative);
				break;
			case NaviPageCMD.MIX_TOP:
				CurPage = new Uri("Keyboard/LT64/MixTop.xaml", UriKind.Relative);
				break;
			case NaviPageCMD.MIX_ENTER:
				MixEnterViewModel.Instance.CurPage = null;
				CurPage = new Uri("Keyboard/LT64/MixEnter.xaml", UriKind.Relative);
				break;
			case NaviPageCMD.MIX_CIRCLE:
				MixCircleViewModel.Instance.CurPage = null;
				CurPage = new Uri("Keyboard/LT64/MixCircle.xaml", UriKind.Relative);
				break;
			// Closes from the inside out: when MixButtom or MixCircle has an open child page,
			// SUB_CLOSE goes to that child; otherwise this view is disabled and the main page is
			// shown.
			case NaviPageCMD.CLOSE:
				if (CurPage == null)
				{
					IsEnabled = false;
					MainWindowViewModel.Instance.IsPageShow = true;
					break;
				}
				switch (CurPage.ToString())
				{
				case "Keyboard/LT64/MixButtom.xaml":
					if (MixButtomViewModel.Instance.CurPage != null)
					{
						MixButtomViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
					}
					else
					{
						IsEnabled = false;
						MainWindowViewModel.Instance.IsPageShow = true;
					}
					break;
				case "Keyboard/LT64/MixCircle.xaml":
					if (MixCircleViewModel.Instance.CurPage != null)
					{
						MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
					}
					else
					{
						IsEnabled = false;
						MainWindowViewModel.Instance.IsPageShow = true;
					}
					break;
				default:
					IsEnabled = false;
					MainWindowViewModel.Instance.IsPageShow = true;
					break;
				}
				break;
			case NaviPageCMD.SETTING:
				CurPage = new Uri("Keyboard/LT64/Setting.xaml", UriKind.Relative);
				break;
			// Queues the reset report on naviSendBuf and turns off hit testing; IAP_MODE below
			// does the same with its own command code.
			case NaviPageCMD.FACTORY_RESET:
				FACTORY_RESET_CMD();
				IsHitTestVisible = false;
				break;
			case NaviPageCMD.ABOUT:
				CurPage = new Uri("Keyboard/LT64/About.xaml", UriKind.Relative);
				break;
			case NaviPageCMD.IAP_MODE:
				IAP_MODE_CMD();
				IsHitTestVisible = false;
				break;
			case NaviPageCMD.TEST:
				IsEnabled = true;
				break;
			}
		}

		/// <summary>
		/// Writes one report into the slot of the sendBuf ring at writeAddr: byte 0 is 8, byte 1 is
		/// 0 and byte 2 is the init step, while other bytes of the slot keep what was last written
		/// there. writeAddr wraps at 512, so slot 511 is followed by slot 0.
		/// </summary>
		private void SendInitCmd(INIT_CMD param)
		{
			if (conn_index != -1)
			{
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0;
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)param;
				fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
				fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}

		/// <summary>
		/// Loads one block from configDir only when its file exists and the CRC from BinCrcToOCrc
		/// equals ADR. It returns false after loading and true when nothing was loaded. Only
		/// KEY_M1, KEY_M2, ME_M1 and CBK_M1 have files; any other value shows a message and exits.
		/// </summary>
		private bool ReadMemery(MEM_NUM memNum, uint ADR)
		{
			if (configDir == null)
			{
				MessageBox.Show("请以正常方式运行程序.");
				Environment.Exit(0);
			}
			string path = null;
			switch (memNum)
			{
			case MEM_NUM.KEY_M1:
				path = configDir + "\\k1.bin";
				break;
			case MEM_NUM.KEY_M2:
				path = configDir + "\\k2.bin";
				break;
			case MEM_NUM.ME_M1:
				path = configDir + "\\me1.bin";
				break;
			case MEM_NUM.CBK_M1:
				path = configDir + "\\cbk1.bin";
				break;
			default:
				MessageBox.Show("读档出错.");
				Environment.Exit(0);
				break;
			}
			bool canLoad = true;
			if (!Directory.Exists(configDir))
			{
				canLoad = false;
				Directory.CreateDirectory(configDir);
			}
			uint crc = 0u;
			// The Binder is given to BinaryFormatter, which hands it the type names stored in the
			// file during Deserialize.
			IFormatter formatter = new BinaryFormatter { Binder = new ImportBinder() };
			if (!File.Exists(path))
			{
				canLoad = false;
			}
			else
			{
				crc = ChecksumTools.Crc32.BinCrcToOCrc(path);
			}
			// Any mismatch, including a missing file that leaves crc at 0, keeps the current
			// object as it is.
			if (crc != ADR)
			{
				canLoad = false;
			}
			if (canLoad)
			{
				Stream serializationStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None);
				switch (memNum)
				{
				case MEM_NUM.KEY_M1:
					fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(serializationStream);
					break;
				case MEM_NUM.KEY_M2:
					fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(serializationStream);
					break;
				case MEM_NUM.ME_M1:
					mixEnter = (MixEnter)formatter.Deserialize(serializationStream);
					break;
				case MEM_NUM.CBK_M1:
					cbkProg = (ComboKeyProg)formatter.Deserialize(serializationStream);
					break;
				}
				serializationStream.Close();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Serializes one block either to full_name for an export or to its fixed file in
		/// configDir, stamping the block's uid first so BinFileToMem can recognise it. Non-export
		/// names exist for KEY_M1, KEY_M2, CBK_M1, ME_M1, MB_ASSOCIATE_M1 and EQ_GAIN; any other
		/// value shows a message and exits. FileMode.Create truncates an existing file.
		/// </summary>
		public void MemToBinFile(MEM_NUM num, bool is_export, string full_name)
		{
			string filePath = null;
			if (is_export)
			{
				if (full_name == null)
				{
					MessageBox.Show("输出路径错误.");
					return;
				}
				filePath = full_name;
			}
			else
			{
				if (configDir == null)
				{
					MessageBox.Show("请以正常方式运行程序.");
					Environment.Exit(0);
				}
				if (!Directory.Exists(configDir))
				{
					Directory.CreateDirectory(configDir);
				}
				switch (num)
				{
				case MEM_NUM.KEY_M1:
					filePath = configDir + "\\k1.bin";
					break;
				case MEM_NUM.KEY_M2:
					filePath = configDir + "\\k2.bin";
					break;
				case MEM_NUM.CBK_M1:
					filePath = configDir + "\\cbk1.bin";
					break;
				case MEM_NUM.ME_M1:
					filePath = configDir + "\\me1.bin";
					break;
				case MEM_NUM.MB_ASSOCIATE_M1:
					filePath = configDir + "\\asc1.bin";
					break;
				case MEM_NUM.EQ_GAIN:
					filePath = configDir + "\\eqg1.bin";
					break;
				default:
					MessageBox.Show("读档出错.");
					Environment.Exit(0);
					break;
				}
			}
			if (filePath == null)
			{
				MessageBox.Show("文件路径错误.");
				return;
			}
			IFormatter formatter = new BinaryFormatter();
			Stream serializationStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
			switch (num)
			{
			case MEM_NUM.KEY_M1:
				// KEY_M1 and KEY_M2 share one uid, and BinFileToMem accepts that value for both,
				// so either key file can be imported into either slot.
				fullKeyProgM1.uid = 546766849u;
				formatter.Serialize(serializationStream, fullKeyProgM1);
				break;
			case MEM_NUM.KEY_M2:
				fullKeyProgM2.uid = 546766849u;
				formatter.Serialize(serializationStream, fullKeyProgM2);
				break;
			case MEM_NUM.CBK_M1:
				cbkProg.uid = 546766853u;
				formatter.Serialize(serializationStream, cbkProg);
				break;
			case MEM_NUM.ME_M1:
				mixEnter.uid = 546766850u;
				formatter.Serialize(serializationStream, mixEnter);
				break;
			case MEM_NUM.MT_M1:
				mixTopIO.uid = 546766851u;
				// A fresh mixTopIO has no grid, so it is allocated once at 14 by 5 and then
				// overwritten from mixTop on each export.
				if (mixTopIO.led == null)
				{
					mixTopIO.led = new MT_Led[14, 5];
				}
				for (int i = 0; i < 14; i++)
				{
					for (int j = 0; j < 5; j++)
					{
						mixTopIO.led[i, j] = mixTop.led[i, j];
					}
				}
				formatter.Serialize(serializationStream, mixTopIO);
				break;
			case MEM_NUM.MB_ASSOCIATE_M1:
			{
				// The connection's list is cleared and refilled from the view model's
				// AssociateList instead of being replaced, so the associateIO object written is
				// the connection's own.
				if (fastConnList[conn_index].associateIO.list == null)
				{
					fastConnList[conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>();
				}
				else
				{
					fastConnList[conn_index].associateIO.list.Clear();
				}
				foreach (MixButtomAssociate associate in MB_AssociateViewModel.Instance.AssociateList)
				{
					fastConnList[conn_index].associateIO.list.Add(associate);
				}
				fastConnList[conn_index].associateIO.uid = 546766852u;
				formatter.Serialize(serializationStream, fastConnList[conn_index].associateIO);
				break;
			}
			}
			serializationStream.Close();
		}

		/// <summary>
		/// Same flow as MemToBinFile for EQ gain only, but the caller supplies the folder. A
		/// missing gain array is filled as 2 by 6 zeros, and a missing main_gain as two values of
		/// 12, before writing.
		/// </summary>
		public void EqGainToBinFile(MEM_NUM num, bool is_export, string path, string full_name)
		{
			string filePath = null;
			if (is_export)
			{
				if (full_name == null)
				{
					MessageBox.Show("输出路径错误.");
					return;
				}
				filePath = full_name;
			}
			else
			{
				if (path == null)
				{
					MessageBox.Show("请以正常方式运行程序.");
					Environment.Exit(0);
				}
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				if (num == MEM_NUM.EQ_GAIN)
				{
					filePath = path + "\\eqg1.bin";
				}
				else
				{
					MessageBox.Show("读档出错.");
					Environment.Exit(0);
				}
			}
			if (filePath == null)
			{
				MessageBox.Show("文件路径错误.");
				return;
			}
			IFormatter formatter = new BinaryFormatter();
			Stream serializationStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
			if (num == MEM_NUM.EQ_GAIN)
			{
				eqGainData.uid = 546766855u;
				if (eqGainData.gain == null)
				{
					eqGainData.gain = new sbyte[2, 6];
					for (int i = 0; i < 2; i++)
					{
						for (int j = 0; j < 6; j++)
						{
							eqGainData.gain[i, j] = 0;
						}
					}
				}
				if (eqGainData.main_gain == null)
				{
					eqGainData.main_gain = new sbyte[2];
					for (uint i = 0u; i < 2; i++)
					{
						eqGainData.main_gain[i] = 12;
					}
				}
				formatter.Serialize(serializationStream, eqGainData);
			}
			serializationStream.Close();
		}

		/// <summary>
		/// Works in two passes. The first deserializes into a scratch field and rejects the file if
		/// that throws or the uid differs; the second reopens the file and deserializes again into
		/// the live field. A key import also becomes fullKeyProg, and for MT_M1 the LED grid is
		/// copied into mixTop.
		/// </summary>
		public bool BinFileToMem(MEM_NUM num, string full_name)
		{
			if (full_name == null)
			{
				MessageBox.Show("导入读取文件错误.");
				return false;
			}
			IFormatter formatter = new BinaryFormatter { Binder = new ImportBinder() };
			if (!File.Exists(full_name))
			{
				return false;
			}
			Stream serializationStream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);
			if (num == MEM_NUM.KEY_M1 || num == MEM_NUM.KEY_M2)
			{
				try
				{
					importKeyprog = (FullKeyProg)formatter.Deserialize(serializationStream);
				}
				catch
				{
					MessageBox.Show("读取文件格式无效");
					return false;
				}
				if (importKeyprog.uid != 546766849)
				{
					MessageBox.Show("读取文件格式无效");
					return false;
				}
			}
			else if (num == MEM_NUM.CBK_M1)
			{
				try
				{
					importCBKProg = (ComboKeyProg)formatter.Deserialize(serializationStream);
				}
				catch
				{
					MessageBox.Show("读取文件格式无效");
					return false;
				}
				if (importCBKProg.uid != 546766853)
				{
					MessageBox.Show("读取文件格式无效");
					return false;
				}
			}
			else if (num == MEM_NUM.ME_M1)
			{
				try
				{
					importMixEnter = (MixEnter)formatter.Deserialize(serializationStream);
				}
				catch
				{
					MessageBox.Show("读取文件格式无效.");
					return false;
				}
				if (importMixEnter.uid != 546766850)
				{
					MessageBox.Show("读取文件格式无效.");
					return false;
				}
			}
			else if (num == MEM_NUM.MT_M1)
			{
				try
				{
					mixTopIO = (MixTopIO)formatter.Deserialize(serializationStream);
				}
				catch
				{
					MessageBox.Show("读取文件格式无效.");
					return false;
				}
				if (mixTopIO.uid != 546766851)
				{
					MessageBox.Show("读取文件格式无效.");
					return false;
				}
			}
			serializationStream.Close();
			// Reopening starts again at byte 0, because the first Deserialize left the stream
			// positioned after the object.
			serializationStream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);
			switch (num)
			{
			case MEM_NUM.KEY_M1:
				fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(serializationStream);
				fullKeyProg = fullKeyProgM1;
				break;
			case MEM_NUM.KEY_M2:
				fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(serializationStream);
				fullKeyProg = fullKeyProgM2;
				break;
			case MEM_NUM.CBK_M1:
				cbkProg = (ComboKeyProg)formatter.Deserialize(serializationStream);
				break;
			case MEM_NUM.ME_M1:
				mixEnter = (MixEnter)formatter.Deserialize(serializationStream);
				break;
			case MEM_NUM.MT_M1:
			{
				mixTopIO = (MixTopIO)formatter.Deserialize(serializationStream);
				for (int i = 0; i < 14; i++)
				{
					for (int j = 0; j < 5; j++)
					{
						mixTop.led[i, j] = mixTopIO.led[i, j];
					}
				}
				break;
			}
			}
			serializationStream.Close();
			return true;
		}

		/// <summary>
		/// Replaces the given connection's associateIO from the file. It then mirrors the loaded
		/// list into MB_AssociateViewModel.AssociateList through Dispatcher.Invoke, so the clear
		/// and refill run on the UI thread and finish before this returns. A null list is replaced
		/// with an empty one, and the view's list is left unchanged.
		/// </summary>
		public bool BinFileToAssociate(string fullPath, int _conn_index)
		{
			if (fullPath == null)
			{
				MessageBox.Show("导入读取文件错误.");
				return false;
			}
			IFormatter formatter = new BinaryFormatter { Binder = new ImportBinder() };
			if (!File.Exists(fullPath))
			{
				return false;
			}
			Stream serializationStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);
			if (_conn_index < fastConnList.Count)
			{
				fastConnList[_conn_index].associateIO = (FastConn.AssociateIO)formatter.Deserialize(serializationStream);
			}
			serializationStream.Close();
			if (fastConnList[_conn_index].associateIO.list == null)
			{
				fastConnList[_conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>();
			}
			else
			{
                Application.Current.Dispatcher.Invoke(delegate
                {
                    MB_AssociateViewModel.Instance.AssociateList.Clear();
                    foreach (MixButtomAssociate mixButtomAssociate in fastConnList[_conn_index].associateIO.list)
                    {
                        MB_AssociateViewModel.Instance.AssociateList.Add(mixButtomAssociate);
                    }
                });
			}
			return true;
		}

		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// Unlike BinFileToMem it checks no uid, and missing gain or main_gain arrays receive the
		/// same defaults that EqGainToBinFile writes.
		/// </summary>
		public bool BinFileToEqGain(string fullPath)
		{
			if (fullPath == null)
			{
				MessageBox.Show("导入读取文件错误.");
				return false;
			}
			IFormatter formatter = new BinaryFormatter { Binder = new ImportBinder() };
			if (!File.Exists(fullPath))
			{
				return false;
			}
			Stream serializationStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);
			eqGainData = (EqGainData)formatter.Deserialize(serializationStream);
			serializationStream.Close();
			if (eqGainData.gain == null)
			{
				eqGainData.gain = new sbyte[2, 6];
				eqGainData.uid = 546766855u;
				for (uint i = 0u; i < 2; i++)
				{
					for (uint j = 0u; j < 6; j++)
					{
						eqGainData.gain[i, j] = 0;
					}
				}
			}
			if (eqGainData.main_gain == null)
			{
				eqGainData.main_gain = new sbyte[2];
				for (uint i = 0u; i < 2; i++)
				{
					eqGainData.main_gain[i] = 12;
				}
			}
			return true;
		}

		/// <summary>
		/// Skips saving when configDir is null rather than exiting.
		/// </summary>
		public void EqGainSave()
		{
			if (configDir != null)
			{
				EqGainToBinFile(MEM_NUM.EQ_GAIN, is_export: false, configDir, null);
			}
		}

		/// <summary>
		/// Packs devCfg into one report in the naviSendBuf slot at writeAddr. Byte 0 is 8 and byte
		/// 1 is 2, followed by devPlexConfig at 2, keyMemNum 3, bright 4, light_mode 5,
		/// circleBright 6, circleSync 7, multiPlexConfig 8 and keyDelay 9. Then come the two 16-bit
		/// speeds at 10–11 and 12–13, mtBreathSpeed at 14, mtGradientSpeed at 15, multiPlexConfig2
		/// at 16 and multiPlexConfig3 at 17.
		/// </summary>
		public override void PageThread_Proc()
		{
			if (conn_index != -1)
			{
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 2;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = devCfg.devPlexConfig;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = devCfg.keyDelay;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = devCfg.keyMemNum;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = devCfg.bright;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = devCfg.light_mode;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = devCfg.multiPlexConfig;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 16] = devCfg.multiPlexConfig2;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 17] = devCfg.multiPlexConfig3;
				// Low byte first: a meArgbSpeed of 0x0312 puts 0x12 in byte 10 and 0x03 in byte
				// 11.
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = (byte)devCfg.meArgbSpeed;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = (byte)(devCfg.meArgbSpeed >> 8);
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = (byte)devCfg.meSpreadSpeed;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = (byte)(devCfg.meSpreadSpeed >> 8);
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = devCfg.mtBreathSpeed;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = devCfg.mtGradientSpeed;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.circleBright;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.circleSync;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
				// naviSendBuf is an 8-slot ring, separate from the 512-slot sendBuf, so writeAddr
				// goes from 7 back to 0.
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
			}
		}

		/// <summary>
		/// Queues a two-byte report with command code 242 on naviSendBuf; the remaining bytes of
		/// the slot keep their earlier contents. The reset, IAP and lag-test helpers below follow
		/// the same shape with codes 204, 221 and 222.
		/// </summary>
		public void NAVI_OFF_SAVE_CMD()
		{
			if (conn_index != -1)
			{
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 242;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
			}
		}

		private void FACTORY_RESET_CMD()
		{
			if (conn_index != -1)
			{
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 204;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
			}
		}

		public void IAP_MODE_CMD()
		{
			if (conn_index != -1)
			{
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 221;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
			}
		}

		public void LAG_TEST_CMD()
		{
			if (conn_index != -1)
			{
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 222;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
			}
		}

		/// <summary>
		/// Queues a master command on sendBuf with time split low byte first into bytes 3 to 6; for
		/// example 0x00012C40 becomes 0x40, 0x2C, 0x01, 0x00.
		/// </summary>
		private void SendMasterCmd(MASTER_CMD cmd, byte sta, uint time)
		{
			if (conn_index != -1)
			{
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)cmd;
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = sta;
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)time;
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(time >> 8);
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(time >> 16);
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(time >> 24);
				fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
				fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}

		/// <summary>
		/// Passes keyMemNum as a decimal string to FullKeyProgViewModel's MemCmd_Execute.
		/// </summary>
		private void ApplyKeyMem()
		{
			FullKeyProgViewModel.Instance.MemCmd_Execute(devCfg.keyMemNum.ToString());
		}
	}
}
