/*
 * Backs a keyboard page that shows the combo-key slots kept in
 * NavigationViewModel.Instance.cbkProg, lets the user add, change, delete, clear, import and
 * export them, and queues matching commands into the connected device's send ring. One shared
 * object is reached through Instance. The view's Loaded command fills a 6×21 grid of key buttons
 * and opens the page, and Unloaded empties the list. After slots are edited, UpdateCntStep
 * recounts used slots and program steps, and then UpdateCBKList rebuilds the bound list from slots
 * below key_cnt, so the two calls go in that order. Trigger sub-pages are shown through CurPage
 * while the editor is hidden, and SUB_CLOSE_OVER shows the editor again.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.YU65
{
	public class ComboKeyProgViewModel : Helpers.ViewModelBase
	{
		/// <summary>
		/// Backing field for Instance, created lazily on the first get and replaceable through the
		/// setter.
		/// </summary>
		private static ComboKeyProgViewModel _instance;

		private ObservableCollection<ComboKey> _CBKList = new ObservableCollection<ComboKey>();

		/// <summary>
		/// -1 means no row is selected, and DEL and CHANGE do nothing while it is negative.
		/// </summary>
		private int _CBKListSelectIndex = -1;

		private Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();

		private Helpers.RelayCommand _KeyUpDown;

		/// <summary>
		/// Set by KeyCmd_Execute under the conditions checked there.
		/// </summary>
		public ProgKeyboardButton curKey;

		private Helpers.RelayCommand _KeyCmd;

		/// <summary>
		/// Indexed [AppRow, AppCol] and filled in LoadedCmd_Execute; cells with no button stay
		/// null, which is why every loop over it checks for null.
		/// </summary>
		public ProgKeyboardButton[,] pkb;

		private Visibility _EditorVisible;

		private Helpers.RelayCommand _SourceChanged;

		/// <summary>
		/// Paired with _AltMargin; FnMargin and AltMargin return one or the other depending on
		/// FnAltSwap.
		/// </summary>
		private Thickness _Margin = new Thickness(528, 237, 0, 0);

		private Thickness _AltMargin = new Thickness(481, 237, 0, 0);

		/// <summary>
		/// Reset to -1 by OPEN and set to the selected row by CHANGE; ADD leaves it at -1.
		/// </summary>
		public int new_cbk_index = -1;

		public static ComboKeyProgViewModel Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ComboKeyProgViewModel();
				}
				return _instance;
			}
			set
			{
				_instance = value;
			}
		}

		public ComboKeyProgViewModel()
		{
			KeyUpDown = new Helpers.RelayCommand(KeyUpDown_Execute);
			KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
		}

		public ObservableCollection<ComboKey> CBKList
		{
			get
			{
				return _CBKList;
			}
			set
			{
				_CBKList = value;
				OnPropertyChanged("CBKList");
			}
		}

		public int CBKListSelectIndex
		{
			get
			{
				return _CBKListSelectIndex;
			}
			set
			{
				_CBKListSelectIndex = value;
				OnPropertyChanged("CBKListSelectIndex");
			}
		}

		public Visibility EditorVisible
		{
			get
			{
				return _EditorVisible;
			}
			set
			{
				_EditorVisible = value;
				OnPropertyChanged("EditorVisible");
			}
		}

		/// <summary>
		/// Returns _AltMargin when FnAltSwap is set and _Margin otherwise, and AltMargin does the
		/// reverse, so the two positions trade places; neither raises a change notification.
		/// </summary>
		public Thickness FnMargin
		{
			get
			{
				if (NavigationViewModel.Instance.FnAltSwap)
				{
					return _AltMargin;
				}
				return _Margin;
			}
		}

		public Thickness AltMargin
		{
			get
			{
				if (NavigationViewModel.Instance.FnAltSwap)
				{
					return _Margin;
				}
				return _AltMargin;
			}
		}

		public Helpers.RelayCommand KeyUpDown
		{
			get
			{
				return _KeyUpDown;
			}
			set
			{
				_KeyUpDown = value;
			}
		}

		/// <summary>
		/// The parameter is three comma-separated numbers (state,row,col) parsed as bytes. The hook
		/// used is the first non-null one from the trigger, mod and program view models, in that
		/// order. With a hook, the key event and its delay from progTim go into that hook's FIFO.
		/// Without one, and only while both pages show the trigger view, a first value of "16"
		/// turns the tip on and anything else turns it off.
		/// </summary>
		public void KeyUpDown_Execute(object parameter)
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
				// Fewer than three parts throws IndexOutOfRangeException, and a value outside
				// 0–255 makes Convert.ToByte throw.
				string[] parts = parameter.ToString().Split(',');
				if (hook != null)
				{
					byte b = Convert.ToByte(parts[0]);
					byte b2 = Convert.ToByte(parts[1]);
					byte b3 = Convert.ToByte(parts[2]);
					hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
					hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
					hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = b;
					hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = b2;
					// The post-increment moves writeAddr past the slot just filled, and the modulo
					// wraps it. If MAX_PROG_STEP were 100, a write at 99 would leave writeAddr at
					// 0.
					hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr++].col = b3;
					hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
				}
				else if (CurPage == new Uri("../Keyboard/Views/Program/KeyboardComboKeyProgView.xaml", UriKind.Relative) && CBKTrigViewModel.Instance.CurPage == new Uri("../Keyboard/Views/Program/KeyboardComboKeyProgTrigView.xaml", UriKind.Relative))
				{
					// This is an exact string match, so "016" does not count as "16".
					if (parts[0] == "16")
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

		public Helpers.RelayCommand KeyCmd
		{
			get
			{
				return _KeyCmd;
			}
			set
			{
				_KeyCmd = value;
			}
		}

		public void KeyCmd_Execute(object parameter)
		{
			// curKey is taken only when no subpage is open and the button is both Normal-style and
			// selected. A parameter that is not a ProgKeyboardButton throws here.
			if (CurPage == null && (parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal && (parameter as ProgKeyboardButton).IsSelected)
			{
				curKey = parameter as ProgKeyboardButton;
			}
		}

		public Helpers.RelayCommand SourceChanged
		{
			get
			{
				return _SourceChanged;
			}
			set
			{
				_SourceChanged = value;
			}
		}

		public void SourceChanged_Execute(object parameter)
		{
		}

		public override void UnloadedCmd_Execute(object parameter)
		{
			CBKList.Clear();
			CurPage = null;
		}

		public override void LoadedCmd_Execute(object parameter)
		{
			// A child whose AppRow is 6 or more or whose AppCol is 21 or more throws here. Every
			// Grid child must be a ProgKeyboardButton, or the foreach cast throws.
			pkb = new ProgKeyboardButton[6, 21];
			foreach (ProgKeyboardButton child in (parameter as Grid).Children)
			{
				pkb[child.AppRow, child.AppCol] = child;
			}
			ShowEditor();
			// Opening runs only after the grid is filled and the editor is shown.
			PageCmd.Execute("OPEN");
		}

		public override bool PageCmd_CanExecute(object parameter)
		{
			return true;
		}

		public override void PageCmd_Execute(object parameter)
		{
			// Names are matched case-insensitively, and a name that is not a member throws
			// ArgumentException.
			switch ((ComboKeyProgPageCmd)Enum.Parse(typeof(ComboKeyProgPageCmd), (string)parameter, ignoreCase: true))
			{
			case ComboKeyProgPageCmd.OPEN:
				Instance.new_cbk_index = -1;
				UpdateCBKList();
				// The page thread is created once, with PageThreadInit(30). Later OPENs only set
				// mre again and bump newTaskID.
				if (tPage == null)
				{
					PageThreadInit(30);
				}
				mre.Set();
				newTaskID++;
				IsEnabled = true;
				break;
			case ComboKeyProgPageCmd.ADD:
				CBKTrigViewModel.Instance.CurPage = null;
				CurPage = new Uri("../Keyboard/Views/Program/KeyboardComboKeyProgTrigView.xaml", UriKind.Relative);
				HideEditor();
				break;
			case ComboKeyProgPageCmd.DEL:
				// Slots are kept packed from 0, so later slots each move down one place by Clone,
				// and then the last used slot is reset. For example, with rows 0–3 and row 1
				// deleted, slot 2 goes to 1, slot 3 goes to 2, and CBK_Remove(3) resets slot 3.
				// This relies on list row i being slot i.
				if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
				{
					// Captured before CBK_Remove rebuilds the list, so the row the user picked is
					// the one passed to cbk_remove_cmd.
					byte index = (byte)CBKListSelectIndex;
					if (CBKListSelectIndex == CBKList.Count - 1)
					{
						CBK_Remove((byte)CBKListSelectIndex);
					}
					else
					{
						for (int i = 0; i < CBKList.Count; i++)
						{
							if (i >= CBKListSelectIndex && i < CBKList.Count - 1)
							{
								NavigationViewModel.Instance.cbkProg.key[i] = NavigationViewModel.Instance.cbkProg.key[i + 1].Clone();
							}
						}
						CBK_Remove((byte)(CBKList.Count - 1));
					}
					// The device command goes out after the local slots are shifted and recounted,
					// so the counts it sends already reflect the removal.
					cbk_remove_cmd(index);
				}
				break;
			case ComboKeyProgPageCmd.CHANGE:
				if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
				{
					new_cbk_index = (byte)CBKListSelectIndex;
					CBKTrigViewModel.Instance.CurPage = null;
					CurPage = new Uri("../Keyboard/Views/Program/KeyboardComboKeyProgTrigView.xaml", UriKind.Relative);
					HideEditor();
				}
				break;
			case ComboKeyProgPageCmd.IMPORT:
			{
				// EnabledLevel is lowered first. Each path that does not queue SendImportCmd
				// raises it again if it is negative. On the path that queues the command, it stays
				// lowered.
				MainWindowViewModel.Instance.EnabledLevel--;
				Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
				openFileDialog.Filter = "CALVATEC File(*.KBD)|*.KBD";
				bool? flag = openFileDialog.ShowDialog();
				if (flag == true)
				{
					if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, openFileDialog.FileName))
					{
						// The imported memory is written back with MemToBinFile(..., false, null)
						// before the list is rebuilt.
						NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, false, null);
						UpdateCBKList();
						if (NavigationViewModel.Instance.conn_index != -1)
						{
							SendImportCmd();
						}
						else if (MainWindowViewModel.Instance.EnabledLevel < 0)
						{
							MainWindowViewModel.Instance.EnabledLevel++;
						}
					}
					else if (MainWindowViewModel.Instance.EnabledLevel < 0)
					{
						MainWindowViewModel.Instance.EnabledLevel++;
					}
				}
				else if (MainWindowViewModel.Instance.EnabledLevel < 0)
				{
					MainWindowViewModel.Instance.EnabledLevel++;
				}
				break;
			}
			case ComboKeyProgPageCmd.EXPORT:
			{
				Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
				saveFileDialog.Filter = "CALVATEC File(*.KBD)|*.KBD";
				bool? flag = saveFileDialog.ShowDialog();
				if (flag == true)
				{
					// Writes the CBK_M1 memory to the chosen file, and nothing is sent to the
					// device.
					NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, true, saveFileDialog.FileName);
				}
				break;
			}
			case ComboKeyProgPageCmd.CLEAR:
				// Resets all 32 slots, then recounts, rebuilds the list and queues the clear
				// command, in that order.
				for (byte b = 0; b < 32; b = (byte)(b + 1))
				{
					CBK_Reset(b);
				}
				UpdateCntStep();
				UpdateCBKList();
				SendClearCmd();
				break;
			// These commands need no action on this page.
			case ComboKeyProgPageCmd.SAVE:
			case ComboKeyProgPageCmd.SELECTOR_OPEN:
			case ComboKeyProgPageCmd.SELECTOR_RETURN:
			case ComboKeyProgPageCmd.SUB_CLOSE:
				break;
			case ComboKeyProgPageCmd.CLOSE:
				// Clears the event that OPEN set and disables the page.
				mre.Reset();
				IsEnabled = false;
				break;
			case ComboKeyProgPageCmd.SUB_CLOSE_OVER:
				CurPage = null;
				ShowEditor();
				break;
			}
		}

		/// <summary>
		/// Only changes to IsActived are sent to the device, using the ComboKey's Index, which
		/// UpdateCBKList set to its list position.
		/// </summary>
		private void ComboKey_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsActived")
			{
				SendActiveCmd((byte)(sender as ComboKey).Index, (sender as ComboKey).IsActived);
			}
		}

		/// <summary>
		/// Assigns only on a real change, so no extra EditorVisible notification is raised.
		/// </summary>
		private void ShowEditor()
		{
			if (EditorVisible != Visibility.Visible)
			{
				EditorVisible = Visibility.Visible;
			}
		}

		private void HideEditor()
		{
			if (EditorVisible == Visibility.Visible)
			{
				// Hidden, unlike Collapsed, keeps the editor's layout space in WPF.
				EditorVisible = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Clears the pressed state on every button in the grid. pkb must already have been filled
		/// by LoadedCmd_Execute.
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
		/// For each of the 5 trigger words, each of the 15 ScanValueList masks is tested, and every
		/// mask whose bits are all set marks a key. Each match's physical (i, j) is converted in
		/// place by PhyToAppIndex into grid coordinates, which is why fresh copies are taken per
		/// match. Flags already shown are not cleared, so TrigFlagClear comes first for a fresh
		/// view.
		/// </summary>
		public void TrigFlagInit(ComboKey cbk)
		{
			byte scanK = 0;
			byte scanG = 0;
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 15; j++)
				{
					if ((cbk.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
					{
						scanK = (byte)i;
						scanG = (byte)j;
						KeyList.PhyToAppIndex(ref scanK, ref scanG);
						if (pkb[scanK, scanG] != null)
						{
							pkb[scanK, scanG].ProgFlagVisible = true;
						}
					}
				}
			}
		}

		public void CBK_TrigReset(byte index)
		{
			for (int i = 0; i < 5; i++)
			{
				NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = 0u;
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

		public void CBK_ProgReset(byte index)
		{
			// Unlike the other resets, this one checks that the slot and its prog exist before
			// writing.
			if (NavigationViewModel.Instance.cbkProg.key[index] != null && NavigationViewModel.Instance.cbkProg.key[index].prog != null)
			{
				NavigationViewModel.Instance.cbkProg.key[index].prog.isRoll = 0;
				NavigationViewModel.Instance.cbkProg.key[index].prog.isComboMode = 0;
				// The roll delay returns to 30, not 0, while the other fields return to zero or
				// null.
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
			// The media index resets to 1 while data resets to 0.
			NavigationViewModel.Instance.cbkProg.key[index].media.index = 1;
			NavigationViewModel.Instance.cbkProg.key[index].media.data = 0;
		}

		/// <summary>
		/// Returns a slot to MOD mode and then clears its trigger, mod, program and media parts.
		/// </summary>
		public void CBK_Reset(byte index)
		{
			NavigationViewModel.Instance.cbkProg.key[index].mode = KEY_MODE.MOD;
			CBK_TrigReset(index);
			CBK_ModReset(index);
			CBK_ProgReset(index);
			CBK_MediaReset(index);
		}

		public void CBK_Remove(byte index)
		{
			// Only indexes below the current key_cnt are reset and recounted. Any other index only
			// shows a message box.
			if (index < NavigationViewModel.Instance.cbkProg.key_cnt)
			{
				CBK_Reset(index);
				UpdateCntStep();
				UpdateCBKList();
			}
			else
			{
				MessageBox.Show("无按键可移除！");
			}
		}

		/// <summary>
		/// Counts slots with IsUsed set and sums prog.step only for those in PROG mode. Both
		/// results are stored on cbkProg and the sum is also returned. For example, used slots 0–2
		/// with slot 1 in PROG at 12 steps and slot 2 in PROG at 5 give key_cnt 3 and allStep 17.
		/// The ushort sum wraps above 65535.
		/// </summary>
		public ushort UpdateCntStep()
		{
			ushort allStep = 0;
			byte b = 0;
			for (int i = 0; i < 32; i++)
			{
				if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
				{
					b = (byte)(b + 1);
					if (NavigationViewModel.Instance.cbkProg.key[i].mode == KEY_MODE.PROG)
					{
						allStep += NavigationViewModel.Instance.cbkProg.key[i].prog.step;
					}
				}
			}
			NavigationViewModel.Instance.cbkProg.key_cnt = b;
			NavigationViewModel.Instance.cbkProg.allStep = allStep;
			return allStep;
		}

		/// <summary>
		/// Scans only slots below key_cnt, so the list matches the slots only while used slots are
		/// packed from 0. Each new ComboKey gets its list position as Index and a PropertyChanged
		/// handler.
		/// </summary>
		public void UpdateCBKList()
		{
			if (CBKList != null)
			{
				CBKList.Clear();
				for (int i = 0; i < NavigationViewModel.Instance.cbkProg.key_cnt; i++)
				{
					if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
					{
						CBKList.Add(new ComboKey(NavigationViewModel.Instance.cbkProg.key[i].trig_key, CBKList.Count, NavigationViewModel.Instance.cbkProg.key[i].mode, NavigationViewModel.Instance.cbkProg.key[i].mod, NavigationViewModel.Instance.cbkProg.key[i].prog, NavigationViewModel.Instance.cbkProg.key[i].media));
						CBKList[CBKList.Count - 1].PropertyChanged += ComboKey_PropertyChanged;
					}
				}
			}
		}

		/// <summary>
		/// Fills the row at writeAddr of a 512-row send ring. Bytes 0–2 hold fixed codes, byte 6
		/// holds the slot, and byte 7 holds 1 or 0 for active. The write index then advances and
		/// wraps.
		/// </summary>
		private void SendActiveCmd(byte index, bool isActived)
		{
			MainWindowViewModel.Instance.EnabledLevel--;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
			if (isActived)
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
		/// Queues a command only when a device is connected (conn_index is not -1). allStep is
		/// recomputed and written little-endian in bytes 3 and 4, so 300 gives 44 and 1. Byte 5
		/// holds key_cnt and byte 6 holds the removed row.
		/// </summary>
		public void cbk_remove_cmd(byte index)
		{
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				MainWindowViewModel.Instance.EnabledLevel--;
				ushort allStep = UpdateCntStep();
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 4;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}

		/// <summary>
		/// EnabledLevel is not changed here, because the IMPORT branch has already lowered it.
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
		/// Lowers EnabledLevel and then queues one row with fixed codes in bytes 0–2.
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
			_ = NavigationViewModel.Instance.conn_index;
		}
	}
}
