/*
 * Drives a combo-key editor page for a keyboard, mirroring the 32 combo-key slots held in
 * NavigationViewModel.Instance.cbkProg into the bindable CBKList and sending changes to the
 * connected device. String page commands are parsed into ComboKeyProgPageCmd and handled in
 * PageCmd_Execute. Add and change open the trigger sub-page and hide the key grid; delete shifts
 * slots down; import and export go through binary files; clear resets every slot. Device changes
 * are queued as fixed-layout records in the active connection's 512-entry sendBuf ring, and most
 * of these paths lower MainWindowViewModel.EnabledLevel first. Key presses from the grid either
 * append timed steps to a recording hook's FIFO or toggle a tip on the program page.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
namespace RenraDex.Keyboard.Mix96
{
	public class ComboKeyProgViewModel : ViewModelBase
	{
		/// <summary>
		/// Created on first read of Instance; the setter can replace it, so code holding an older
		/// reference may see a different object.
		/// </summary>
		private static ComboKeyProgViewModel _instance;

		/// <summary>
		/// Rebuilt from scratch by UpdateCBKList, so each item's Index is its position in this
		/// list, not its slot number in cbkProg.
		/// </summary>
		private ObservableCollection<ComboKey> _cbk_list = new ObservableCollection<ComboKey>();

		private Visibility _editorVisible;

		private OpenFileDialog _fd = new OpenFileDialog();

		/// <summary>
		/// -1 means nothing is selected; DEL and CHANGE do nothing unless this is at least 0.
		/// </summary>
		private int _cbk_list_select_index = -1;

		/// <summary>
		/// Reset to -1 by OPEN and set to the selected position by CHANGE; ADD leaves it as it is.
		/// </summary>
		public int new_cbk_index = -1;

		private RelayCommand _key_event;

		private RelayCommand _key_cmd;

		private RelayCommand _source_changed;

		/// <summary>
		/// Set by KeyCmd_Execute to the last selected grid button whose style value is 0.
		/// </summary>
		public ProgKeyboardButton curKey;

		/// <summary>
		/// A 6 by 19 grid indexed by each button's AppRow and AppCol, filled in LoadedCmd_Execute;
		/// cells with no button stay null, so every loop over it checks for null.
		/// </summary>
		public ProgKeyboardButton[,] pkb;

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

		public ObservableCollection<ComboKey> CBKList
		{
			get
			{
				return _cbk_list;
			}
			set
			{
				_cbk_list = value;
				OnPropertyChanged("CBKList");
			}
		}

		public int CBKListSelectIndex
		{
			get
			{
				return _cbk_list_select_index;
			}
			set
			{
				_cbk_list_select_index = value;
				OnPropertyChanged("CBKListSelectIndex");
			}
		}

		public Visibility EditorVisible
		{
			get
			{
				return _editorVisible;
			}
			set
			{
				_editorVisible = value;
				OnPropertyChanged("EditorVisible");
			}
		}

		public RelayCommand KeyUpDown
		{
			get
			{
				return _key_event;
			}
			set
			{
				_key_event = value;
			}
		}

		/// <summary>
		/// Only KeyUpDown and KeyCmd are wired here; SourceChanged is never assigned and stays
		/// null.
		/// </summary>
		public ComboKeyProgViewModel()
		{
			KeyUpDown = new RelayCommand(KeyUpDown_Execute);
			KeyCmd = new RelayCommand(KeyCmd_Execute);
		}

		/// <summary>
		/// The parameter's text is split on commas as "state,row,col". A hook is taken from the
		/// trigger, mod and program view models in that order, and the first one found wins. With
		/// no hook, only the first field matters and it is compared with the text "True".
		/// </summary>
		public void KeyUpDown_Execute(object parameter)
		{
			if (base.CurPage != null)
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
				// The split happens before the hook check because both branches read parts[0]: it
				// is parsed as a byte when a hook exists and compared as text otherwise.
				string[] parts = parameter.ToString().Split(',');
				if (hook != null)
				{
					byte state = Convert.ToByte(parts[0]);
					byte row = Convert.ToByte(parts[1]);
					byte col = Convert.ToByte(parts[2]);
					// Fills the FIFO entry at writeAddr in place; the delay comes from the hook's
					// timer so the step keeps its timing relative to the previous one.
					hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
					hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
					hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
					hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
					hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
					hook.clickKeyboardFIFO.writeAddr++;
					// Wraps the write position, so with MAX_PROG_STEP of 100 a writeAddr of 99
					// becomes 0 after this step.
					hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
				}
				else if (base.CurPage == new Uri("Keyboard/Mix96/ComboKeyProg.xaml", UriKind.Relative) && CBKTrigViewModel.Instance.CurPage == new Uri("Keyboard/Mix96/ComboKeyTrig.xaml", UriKind.Relative))
				{
					if (parts[0] == "True")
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

		public RelayCommand KeyCmd
		{
			get
			{
				return _key_cmd;
			}
			set
			{
				_key_cmd = value;
			}
		}

		/// <summary>
		/// Acts only when no sub-page is open. The parameter is cast with "as" but read without a
		/// null check, so it must be a ProgKeyboardButton.
		/// </summary>
		public void KeyCmd_Execute(object parameter)
		{
			if (base.CurPage == null)
			{
				ProgKeyboardButton progKeyboardButton = parameter as ProgKeyboardButton;
				if ((int)progKeyboardButton.CurStyle == 0 && progKeyboardButton.IsSelected)
				{
					curKey = parameter as ProgKeyboardButton;
				}
			}
		}

		public RelayCommand SourceChanged
		{
			get
			{
				return _source_changed;
			}
			set
			{
				_source_changed = value;
			}
		}

		public void SourceChanged_Execute(object parameter)
		{
		}

		/// <summary>
		/// Clearing CurPage means the next load starts on the main editor rather than a leftover
		/// sub-page.
		/// </summary>
		public override void UnloadedCmd_Execute(object parameter)
		{
			CBKList.Clear();
			base.CurPage = null;
		}

		/// <summary>
		/// The foreach casts every child of the Grid to ProgKeyboardButton, so a child of any other
		/// type throws. The grid must be filled before DisplayDevice and OPEN run.
		/// </summary>
		public override void LoadedCmd_Execute(object parameter)
		{
			pkb = new ProgKeyboardButton[6, 19];
			foreach (ProgKeyboardButton child in (parameter as Grid).Children)
			{
				pkb[child.AppRow, child.AppCol] = child;
			}
			DisplayDevice();
			PageCmd.Execute("OPEN");
		}

		public override bool PageCmd_CanExecute(object parameter)
		{
			return true;
		}

		/// <summary>
		/// The parameter is parsed by name, ignoring case; a name that is not in
		/// ComboKeyProgPageCmd makes Enum.Parse throw.
		/// </summary>
		public override void PageCmd_Execute(object parameter)
		{
			switch ((ComboKeyProgPageCmd)Enum.Parse(typeof(ComboKeyProgPageCmd), (string)parameter, ignoreCase: true))
			{
			case ComboKeyProgPageCmd.OPEN:
				Instance.new_cbk_index = -1;
				UpdateCBKList();
				// The page thread is created only on the first OPEN and reused after that; mre.Set
				// here pairs with mre.Reset in CLOSE.
				if (tPage == null)
				{
					PageThreadInit(30);
				}
				mre.Set();
				newTaskID++;
				base.IsEnabled = true;
				return;
			case ComboKeyProgPageCmd.ADD:
				// Clearing the trigger view model's page first makes the sub-page start from its
				// own first page.
				CBKTrigViewModel.Instance.CurPage = null;
				base.CurPage = new Uri("Keyboard/Mix96/ComboKeyTrig.xaml", UriKind.Relative);
				UnDisplayDevice();
				return;
			case ComboKeyProgPageCmd.DEL:
				// Deleting shifts every later slot down one by cloning, then resets the last one.
				// Example: with 4 entries and position 1 selected, slot 1 takes slot 2, slot 2
				// takes slot 3, and slot 3 is reset. Because list positions are used as slot
				// numbers, this relies on used slots being packed from slot 0.
				if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
				{
					// Kept before CBK_Remove runs, since that call rebuilds CBKList; the original
					// position is what gets reported to the device.
					byte index2 = (byte)CBKListSelectIndex;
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
					// Sends the new key count and step total only when a device is connected.
					cbk_remove_cmd(index2);
				}
				return;
			case ComboKeyProgPageCmd.CHANGE:
				if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
				{
					// The selected position is cast to byte before being stored, so positions
					// above 255 would wrap, though at most 32 slots exist.
					new_cbk_index = (byte)CBKListSelectIndex;
					CBKTrigViewModel.Instance.CurPage = null;
					base.CurPage = new Uri("Keyboard/Mix96/ComboKeyTrig.xaml", UriKind.Relative);
					UnDisplayDevice();
				}
				return;
			case ComboKeyProgPageCmd.IMPORT:
			{
				// EnabledLevel is lowered before the dialog opens. Each failure or cancel path
				// raises it again only while it is below zero. After a successful load with a
				// device connected it stays lowered, and cbk_import queues the device record.
				MainWindowViewModel.Instance.EnabledLevel--;
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Filter = "Binary File(*.bin)|*.bin";
				bool? flag = openFileDialog.ShowDialog();
				if (flag == true)
				{
					if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, openFileDialog.FileName))
					{
						// After the file is loaded into memory, MemToBinFile is called with
						// is_export false and no path, then the list is rebuilt from the loaded
						// slots.
						NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, is_export: false, null);
						UpdateCBKList();
						if (NavigationViewModel.Instance.conn_index != -1)
						{
							cbk_import();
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
				// Export only writes memory to the chosen file; it does not touch EnabledLevel or
				// the device.
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.Filter = "Binary File(*.bin)|*.bin";
				bool? flag = saveFileDialog.ShowDialog();
				if (flag == true)
				{
					NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, is_export: true, saveFileDialog.FileName);
				}
				break;
			}
			case ComboKeyProgPageCmd.CLEAR:
				// Every one of the 32 slots is reset whether it is used or not. Counts are
				// recomputed before the list is rebuilt, and then the device is told to clear.
				for (byte index = 0; index < 32; index++)
				{
					CBK_Reset(index);
				}
				UpdateCntStep();
				UpdateCBKList();
				cbk_clear();
				break;
			case ComboKeyProgPageCmd.CLOSE:
				// Stops the page thread's work through mre and disables the page; the thread
				// itself is not ended.
				mre.Reset();
				base.IsEnabled = false;
				break;
			// Runs when a sub-page finishes: it returns to the main view and shows the key grid
			// again.
			case ComboKeyProgPageCmd.SUB_CLOSE_OVER:
				base.CurPage = null;
				DisplayDevice();
				break;
			}
		}

		/// <summary>
		/// Only IsActived changes reach the device. The index sent is the item's list position.
		/// </summary>
		private void _cbk_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsActived")
			{
				cbk_enable((byte)(sender as ComboKey).Index, (sender as ComboKey).IsActived);
			}
		}

		/// <summary>
		/// The visibility is set only when it differs, so bindings get no redundant change notices.
		/// </summary>
		private void DisplayDevice()
		{
			if (EditorVisible != Visibility.Visible)
			{
				EditorVisible = Visibility.Visible;
			}
		}

		/// <summary>
		/// Hidden, unlike Collapsed, keeps the grid's layout space while a sub-page is shown.
		/// </summary>
		private void UnDisplayDevice()
		{
			if (EditorVisible == Visibility.Visible)
			{
				EditorVisible = Visibility.Hidden;
			}
		}

		public void KeyDownClear()
		{
			for (int i = 0; i < 6; i++)
			{
				for (int j = 0; j < 19; j++)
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
				for (int j = 0; j < 19; j++)
				{
					if (pkb[i, j] != null)
					{
						pkb[i, j].ProgFlagVisible = false;
					}
				}
			}
		}

		/// <summary>
		/// trig_key holds one bit mask per physical row. A key counts as a trigger when all bits of
		/// its scan value are set in that row's mask. Only the first 18 scan values are tested, and
		/// each hit is converted from physical to grid position before its flag is shown.
		/// </summary>
		public void TrigFlagInit(ComboKey cbk)
		{
			byte row = 0;
			byte col = 0;
			for (int i = 0; i < 6; i++)
			{
				for (int j = 0; j < 18; j++)
				{
					if ((cbk.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
					{
						row = (byte)i;
						col = (byte)j;
						KeyList.PhyToAppIndex(ref row, ref col);
						if (pkb[row, col] != null)
						{
							pkb[row, col].ProgFlagVisible = true;
						}
					}
				}
			}
		}

		public void CBK_TrigReset(byte index)
		{
			for (int i = 0; i < 6; i++)
			{
				// All six row masks are zeroed, which removes every trigger key from the slot.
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

		/// <summary>
		/// The only reset that checks the slot and its prog for null. The step arrays are dropped
		/// to null, and the roll delay goes back to 30, not 0.
		/// </summary>
		public void CBK_ProgReset(byte index)
		{
			if (NavigationViewModel.Instance.cbkProg.key[index] != null && NavigationViewModel.Instance.cbkProg.key[index].prog != null)
			{
				NavigationViewModel.Instance.cbkProg.key[index].prog.isRoll = 0;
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
		/// The slot returns to MOD mode, then its trigger, mod, program and media parts are reset
		/// in that order.
		/// </summary>
		public void CBK_Reset(byte index)
		{
			NavigationViewModel.Instance.cbkProg.key[index].mode = KEY_MODE.MOD;
			CBK_TrigReset(index);
			CBK_ModReset(index);
			CBK_ProgReset(index);
			CBK_MediaReset(index);
		}

		/// <summary>
		/// index must be below key_cnt as last computed by UpdateCntStep. Otherwise a message box
		/// appears and nothing changes.
		/// </summary>
		public void CBK_Remove(byte index)
		{
			if (index < NavigationViewModel.Instance.cbkProg.key_cnt)
			{
				CBK_Reset(index);
				UpdateCntStep();
				UpdateCBKList();
			}
			else
			{
				MessageBox.Show("Please Select Combo Key Index");
			}
		}

		/// <summary>
		/// Counts the used slots and sums prog.step over those in PROG mode, then stores both on
		/// cbkProg. Example: used slots in PROG with 10 and 25 steps plus one in MOD give key_cnt 3
		/// and allStep 35. The sum is a ushort and wraps past 65535.
		/// </summary>
		public ushort UpdateCntStep()
		{
			ushort allStep = 0;
			byte key_cnt = 0;
			for (int i = 0; i < 32; i++)
			{
				if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
				{
					key_cnt++;
					if (NavigationViewModel.Instance.cbkProg.key[i].mode == KEY_MODE.PROG)
					{
						allStep += NavigationViewModel.Instance.cbkProg.key[i].prog.step;
					}
				}
			}
			NavigationViewModel.Instance.cbkProg.key_cnt = key_cnt;
			NavigationViewModel.Instance.cbkProg.allStep = allStep;
			return allStep;
		}

		/// <summary>
		/// Items get consecutive list positions as their Index, and each new item has its change
		/// handler attached so toggling it reaches the device.
		/// </summary>
		public void UpdateCBKList()
		{
			if (CBKList != null)
			{
				CBKList.Clear();
				for (int i = 0; i < 32; i++)
				{
					if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
					{
						CBKList.Add(new ComboKey(NavigationViewModel.Instance.cbkProg.key[i].trig_key, CBKList.Count, NavigationViewModel.Instance.cbkProg.key[i].mode, NavigationViewModel.Instance.cbkProg.key[i].mod, NavigationViewModel.Instance.cbkProg.key[i].prog, NavigationViewModel.Instance.cbkProg.key[i].media));
						CBKList[CBKList.Count - 1].PropertyChanged += _cbk_PropertyChanged;
					}
				}
			}
		}

		/// <summary>
		/// Queues one record at the ring's write position with bytes 0 to 2 set to 8, 13 and 3,
		/// byte 6 the index and byte 7 the state as 1 or 0. Other bytes keep whatever that ring
		/// slot held. It reads fastConnList at conn_index without checking for -1.
		/// </summary>
		private void cbk_enable(byte index, bool state)
		{
			MainWindowViewModel.Instance.EnabledLevel--;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
			if (state)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 1;
			}
			else
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
			}
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
			// The send ring has 512 entries, so a writeAddr of 511 wraps to 0.
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
		}

		/// <summary>
		/// Recounts first so the record carries current totals. allStep is stored low byte first in
		/// bytes 3 and 4, so 300 becomes 44 then 1. Byte 5 is key_cnt and byte 6 the deleted
		/// position.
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
		/// Unlike its callers' other records, this does not lower EnabledLevel itself, since the
		/// IMPORT case already did.
		/// </summary>
		private void cbk_import()
		{
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 6;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
		}

		/// <summary>
		/// Lowers EnabledLevel and queues a record whose third byte is 8. It uses conn_index
		/// directly, with no connection check.
		/// </summary>
		private void cbk_clear()
		{
			MainWindowViewModel.Instance.EnabledLevel--;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 8;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
		}

		/// <summary>
		/// Each pass reads conn_index and discards the value; nothing else happens here.
		/// </summary>
		public override void PageThread_Proc()
		{
			_ = NavigationViewModel.Instance.conn_index;
		}
	}
}
