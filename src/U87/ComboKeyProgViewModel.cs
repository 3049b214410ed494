/*
 * A view model for a combo-key editing page built on a 6 by 21 grid of on-screen key buttons. It
 * keeps 32 combo-key slots in NavigationViewModel.Instance.cbkProg and shows the used ones as
 * ComboKey items in the bindable CBKList. Page commands such as add, change, delete, import and
 * clear edit that shared slot array, recount keys and steps with UpdateCntStep, rebuild CBKList
 * with UpdateCBKList, and then queue a short report into the connected device's send buffer. Each
 * send path lowers MainWindowViewModel.Instance.EnabledLevel once; import does this before its
 * file dialog opens. LoadedCmd_Execute must run before KeyDownClear, TrigFlagClear or
 * TrigFlagInit, because they read the pkb grid it fills.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RenraDex.Helpers;
using RenraDex.UserControl;
using Microsoft.Win32;

namespace RenraDex.Keyboard.U87
{
	public class ComboKeyProgViewModel : ViewModelBase
	{
		/// <summary>
		/// Created lazily by the Instance getter and replaceable through its setter, so other view
		/// models and this class reach the page's state through Instance.
		/// </summary>
		private static ComboKeyProgViewModel instance;
		private System.Windows.Visibility editorVisible;
		private RelayCommand keyUpDown;
		/// <summary>
		/// Rebuilt from the shared slot array by UpdateCBKList rather than edited item by item, so
		/// each item's index is its position in the list at rebuild time.
		/// </summary>
		private ObservableCollection<ComboKey> cbkList = new ObservableCollection<ComboKey>();
		private OpenFileDialog fileDialog = new OpenFileDialog();
		/// <summary>
		/// A value of -1 means no row is selected; DEL and CHANGE act only when it is 0 or above.
		/// </summary>
		private int cbkListSelectIndex = -1;
		public ProgKeyboardButton curKey;
		/// <summary>
		/// CHANGE sets this to the selected list position, and OPEN resets it to -1.
		/// </summary>
		public int new_cbk_index = -1;
		private RelayCommand keyCmd;
		private RelayCommand sourceChanged;
		/// <summary>
		/// Indexed as [AppRow, AppCol] and reallocated as 6 by 21 on each load; cells with no
		/// matching button stay null, which is why the grid walkers check for null.
		/// </summary>
		public ProgKeyboardButton[,] pkb;

		public ComboKeyProgViewModel()
		{
			KeyUpDown = new RelayCommand(new Action<object>(KeyUpDown_Execute));
			KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
		}

		public static ComboKeyProgViewModel Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ComboKeyProgViewModel();
				}
				return ComboKeyProgViewModel.instance;
			}
			set
			{
				instance = value;
			}
		}

		public ObservableCollection<ComboKey> CBKList
		{
			get
			{
				return cbkList;
			}
			set
			{
				cbkList = value;
				RaisePropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(25176));
			}
		}

		public int CBKListSelectIndex
		{
			get
			{
				return cbkListSelectIndex;
			}
			set
			{
				cbkListSelectIndex = value;
				RaisePropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(25194));
			}
		}

		public System.Windows.Visibility EditorVisible
		{
			get
			{
				return editorVisible;
			}
			set
			{
				editorVisible = value;
				RaisePropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(25236));
			}
		}
		/// <summary>
		/// 键盘编程点击操作对应的命令
		/// </summary>
		public RelayCommand KeyUpDown
		{
			get { return keyUpDown; }
			set { keyUpDown = value; }
		}
		/// <summary>
		/// Expects a parameter whose text is "state,row,col". The hook comes from the first of the
		/// trigger, mod and prog view models that has one, checked in that order. With a hook, the
		/// click becomes one type-0 entry in that hook's click FIFO.
		/// </summary>
		public void KeyUpDown_Execute(Object parameter)
		{
			if (CurPage != null)
			{
				Hook hook = null;
				if (CBKTrigViewModel.Instance.hook != null)
				{
					hook = CBKTrigViewModel.Instance.hook;
				}
				else if (CBKModViewModel.Instance.hook != null)
				{
					hook = CBKModViewModel.Instance.hook;
				}
				else if (CBKProgViewModel.Instance.hook != null)
				{
					hook = CBKProgViewModel.Instance.hook;
				}

				// The split runs before the hook check, so parms[0] is also used by the branch
				// that has no hook; a null parameter throws here.
				string[] parms = parameter.ToString().Split(',');
				if (hook != null)
				{
					// Convert.ToByte throws FormatException for non-numeric text and
					// OverflowException for values outside 0–255.
					byte state = Convert.ToByte(parms[0]);
					byte row = Convert.ToByte(parms[1]);
					byte col = Convert.ToByte(parms[2]);

					hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
					// The delay comes from the hook's programming timer, so each recorded entry
					// stores the time elapsed before that press or release.
					hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
					hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
					hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
					hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
					hook.clickKeyboardFIFO.writeAddr++;
					// The write index wraps, so an index of MAX_PROG_STEP - 1 becomes 0 after the
					// increment.
					hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
				}
				else if (CurPage == new Uri(ObfuscatorRuntime.HiddenStrings.Get(25266), UriKind.Relative) && (CBKTrigViewModel.Instance.CurPage == new Uri(ObfuscatorRuntime.HiddenStrings.Get(25302), UriKind.Relative)))
				{
					// This branch runs only when no hook exists and both this page and the trigger
					// page are on their given relative URIs; the state field, compared with a
					// fixed string, turns the prog page's tip on or off.
					if (parms[0] == ObfuscatorRuntime.HiddenStrings.Get(19222))
					{
						CBKProgViewModel.Instance.IsTipShow = true;
					}
					else
					{
						CBKProgViewModel.Instance.IsTipShow = false;
					}
				}
			}
		}
		/// <summary>
		/// 键盘编程选中命令
		/// </summary>
		public RelayCommand KeyCmd
		{
			get { return keyCmd; }
			set { keyCmd = value; }
		}
		/// <summary>
		/// Acts only while no sub page is open (CurPage is null). The parameter must be a
		/// ProgKeyboardButton, because the as cast yields null for anything else and reading
		/// CurStyle would then throw.
		/// </summary>
		public void KeyCmd_Execute(Object parameter)
		{
			if (CurPage == null)
			{
				if ((parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal)
				{
					if ((parameter as ProgKeyboardButton).IsSelected)
					{
						// Only a Normal-style button that is currently selected becomes curKey;
						// otherwise the previous curKey is kept.
						curKey = (parameter as ProgKeyboardButton);
					}
				}
			}
		}
		/// <summary>
		/// 切换到触发场景图片
		/// </summary>
		public RelayCommand SourceChanged
		{
			get { return sourceChanged; }
			set { sourceChanged = value; }
		}
		public void SourceChanged_Execute(Object parameter)
		{
		}

		/// <summary>
		/// Clearing CurPage here means KeyCmd_Execute will record keys again after the next load;
		/// pkb is kept until the next load replaces it.
		/// </summary>
		public override void UnloadedCmd_Execute(Object parameter)
		{
			CBKList.Clear();
			CurPage = null;
		}
		public override void LoadedCmd_Execute(Object parameter)
		{
			pkb = new ProgKeyboardButton[6, 21];
			// Every child of the Grid must be a ProgKeyboardButton, or the foreach cast throws
			// InvalidCastException; AppRow must be 0–5 and AppCol 0–20, or the array store throws.
			foreach (ProgKeyboardButton tui in (parameter as Grid).Children)
			{
				pkb[tui.AppRow, tui.AppCol] = tui;
			}
			ShowEditor();
			// Opening the page through PageCmd reuses the OPEN path after the grid and editor are
			// ready.
			PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
		}
		public override bool PageCmd_CanExecute(Object parameter)
		{
			return true;
		}
		public override void PageCmd_Execute(Object parameter)
		{
			// Parsing ignores case; a name that is not a ComboKeyProgPageCmd member throws
			// ArgumentException, and a non-string parameter fails the cast.
			ComboKeyProgPageCmd pageCmd = (ComboKeyProgPageCmd)Enum.Parse(typeof(ComboKeyProgPageCmd), (string)parameter, true);
			switch (pageCmd)
			{
				case ComboKeyProgPageCmd.OPEN:
					{
						Instance.new_cbk_index = -1;//防止不正常出现
						UpdateCBKList();
						// The page thread is created only once, on the first OPEN. Later opens
						// only release mre again and bump newTaskID.
						if (tPage == null)
						{
							PageThreadInit(30);
						}
						mre.Set();
						newTaskID++;
						IsEnabled = true;
					}
					break;
				case ComboKeyProgPageCmd.ADD:
					{
						// ADD and CHANGE both clear the trigger page, move this page to the sub
						// page URI and hide the editor; SUB_CLOSE_OVER reverses the last two
						// steps.
						CBKTrigViewModel.Instance.CurPage = null;
						CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(25266), UriKind.Relative);
						HideEditor();
					}
					break;
				case ComboKeyProgPageCmd.DEL:
					{
						// When a middle row is deleted, each later slot is cloned one position
						// down, and then the last slot is reset. Example: with 4 items and row 1
						// selected, key[1] becomes a copy of key[2], key[2] a copy of key[3], and
						// CBK_Remove(3) clears slot 3.
						if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
						{
							// The position is captured before removal because CBK_Remove rebuilds
							// CBKList, while the device still has to receive the position that the
							// user deleted.
							byte del_index = (byte)(CBKListSelectIndex);
							if (CBKListSelectIndex == (CBKList.Count - 1))
							{
								CBK_Remove((byte)(CBKListSelectIndex));
							}
							else
							{
								for (int index = 0; index < CBKList.Count; index++)
								{
									if (index >= CBKListSelectIndex && index < CBKList.Count - 1)
									{
										NavigationViewModel.Instance.cbkProg.key[index] = NavigationViewModel.Instance.cbkProg.key[index + 1].Clone();
									}
								}
								CBK_Remove((byte)(CBKList.Count - 1));
							}
							cbk_remove_cmd(del_index);

						}
					}
					break;
				case ComboKeyProgPageCmd.CHANGE:
					{
						if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
						{
							// The selected position is stored before the sub page opens, so the
							// editor there knows which slot it is changing.
							new_cbk_index = (byte)(CBKListSelectIndex);
							CBKTrigViewModel.Instance.CurPage = null;
							CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(25266), UriKind.Relative);
							HideEditor();
						}
					}
					break;
				case ComboKeyProgPageCmd.IMPORT:
					{
						// The window is disabled while the dialog is open. It is re-enabled here
						// only on cancel, a failed load or with no device, and only if the level is below
						// zero. A successful import leaves the level to the queued command.
						MainWindowViewModel.Instance.EnabledLevel--;
						// The parameters of the open and save dialogs use the same filter string,
						// so import and export accept the same file type.
						OpenFileDialog openFileDialog = new OpenFileDialog();
						openFileDialog.Filter = ObfuscatorRuntime.HiddenStrings.Get(119144);
						bool? dialogResult = openFileDialog.ShowDialog();
						if (dialogResult == true)
						{

							if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, openFileDialog.FileName))
							{
								// After a successful load into CBK_M1, MemToBinFile runs with
								// false and no file name, and the list is then rebuilt from
								// cbkProg.
								NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, false, null);
								UpdateCBKList();//更新界面
								if (NavigationViewModel.Instance.conn_index != -1)
								{
									// SendImportCmd does not lower EnabledLevel itself, because
									// the decrement at the start of this case already covers the
									// queued report.
									SendImportCmd();
								}
								else if (MainWindowViewModel.Instance.EnabledLevel < 0)
								{
									MainWindowViewModel.Instance.EnabledLevel++;
								}
							}
							else
							{
								if (MainWindowViewModel.Instance.EnabledLevel < 0)
								{
									MainWindowViewModel.Instance.EnabledLevel++;
								}
							}
						}
						else
						{
							if (MainWindowViewModel.Instance.EnabledLevel < 0)
							{
								MainWindowViewModel.Instance.EnabledLevel++;
							}
						}
					}
					break;
				case ComboKeyProgPageCmd.EXPORT:
					{
						// Export only writes a file when the dialog is confirmed. It neither
						// changes EnabledLevel nor sends anything to the device.
						SaveFileDialog saveFileDialog = new SaveFileDialog();
						saveFileDialog.Filter = ObfuscatorRuntime.HiddenStrings.Get(119144);
						bool? dialogResult = saveFileDialog.ShowDialog();
						if (dialogResult == true)
						{
							NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, true, saveFileDialog.FileName);
						}
					}
					break;
				case ComboKeyProgPageCmd.CLEAR:
					// Resets all 32 slots, whatever the current count, then recounts, rebuilds the
					// list and queues a clear report.
					for (byte i = 0; i < 32; i++)
					{
						CBK_Reset(i);
					}
					UpdateCntStep();
					UpdateCBKList();
					SendClearCmd();
					break;
				case ComboKeyProgPageCmd.CLOSE:
					{
						// Resetting mre holds it unset until the next OPEN calls Set again.
						mre.Reset();
						IsEnabled = false;
					}
					break;
				case ComboKeyProgPageCmd.SUB_CLOSE_OVER:
					CurPage = null;
					ShowEditor();
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// Attached to each item in UpdateCBKList. When the property named by a fixed string
		/// changes, the item's list index and its IsActived value are forwarded to the device.
		/// </summary>
		private void ComboKey_PropertyChanged(Object a, PropertyChangedEventArgs b)
		{
			if (b.PropertyName == ObfuscatorRuntime.HiddenStrings.Get(18576))
			{
				SendCbkActive((byte)(a as ComboKey).Index, (a as ComboKey).IsActived);
			}
		}
		/// <summary>
		/// Setting the property only on a real change avoids raising redundant change
		/// notifications.
		/// </summary>
		private void ShowEditor()
		{
			if (EditorVisible != System.Windows.Visibility.Visible)
			{
				EditorVisible = System.Windows.Visibility.Visible;
			}
		}

		private void HideEditor()
		{
			if (EditorVisible == System.Windows.Visibility.Visible)
			{
				// WPF's Hidden keeps the editor's layout space, unlike Collapsed.
				EditorVisible = System.Windows.Visibility.Hidden;
			}
		}

		/// <summary>
		/// Needs pkb from LoadedCmd_Execute; cells without a button are skipped.
		/// </summary>
		public void KeyDownClear()
		{
			for (int i = 0; i < 6; i++)
			{
				for (int j = 0; j < 21; j++)
				{
					if (pkb[i, j] != null)
					{
						pkb[i, j].IsKeyDown = false;
					}
				}
			}
		}
		public void TrigFlagClear()
		{
			for (int i = 0; i < 6; i++)
			{
				for (int j = 0; j < 21; j++)
				{
					if (pkb[i, j] != null)
					{
						pkb[i, j].ProgFlagVisible = false;
					}

				}
			}
		}
		/// <summary>
		/// trig_key holds one bitmask per physical row. For columns 0–16 a key counts as set only
		/// when all bits of its ScanValueList entry are present. For example, if trig_key[2]
		/// contains the bits of ScanValueList[5], physical (2,5) is mapped to app indices and that
		/// button's flag is shown.
		/// </summary>
		public void TrigFlagInit(ComboKey cbk)
		{
			byte row_num = 0;
			byte col_num = 0;

			for (int i = 0; i < 6; i++)
			{
				for (int j = 0; j < 17; j++)
				{
					if ((cbk.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
					{

						row_num = (byte)i;
						col_num = (byte)j;
						// PhyToAppIndex rewrites row_num and col_num in place, which is why both
						// are reloaded from i and j on each hit.
						KeyList.PhyToAppIndex(ref row_num, ref col_num);

						if (pkb[row_num, col_num] != null)
						{
							pkb[row_num, col_num].ProgFlagVisible = true;
						}
					}
				}
			}
		}
		/// <summary>
		/// Zeroes the six row masks, so TrigFlagInit would then mark no keys for this slot.
		/// </summary>
		public void CBK_TrigReset(byte index)
		{
			for (int t = 0; t < 6; t++)
			{
				NavigationViewModel.Instance.cbkProg.key[index].trig_key[t] = 0;
			}
		}
		public void CBK_ModReset(byte index)
		{
			NavigationViewModel.Instance.cbkProg.key[index].mod.interval = 0;
			NavigationViewModel.Instance.cbkProg.key[index].mod.mode = 0;
			NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol = 0;
			NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow = 0;
			NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton = 0;
			NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel = 0;
			NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX = 0;
			NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY = 0;
			NavigationViewModel.Instance.cbkProg.key[index].mod.type = 0;
		}
		/// <summary>
		/// Unlike the other reset helpers, this one checks the slot and its prog part for null and
		/// skips the reset if either is missing; rollDelay goes back to 30 and the step arrays are
		/// dropped.
		/// </summary>
		public void CBK_ProgReset(byte index)
		{
			if ((NavigationViewModel.Instance.cbkProg.key[index] != null) && (NavigationViewModel.Instance.cbkProg.key[index].prog != null))
			{
				NavigationViewModel.Instance.cbkProg.key[index].prog.isRoll = 0;
				NavigationViewModel.Instance.cbkProg.key[index].prog.isComboMode = 0;
				NavigationViewModel.Instance.cbkProg.key[index].prog.rollDelay = 30;
				NavigationViewModel.Instance.cbkProg.key[index].prog.step = 0;
				NavigationViewModel.Instance.cbkProg.key[index].prog.interval = null;
				NavigationViewModel.Instance.cbkProg.key[index].prog.keyCol = null;
				NavigationViewModel.Instance.cbkProg.key[index].prog.keyRow = null;
				NavigationViewModel.Instance.cbkProg.key[index].prog.mouseButton = null;
				NavigationViewModel.Instance.cbkProg.key[index].prog.status = null;
				NavigationViewModel.Instance.cbkProg.key[index].prog.type = null;
			}
		}
		public void CBK_MediaReset(byte index)
		{
			NavigationViewModel.Instance.cbkProg.key[index].media.index = 1;
			NavigationViewModel.Instance.cbkProg.key[index].media.data = 0;
		}

		/// <summary>
		/// 重置某个index上的cbk。 
		/// </summary>
		public void CBK_Reset(byte index)
		{
			// The slot returns to MOD mode, and then its trigger, mod, prog and media parts are
			// each cleared.
			NavigationViewModel.Instance.cbkProg.key[index].mode = KEY_MODE.MOD;
			CBK_TrigReset(index);
			CBK_ModReset(index);
			CBK_ProgReset(index);
			CBK_MediaReset(index);
		}
		/// <summary>
		/// 移除，减count。cbk在index之后的元素不减。操作后，列表元素减一，但内存大小不变，当cbk增加时，恢复空值。
		/// </summary>
		public void CBK_Remove(byte index)
		{
			// Indexes at or above key_cnt show a message box and change nothing. Valid indexes are
			// reset, then the totals are recounted and the list is rebuilt.
			if (index < NavigationViewModel.Instance.cbkProg.key_cnt)
			{
				CBK_Reset(index);
				UpdateCntStep();
				UpdateCBKList();
			}
			else
			{
				MessageBox.Show(ObfuscatorRuntime.HiddenStrings.Get(25376));
			}
		}
		/// <summary>
		/// Scans all 32 slots, counts the used ones and adds up prog.step only for used slots in
		/// PROG mode. For example, three used slots, two in PROG mode with 10 and 5 steps, give
		/// key_cnt 3 and allStep 15. The UInt16 sum wraps above 65535.
		/// </summary>
		public UInt16 UpdateCntStep()
		{
			UInt16 steps = 0;
			byte key_cnt = 0;
			for (int i = 0; i < 32; i++)
			{
				if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
				{
					key_cnt++;
					if (NavigationViewModel.Instance.cbkProg.key[i].mode == KEY_MODE.PROG)
					{
						steps += NavigationViewModel.Instance.cbkProg.key[i].prog.step;
					}
				}

			}
			NavigationViewModel.Instance.cbkProg.key_cnt = key_cnt;
			NavigationViewModel.Instance.cbkProg.allStep = steps;
			return steps;
		}
		/// <summary>
		/// 更新cbk的显示列表，依据是NavigationViewModel.Instance.cbkProg.cbk[index].IsUsed判断应该显示哪个cbk
		/// </summary>
		public void UpdateCBKList()
		{
			if (CBKList != null)
			{
				CBKList.Clear();
				// Only slots below key_cnt are checked, so a used slot at or beyond that count is
				// not listed; each item gets CBKList.Count as its index, which is its list
				// position rather than its slot number.
				for (int i = 0; i < NavigationViewModel.Instance.cbkProg.key_cnt; i++)
				{
					if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
					{
						//index范围应该可以和列表元素个数相同
						CBKList.Add(new ComboKey(NavigationViewModel.Instance.cbkProg.key[i].trig_key, CBKList.Count, NavigationViewModel.Instance.cbkProg.key[i].mode, NavigationViewModel.Instance.cbkProg.key[i].mod, NavigationViewModel.Instance.cbkProg.key[i].prog, NavigationViewModel.Instance.cbkProg.key[i].media));
						CBKList[CBKList.Count - 1].PropertyChanged += ComboKey_PropertyChanged;

					}
				}
			}
		}
		/// <summary>
		/// Fills one row of the send buffer at writeAddr: bytes 0–2 are 8, 13 and 3, byte 6 is the
		/// index and byte 7 is 1 or 0 for active. The other bytes of the row are left unchanged,
		/// and writeAddr wraps after row 511.
		/// </summary>
		private void SendCbkActive(byte a, bool b) //sync cbk enable status to device
		{
			MainWindowViewModel.Instance.EnabledLevel--;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = a;
			if (b)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 1;
			}
			else
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
			}
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
		}
		/// <summary>
		/// Queues nothing when no device is connected (conn_index is -1). The step total is
		/// recounted first so that the report carries current values.
		/// </summary>
		public void cbk_remove_cmd(byte index)
		{
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				MainWindowViewModel.Instance.EnabledLevel--;
				UInt16 steps = UpdateCntStep();
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
				// The step total is split little-endian; for example, 300 (0x012C) puts 44 in byte
				// 3 and 1 in byte 4.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)steps;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(steps >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 4;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}
		/// <summary>
		/// Command byte 6 with no payload; its EnabledLevel decrement happens in the IMPORT case.
		/// </summary>
		private void SendImportCmd()
		{
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 6;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
		}
		/// <summary>
		/// Command byte 8 with no payload; the row is queued and writeAddr wraps at 512 like the
		/// other senders.
		/// </summary>
		private void SendClearCmd()
		{
			MainWindowViewModel.Instance.EnabledLevel--;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 8;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
		}
		public override void PageThread_Proc()
		{
			int fat = NavigationViewModel.Instance.conn_index;
		}
	}
}
