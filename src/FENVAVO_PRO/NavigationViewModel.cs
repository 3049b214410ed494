/*
 * Runs the navigation page for one keyboard device and keeps a list of connected devices in
 * fastConnList, with conn_index pointing at the device the page is showing. Opening the page finds
 * that device, switches it to INIT mode and queues INIT_START. HidRcvProc then handles the chunked
 * replies, copying their bytes into g24_id, devCfg, mix_buttom, mix_top and mix_enter. On the last
 * chunk of each reply it queues the next INIT_CMD, and a REMOTE_LISTEN reply switches the device
 * to NORMAL mode. Replies with a first byte of 2 carry link, load and status messages, and the
 * status message adds the device to the sync list. Setters that change devCfg increment newTaskID,
 * and PageThread_Proc queues the whole devCfg back to the device.
 */
namespace RenraDex.Keyboard.FENVAVO_PRO {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Threading;
	using System.Windows;
	using RenraDex;
	using RenraDex.LightSync;
	using USBLib;
	using Helpers;

	public class NavigationViewModel : ViewModelBase {
		/// <summary>
		/// Backing field for Instance, which creates the object on the first get; the setter can
		/// replace it.
		/// </summary>
		private static NavigationViewModel _instance;
		/// <summary>
		/// Filled byte by byte from DEV_MODE reply chunks; PageThread_Proc sends its fields back in
		/// bytes 2 to 11 of its record.
		/// </summary>
		public DevCfg devCfg;
		/// <summary>
		/// Filled from MB_INIT replies, with offsets counted from the address of its mode field.
		/// </summary>
		public MixButtom mix_buttom;
		public MixTop mix_top;
		public MixEnter mix_enter;
		private string comPath;
		private string devEXEPath;
		private bool _isLoading;
		private bool _isFirstLoad;
		private bool _isHitTestVisible;
		/// <summary>
		/// Filled from G24_ID reply chunks; G24_ADDR shows the address in hex and G24_CHANNEL_TEXT
		/// shows the channel 1-based.
		/// </summary>
		public G24_ID g24_id;
		/// <summary>
		/// memcpy writes raw device bytes into this struct, and PktInRange bounds those writes by
		/// sizeof(G24_ID), which includes any padding after the byte field.
		/// </summary>
		public struct G24_ID {
			public uint g24_addr;
			public byte g24_channel;
		}

		/// <summary>
		/// Imported C runtime copy with no bounds checking of its own, so every chunk copy in
		/// HidRcvProc is checked with PktInRange first, except MT_INIT, which uses the led array's
		/// byte length.
		/// </summary>
		[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void memcpy(void* dst, void* src, int count);

		public static NavigationViewModel Instance {
			get {
				if (_instance == null) {
					_instance = new NavigationViewModel();
				}
				return _instance;
			}

			set {
				_instance = value;
			}
		}

		public NavigationViewModel() {
		}

		private byte[] pktBuf = new byte[1024 * 24];
		/// <summary>
		/// One entry per connected device. Removing an entry shifts the later indexes, so
		/// Hid_Disconnected adjusts conn_index to match.
		/// </summary>
		public List<FastConn> fastConnList = new List<FastConn>();
		/// <summary>
		/// -1 means no device is open on the navigation page; any other value indexes fastConnList.
		/// </summary>
		public int conn_index = -1;

		public bool IsLoading {
			get => _isLoading;
			set {
				_isLoading = value;
				RaisePropertyChanged("IsLoading");
			}
		}

		public bool IsFirstLoad {
			get => _isFirstLoad;
			set {
				_isFirstLoad = value;
				RaisePropertyChanged("IsFirstLoad");
			}
		}

		public bool IsHitTestVisible {
			get => _isHitTestVisible;
			set {
				_isHitTestVisible = value;
				RaisePropertyChanged("IsHitTestVisible");
			}
		}

		/// <summary>
		/// Incrementing newTaskID makes it differ from oldTaskID, which UnloadedCmd_Execute sets
		/// equal to newTaskID again.
		/// </summary>
		public byte Bright {
			get => devCfg.bright;
			set {
				devCfg.bright = value;
				newTaskID++;
				RaisePropertyChanged("Bright");
			}
		}

		public string G24_ADDR {
			get {
				// Eight-digit upper-case hex, so an address of 0x1A2B shows as "00001A2B".
				return g24_id.g24_addr.ToString("X8");
			}
		}

		public byte G24_CHANNEL {
			get => g24_id.g24_channel;
		}

		public int G24_CHANNEL_TEXT {
			// Stored channel 0 is shown as 1.
			get => g24_id.g24_channel + 1;
		}

		public byte DevMode {
			get => devCfg.dev_mode;
			set {
				devCfg.dev_mode = value;
				newTaskID++;
				RaisePropertyChanged("DevMode");
			}
		}

		/// <summary>
		/// The value is cast to byte (300 becomes 44) and is also copied into the open device's
		/// entry when one is selected.
		/// </summary>
		public int MB_Mode {
			get => Instance.mix_buttom.mode;
			set {
				Instance.mix_buttom.mode = (byte)value;
				if (conn_index != -1) {
					fastConnList[conn_index].mb_mode = (byte)value;
				}
				RaisePropertyChanged("MB_Mode");
			}
		}

		public int ME_Mode {
			get => Instance.mix_enter.mode;
			set {
				Instance.mix_enter.mode = (byte)value;
				RaisePropertyChanged("ME_Mode");
			}
		}

		/// <summary>
		/// Also writes the open device's entry, so conn_index must be a valid index when this is
		/// set; it raises no notification of its own, but a finished DEV_MODE reply does.
		/// </summary>
		public byte MixButtomActived {
			get => devCfg.buttom_actived;
			set {
				devCfg.buttom_actived = value;
				fastConnList[conn_index].is_mb_actived = value;
				newTaskID++;
			}
		}

		public byte MixTopActived {
			get => devCfg.top_actived;
			set {
				devCfg.top_actived = value;
				newTaskID++;
			}
		}

		public byte MixEnterActived {
			get => devCfg.enter_actived;
			set {
				devCfg.enter_actived = value;
				newTaskID++;
			}
		}

		private string romVersion;
		public string RomVer {
			get {
				return " 版本: " + romVersion;
			}

			set {
				romVersion = value;
				RaisePropertyChanged("RomVer");
			}
		}

		public override bool LoadedCmd_CanExecute(object parameter) {
			return true;
		}

		/// <summary>
		/// If the selected device is still listed and still has a HID handle, queues the
		/// save-on-exit command. It then resets mre and copies newTaskID into oldTaskID, clears the
		/// selection and navigates back.
		/// </summary>
		public override void UnloadedCmd_Execute(object parameter) {
			if (conn_index != -1) {
				// An index past the end of the list means devices were removed, so the driver
				// restarts instead of sending anything.
				if (conn_index > (fastConnList.Count - 1)) {
					MainWindowViewModel.Restart("设备连接异常，请重试");
				} else {
					if (fastConnList[conn_index].hidDev != null) {
						NAVI_OFF_SAVE_CMD();
					}
				}
			}
			if (tPage != null) {
				mre.Reset();
				oldTaskID = newTaskID;
			}

			conn_index = -1;

			MainWindowViewModel.Instance.PageCmd.Execute("BACK");
		}

		/// <summary>
		/// Finds the unplugged device by path and removes it from the sync list, the music
		/// component and fastConnList, then keeps conn_index pointing at the same device.
		/// </summary>
		public void Hid_Disconnected(object sender, EventArgs e) {
			int hid_disconnect = -1;
			for (int i = 0; i < fastConnList.Count; i++) {
				if ((sender as USBLib.UsbDevice).DevPath == fastConnList[i].dev_path) {
					hid_disconnect = i;
					break;
				}
			}

			// 从同步列表移除
			if (hid_disconnect != -1) {
				SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[hid_disconnect].dev_path);
				CommonMusic.Instance.DisConnect(fastConnList[hid_disconnect]);
				fastConnList.RemoveAt(hid_disconnect);
			}

			// If the path is not found, hid_disconnect stays -1, so this branch also runs and
			// closes the page when no device is selected.
			if (hid_disconnect == conn_index) { // 当前设备拔出
				conn_index = -1;
				CurPage = null;
				IsEnabled = false;
				MainWindowViewModel.Instance.IsPageShow = true;
			} else if (hid_disconnect != -1 && hid_disconnect < conn_index) { // 改变索引
				conn_index--;
			}
		}

		/// <summary>
		/// Selects the entry whose path equals MainWindowViewModel's newDevPath and makes its HID
		/// device the current one before opening the page.
		/// </summary>
		public override void LoadedCmd_Execute(object parameter) {
			IsLoading = true;

			// If nothing matches, conn_index keeps its previous value, and the range check below
			// decides whether to restart.
			for (int i = 0; i < fastConnList.Count; i++) {
				if (fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath) {
					conn_index = i;
					break;
				}
			}

			if (conn_index < 0 || conn_index > (fastConnList.Count - 1)) {
				MainWindowViewModel.Restart(@"初始化异常，重新进入设备。");
			}

			if (fastConnList[conn_index].hidDev == null) {
				MainWindowViewModel.Restart(@"初始化异常，重新进入设备。");
			}
			MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;

			PageCmd.Execute("OPEN");
		}

		public override bool PageCmd_CanExecute(object parameter) {
			return true;
		}

		/// <summary>
		/// Only the MixButtom view maps to a named command; every other page reads as NULL.
		/// </summary>
		private NaviPageCMD getCurPageUri(Uri curPage) {
			if (curPage == null) {
				return NaviPageCMD.NULL;
			}
			if (curPage.ToString() == @"/Keyboard/FENVAVO_PRO/MixButtomView.xaml") {
				return NaviPageCMD.MIX_BUTTOM;
			}
			return NaviPageCMD.NULL;
		}

		public override void PageCmd_Execute(object parameter) {
			NaviPageCMD m2_curPage, m2_goPage;
			// Parsing ignores case; a name that is not in NaviPageCMD throws ArgumentException.
			m2_goPage = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);
			m2_curPage = getCurPageUri(CurPage);

			// A command is skipped only when it equals the page already shown, which in practice
			// means MIX_BUTTOM while the MixButtom view is open.
			if (m2_goPage != m2_curPage) {
				switch (m2_goPage) {
					case NaviPageCMD.KEY_PROG:
						return;
					case NaviPageCMD.MIX_ATTACH:
						return;
					// Creates the page thread once with argument 30, sets mre and enables the
					// page. It then puts the device in INIT mode and queues INIT_START, which
					// starts the reply chain handled in HidRcvProc.
					case NaviPageCMD.OPEN:
						if (tPage == null) {
							PageThreadInit(30);
						}
						mre.Set();
						IsEnabled = true;
						IsHitTestVisible = true;
						if (conn_index != -1) {
							fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.INIT;
						} else {
							MainWindowViewModel.Restart(@"导航页打开时，设备连接异常");
						}
						INIT_CMD_SEND(INIT_CMD.INIT_START);
						break;
					case NaviPageCMD.G24_ID:
						CurPage = new Uri("/Keyboard/FENVAVO_PRO/G24ID.xaml", UriKind.Relative);
						break;
					case NaviPageCMD.MIX_BUTTOM:
						// Clears the device's light-sync state and any sub-page of the MixButtom
						// view before showing it.
						fastConnList[conn_index].light_sync_state = 0;
						MixButtomViewModel.Instance.CurPage = null;
						CurPage = new Uri("/Keyboard/FENVAVO_PRO/MixButtomView.xaml", UriKind.Relative);
						break;
					case NaviPageCMD.MIX_TOP:
						CurPage = new Uri("/Keyboard/FENVAVO_PRO/MixTopView.xaml", UriKind.Relative);
						break;
					case NaviPageCMD.MIX_ENTER:
						MixEnterViewModel.Instance.CurPage = null;
						CurPage = new Uri("/Keyboard/FENVAVO_PRO/keyMixEnter.xaml", UriKind.Relative);
						break;
					// Closes one level at a time. An open sub-page of the MixButtom or MixEnter
					// view is closed first; otherwise this page is disabled and the main page is
					// shown.
					case NaviPageCMD.CLOSE:
						if (CurPage == null) {
							IsEnabled = false;
							MainWindowViewModel.Instance.IsPageShow = true;
						} else {
							switch (CurPage.ToString()) {
								case @"/Keyboard/FENVAVO_PRO/MixButtomView.xaml":
									if (MixButtomViewModel.Instance.CurPage != null) {
										MixButtomViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
									} else {
										IsEnabled = false;
										MainWindowViewModel.Instance.IsPageShow = true;
									}
									break;
								case @"/Keyboard/FENVAVO_PRO/keyMixEnter.xaml":
									if (MixEnterViewModel.Instance.CurPage != null) {
										MixEnterViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
									} else {
										IsEnabled = false;
										MainWindowViewModel.Instance.IsPageShow = true;
									}
									break;
								default:
									IsEnabled = false;
									MainWindowViewModel.Instance.IsPageShow = true;
									break;
							}
						}
						break;
					// After the reset or IAP command is queued, hit testing is turned off so the
					// page takes no more clicks.
					case NaviPageCMD.FACTORY_RESET:
						NAVI_FACTORY_RESET();
						IsHitTestVisible = false;
						break;
					case NaviPageCMD.ABOUT:
						CurPage = new Uri("/Keyboard/FENVAVO_PRO/About.xaml", UriKind.Relative);
						break;
					case NaviPageCMD.IAP_MODE:
						NAVI_IAP_MODE();
						IsHitTestVisible = false;
						break;
					case NaviPageCMD.TEST:
						IsEnabled = true;
						break;
					default:
						break;

				}
			}
		}

		/// <summary>
		/// Checks that count bytes from addrOffset fit in size; written as a subtraction so
		/// addrOffset + count cannot overflow. Example: size 8, offset 0, count 8 is true; offset
		/// 12 gives 8 - 12 = -4, so it is false.
		/// </summary>
		private static bool PktInRange(int addrOffset, int count, int size) {
			return addrOffset >= 0 && count >= 0 && count <= size - addrOffset;
		}

		/// <summary>
		/// pbuf starts at data[1], and the chunk payload pktData starts 8 bytes later, at data[9].
		/// A first byte of 2 selects the ID-based messages matched by dev_path; anything else is an
		/// init reply for the device open on the page.
		/// </summary>
		public unsafe void HidRcvProc(string dev_path, ref byte[] data) {
			// fixed pins the array so the raw pointers stay valid for the whole method.
			fixed (byte* pbuf = &(data[1])) {
				byte* pktData = &pbuf[8];

				if (*pbuf == 2) {  //ID基协议	-----------------------------------------
					int id_index = -1;
					for (int i = 0; i < fastConnList.Count; i++) {
						if (fastConnList[i].dev_path == dev_path) {
							id_index = i;
							break;
						}
					}

					if (id_index >= 0 && id_index < fastConnList.Count) {	// ID基路径已经匹配
						switch (pbuf[1]) {
							// Echoes 2, 0xFD into the 8-slot naviSendBuf ring; writeAddr wraps
							// from 7 to 0.
							case 0xFD: //链路请求
								fastConnList[id_index].hidDev.naviSendBuf.data[fastConnList[id_index].hidDev.naviSendBuf.writeAddr, 0] = 2;
								fastConnList[id_index].hidDev.naviSendBuf.data[fastConnList[id_index].hidDev.naviSendBuf.writeAddr, 1] = 0xfd;
								fastConnList[id_index].hidDev.naviSendBuf.writeAddr++; fastConnList[id_index].hidDev.naviSendBuf.writeAddr %= 8;
								break;
							// Moves EnabledLevel up by one while it is negative.
							case 0xFE: //加载完成
								if (MainWindowViewModel.Instance.EnabledLevel < 0) {
									MainWindowViewModel.Instance.EnabledLevel++;
								}
								break;
							// Status report. Two-byte values are little-endian (pbuf[5] 0x34 and
							// pbuf[6] 0x12 give 0x1234), and the spec_gain length comes from
							// pbuf[9] with the values from pbuf[11] onward.
							case 1:
								fastConnList[id_index].is_low_power = pbuf[2];
								fastConnList[id_index].is_mb_actived = pbuf[3];
								fastConnList[id_index].mb_mode = pbuf[4];
								fastConnList[id_index].eq_stream_speed = (ushort)(pbuf[5] + (pbuf[6] << 8));
								fastConnList[id_index].eq_spec_style = (ushort)(pbuf[7] + (pbuf[8] << 8));
								fastConnList[id_index].main_gain = (sbyte)pbuf[10];
								fastConnList[id_index].spec_count = pbuf[9];
								fastConnList[id_index].spec_gain = new sbyte[fastConnList[id_index].spec_count];

								fastConnList[id_index].light_sync_state = pbuf[17];

								fastConnList[id_index].mini_rom_ver = pbuf[18];
								// The high nibble of mini_rom_ver, so 0x25 gives 2. Values of 2 or
								// more show a message and kill the process on a separate thread,
								// so the blocking MessageBox does not hold up this handler.
								byte elec_ver = (byte)((fastConnList[id_index].mini_rom_ver >> 4) & 0xF);
								Thread versionCheckThread = new Thread(() => {
									if (elec_ver >= 2) {
										MessageBox.Show(@"音效版本过低，请更新驱动！", @"设备连接异常");
										System.Diagnostics.Process.GetCurrentProcess().Kill();
									}
								});
								versionCheckThread.Start();

								for (uint i = 0; i < fastConnList[id_index].spec_count; i++) {
									fastConnList[id_index].spec_gain[i] = (sbyte)pbuf[11 + i];
								}


								// After FAST_CONN mode is set, the device joins the sync list; a
								// path already in the list triggers a restart instead.
								fastConnList[id_index].hidDev.ConnMode = UsbDevice.Mode.FAST_CONN;

								bool IsBreak = false;
								for (int i = 0; i < SyncDeviceViewModel.Instance.SyncList.Count; i++) {
									if (fastConnList[id_index].dev_path == SyncDeviceViewModel.Instance.SyncList[i].dev_path) {
										IsBreak = true;
										break;
									}
								}
								if (!IsBreak) {
									SyncDeviceViewModel.Instance.SyncList_Add(fastConnList[id_index]);
								} else {
									MainWindowViewModel.Restart(@"设备重连异常，驱动全局初始化");
								}
								break;
							default:
								break;
						}
					} else { // ID基没有匹配上(DISCONNECT_______)
						MainWindowViewModel.Restart(@"设备连接异常，驱动全局初始化");
					}
				} else {  //普通协议	----------------------------------------------
					if (conn_index >= 0 && conn_index < fastConnList.Count) {	// 导航页面
						// Chunk header: pbuf[2] is the command, pbuf[3..4] the chunk count,
						// pbuf[5..6] the 1-based chunk index and pbuf[7] the length of the last
						// chunk. Example: a 30-byte struct arrives as 3 chunks, and chunk 3 writes
						// pbuf[7]=6 bytes at offset 24.
						if (pbuf[1] == 0) {
							ushort pktIndex = (ushort)(pbuf[5] + (pbuf[6] << 8));
							ushort pktMaxVal = (ushort)(pbuf[3] + (pbuf[4] << 8));
							int addrOffset = (pktIndex - 1) * 12;
							int pktLen = (pktIndex != pktMaxVal) ? 12 : pbuf[7];
							switch ((INIT_CMD)pbuf[2]) {
								// These replies are accepted and ignored.
								case INIT_CMD.MB_MODE:
								case INIT_CMD.MT_MODE:
								case INIT_CMD.ME_MODE:
								case INIT_CMD.DEV_KEY_SETTING:
									break;
								case INIT_CMD.G24_ID:
									if (!PktInRange(addrOffset, pktLen, sizeof(G24_ID))) {
										break;
									}
									fixed (void* pTemp = &g24_id) {
										void* dirAddr = (byte*)pTemp + addrOffset;
										if (pktIndex != pktMaxVal) {
											memcpy(dirAddr, pktData, 12);
										} else {
											memcpy(dirAddr, pktData, pbuf[7]);
											// The last chunk passes the channel to the G24ID page
											// and asks for DEV_INFO.
											G24IDViewModel.Instance.NewChannel = G24_CHANNEL;
											INIT_CMD_SEND(INIT_CMD.DEV_INFO);
										}
										dirAddr = null;
									}
									break;
								// Not chunked. The first four bytes are joined as decimal text in
								// reverse order (bytes 1,2,3,4 give "4321") to name a folder under
								// mainFolderPath, which is created if missing.
								case INIT_CMD.UUID_ID: //UUID
									byte[] uuidBytes = new byte[6];
									uuidBytes[0] = *pktData;
									uuidBytes[1] = pktData[1];
									uuidBytes[2] = pktData[2];
									uuidBytes[3] = pktData[3];
									uuidBytes[4] = pktData[4];
									uuidBytes[5] = pktData[5];
									string uuid = uuidBytes[3].ToString() + uuidBytes[2].ToString() + uuidBytes[1].ToString() + uuidBytes[0].ToString();

									comPath = MainWindowViewModel.Instance.mainFolderPath + @"\CalvaTec_Keyboard\" + uuid + @"\\";

									if (!Directory.Exists(comPath)) {
										Directory.CreateDirectory(comPath);
									}

									// 版本号显示
									byte[] verBytes = new byte[4];
									// Payload bytes 6 to 9 form the four-part version shown by
									// RomVer.
									verBytes[0] = pktData[6];
									verBytes[1] = pktData[7];
									verBytes[2] = pktData[8];
									verBytes[3] = pktData[9];

									RomVer = @"MB2_" + verBytes[0].ToString() + @"." + verBytes[1].ToString() + @"." + verBytes[2].ToString() + @"." + verBytes[3].ToString();

									INIT_CMD_SEND(INIT_CMD.DEV_INIT);
									break;
								// The last chunk refreshes every devCfg-backed property, copies
								// the bottom-mix flag into the device entry and asks for MB_INIT.
								case INIT_CMD.DEV_MODE:
									if (!PktInRange(addrOffset, pktLen, sizeof(DevCfg))) {
										break;
									}
									fixed (void* pTemp = &devCfg) {
										void* dirAddr = (byte*)pTemp + addrOffset;
										if (pktIndex != pktMaxVal) {
											memcpy(dirAddr, pktData, 12);
										} else {
											memcpy(dirAddr, pktData, pbuf[7]);
											RaisePropertyChanged("Bright");
											RaisePropertyChanged("DevMode");
											RaisePropertyChanged("MixButtomActived");
											RaisePropertyChanged("MixTopActived");
											RaisePropertyChanged("MixEnterActived");
											fastConnList[conn_index].is_mb_actived = Convert.ToByte(MixButtomActived);
											INIT_CMD_SEND(INIT_CMD.MB_INIT);
										}
										dirAddr = null;
									}
									break;
								// The last chunk mirrors mode, EQ speeds and gain into the device
								// entry and fixes spec_count at 6. spec_gain is rebuilt only when
								// missing or the wrong length, from pbuf[11..16], which is
								// pktData[3..8] of this chunk.
								case INIT_CMD.MB_INIT:
									if (!PktInRange(addrOffset, pktLen, sizeof(MixButtom))) {
										break;
									}
									fixed (void* pTemp = &mix_buttom.mode) {
										void* dirAddr = (byte*)pTemp + addrOffset;
										if (pktIndex != pktMaxVal) {
											memcpy(dirAddr, pktData, 12);
										} else {
											memcpy(dirAddr, pktData, pbuf[7]);
											if (conn_index != -1) {
												fastConnList[conn_index].mb_mode = mix_buttom.mode;
												fastConnList[conn_index].eq_stream_speed = mix_buttom.eq.stream_speed;
												fastConnList[conn_index].eq_spec_style = mix_buttom.eq.spec_speed;
												fastConnList[conn_index].main_gain = mix_buttom.eq.main_gain;
												fastConnList[conn_index].spec_count = 6;
												if (fastConnList[conn_index].spec_gain == null || fastConnList[conn_index].spec_gain.Length != fastConnList[conn_index].spec_count) {
													fastConnList[conn_index].spec_gain = new sbyte[fastConnList[conn_index].spec_count];
													for (uint i = 0; i < fastConnList[conn_index].spec_count; i++) {
														fastConnList[conn_index].spec_gain[i] = (sbyte)pbuf[11 + i];
													}
												}
												RaisePropertyChanged("MB_Mode");
											}
											INIT_CMD_SEND(INIT_CMD.MT_INIT);
										}
										dirAddr = null;
									}
									break;
								case INIT_CMD.MT_INIT:
									// The LED array gets 8 entries on first use. Copies start at
									// the first element and run across the contiguous array, so
									// the range is 8 times sizeof(MT_Led).
									if (mix_top.led == null) {
										mix_top.led = new MT_Led[8];
									}
									if (!PktInRange(addrOffset, pktLen, mix_top.led.Length * sizeof(MT_Led))) {
										break;
									}
									fixed (void* pTemp = &mix_top.led[0].actived) {
										void* dirAddr = (byte*)pTemp + addrOffset;
										if (pktIndex != pktMaxVal) {
											memcpy(dirAddr, pktData, 12);
										} else {
											memcpy(dirAddr, pktData, pbuf[7]);
											INIT_CMD_SEND(INIT_CMD.ME_INIT);
										}
										dirAddr = null;
									}
									break;
								// Finishing ME_INIT asks for INIT_END, which ends the init
								// requests.
								case INIT_CMD.ME_INIT:
									if (!PktInRange(addrOffset, pktLen, sizeof(MixEnter))) {
										break;
									}
									fixed (void* pTemp = &mix_enter.mode) {
										void* dirAddr = (byte*)pTemp + addrOffset;
										if (pktIndex != pktMaxVal) {
											memcpy(dirAddr, pktData, 12);
										} else {
											memcpy(dirAddr, pktData, pbuf[7]);
											RaisePropertyChanged("ME_Mode");
											INIT_CMD_SEND(INIT_CMD.INIT_END);
										}
										dirAddr = null;
									}
									break;
								// Ends initialisation: the device goes to NORMAL mode, the loading
								// flags clear and EnabledLevel moves up by one while it is
								// negative.
								case INIT_CMD.REMOTE_LISTEN://远程监视
									if (conn_index != -1) {
										fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.NORMAL;
										IsLoading = false;
										IsFirstLoad = false;
										if (MainWindowViewModel.Instance.EnabledLevel < 0) {
											MainWindowViewModel.Instance.EnabledLevel++;
										}
									}
									break;

								default:
									break;
							}
						}
					} else {// DEV_PATH后台设备
							int dev_match_index = -1;
						for (int i = 0; i < fastConnList.Count; i++) {
							if (fastConnList[i].dev_path == dev_path) {
								dev_match_index = i;
								break;
							}
						}

						if (dev_match_index < 0 || dev_match_index >= fastConnList.Count) {
							MainWindowViewModel.Restart(@"后台驱动处理，后台设备匹配异常");
						}
					}
				}
			}
		}

		// 导航页初始化
		private void INIT_CMD_SEND(INIT_CMD cmd) {
			if (conn_index != -1) {
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0x00;
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
				fastConnList[conn_index].hidDev.sendBuf.writeAddr++; fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}

		/// <summary>
		/// Builds the 8, 2 settings record from devCfg. The enter flag comes before the top flag,
		/// and the two speeds are little-endian, so a breath_speed of 0x0102 sends 0x02 then 0x01.
		/// </summary>
		public override void PageThread_Proc() {
			if (conn_index != -1) {
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 2;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = devCfg.bright;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = devCfg.dev_mode;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = devCfg.buttom_actived;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = devCfg.enter_actived;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.top_actived;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.sync_actived;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = (byte)devCfg.breath_speed;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = (byte)(devCfg.breath_speed>>8);
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = (byte)devCfg.gradient_speed;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = (byte)(devCfg.gradient_speed>>8);

				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++; Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
			}
		}

		/// <summary>
		/// Save-on-exit record 8, 242, queued by UnloadedCmd_Execute through the same 8-slot ring.
		/// </summary>
		public void NAVI_OFF_SAVE_CMD() {
			if (conn_index != -1) {
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 242;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
			}
		}

		/// <summary>
		/// Factory-reset record 8, 204, sent from the FACTORY_RESET page command.
		/// </summary>
		private void NAVI_FACTORY_RESET() {
			if (conn_index != -1) {
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 204;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
			}
		}

		/// <summary>
		/// IAP record 8, 0xDD, sent from the IAP_MODE page command.
		/// </summary>
		private void NAVI_IAP_MODE() {
			if (conn_index != -1) {
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xDD;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
				Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
			}
		}
	}
}
