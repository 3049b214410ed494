/*
 * Backs the LT67 association page: an ordered, observable list of programs picked through a file
 * dialog, edited by page commands and applied through NavigationViewModel. PageCmd_Execute parses
 * each command string and dispatches it. OPEN switches the shared MB_Mode to ASSOCIATE, Sets mre
 * and enables the page; CLOSE resets mre and disables the page. While the page runs,
 * PageThread_Proc queues a three-byte report in the current connection's circular send buffer and
 * raises that connection's is_asso_mode_trig flag. One lazily created instance is shared through
 * Instance.
 */
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;

namespace RenraDex.Keyboard.LT67
{
	public class MB_AssociateViewModel : Helpers.ViewModelBase
	{
		static MB_AssociateViewModel _Instance;
		#region 单例模式
		/// <summary>
		/// Built on first read; assigning null makes the next read build a fresh instance.
		/// </summary>
		public static MB_AssociateViewModel Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new MB_AssociateViewModel();
				}
				return _Instance;
			}
			set { _Instance = value; }
		}
		#endregion

		public ObservableCollection<MixButtomAssociate> AssociateList
		{
			get => _AssociateList;
			set
			{
				_AssociateList = value;
				OnPropertyChanged("AssociateList");
			}
		}

		ObservableCollection<MixButtomAssociate> _AssociateList =
			new ObservableCollection<MixButtomAssociate>();

		OpenFileDialog sfdKey = new OpenFileDialog();

		uint AssociateList_Change;
		/// <summary>
		/// Every assignment, even of the same value, increments AssociateList_Change. The initial
		/// -1 fails the DELETE and MOVE checks, so no row is touched until one is picked.
		/// </summary>
		public int ListSelectIndex
		{
			get => _ListSelectIndex;
			set
			{
				AssociateList_Change++;
				_ListSelectIndex = value;
				OnPropertyChanged("ListSelectIndex");
			}
		}
		int _ListSelectIndex = -1;

		public Visibility SelectorVisible
		{
			get => _SelectorVisible;
			set { _SelectorVisible = value; OnPropertyChanged("SelectorVisible"); }
		}
		Visibility _SelectorVisible = Visibility.Hidden;

		public Helpers.RelayCommand SourceChanged { get; set; }
		public void SourceChanged_Execute(object parameter)
		{
		}

		public override void UnloadedCmd_Execute(object parameter)
		{
			SaveConfig();
			CurPage = null;
		}

		public override void LoadedCmd_Execute(object parameter)
		{
			PageCmd.Execute("OPEN");
		}

		public override bool PageCmd_CanExecute(object parameter)
		{
			return true;
		}

		public override void PageCmd_Execute(object parameter)
		{
			// Parsing ignores case, so "open" matches OPEN. An unknown name throws
			// ArgumentException, and a non-string parameter throws InvalidCastException.
			MB_AssociatePageCmd PageCmd = (MB_AssociatePageCmd)System.Enum.Parse(
				typeof(MB_AssociatePageCmd), (string)parameter, true);

			switch (PageCmd)
			{
				case MB_AssociatePageCmd.OPEN:
					AssociateList_Change++;

					// PageThreadInit runs only while tPage is null, so later OPENs skip it.
					if (tPage == null)
						PageThreadInit(30);
					mre.Set();
					NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ASSOCIATE;
					newTaskID++;
					IsEnabled = true;

					PageInmateM1();
					break;
				case MB_AssociatePageCmd.ADD:
					sfdKey.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
					sfdKey.Filter = "所有可执行文件(*.exe;*.bat;*.cmd)|*.exe;*.bat;*.cmd";
					if (sfdKey.ShowDialog() == true)
					{
						string strSafeFileName = Path.GetFileNameWithoutExtension(sfdKey.SafeFileName);

						// The first argument works out to Count + 1, e.g. 3 when two entries
						// already exist. The name is the picked file without its extension, so
						// tool.exe gives tool.
						AssociateList.Add(new MixButtomAssociate(AssociateList.Count - 1 + 1 + 1, sfdKey.FileName, strSafeFileName, 0));
					}
					break;
				case MB_AssociatePageCmd.APPLAY:
					NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MB_ASSOCIATE_M1, false, null);
					break;

				case MB_AssociatePageCmd.DELETE:
					if (AssociateList.Count > 0 && ListSelectIndex >= 0)
					{
						AssociateList.RemoveAt(ListSelectIndex);
					}
					break;
				case MB_AssociatePageCmd.MOVE_UP:
					// Index 0 is excluded so the top row stays where it is.
					if (AssociateList.Count > 0 && ListSelectIndex > 0)
					{
						AssociateList.Move(ListSelectIndex, ListSelectIndex - 1);
					}
					break;
				case MB_AssociatePageCmd.MOVE_DOWN:
					
					// Requiring an index below Count - 1 keeps the last row in place: with three
					// rows, index 2 is ignored.
					if (AssociateList.Count > 0 && ListSelectIndex >= 0 && ListSelectIndex < AssociateList.Count - 1)
					{
						AssociateList.Move(ListSelectIndex, ListSelectIndex + 1);
					}
					break;
				case MB_AssociatePageCmd.CLOSE:
					mre.Reset();
					IsEnabled = false;
					break;
				case MB_AssociatePageCmd.SUB_CLOSE_OVER:
					CurPage = null;
					PageInmateM1();
					break;
				case MB_AssociatePageCmd.SUB_CLOSE:
					break;
				default:
					break;
			}
		}

		private void PageInmateM1()
		{
			
		}

		private void SaveConfig()
		{
			
		}

		public override void PageThread_Proc()
		{
			// With conn_index at -1, no row is written and the write address does not move.
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 13;
				
				// Prefix increment then modulo wraps the address over 512 rows, e.g. 511 becomes
				// 0. The address moves only after bytes 0–2 of the current row are set.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].is_asso_mode_trig = true;
			}
		}
	}
}
