/*
 * Keeps the list of programs shown on the associate page and queues a fixed command packet for the
 * selected device. The page is driven through PageCmd_Execute. OPEN starts or wakes the page
 * worker, switches NavigationViewModel to associate mode and enables the page. ADD, DELETE,
 * MOVE_UP and MOVE_DOWN edit AssociateList around ListSelectIndex, and APPLAY passes the associate
 * memory block to NavigationViewModel.MemToBinFile. PageThread_Proc runs while a connection index
 * is set: it writes one row into that connection's send ring and raises its is_asso_mode_trig
 * flag.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.LT64
{
    public class MB_AssociateViewModel : RenraDex.Helpers.ViewModelBase
    {
        private static MB_AssociateViewModel instance;
        /// <summary>
        /// One shared instance is built on the first read of Instance while none exists. The setter
        /// lets other code replace or clear it, and after it is cleared the next read builds a
        /// fresh one.
        /// </summary>
        public static MB_AssociateViewModel Instance { get { if (instance == null) instance = new MB_AssociateViewModel(); return instance; } set => instance = value; }        
        private ObservableCollection<MixButtomAssociate> associateList = new ObservableCollection<MixButtomAssociate>();        
        private Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
        /// <summary>
        /// Replacing the whole collection raises AssociateList so bound views rebind to the new
        /// list. Adds, removes and moves inside the collection are reported by the
        /// ObservableCollection itself.
        /// </summary>
        public ObservableCollection<MixButtomAssociate> AssociateList { get => associateList; set { associateList = value; RaisePropertyChanged("AssociateList"); } }
        /// <summary>
        /// Counts selection changes and OPEN commands: the ListSelectIndex setter and the OPEN case
        /// each add one.
        /// </summary>
        private uint ListIndexChanged = 0;       
        /// <summary>
        /// -1 means no row is selected. DELETE and MOVE_DOWN need the index to be at least 0, and
        /// MOVE_UP needs it to be above 0.
        /// </summary>
        private int listSelectIndex = -1;
        public int ListSelectIndex
        {
            get => listSelectIndex;
            // The setter always raises the change and bumps the counter, even when the same index
            // is set again.
            set { ListIndexChanged++; listSelectIndex = value; RaisePropertyChanged("ListSelectIndex"); }
        }
        private Visibility selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible { get => selectorVisible; set { selectorVisible = value; RaisePropertyChanged("SelectorVisible"); } }
        public Helpers.RelayCommand SourceChanged { get; set; }
        public void SourceChanged_Execute(object parameter) { }

        public MB_AssociateViewModel()
        {
        }
              
        public override void UnloadedCmd_Execute(object parameter)
        { 
            ClosePageProc();

            CurPage = null;//销毁对象
        }
        //多线程时本函数只会执行一次
        //切换到新的页面后，装载该页并显示时执行
        //当切换到其他页面时，本页和装载的新页均不会卸载，也不会执行LoadedCmd函数
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case, so "open" and "OPEN" pick the same command. A non-string
            // parameter makes the cast throw, and a name that is not in MB_AssociatePageCmd makes
            // Enum.Parse throw ArgumentException.
            MB_AssociatePageCmd cmdEnum = (MB_AssociatePageCmd)Enum.Parse(typeof(MB_AssociatePageCmd), (string)parameter, true);
            switch (cmdEnum)
            {
                case MB_AssociatePageCmd.OPEN:         //只读，但是要根据连接状态生成的菜单会包含该值，所以一定要有
                    {
                        ListIndexChanged++;
                        //新任务没有启动，说明线程还没创建，那就新建一个线程
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();//激活线程
                        //指明当前为关联模式
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ASSOCIATE;
                        newTaskID++;
                        IsEnabled = true;
                        OpenPageProc();
                    }
                    break;
                case MB_AssociatePageCmd.ADD:
                    { 
                        // Each ADD starts browsing at the user's desktop. Executables are the
                        // first filter and all files the second.
                        openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                        openFileDialog.Filter = "应用程序文件(*.exe)|*.exe|所有文件(*.*)|*.*";

                        if (openFileDialog.ShowDialog() == true)
                        {
                            // 获取已选择文件的文件名。
                            string ext = System.IO.Path.GetFileNameWithoutExtension(openFileDialog.SafeFileName);
                            // The first argument works out to Count + 1, taken before the add: an
                            // empty list gives 1 and a list of three gives 4. The full path comes
                            // from FileName, and the last argument is 0 for every new entry.
                            // Cancelling the dialog adds nothing.
                            AssociateList.Add(new MixButtomAssociate(AssociateList.Count - 1 + 1 + 1, openFileDialog.FileName, ext, 0));
                        }
                    }

                    break;
                case MB_AssociatePageCmd.APPLAY:         //只写，将文件写入到掌控
                    {
                        // Only the memory identifier goes to MemToBinFile; AssociateList itself is
                        // not passed here.
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MB_ASSOCIATE_M1, false, null);
                    }
                    break;
                case MB_AssociatePageCmd.DELETE:
                    // With an empty list or no selection (-1) nothing is removed. Otherwise the
                    // rows after the removed one shift up by one index.
                    if (AssociateList.Count > 0)
                        if (ListSelectIndex >= 0)
                            AssociateList.RemoveAt(ListSelectIndex);
                    break;
                case MB_AssociatePageCmd.MOVE_UP:
                    // The top row cannot move up. With index 2 selected, that row moves to 1 and
                    // the row at 1 moves to 2.
                    if (AssociateList.Count > 0)
                        if (ListSelectIndex > 0)
                            AssociateList.Move(ListSelectIndex, ListSelectIndex - 1);
                    break;
                case MB_AssociatePageCmd.MOVE_DOWN:
                    // The last row cannot move down. With 3 rows, index 1 moves to 2, but index 2
                    // fails the Count - 1 check and stays where it is.
                    if (AssociateList.Count > 0)
                        if(ListSelectIndex >= 0)
                            if(ListSelectIndex< (AssociateList.Count-1))
                                AssociateList.Move(ListSelectIndex, ListSelectIndex + 1);
                    break;
                case MB_AssociatePageCmd.CLOSE:
                    // CLOSE resets mre and disables the page but keeps tPage, so a later OPEN
                    // wakes the same worker instead of creating another.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MB_AssociatePageCmd.SUB_CLOSE_OVER:
                    // CurPage is cleared before OpenPageProc runs, just as UnloadedCmd_Execute
                    // clears it.
                    CurPage = null;
                    OpenPageProc();
                    break;
            }
        }
        private void ClosePageProc()
        {
        }
        private void OpenPageProc()
        {
        }
        public override void PageThread_Proc()
        {
            // -1 means no connection is selected, and then nothing is queued or flagged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row writeAddr gets 8, 5 and 13 in bytes 0 to 2. No other byte of the row is
                // written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 13;
                // Moves to the next row and wraps after 511: writeAddr 511 becomes 512 and then 0,
                // so the ring has 512 rows and writing past the end reuses row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // The flag is raised only after the row has been queued and writeAddr advanced.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].is_asso_mode_trig = true;
            }
        }
    }
}
