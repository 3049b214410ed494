using Helpers;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex.Helper;

namespace RenraDex.LightSync
{
	public class SyncDeviceViewModel : ViewModelBase
	{
		public SyncDeviceViewModel()
		{
			// Per-user data folder, built from a string table prefix plus Environment.UserName.
			// SongData.txt for the settings lives directly under it.
			this.dataFolder = global::Messages.StringTable.Get(240546) + Environment.UserName + "/AppData/Roaming/RenraDex";
			// The page's one pump and frame tick start with it, so SyncCmdSend has its ring from the first effect change.
			this.FrameTick_Init();
			this.SyncDataSend_Init();
		}

		/// <summary>
		/// Created lazily on first read, without locking. The setter replaces the shared instance
		/// for every later caller.
		/// </summary>
		public static SyncDeviceViewModel Instance
		{
			get
			{
				if (SyncDeviceViewModel.instance == null)
				{
					SyncDeviceViewModel.instance = new SyncDeviceViewModel();
				}
				return SyncDeviceViewModel.instance;
			}
			set
			{
				SyncDeviceViewModel.instance = value;
			}
		}

		public ObservableCollection<FastConn> SyncList
		{
			get
			{
				return this.syncList;
			}
			set
			{
				this.syncList = value;
				base.OnPropertyChanged("SyncList");
			}
		}

		public byte EqMode
		{
			get
			{
				return NavigationViewModel.Instance.light_sync.eq.mode;
			}
			set
			{
				// newTaskID is bumped only on a real change, so assigning the same mode twice does
				// not count as a new task. The value lives in NavigationViewModel's light_sync.eq,
				// and no property-changed event is raised.
				if (NavigationViewModel.Instance.light_sync.eq.mode != value)
				{
					NavigationViewModel.Instance.light_sync.eq.mode = value;
					this.newTaskID += 1U;
				}
			}
		}

		public byte EqButtomMode
		{
			get
			{
				return NavigationViewModel.Instance.light_sync.eq.buttomMode;
			}
			set
			{
				// Same rule as EqMode: newTaskID only moves when buttomMode actually differs.
				if (NavigationViewModel.Instance.light_sync.eq.buttomMode != value)
				{
					NavigationViewModel.Instance.light_sync.eq.buttomMode = value;
					this.newTaskID += 1U;
				}
			}
		}

		public ObservableCollection<Song> SongList
		{
			get
			{
				return this.songList;
			}
			set
			{
				this.songList = value;
				base.OnPropertyChanged("SongList");
			}
		}

		private ObservableCollection<Song> PlayingSongListTemp
		{
			get
			{
				return this.playingSongListTemp;
			}
			set
			{
				this.playingSongListTemp = value;
			}
		}

		private ObservableCollection<Song> SearchSongListTemp
		{
			get
			{
				return this.searchSongListTemp;
			}
			set
			{
				this.searchSongListTemp = value;
			}
		}

		public string DefaultFolder
		{
			get
			{
				return this.defaultFolder;
			}
			set
			{
				if (this.defaultFolder != value)
				{
					this.defaultFolder = value;
					base.OnPropertyChanged("DefaultFolder");
					// "Save" must name an MB_EqPageCmd member, or the parse in PageCmd_Execute
					// throws from inside this setter.
					this.PageCmd_Execute("Save");
				}
			}
		}

		public int PlayingSongIndex
		{
			get
			{
				return this.playingSongIndex;
			}
			set
			{
				// Ignored when SongList is null or the index is unchanged. No property-changed
				// event is raised for this property.
				if (this.SongList != null && this.playingSongIndex != value)
				{
					// A real index clears the playing flag in PlayingSongListTemp, while -1 clears
					// it in SongList. The flag is then set again on SongList below.
					if (value != -1)
					{
						for (int i = 0; i < this.PlayingSongListTemp.Count; i++)
						{
							if (this.PlayingSongListTemp[i].IsPlaying)
							{
								this.PlayingSongListTemp[i].IsPlaying = false;
							}
						}
					}
					else
					{
						for (int j = 0; j < this.SongList.Count; j++)
						{
							if (this.SongList[j].IsPlaying)
							{
								this.SongList[j].IsPlaying = false;
							}
						}
					}
					// An index past the end wraps to 0. For example, with 5 songs, a value of 7
					// stores 0 and marks song 0 as playing.
					if (value > this.SongList.Count - 1)
					{
						this.playingSongIndex = 0;
					}
					else
					{
						this.playingSongIndex = value;
					}
					// -1, or any other negative value, is stored but leaves no song marked as
					// playing.
					if (this.SongList.Count > 0 && this.playingSongIndex > -1)
					{
						this.SongList[this.playingSongIndex].IsPlaying = true;
					}
				}
			}
		}

		public int SelectIndex
		{
			get
			{
				return this.selectIndex;
			}
			set
			{
				this.selectIndex = value;
				base.OnPropertyChanged("SelectIndex");
			}
		}

		public string NewSearchText
		{
			get
			{
				return this.newSearchText;
			}
			set
			{
				this.newSearchText = value;
				base.OnPropertyChanged("NewSearchText");
			}
		}

		public bool? ListMode
		{
			get
			{
				return this.listMode;
			}
			set
			{
				this.listMode = value;
				base.OnPropertyChanged("ListMode");
			}
		}

		public bool IsRightOpen
		{
			get
			{
				return this.isRightOpen;
			}
			set
			{
				this.isRightOpen = value;
				base.OnPropertyChanged("IsRightOpen");
			}
		}

		public bool AutoRefresh
		{
			get
			{
				return this.autoRefresh;
			}
			set
			{
				this.autoRefresh = value;
				base.OnPropertyChanged("AutoRefresh");
				this.PageCmd_Execute("Save");
			}
		}

		public bool IsLoading
		{
			get
			{
				return this.isLoading;
			}
			set
			{
				this.isLoading = value;
				base.OnPropertyChanged("IsLoading");
			}
		}

		public override void LoadedCmd_Execute(object parameter)
		{
			// The two assignments raise two change notifications back to back, so bound views see
			// true and then false before the refresh command runs.
			this.IsLoading = true;
			this.IsLoading = false;
			this.PageCmd.Execute("Refresh");
		}

		public override void UnloadedCmd_Execute(object parameter)
		{
		}

		public RelayCommand SongDoubleClick
		{
			get
			{
				return this.songDoubleClick;
			}
			set
			{
				this.songDoubleClick = value;
			}
		}

		public void SongDoubleClick_Execute(object parameter)
		{
		}

		public RelayCommand PlayNext
		{
			get
			{
				return this.playNext;
			}
			set
			{
				this.playNext = value;
			}
		}

		public void PlayNext_Execute(object parameter)
		{
		}

		public RelayCommand SourceChanged
		{
			get
			{
				return this.sourceChanged;
			}
			set
			{
				this.sourceChanged = value;
			}
		}

		public void SourceChanged_Execute(object parameter)
		{
			// The parameter must be a ListView, since any other type turns into null through the
			// as-cast. PlayingSongIndex is used as an index into its Items, so Items must line up
			// with SongList.
			if ((parameter as ListView).Items.Count > 0 && this.PlayingSongIndex != -1)
			{
				(parameter as ListView).ScrollIntoView((parameter as ListView).Items[this.PlayingSongIndex]);
			}
		}

		public override bool PageCmd_CanExecute(object parameter)
		{
			return true;
		}

		public override void PageCmd_Execute(object parameter)
		{
			// Enum.Parse is case-insensitive and throws for a string that is not an MB_EqPageCmd
			// name. Callers such as the "Save" and "Refresh" calls in this class depend on those
			// names existing. Only OPEN and CLOSE change anything here.
			MB_EqPageCmd cmd = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true);
			if (cmd != MB_EqPageCmd.OPEN)
			{
				if (cmd == MB_EqPageCmd.CLOSE)
				{
					base.IsEnabled = false;
				}
			}
			else
			{
				base.IsEnabled = true;
			}
		}

		public void SyncList_Add(FastConn fc)
		{
			// The lock is held while Dispatcher.Invoke waits for the UI thread. Code on the UI
			// thread must therefore not lock SyncList, or both sides wait on each other. Inserting
			// at 0 keeps the newest device first.
			lock (this.SyncList)
			{
				Application.Current.Dispatcher.Invoke(delegate()
				{
					this.SyncList.Insert(0, fc);
				});
			}
		}

		public void SyncList_Remove(string dev_path)
		{
			lock (this.SyncList)
			{
				for (int i = 0; i < this.SyncList.Count; i++)
				{
					if (dev_path == this.SyncList[i].dev_path)
					{
						// Invoke is synchronous, so the captured loop variable i still holds the
						// matched index when RemoveAt runs on the UI thread.
						Application.Current.Dispatcher.Invoke(delegate()
						{
							this.SyncList.RemoveAt(i);
						});
					}
				}
			}
		}

		/// <summary>
		/// Writes three lines in the form "Key:value;\n" that LoadSettings reads back by key. For
		/// example: "ListMode:True;\nDefaultFolder:D:/Music;\nAutoRefresh:False;\n". A null
		/// ListMode is written as "ListMode:;\n".
		/// </summary>
		private void SaveSettings()
		{
			lock (this)
			{
				this.settingsText = "";
				this.settingsText += "ListMode:";
				this.settingsText += this.ListMode.ToString();
				this.settingsText += ";\n";
				this.settingsText = this.settingsText + "DefaultFolder:" + this.DefaultFolder + ";\n";
				this.settingsText += "AutoRefresh:";
				this.settingsText += this.AutoRefresh.ToString();
				this.settingsText += ";\n";
				// The directory is created before the text is handed over with the file path, so
				// the target folder exists.
				if (!Directory.Exists(this.dataFolder))
				{
					Directory.CreateDirectory(this.dataFolder);
				}
				this.fileHelper.WriteText(this.settingsText, this.dataFolder + "/SongData.txt");
			}
		}

		private void LoadSettings()
		{
			try
			{
				// The folder is created first so that a missing folder does not count as a parse
				// failure.
				if (!Directory.Exists(this.dataFolder))
				{
					Directory.CreateDirectory(this.dataFolder);
				}
				if (!File.Exists(this.dataFolder + "/SongData.txt"))
				{
					// A missing file is seeded with a string table entry before parsing. That
					// entry must contain all three keys in the "Key:value;\n" form, or the catch
					// keeps deleting and reseeding it.
					this.fileHelper.WriteText(global::Messages.StringTable.Get(240932), this.dataFolder + "/SongData.txt");
				}
				string content = this.fileHelper.ReadText(this.dataFolder + "/SongData.txt");
				// IndexOf returns -1 for a missing key, which gives a start of length - 1 and a
				// misparse. That usually ends in an exception, which sends control to the reset
				// path in the catch. For example, with "ListMode:;\n" at the start, start = 9, end
				// = 9, listModeText = "" and ListMode becomes null.
				int start = content.IndexOf("ListMode:") + "ListMode:".Length;
				int end = content.IndexOf(";\n", start);
				string listModeText = content.Substring(start, end - start);
				// An empty value means ListMode was null when saved, because a null bool? formats
				// as an empty string.
				if (listModeText == "")
				{
					this.ListMode = null;
				}
				else
				{
					// Convert.ToBoolean accepts "True" or "False" in any case and throws
					// FormatException otherwise, which leads to the reset in the catch.
					this.ListMode = new bool?(Convert.ToBoolean(listModeText));
				}
				start = content.IndexOf("DefaultFolder:") + "DefaultFolder:".Length;
				end = content.IndexOf(";\n", start);
				// The value runs up to the first ";\n", so a folder path that contains ";\n"
				// cannot round-trip. This assignment also goes through the setter, which calls
				// PageCmd_Execute("Save") when the value differs.
				this.DefaultFolder = content.Substring(start, end - start);
				start = content.IndexOf("AutoRefresh:") + "AutoRefresh:".Length;
				end = content.IndexOf(";\n", start);
				// The AutoRefresh setter calls PageCmd_Execute("Save") on every assignment,
				// including this one during load.
				this.AutoRefresh = Convert.ToBoolean(content.Substring(start, end - start));
			}
			catch
			{
				// The unreadable file is deleted and the load restarts, which seeds it again from
				// the string table entry below. The recursion ends only when that seeded text
				// parses; if it never parses, the calls keep recursing.
				File.Delete(this.dataFolder + "/SongData.txt");
				this.LoadSettings();
			}
		}

		public void FrameTickStop()
		{
			if (this.tFrameTick != null)
			{
				this.tFrameTick.Stop();
			}
			else
			{
				MessageBox.Show("请先添加设备.");
			}
		}

		/// <summary>
		/// Needs FrameTick_Init to have created tFrameTick; otherwise only a message box is shown.
		/// The mode and speed are read at call time, so a changed setting takes effect only through
		/// this method or FrameTick_Reset.
		/// </summary>
		public void FrameTickStart()
		{
			if (this.tFrameTick != null)
			{
				// Stays 0 for every mode except breath and gradient, so those other modes never
				// start the frame timer from here.
				uint intervalMs = 0U;
				light_sync_mode_t mode = (light_sync_mode_t)NavigationViewModel.Instance.light_sync.mode;
				if (mode != light_sync_mode_t.GRADIENT)
				{
					if (mode == light_sync_mode_t.BREATH)
					{
						// speed1/1000 is truncated to ushort before scaling, so the quotient wraps
						// at 65536. This keeps the product within uint, since 65535 × 1530 =
						// 100,268,550. For example, breath speed1 = 5000 gives 5 × 528 = 2640 ms.
						intervalMs = (uint)((ushort)(NavigationViewModel.Instance.light_sync.breath.speed1 / 1000U));
						intervalMs *= 528U;
					}
				}
				else
				{
					// Gradient uses a multiplier of 1530 instead of 528. For example, speed1 =
					// 2000 gives 2 × 1530 = 3060 ms.
					intervalMs = (uint)((ushort)(NavigationViewModel.Instance.light_sync.gradient.speed1 / 1000U));
					intervalMs *= 1530U;
				}
				// System.Timers.Timer rejects an Interval of zero or less. A zero interval (a mode
				// other than breath or gradient, or speed1 below 1000) therefore leaves the timer
				// in its current state instead of setting the interval.
				if (intervalMs != 0U)
				{
					this.tFrameTick.Interval = intervalMs;
					this.tFrameTick.Start();
				}
			}
			else
			{
				MessageBox.Show("请先添加设备.");
			}
		}

		/// <summary>
		/// Needs frame_tick to be allocated by SyncDataSend_Init first. The write index wraps at
		/// FRAME_BUF_LEN, for example 15 to 0 with the default of 16.
		/// </summary>
		public void SyncCmdSend(byte frame)
		{
			// A frame is accepted only while the ring is empty (read == write), so at most one
			// offered frame is pending at a time. A frame offered while another is still waiting
			// is dropped, not queued.
			if (this.frameBuf.sync_frame_read_addr == this.frameBuf.sync_frame_write_addr)
			{
				this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = frame;
				this.frameBuf.sync_frame_write_addr += 1U;
				this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
			}
		}

		public void FrameTick_Init()
		{
			// Guarding on null means a second call neither adds a second Elapsed handler nor
			// restarts the timer.
			if (this.tFrameTick == null)
			{
				this.tFrameTick = new System.Timers.Timer();
				this.tFrameTick.AutoReset = true;
				// Runs on a thread-pool thread at each interval. If any device of any model is
				// still in Mode.INIT, the whole tick is skipped and no frames are sent, though the
				// timer keeps running.
				this.tFrameTick.Elapsed += delegate(object a, ElapsedEventArgs b)
				{
					// deviceInInit starts false, so the first block of INIT scans always runs. The later
					// single-model blocks run only while no INIT device has been found yet.
					bool deviceInInit = false;
					if (!deviceInInit)
					{
#if Pro17
						for (int i = 0; i < RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if SK108
						for (int i = 0; i < RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if SK87
						for (int i = 0; i < RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if GD64S
						for (int i = 0; i < RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if Mix96
						for (int i = 0; i < RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if Mix64
						for (int i = 0; i < RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if M64F
						for (int i = 0; i < RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if SK75
						for (int i = 0; i < RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if M75F
						for (int i = 0; i < RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if MOON65
						for (int i = 0; i < RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if LT64
						for (int i = 0; i < RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if LT67
						for (int i = 0; i < RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if M96F
						for (int i = 0; i < RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if Pro64
						for (int i = 0; i < RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if IFD68
						for (int i = 0; i < RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if SK68
						for (int i = 0; i < RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if Pro96
						for (int i = 0; i < RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if GD64SE
						for (int i = 0; i < RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
#if Pro84
						for (int i = 0; i < RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
					}
					if (!deviceInInit)
					{
#if Pro21
						for (int i = 0; i < RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
					}
					if (!deviceInInit)
					{
#if SK61
						for (int i = 0; i < RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
					}
					if (!deviceInInit)
					{
#if SK98
						for (int i = 0; i < RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
					}
					if (!deviceInInit)
					{
#if FENVAVO_PRO
						for (int i = 0; i < RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
					}
					if (!deviceInInit)
					{
#if BraveRel_Max
						for (int i = 0; i < RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].hidDev.ConnMode == USBLib.UsbDevice.Mode.INIT)
							{
								deviceInInit = true;
								break;
							}
						}
#endif
					}
					if (!deviceInInit)
					{
						bool anyParticipating = false;
						light_sync_mode_t mode = (light_sync_mode_t)NavigationViewModel.Instance.light_sync.mode;
						if (mode == light_sync_mode_t.BREATH || mode == light_sync_mode_t.GRADIENT)
						{
							// The counter cycles 1, 2, … 7, 0. The first tick after start sends 1,
							// and the value after 7 is 0.
							this.frameCounter += 1;
							this.frameCounter %= 8;
							// Only entries that have a device and light_sync_state == 1 receive
							// frames. Other non-zero states do not count as participating here.
#if Mix96
							for (int i = 0; i < RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if Mix64
							for (int i = 0; i < RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if M64F
							for (int i = 0; i < RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if SK75
							for (int i = 0; i < RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if M75F
							for (int i = 0; i < RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if MOON65
							for (int i = 0; i < RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if LT64
							for (int i = 0; i < RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if LT67
							for (int i = 0; i < RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if M96F
							for (int i = 0; i < RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if Pro64
							for (int i = 0; i < RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if IFD68
							for (int i = 0; i < RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if SK68
							for (int i = 0; i < RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if GD64S
							for (int i = 0; i < RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if Pro96
							for (int i = 0; i < RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if Pro17
							for (int i = 0; i < RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if SK108
							for (int i = 0; i < RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if SK87
							for (int i = 0; i < RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if GD64SE
							for (int i = 0; i < RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if Pro84
							for (int i = 0; i < RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if Pro21
							for (int i = 0; i < RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if SK61
							for (int i = 0; i < RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if SK98
							for (int i = 0; i < RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if FENVAVO_PRO
							for (int i = 0; i < RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
#if BraveRel_Max
							for (int i = 0; i < RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList.Count; i++)
							{
								if (RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 1)
								{
									this.sync_frame_send(RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i], true, this.frameCounter);
									anyParticipating = true;
								}
							}
#endif
							// No device is participating, so the timer stops itself. It starts
							// again only through FrameTickStart, for example through
							// FrameTick_Reset when a device joins.
							if (!anyParticipating)
							{
								this.tFrameTick.Stop();
								return;
							}
						}
						else
						{
							// Modes other than breath and gradient need no per-frame ticks, so the
							// timer is stopped on the first tick it sees in such a mode.
							this.tFrameTick.Stop();
						}
					}
				};
				// The timer is created and wired once. It is only started when the current mode
				// and speed give a non-zero interval.
				this.FrameTickStart();
			}
		}

		/// <summary>
		/// Stop followed by start applies the current mode and speed. If the new interval comes out
		/// as 0, the timer stays stopped.
		/// </summary>
		public void FrameTick_Reset()
		{
			this.FrameTickStop();
			this.FrameTickStart();
		}

		/// <summary>
		/// Writes one command row into the device's syncCmdBuf ring, at writeAddr. fc.hidDev is
		/// dereferenced without a check, so callers must pass an entry whose hidDev is non-null.
		/// When the device stays disconnected, nothing is written and writeAddr does not move.
		/// </summary>
		public void sync_cmd_send(FastConn fc, bool is_sync_frame, byte cur_frame_tick)
		{
			// reconnectTries is a field that this method only increments, so the three 50 ms waits
			// are one budget shared by every call and every device. Once it reaches 3, later calls
			// check IsConnected once and move on without waiting. The sleep blocks the calling
			// thread, which is the sync pump when called from SyncDataSend_Init.
			while (!fc.hidDev.IsConnected && this.reconnectTries < 3U)
			{
				this.reconnectTries += 1U;
				Thread.Sleep(50);
			}
			if (fc.hidDev.IsConnected)
			{
				// Bytes 0 and 1 are a fixed header written on every row. The row is not cleared
				// first, so any byte the current mode does not set keeps its value from an earlier
				// lap of the ring. For example, bytes 14–16 written in mode 2 are still present
				// when a later row uses mode 4.
				fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 0] = 8;
				fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 1] = 170;
				if (is_sync_frame)
				{
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 3] = 1;
				}
				else
				{
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 3] = 0;
				}
				fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 4] = cur_frame_tick;
				fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 5] = fc.light_sync_state;
				fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 7] = NavigationViewModel.Instance.light_sync.mode;
				switch (NavigationViewModel.Instance.light_sync.mode)
				{
				case 2:
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 14] = NavigationViewModel.Instance.light_sync.normally.r;
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 15] = NavigationViewModel.Instance.light_sync.normally.g;
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 16] = NavigationViewModel.Instance.light_sync.normally.b;
					break;
				case 3:
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 13] = NavigationViewModel.Instance.light_sync.breath.isCustomRGB;
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 14] = NavigationViewModel.Instance.light_sync.breath.r;
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 15] = NavigationViewModel.Instance.light_sync.breath.g;
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 16] = NavigationViewModel.Instance.light_sync.breath.b;
					// Speed is stored little-endian in bytes 9 (low) and 10 (high), and bits above
					// 16 are dropped. For example, speed1 = 5000 = 0x1388 gives byte 9 = 0x88 and
					// byte 10 = 0x13.
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 9] = (byte)NavigationViewModel.Instance.light_sync.breath.speed1;
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 10] = (byte)(NavigationViewModel.Instance.light_sync.breath.speed1 >> 8);
					break;
				case 4:
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 9] = (byte)NavigationViewModel.Instance.light_sync.gradient.speed1;
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 10] = (byte)(NavigationViewModel.Instance.light_sync.gradient.speed1 >> 8);
					break;
				case 5:
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 9] = (byte)NavigationViewModel.Instance.light_sync.stream.speed1;
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 10] = (byte)(NavigationViewModel.Instance.light_sync.stream.speed1 >> 8);
					break;
				case 6:
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 9] = (byte)NavigationViewModel.Instance.light_sync.star.speed1;
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 10] = (byte)(NavigationViewModel.Instance.light_sync.star.speed1 >> 8);
					break;
				case 9:
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 9] = (byte)NavigationViewModel.Instance.light_sync.wind.speed1;
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 10] = (byte)(NavigationViewModel.Instance.light_sync.wind.speed1 >> 8);
					break;
				case 224:
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 9] = (byte)NavigationViewModel.Instance.light_sync.pad64_combostream.speed1;
					fc.hidDev.syncCmdBuf.data[fc.hidDev.syncCmdBuf.writeAddr, 10] = (byte)(NavigationViewModel.Instance.light_sync.pad64_combostream.speed1 >> 8);
					break;
				}
				// This ring wraps at a literal 16, not at FRAME_BUF_LEN, so syncCmdBuf.data needs
				// at least 16 rows. Nothing here compares against a reader position, so a reader
				// that falls 16 rows behind sees overwritten rows.
				fc.hidDev.syncCmdBuf.writeAddr += 1;
				fc.hidDev.syncCmdBuf.writeAddr %= 16;
			}
		}

		/// <summary>
		/// Same row layout as sync_cmd_send, but written into syncFrameBuf and with no reconnect
		/// wait. A device that is disconnected at this moment simply misses this frame. This method
		/// is called from the timer's thread-pool thread.
		/// </summary>
		public void sync_frame_send(FastConn fc, bool is_sync_frame, byte cur_frame_tick)
		{
			if (fc.hidDev.IsConnected)
			{
				fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 0] = 8;
				fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 1] = 170;
				if (is_sync_frame)
				{
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 3] = 1;
				}
				else
				{
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 3] = 0;
				}
				fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 4] = cur_frame_tick;
				fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 5] = fc.light_sync_state;
				fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 7] = NavigationViewModel.Instance.light_sync.mode;
				switch (NavigationViewModel.Instance.light_sync.mode)
				{
				case 2:
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 14] = NavigationViewModel.Instance.light_sync.normally.r;
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 15] = NavigationViewModel.Instance.light_sync.normally.g;
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 16] = NavigationViewModel.Instance.light_sync.normally.b;
					break;
				case 3:
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 13] = NavigationViewModel.Instance.light_sync.breath.isCustomRGB;
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 14] = NavigationViewModel.Instance.light_sync.breath.r;
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 15] = NavigationViewModel.Instance.light_sync.breath.g;
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 16] = NavigationViewModel.Instance.light_sync.breath.b;
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 9] = (byte)NavigationViewModel.Instance.light_sync.breath.speed1;
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 10] = (byte)(NavigationViewModel.Instance.light_sync.breath.speed1 >> 8);
					break;
				case 4:
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 9] = (byte)NavigationViewModel.Instance.light_sync.gradient.speed1;
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 10] = (byte)(NavigationViewModel.Instance.light_sync.gradient.speed1 >> 8);
					break;
				case 5:
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 9] = (byte)NavigationViewModel.Instance.light_sync.stream.speed1;
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 10] = (byte)(NavigationViewModel.Instance.light_sync.stream.speed1 >> 8);
					break;
				case 6:
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 9] = (byte)NavigationViewModel.Instance.light_sync.star.speed1;
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 10] = (byte)(NavigationViewModel.Instance.light_sync.star.speed1 >> 8);
					break;
				case 9:
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 9] = (byte)NavigationViewModel.Instance.light_sync.wind.speed1;
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 10] = (byte)(NavigationViewModel.Instance.light_sync.wind.speed1 >> 8);
					break;
				case 224:
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 9] = (byte)NavigationViewModel.Instance.light_sync.pad64_combostream.speed1;
					fc.hidDev.syncFrameBuf.data[fc.hidDev.syncFrameBuf.writeAddr, 10] = (byte)(NavigationViewModel.Instance.light_sync.pad64_combostream.speed1 >> 8);
					break;
				}
				// Wraps at 16, like the command ring above. The example sequence is 14, 15, 0, 1.
				fc.hidDev.syncFrameBuf.writeAddr += 1;
				fc.hidDev.syncFrameBuf.writeAddr %= 16;
			}
		}

		public override void PageThread_Proc()
		{
		}

		/// <summary>
		/// Each call starts a new pump thread, and the loop has no exit condition. It never checks
		/// IsExited and ends only when the process does. frame_tick is allocated once, sized from
		/// FRAME_BUF_LEN at the time of the first call.
		/// </summary>
		public void SyncDataSend_Init()
		{
			if (this.frameBuf.frame_tick == null)
			{
				this.frameBuf.frame_tick = new byte[(int)this.FRAME_BUF_LEN];
			}
			new Thread(delegate()
			{
				bool anyJoined = false;
				// One pass runs every 30 ms. First it detects devices whose light_sync_state
				// changed, then it sends at most one pending frame tick to every device, then it
				// resets the timer if anyone joined.
				for (;;)
				{
					anyJoined = false;
#if Pro17
					for (int i = 0; i < RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							// Leaving sync (state 0) sends one non-sync command at once, carrying
							// state 0 in byte 5. Joining does not send a command here; it only
							// queues tick 0 for the broadcast below.
							if (RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								// Queuing tick 0 here writes to the ring directly, without the
								// empty check that SyncCmdSend applies. Several devices joining in
								// one pass can therefore advance the write pointer more than once,
								// but the consumer below still sends only the entry at the old
								// read address.
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							// Recording the new state here means each change is acted on exactly
							// once, even if the state flips back before the next pass.
							RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if SK108
					for (int i = 0; i < RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if SK87
					for (int i = 0; i < RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if GD64SE
					for (int i = 0; i < RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if GD64S
					for (int i = 0; i < RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if Mix96
					for (int i = 0; i < RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if Mix64
					for (int i = 0; i < RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if M64F
					for (int i = 0; i < RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if SK75
					for (int i = 0; i < RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if M75F
					for (int i = 0; i < RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if MOON65
					for (int i = 0; i < RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if LT64
					for (int i = 0; i < RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if LT67
					for (int i = 0; i < RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if M96F
					for (int i = 0; i < RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if Pro64
					for (int i = 0; i < RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if IFD68
					for (int i = 0; i < RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if SK68
					for (int i = 0; i < RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if Pro96
					for (int i = 0; i < RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if Pro84
					for (int i = 0; i < RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if SK61
					for (int i = 0; i < RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if Pro21
					for (int i = 0; i < RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if SK98
					for (int i = 0; i < RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if FENVAVO_PRO
					for (int i = 0; i < RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
#if BraveRel_Max
					for (int i = 0; i < RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList.Count; i++)
					{
						if (RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].hidDev != null && RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state != RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].light_sync_state)
						{
							if (RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].light_sync_state == 0)
							{
								this.sync_cmd_send(RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i], false, 0);
							}
							else
							{
								anyJoined = true;
								this.frameBuf.frame_tick[(int)this.frameBuf.sync_frame_write_addr] = 0;
								this.frameBuf.sync_frame_write_addr += 1U;
								this.frameBuf.sync_frame_write_addr %= this.FRAME_BUF_LEN;
							}
							RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].light_sync_old_state = RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].light_sync_state;
						}
					}
#endif
					if (this.frameBuf.sync_frame_read_addr != this.frameBuf.sync_frame_write_addr)
					{
						// The old read address is kept in a local because the field is moved on
						// before the send loops run. Every loop below indexes frame_tick with this
						// snapshot, not the live field.
						uint sync_frame_read_addr = this.frameBuf.sync_frame_read_addr;
						// The read pointer jumps straight to the write pointer, so only the oldest
						// pending tick is sent and any newer entries queued in the same 30 ms
						// window are skipped. For example, with read=3 and write=5, frame_tick[3]
						// is sent, slot 4 is never sent, and read becomes 5.
						this.frameBuf.sync_frame_read_addr = this.frameBuf.sync_frame_write_addr;
						// The broadcast goes to every entry with a device, including those whose
						// light_sync_state is 0. Byte 5 of each row carries that entry's own
						// state.
#if Pro17
						for (int i = 0; i < RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if SK108
						for (int i = 0; i < RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if SK87
						for (int i = 0; i < RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if Mix96
						for (int i = 0; i < RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if Mix64
						for (int i = 0; i < RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if M64F
						for (int i = 0; i < RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if SK75
						for (int i = 0; i < RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.SK75.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if M75F
						for (int i = 0; i < RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if MOON65
						for (int i = 0; i < RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if LT64
						for (int i = 0; i < RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if LT67
						for (int i = 0; i < RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if M96F
						for (int i = 0; i < RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if Pro64
						for (int i = 0; i < RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if IFD68
						for (int i = 0; i < RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if SK68
						for (int i = 0; i < RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if GD64S
						for (int i = 0; i < RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if Pro96
						for (int i = 0; i < RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if GD64SE
						for (int i = 0; i < RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if Pro84
						for (int i = 0; i < RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if Pro21
						for (int i = 0; i < RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if SK61
						for (int i = 0; i < RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if SK98
						for (int i = 0; i < RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if FENVAVO_PRO
						for (int i = 0; i < RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
#if BraveRel_Max
						for (int i = 0; i < RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList.Count; i++)
						{
							if (RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
							{
								this.sync_cmd_send(RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i], true, this.frameBuf.frame_tick[(int)sync_frame_read_addr]);
							}
						}
#endif
						// The consumed slot is overwritten with 255, so a stale tick is not left
						// behind for a later lap of the ring.
						this.frameBuf.frame_tick[(int)sync_frame_read_addr] = byte.MaxValue;
					}
					if (anyJoined)
					{
						// A device joined in this pass, so the frame timer is stopped and
						// restarted. Breath and gradient frames then start a fresh interval after
						// the tick-0 frame queued above. FrameTickStop shows a message box when
						// tFrameTick is null, so FrameTick_Init must have run before any device
						// joins.
						this.FrameTick_Reset();
					}
					// A state change or a queued frame waits at most about 30 ms, plus the time
					// spent in sync_cmd_send's reconnect waits, before it is handled.
					Thread.Sleep(30);
				}
			})
			{
				// As a background thread, it does not keep the process alive on shutdown.
				Priority = ThreadPriority.Normal,
				IsBackground = true
			}.Start();
		}

		private static SyncDeviceViewModel instance;

		private ObservableCollection<FastConn> syncList = new ObservableCollection<FastConn>();

		private ObservableCollection<Song> songList;

		private string defaultFolder = "";

		/// <summary>
		/// -1 means no song is playing.
		/// </summary>
		private int playingSongIndex = -1;

		private int selectIndex = -1;

		private ObservableCollection<Song> playingSongListTemp;

		private ObservableCollection<Song> searchSongListTemp;

		private ItemCollection songItems;

		private string statusText;

		private string newSearchText;

		private bool isRefreshing;

		private TaskFactory taskFactory;

		private bool? listMode;

		private bool isRightOpen;

		/// <summary>
		/// Defaults to true until LoadSettings reads a saved value.
		/// </summary>
		private bool autoRefresh = true;

		private bool isLoading;

		public bool IsExited = false;

		private bool isBusy;

		private RelayCommand songDoubleClick;

		private RelayCommand playNext;

		private int lastSongIndex;

		private RelayCommand sourceChanged;

		private TextFileHelper fileHelper = new TextFileHelper();

		private string settingsText;

		private string dataFolder = "";

		/// <summary>
		/// frame_tick is sized from this value once, but every index wraps with the current value.
		/// It must not change after SyncDataSend_Init, or indices can run past the array.
		/// </summary>
		public uint FRAME_BUF_LEN = 16U;

		/// <summary>
		/// frameBuf is a struct held in a field. Every access goes through this.frameBuf so that
		/// writes land in the field; copying it to a local would make the writes apply to the copy.
		/// </summary>
		private SyncDeviceViewModel.frame_tick_buf_t frameBuf;

		public System.Timers.Timer tFrameTick;

		/// <summary>
		/// Holds 0–7 only; it is advanced modulo 8 on each breath or gradient tick.
		/// </summary>
		private byte frameCounter = 0;

		/// <summary>
		/// Only ever incremented (see sync_cmd_send), so it counts waits across the lifetime of
		/// this instance.
		/// </summary>
		private uint reconnectTries = 0U;

		/// <summary>
		/// Single ring of frame ticks shared by SyncCmdSend, the pump thread and the join handling.
		/// The ring is empty when read == write. Both indices wrap at FRAME_BUF_LEN.
		/// </summary>
		public struct frame_tick_buf_t
		{
			public uint sync_frame_write_addr;

			public uint sync_frame_read_addr;

			public byte[] frame_tick;
		}
	}
}
