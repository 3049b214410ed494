/*
 * Keeps an ordered list of associated configuration files for the M64F mix-button associate page
 * and runs that page's open/close lifecycle. The view binds to AssociateList, ListSelectIndex and
 * SelectorVisible. String commands sent to PageCmd_Execute add a file chosen in a dialog, delete
 * or reorder the selected row, or hand the write-out to NavigationViewModel. OPEN starts the page
 * worker once, sets the shared MB_Mode to the associate mode and enables the page; CLOSE resets
 * mre and disables it. While connected, PageThread_Proc queues a short fixed report into the
 * active connection's send ring and raises its associate trigger flag.
 */
using RenraDex.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// Interaction logic for MB_AssociateView.xaml
    /// </summary>
    public class MB_AssociateViewModel : ViewModelBase
    {
        private static MB_AssociateViewModel m_instance = null;

        /// <summary>
        /// Display order is list order: ADD appends at the end, DELETE removes a row, and
        /// MOVE_UP/MOVE_DOWN swap a row with its neighbour.
        /// </summary>
        private ObservableCollection<MixButtomAssociate> i_AssociateList = new ObservableCollection<MixButtomAssociate>();
        /// <summary>
        /// One dialog object serves every ADD; its start folder and filter are set again before
        /// each show.
        /// </summary>
        private OpenFileDialog i_ofd = new OpenFileDialog();

        /// <summary>
        /// -1 means no row is selected; DELETE and both move commands check for it before touching
        /// AssociateList.
        /// </summary>
        private int i_ListSelectIndex = -1;
        private Visibility i_SelectorVisible = Visibility.Hidden;

        /// <summary>
        /// Bumped on every ListSelectIndex write and on each OPEN; being a uint in the default
        /// unchecked context, it wraps to 0 after 4294967295 instead of throwing.
        /// </summary>
        private uint m_ListSelectCnt = 0;               //在MB_AssociateView的OnListViewSelectionChanged事件中触发变化记录

        /// <summary>
        /// Created on first read and reused afterwards; assigning null through the setter makes the
        /// next read build a new instance.
        /// </summary>
        public static MB_AssociateViewModel Instance
        {
            get
            {
                if(MB_AssociateViewModel.m_instance == null)
                {
                    MB_AssociateViewModel.m_instance = new MB_AssociateViewModel();
                }
                return MB_AssociateViewModel.m_instance;
            }
            set
            {
                MB_AssociateViewModel.m_instance = value;
            }
        }

        public ObservableCollection<MixButtomAssociate> AssociateList
        {
            get
            {
                return this.i_AssociateList;
            }
            set
            {
                this.i_AssociateList = value;
                // Only replacing the whole collection raises this; Add, RemoveAt and Move on the
                // current collection notify through the collection itself.
                RaisePropertyChanged("AssociateList");
            }
        }

        public int ListSelectIndex
        {
            get
            {
                return this.i_ListSelectIndex;
            }
            set
            {
                // Counts writes, not changes: writing the same index again still bumps the
                // counter.
                m_ListSelectCnt++;          //更新序号

                this.i_ListSelectIndex = value;
                RaisePropertyChanged("ListSelectIndex");
            }
        }

        public Visibility SelectorVisible
        {
            get
            {
                return this.i_SelectorVisible;
            }
            set
            {
                this.i_SelectorVisible = value;
                RaisePropertyChanged("SelectorVisible");
            }
        }



        //public class - source改变
        RelayCommand   sourceChanged;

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

        public void SourceChanged_Execute(object parameter) { }


        //public class - UserControl.Unloaded 页面关闭
        public override void UnloadedCmd_Execute(object parameter)
        {
            this.SubClosed();

            // This handler does not run CLOSE, so it leaves mre and IsEnabled as they were.
            this.CurPage = null;
        }

        //public class - UserControl.Loaded 页面启动
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the view opens the page by executing PageCmd with the string OPEN.
            this.PageCmd.Execute("OPEN");
        }

        //override - 页面状态管理  CanExecute/Execute
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Every command is allowed; the list cases below guard themselves against an empty
            // list or no selection.
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string; any other type throws InvalidCastException here.
            string mode = (string)parameter;
            // Parsing ignores case, so "open" maps to OPEN; a name that is not in
            // MB_AssociatePageCmd throws ArgumentException.
            MB_AssociatePageCmd pageCmd = (MB_AssociatePageCmd)Enum.Parse(typeof(MB_AssociatePageCmd), mode, true);

            switch (pageCmd)
            {
                case MB_AssociatePageCmd.OPEN:

                    m_ListSelectCnt++;      //更新序号

                    // The worker is created only on the first OPEN; later opens reuse it, so
                    // PageThreadInit runs once.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();                                             //手动命令工作中


                    // MB_Mode lives on NavigationViewModel, so the mix-button page opened last
                    // decides its value.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ASSOCIATE;   //ATTENTION

                    this.newTaskID++;              //触发prop变化序号, 获取属性需要
                    this.IsEnabled = true;         //(监听模式HomeBtn激活; 页面状态OPEN)

                    GC_Init();
                    break;
                case MB_AssociatePageCmd.ADD:

                    // Set before every show, so each ADD starts in the Desktop folder.
                    i_ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    // A single filter entry that accepts both .xml and .ini files.
                    i_ofd.Filter = "xml File(*.xml, *.ini)|*.xml;*.ini";
                    if (i_ofd.ShowDialog() == true)
                    {
                        // The display name is the chosen file name without its extension: keys.xml
                        // gives keys.
                        string name = Path.GetFileNameWithoutExtension(i_ofd.SafeFileName);
                        // The first argument works out to Count + 1, so an empty list gives 1 and
                        // a list of two rows gives 3; the full path is kept beside the short name.
                        AssociateList.Add(new MixButtomAssociate(AssociateList.Count - 1 + 1 + 1, i_ofd.FileName, name, 0));
                    }
                    break;
                case MB_AssociatePageCmd.APPLAY:
                    // Only the memory selector, false and null are passed; AssociateList itself is
                    // not handed over.
                    NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MB_ASSOCIATE_M1, false, null);
                    break;
                case MB_AssociatePageCmd.DELETE:
                    // With ListSelectIndex at -1 nothing is removed.
                    if((AssociateList.Count > 0) && (ListSelectIndex >= 0))
                    {
                        AssociateList.RemoveAt(ListSelectIndex);
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_UP:
                    // Index 0 is already the top row, so it is excluded along with no selection.
                    if ((AssociateList.Count > 0) && (ListSelectIndex > 0))
                    {
                        AssociateList.Move(ListSelectIndex, ListSelectIndex - 1);
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_DOWN:
                    // With three rows only indexes 0 and 1 can move down; index 2 is already last.
                    if ((AssociateList.Count > 0) && (ListSelectIndex >= 0) && (ListSelectIndex < (AssociateList.Count - 1)))
                    {
                        AssociateList.Move(ListSelectIndex, ListSelectIndex + 1);
                    }
                    break;
                case MB_AssociatePageCmd.CLOSE:
                    // Undoes the OPEN signal; the worker object is kept for the next OPEN.
                    this.mre.Reset();
                    this.IsEnabled = false;
                    break;

                case MB_AssociatePageCmd.SUB_CLOSE_OVER:
                    // Clears the sub page but, unlike CLOSE, leaves mre and IsEnabled untouched.
                    this.CurPage = null;
                    GC_Init();
                    break;
            }
        }

        void SubClosed()
        {
        }

        void GC_Init()
        {
        }

        //public class - HID传输工作线程 /override
        public override void PageThread_Proc()
        {
            // When conn_index is -1 the whole write is skipped, so nothing is queued without a
            // selected connection.
            if (NavigationViewModel.Instance.conn_index != -1)                                 //ST_HID_FAST_ID == ST_HID_ID   check
            {
                // The row of data is the current writeAddr slot and the column is the byte
                // position; this proc fills bytes 0 to 2 with fixed values.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0d;

                // Advance, then wrap: slot 511 becomes 512 and the modulo brings it back to 0,
                // keeping writeAddr in 0..511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // Set on every pass that queued a report; nothing in this class clears it.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].is_asso_mode_trig = true;
            }
        }
    }
}
