/*
 * Keeps a 15-by-6 grid of lighting buttons plus one whole-board button in step with the per-key
 * records in NavigationViewModel.Instance.mixEnter, and queues device packets into the HID send
 * ring of the current connection. When the page loads, meb and enb are filled from the grid and
 * EachKeyRGB copies the stored lock, colour and mode onto the buttons. KeyCmd picks the current
 * key and shows the selector. PageCmd dispatches string commands that lock, reset or save a key,
 * switch sub-pages, or export and import a file. Packets from Lock, Reset, SendMEData and ExFuncKb
 * share bytes 0 to 2 (header, command group, subcommand). The key coordinate 255,255 stands for
 * the whole-board button throughout.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
using Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Single shared view model. Many members read through Instance rather than this (curKey,
    /// curKeyColNum, curKeyRowNum), so state set on a different object is not seen there.
    /// </summary>
    public class MixEnterViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance with no locking. The public setter can replace it,
        /// and later reads of Instance then go to the new object.
        /// </summary>
        private static MixEnterViewModel _instance;

        public static MixEnterViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MixEnterViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        //声明成员变量
        private Visibility _selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Backing value for the bound SelectorLocation margin. Nothing in this class sets it
        /// except the property itself.
        /// </summary>
        private Thickness _selectorLocation;
        /// <summary>
        /// FnMargin and CtrlMargin compare NavigationViewModel.Instance.FnCtrlSwap with this
        /// constant. When the flag matches, the Fn key takes the 566 position and Ctrl takes 513;
        /// otherwise the two positions are exchanged.
        /// </summary>
        private const Boolean _FNCTRLSWAP_ON = true;
        private Thickness _FNCTRLSWAP_ON_FN    = new Thickness(566, 237,0,0);
        private Thickness _FNCTRLSWAP_ON_CTRL  = new Thickness(513, 237,0,0);

        /// <summary>
        /// PageCmd and the load and unload handlers come in as overrides of the base class. Only
        /// these three commands are created here.
        /// </summary>
        public MixEnterViewModel()
        {
            //命令状态初始化
            this.KeyCmd       = new RelayCommand(new Action<object>(this.KeyCmd_Execute));
            this.RecUpDown    = new RelayCommand(new Action<object>(this.RecUpDown_Execute));
            this.KeyUpDown    = new RelayCommand(new Action<object>(this.KeyUpDown_Execute));
        }

        #region 数据成员
        private RelayCommand _RecUpDown;
        public RelayCommand RecUpDown
        {
            set { _RecUpDown = value; }
            get { return _RecUpDown; }
        }
        /// <summary>
        /// Does nothing unless the page is in whole-board mode (MixEnterEntire is true). A
        /// parameter whose text is "44" shows the whole-board tip, and any other text hides it. A
        /// null parameter throws at ToString.
        /// </summary>
        public void RecUpDown_Execute(object parameter)
        {
            if(NavigationViewModel.Instance.MixEnterEntire != true)
                return;

            if (parameter.ToString() == "44")
            {
                this.IsEntireTipShow = true;
            }
            else
            {
                this.IsEntireTipShow = false;
            }
        }
        private RelayCommand _KeyUpDown;
        public RelayCommand KeyUpDown
        {
            set { _KeyUpDown = value; }
            get { return _KeyUpDown; }
        }
        /// <summary>
        /// The parameter is comma-separated text, "state,row,col". When ME_CustomViewModel holds a
        /// hook, the values become one recorded step in that hook's FIFO; this path needs three
        /// fields, each 0 to 255, or the index or Convert.ToByte throws. Without a hook, the method
        /// only toggles the custom page's tip, and only while MixEnter.xaml is the current page.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook pHook = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {                
                pHook = ME_CustomViewModel.Instance.hook;
            }
            string[] strUd = parameter.ToString().Split(',');
            if (pHook != null)
            {
                Byte kbd_state = Convert.ToByte(strUd[0]);
                Byte phy_row = Convert.ToByte(strUd[1]);
                Byte phy_col = Convert.ToByte(strUd[2]);
                // Fills the slot at writeAddr field by field. The step type is fixed at 0, and the
                // delay comes from the hook's program timer.
                pHook.clickKeyboardFIFO.data[pHook.clickKeyboardFIFO.writeAddr].type = 0;
                pHook.clickKeyboardFIFO.data[pHook.clickKeyboardFIFO.writeAddr].delay = (ushort)pHook.progTim.GetDelay();
                pHook.clickKeyboardFIFO.data[pHook.clickKeyboardFIFO.writeAddr].state = kbd_state;
                pHook.clickKeyboardFIFO.data[pHook.clickKeyboardFIFO.writeAddr].row = phy_row;
                pHook.clickKeyboardFIFO.data[pHook.clickKeyboardFIFO.writeAddr].col = phy_col;
                // Advances the ring write position and wraps it at MAX_PROG_STEP. For example, if
                // MAX_PROG_STEP is 100, writeAddr 99 becomes 100 and then 0, so the oldest slot is
                // overwritten next.
                pHook.clickKeyboardFIFO.writeAddr++;
                pHook.clickKeyboardFIFO.writeAddr %= pHook.MAX_PROG_STEP;
            }
            else
            {
                // Uri overloads != to compare by value, so a newly built relative Uri matches the
                // one PROG stores in CurPage. A null CurPage also counts as different, so the
                // method returns.
                if (CurPage != new Uri("View/Page/MixEnter.xaml", UriKind.Relative))
                {
                    return;
                }
                if (strUd[0] == "44")
                {
                    ME_CustomViewModel.Instance.IsTipShow = true;
                }
                else
                {
                    ME_CustomViewModel.Instance.IsTipShow = false;
                }
            }
            return;
        }

        /// <summary>
        /// Reads and writes the device configuration directly, with no change notification.
        /// newTaskID is bumped only when the value really changes, so writing the same speed again
        /// adds nothing.
        /// </summary>
        public byte MixEnterArgbSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.meArgbSpeed; }
            set
            {
                if(NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// Same pattern as MixEnterArgbSpeed, applied to the spread speed field.
        /// </summary>
        public byte MixEnterSpreadSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.meSpreadSpeed; }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        public Thickness SelectorLocation
        {
            set { _selectorLocation = value; RaisePropertyChanged("SelectorLocation"); }
            get { return _selectorLocation; }
        }
        public Visibility SelectorVisible
        {
            set { _selectorVisible = value; RaisePropertyChanged("SelectorVisible"); }
            get { return _selectorVisible; }
        }
        /// <summary>
        /// Exposes the current key's bool as a byte 0 or 1 to match the stored records.
        /// Convert.ToBoolean treats any nonzero byte as true, so writing 2 reads back as 1. Both
        /// accessors dereference Instance.curKey and throw while no key has been picked.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return Convert.ToByte(Instance.curKey.IsCustomRGB); }
            set { Instance.curKey.IsCustomRGB = Convert.ToBoolean(value); }
        }
        /// <summary>
        /// Same brush object as the current key's CustomColor. ME_Save reads its R, G and B when
        /// storing and sending.
        /// </summary>
        public SolidColorBrush CustomColor
        {
            get { return Instance.curKey.CustomColor; }
            set { Instance.curKey.CustomColor = value; }
        }

        private bool _isEntireSelected;
        public bool IsEntireSelected
        {
            get { return _isEntireSelected; }
            set
            {
                _isEntireSelected = value; RaisePropertyChanged("IsEntireSelected");
            }
        }
        private bool _isEntireTipShow;
        public bool IsEntireTipShow
        {
            get { return _isEntireTipShow; }
            set
            {
                _isEntireTipShow = value; RaisePropertyChanged("IsEntireTipShow");
            }
        }

        /// <summary>
        /// Computed only, with no change notification. A binding picks up a changed FnCtrlSwap only
        /// when it is re-read.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap == _FNCTRLSWAP_ON)
                {
                    return _FNCTRLSWAP_ON_FN;
                }
                else
                {
                    return _FNCTRLSWAP_ON_CTRL;
                }
            }
        }
        public Thickness CtrlMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap == _FNCTRLSWAP_ON)
                {
                    return _FNCTRLSWAP_ON_CTRL;
                }
                else
                {
                    return _FNCTRLSWAP_ON_FN;
                }
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// Expects a Grid whose children are all MixEnterButton; any other child makes the foreach
        /// cast throw. A new 15-by-6 array is built on each load and indexed [ColNum, RowNum], so
        /// ColNum must be below 15 and RowNum below 6. If several children are marked as the
        /// whole-board button, the last one wins.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            meb = new MixEnterButton[15, 6];
            foreach (MixEnterButton key in (parameter as Grid).Children)
            {
                if (key.IsEntireButton != true)
                {
                    meb[key.ColNum, key.RowNum] = key;
                }
                else
                {
                    enb = key;
                }
            }
            
            // Buttons are repainted from stored data only when that data has been loaded. After
            // that, OPEN just enables the page.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                EachKeyRGB();
            }
            this.PageCmd.Execute(MixEnterPageCmd.OPEN.ToString());
        }
        /// <summary>
        /// Drops the selection highlight, clears the sub-page and hides the selector. curKey itself
        /// stays set, so the next KeyCmd still restores that key's local colour.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            if (CurPage != null)
            {
                CurPage = null;
            }
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
            ProgFlagClear();
        }
        public override bool PageCmd_CanExecute(object parameter)
        { return true; }
        /// <summary>
        /// Parses the command name without regard to case. A name that is not a MixEnterPageCmd
        /// member makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MixEnterPageCmd cmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (String)parameter, true);
            switch (cmd)
            {
                case MixEnterPageCmd.OPEN: //这里不需要初始化，MixEnter页面只能从MR打开，已经初始化好了
                    this.IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // Lock and Reset act on curKeyColNum and curKeyRowNum. They then re-enter this
                    // method with SELECTOR_RETURN, which hides the selector and clears the
                    // highlight.
                    Lock(curKeyColNum, curKeyRowNum);
                    this.PageCmd.Execute(MixEnterPageCmd.SELECTOR_RETURN.ToString());     // Return to main page
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    SelectorHide();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.RESET:
                    Reset(curKeyColNum, curKeyRowNum);
                    this.PageCmd.Execute(MixEnterPageCmd.SELECTOR_RETURN.ToString());     // Return to main page
                    break;
                case MixEnterPageCmd.SINGLE:
                    CurPage = new Uri("View/Page/MixEnterSingle.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("View/Page/MixEnterArea.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                // Both modes share one path: store and send the mode, then repaint the current key
                // from the updated record. ME_Save writes nothing while no device is connected, so
                // ReloadKey then repaints the old values.
                case MixEnterPageCmd.LAZER:
                case MixEnterPageCmd.RIPPLE:
                    if(cmd == MixEnterPageCmd.LAZER)
                    {
                        ME_Save(ME_MODE.LAZER);
                    }
                    else
                    {
                        ME_Save(ME_MODE.RIPPLE);
                    }
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    SelectorHide();
                    break;
                // Sets the page that KeyUpDown_Execute checks before it toggles the custom tip.
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("View/Page/MixEnter.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                // Reuses the unload routine to reset the selection, page and program flags.
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    this.UnloadedCmd_Execute(null);
                    break;

                case MixEnterPageCmd.EXPORT:
                    { 
                        Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                        saveFileDialog.Filter = "Driver Files(*.dat)|*.dat|All(*.*)|*.*";
                        bool? result = saveFileDialog.ShowDialog();
                        if (result == true)
                        {
                            // Writes the in-memory store to the chosen file. A cancelled dialog
                            // leaves everything unchanged.
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, true, saveFileDialog.FileName);
                        }
                    }
                    break;
                case MixEnterPageCmd.IMPORT:
                    {
                        // The level is lowered before the dialog opens. On success the break below
                        // skips the restore, and ExFuncKb restores the level itself if no device
                        // is connected. On cancel or a failed load, the check at the end raises it
                        // back, only when it is negative. Example: 0 becomes -1, then cancel
                        // brings it back to 0.
                        MainWindowViewModel.Instance.EnabledLevel--;
                        Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();

                        openFileDialog.Filter = "Driver Files(*.dat)|*.dat|All(*.*)|*.*";
                        bool? result = openFileDialog.ShowDialog();
                        if (result == true)
                        {
                            if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.ME_M1, openFileDialog.FileName) == true)
                            {
                                // After a successful load, the store is written out again with
                                // false and no file name, the buttons are repainted, and a
                                // subcommand 5 packet is queued.
                                NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, false, null);
                                EachKeyRGB();
                                ExFuncKb();
                                break;
                            }
                        }
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                    }
                    break;
                case MixEnterPageCmd.SUB_CLOSE:
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears the pressed look on all 90 grid slots and skips positions that have no button.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].IsKeyDown = false;
                    }
                }
            }
        }

        private RelayCommand _keyCmd;
        public RelayCommand KeyCmd
        {
            set { _keyCmd = value; }
            get { return _keyCmd; }
        }
        /// <summary>
        /// Reacts only to buttons in the Common style and ignores other clicks. A parameter that is
        /// not a MixEnterButton becomes null and throws at the style check.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                // Restore Previous One to be default
                if (curKey != null)
                {
                    // The values are read before the bindings are cleared and then assigned, so the
                    // previous key keeps its colour as a local value. At this point IsCustomRGB and
                    // CustomColor still read the previous key, because curKey has not been replaced yet.
                    bool oldCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    SolidColorBrush oldColor = CustomColor;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = oldCustomRGB;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = oldColor;
                }

                curKey = parameter as MixEnterButton;

                // The whole-board button has no grid position, so 255,255 is stored as the current
                // coordinate. ReloadKey, Reset and SendMEData check for that pair, but Lock and
                // the non-whole-board branch of ME_Save index the key array with it directly.
                if (curKey.IsEntireButton == true)
                {
                    this.curKeyRowNum = 255;
                    this.curKeyColNum = 255;
                    IsEntireSelected = true;
                }
                else
                {
                    this.curKeyRowNum = curKey.RowNum;
                    this.curKeyColNum = curKey.ColNum;
                    IsEntireSelected = false;
                }
                SelectorShow();
            }
        }
        #endregion

        #region 职能函数
        /// <summary>
        /// Sets the property only on a real change. The setter raises PropertyChanged on every
        /// write.
        /// </summary>
        void SelectorShow()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        void SelectorHide()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Repaints 91 buttons: all 90 grid positions, then the whole-board button through the
        /// 255,255 pair.
        /// </summary>
        private void EachKeyRGB()
        {
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    ReloadKey(i, j);
                }
            }
            ReloadKey(255, 255);
        }

        /// <summary>
        /// Copies one stored record onto its button, and does nothing when the button or the store
        /// is missing. The lock and custom flags change only for stored values 0 or 1; for example,
        /// locked equal to 3 leaves IsLocked as it was. The colour and mode are copied
        /// unconditionally, and the mode is a plain cast of the stored byte.
        /// </summary>
        public void ReloadKey(int curCol, int curRow)
        {
            if (curCol == 255 && curRow == 255)
            {
                if ((enb != null) && (NavigationViewModel.Instance.mixEnter != null))
                {
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == (byte)1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == (byte)0)
                    {
                        enb.IsCustomRGB = false;
                    }

                    enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
            }
            else
            {
                if ((meb[curCol, curRow] != null) && (NavigationViewModel.Instance.mixEnter != null))
                {
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == (byte)1)
                    {
                        meb[curCol, curRow].IsLocked = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == (byte)0)
                    {
                        meb[curCol, curRow].IsLocked = false;
                    }

                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == (byte)1)
                    {
                        meb[curCol, curRow].IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == (byte)0)
                    {
                        meb[curCol, curRow].IsCustomRGB = false;
                    }

                    meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }
            }

            return;
        }
        #endregion

        #region 辅助函数
        /// <summary>
        /// Grid buttons indexed [column, row] in the range 15 by 6. Slots stay null where the page
        /// has no button.
        /// </summary>
        public MixEnterButton[,] meb;
        public MixEnterButton enb;
        public MixEnterButton curKey;
        /// <summary>
        /// Either the grid position of curKey or 255,255 when the whole-board button is selected.
        /// </summary>
        public Byte curKeyRowNum, curKeyColNum;

        /// <summary>
        /// Runs only when a connection is selected. It toggles the stored lock between 0 and 1 and
        /// mirrors the result on the button. A stored value other than 0 or 1 is left unchanged but
        /// still sent in byte 7. The packet uses subcommand 1 with the column and row in bytes 5
        /// and 6; bytes 3 and 4 are not written.
        /// </summary>
        private void Lock(Byte col, Byte row)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                if (NavigationViewModel.Instance.mixEnter.key[col, row].locked == (byte)1)
                {
                    NavigationViewModel.Instance.mixEnter.key[col, row].locked = 0;
                    meb[col, row].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[col, row].locked == (byte)0)
                {
                    NavigationViewModel.Instance.mixEnter.key[col, row].locked = 1;
                    meb[col, row].IsLocked = true;
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)1; //LOCK
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[col, row].locked;
                // The send buffer is a 512-slot ring. For example, writeAddr 511 becomes 512 and
                // then wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Restores defaults: mode 1, custom colour off, colour 255,0,255. A single key is also
        /// unlocked and given a fresh custom record with a roll delay of 200. The 255,255 pair
        /// resets only the whole-board fields.
        /// </summary>
        private void Reset(Byte col, Byte row)
        {
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel--;
            if (col == 255 && row == 255)
            {
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[col, row].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[col, row].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].r = 255;
                NavigationViewModel.Instance.mixEnter.key[col, row].g = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].b = 255;
                NavigationViewModel.Instance.mixEnter.key[col, row].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[col, row].custom.rollDelay = (UInt16)200;
            }
            // The total is taken after the custom record is replaced, so the reset key's old steps
            // no longer count. Bytes 3 and 4 carry it low byte first; for example, 300 (0x012C)
            // sends 0x2C and then 0x01.
            UInt16 allStep = GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)2; //RESET
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // Repaints the affected button, or the whole-board button for 255,255, from the reset
            // record.
            ReloadKey(col, row);
        }

        /// <summary>
        /// Adds up the custom step counts of keys whose mode is 5 and caches the total in
        /// mixEnter.allStep. The whole-board fields are not included. The ushort sum wraps past
        /// 65535. Example: two mode-5 keys with 10 and 25 steps give 35.
        /// </summary>
        public UInt16 GetAllStep()
        {
            UInt16 step = 0;
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 15; col++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[col, row].mode == 5)
                    {
                        step += NavigationViewModel.Instance.mixEnter.key[col, row].custom.step;
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = step;
            return step;
        }

        public void ProgFlagClear()
        {
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }
        /// <summary>
        /// Marks each key used by the first step entries of the custom record. Every stored column
        /// must be below 15 and every row below 6, or indexing meb throws.
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            for (int i = 0; i < mecKey.step; ++i)
            {
                int col = mecKey.col[i];
                int row = mecKey.row[i];
                if (meb[col, row] != null)
                {
                    meb[col, row].ProgFlagVisible = true;
                }
            }
        }

        /// <summary>
        /// Takes the row before the column, but writes the column to byte 5 and the row to byte 6.
        /// It does not check conn_index itself, so callers must ensure a connection is selected;
        /// ME_Save does this. allStep is recomputed first so bytes 3 and 4 match the current
        /// records.
        /// </summary>
        public void SendMEData(ME_MODE mode, Byte phy_row, Byte phy_col, PROG_CMD prog_cmd, byte is_custom_rgb, byte r, byte g, byte b)
        {
            UInt16 allStep = Instance.GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);

            // Bytes 5 and 6 carry the key position, or 255,255 for the whole board. Byte 7 is read
            // from the key array only for a real key, because 255,255 cannot index the key array.
            // For the whole board, byte 7 is sent as 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            if (phy_col != 255 || phy_row != 255)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
            }

            // Bytes 8 to 12 carry the mode, the custom-colour flag and the red, green and blue
            // values.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = is_custom_rgb;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = b;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Stores the mode and the current key's colour in either the whole-board fields or the
        /// current key's record. The choice depends on MixEnterEntire, not on the 255,255 pair. The
        /// same values are then sent as a single-key set with the current row and column.
        /// </summary>
        public void ME_Save(ME_MODE mode)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                if (NavigationViewModel.Instance.MixEnterEntire == true)
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B;
                }
                else
                {
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B;
                }

                SendMEData(mode, Instance.curKeyRowNum, Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET, IsCustomRGB, CustomColor.Color.R, CustomColor.Color.G, CustomColor.Color.B);
            }
        }
        /// <summary>
        /// Queues a bare subcommand 5 packet that has only bytes 0 to 2. With no connection
        /// selected, it instead raises EnabledLevel back if it is negative, undoing the decrement
        /// made by IMPORT.
        /// </summary>
        private void ExFuncKb()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
                return;
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)5; //cmd:0x5
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        #endregion
    }
}
