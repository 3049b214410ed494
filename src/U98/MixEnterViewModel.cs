/*
 * Drives a mix-enter lighting page. On load it gathers the page's key buttons into an 18-column by
 * 6-row array, plus one whole-board button, and copies the per-key data held in
 * NavigationViewModel.Instance.mixEnter onto them. Clicking a button makes it the current key;
 * column and row 255,255 stand for the whole-board button throughout. String page commands are
 * parsed into MixEnterPageCmd. They change the shared data, swap the sub-page and queue HID
 * packets into the connected device's 512-slot circular send buffer. LoadedCmd_Execute must run
 * before any method that reads meb. A key press is recorded in the custom page's hook FIFO when
 * that hook exists.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// The singleton is created lazily, but the constructor and the Instance setter are both
    /// public, so other objects can exist. IsCustomRGB, CustomColor, SendMEData and ME_Save read
    /// through Instance rather than this, so they use whichever object Instance currently holds.
    /// </summary>
    public class MixEnterViewModel : ViewModelBase
    {
        #region 单例实现
        private static MixEnterViewModel instance;
        /// <summary>
        /// The getter builds the object on the first read that finds the field null, and returns
        /// the same object after that.
        /// </summary>
        public static MixEnterViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MixEnterViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// Only the three key and record commands are created here; the page lifecycle commands
        /// come from ViewModelBase.
        /// </summary>
        public MixEnterViewModel()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            RecUpDown = new RelayCommand(RecUpDown_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }
        #endregion

        /// <summary>
        /// Indexed [column, row], with 18 columns and 6 rows, filled in LoadedCmd_Execute. Cells
        /// with no button stay null, so every loop over it checks for null first.
        /// </summary>
        public MixEnterButton[,] meb;
        /// <summary>
        /// Holds the grid child whose IsEntireButton is true; if the grid holds more than one, the
        /// last one found wins.
        /// </summary>
        public MixEnterButton enb;
        /// <summary>
        /// Null until the first click on a Common-style button; it stays set after unload, so later
        /// LOCK, RESET or save commands still target it.
        /// </summary>
        public MixEnterButton curKey;
        /// <summary>
        /// Both coordinates are 255 when the whole-board button is selected, and 0 before any
        /// click, since byte fields start at zero.
        /// </summary>
        public byte curKeyRowNum;
        public byte curKeyColNum;

        public RelayCommand RecUpDown
        {
            get;
            set;
        }
        /// <summary>
        /// The string "DOWN" shows the whole-board tip and any other text hides it, but only while
        /// MixEnterEntire is on; a null parameter throws on ToString.
        /// </summary>
        public void RecUpDown_Execute(Object parameter)
        {
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                if (parameter.ToString() == "DOWN")
                {
                    IsEntireTipShow = true;
                }
                else
                {
                    IsEntireTipShow = false;
                }
            }
        }
        public RelayCommand KeyUpDown
        {
            get;
            set;
        }
        /// <summary>
        /// The parameter is a comma-separated "state,row,col" string. When the custom page's hook
        /// exists, it writes one FIFO record at writeAddr. Otherwise it only toggles the custom
        /// page's tip. In the hook branch each field goes through Convert.ToByte, so all three must
        /// be numbers from 0 to 255. In the other branch the first field is compared with the text
        /// "DOWN".
        /// </summary>
        public void KeyUpDown_Execute(Object parameter)
        {
            Hook hook = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }
            string[] paramArr = parameter.ToString().Split(',');
            if (hook != null)
            {
                // Type 0 marks a key record; the delay comes from the hook's timer and is cast to
                // ushort.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)(hook.progTim.GetDelay());
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = Convert.ToByte(paramArr[0]);
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = Convert.ToByte(paramArr[1]);
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = Convert.ToByte(paramArr[2]);
                hook.clickKeyboardFIFO.writeAddr++;
                // The modulo makes the FIFO a ring: with MAX_PROG_STEP 100 and writeAddr 99, the
                // next record goes to slot 0.
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
            else
            {
                // System.Uri overloads ==, so this compares the page address by value; the tip
                // changes only while the custom programming page is current.
                if (CurPage == new Uri("/Keyboard/U98/M72B2_009/View/ME_Custom.xaml", UriKind.Relative))
                {
                    if (paramArr[0] == "DOWN")
                    {
                        ME_CustomViewModel.Instance.IsTipShow = true;
                    }
                    else
                    {
                        ME_CustomViewModel.Instance.IsTipShow = false;
                    }
                }

            }

        }

        /// <summary>
        /// Reads and writes devCfg directly. A different value bumps newTaskID and an equal value
        /// leaves it alone. No PropertyChanged is raised, so bound controls are not told of the
        /// change.
        /// </summary>
        public ushort MixEnterArgbSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meArgbSpeed;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }

        }
        /// <summary>
        /// Same pattern as MixEnterArgbSpeed: only a real change bumps newTaskID, and no change
        /// notification is raised.
        /// </summary>
        public ushort MixEnterSpreadSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meSpreadSpeed;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        private Thickness selectorLocation;

        /// <summary>
        /// The setter always raises PropertyChanged, even when the new margin equals the old one.
        /// </summary>
        public Thickness SelectorLocation
        {
            get { return selectorLocation; }
            set
            {
                selectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }
        }
        /// <summary>
        /// Starts Hidden; in WPF, Hidden still reserves layout space, unlike Collapsed.
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set
            {
                selectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }

        /// <summary>
        /// Exposes the current key's bool as a 0 or 1 byte, the form the device data and packets
        /// use. Any non-zero value set here becomes true. Both accessors go through
        /// Instance.curKey, so they need a selected key.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return Convert.ToByte(Instance.curKey.IsCustomRGB); }
            set
            {
                Instance.curKey.IsCustomRGB = Convert.ToBoolean(value);
            }
        }
        /// <summary>
        /// Returns the button's brush object itself, so ME_Save reads the red, green and blue
        /// values from whatever brush the current key holds.
        /// </summary>
        public SolidColorBrush CustomColor
        {
            get { return Instance.curKey.CustomColor; }
            set
            {
                Instance.curKey.CustomColor = value;
            }
        }
        private bool isEntireSelected;
        /// <summary>
        /// Set in KeyCmd_Execute: true only when the clicked button is the whole-board button.
        /// </summary>
        public bool IsEntireSelected
        {
            get { return isEntireSelected; }
            set
            {
                isEntireSelected = value;
                OnPropertyChanged("IsEntireSelected");
            }
        }
        private bool isEntireTipShow;

        /// <summary>
        /// Toggled by RecUpDown_Execute on "DOWN" and any other text.
        /// </summary>
        public bool IsEntireTipShow
        {
            get { return isEntireTipShow; }
            set
            {
                isEntireTipShow = value;
                OnPropertyChanged("IsEntireTipShow");
            }
        }

        /// <summary>
        /// Fn and Ctrl share two slots at x 513 and 566. With FnCtrlSwap on, Fn sits at 513 and
        /// Ctrl at 566; otherwise they trade places. These are getter-only, so a view refreshes
        /// them only when it rereads them.
        /// </summary>
        public Thickness FnMargin
        {
            get {
                if (NavigationViewModel.Instance.FnCtrlSwap)
                {
                    return new Thickness(513, 237, 0, 0);
                }
                else {
                    return new Thickness(566, 237, 0, 0);
                }
            }
        }
        public Thickness CtrlMargin
        {
            get
            {
                if (!NavigationViewModel.Instance.FnCtrlSwap)
                {
                    return new Thickness(513, 237, 0, 0);
                }
                else
                {
                    return new Thickness(566, 237, 0, 0);
                }
            }
        }

        /// <summary>
        /// The parameter must be a Grid whose children are all MixEnterButton; the foreach casts
        /// every child and throws InvalidCastException on any other element. Each load builds a new
        /// array, so buttons from an earlier load are dropped. ColNum must be below 18 and RowNum
        /// below 6. Data is copied onto the buttons only when mixEnter already exists; then OPEN
        /// enables the page.
        /// </summary>
        public override void LoadedCmd_Execute(Object parameter)
        {
            meb = new MixEnterButton[18, 6];
            foreach (MixEnterButton kb in (parameter as Grid).Children)
            {

                if (kb.IsEntireButton == false)
                {
                    meb[kb.ColNum, kb.RowNum] = kb;
                }
                else
                {
                    enb = kb;
                }
            }
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                ReloadAllKeys();
            }

            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Undoes what the page showed: deselects the key, clears the sub-page, hides the selector
        /// and clears the programming flags. ProgFlagClear reads meb, so this needs a prior load.
        /// </summary>
        public override void UnloadedCmd_Execute(Object parameter)
        {
            // The cast to object forces a plain reference test, bypassing any == overload on
            // MixEnterButton.
            if ((object)curKey != null)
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

        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Enum.Parse ignores case here, so "lock" and "LOCK" match. A name that is not in
        /// MixEnterPageCmd throws ArgumentException, and a null parameter throws as well.
        /// </summary>
        public override void PageCmd_Execute(Object parameter)
        {
            MixEnterPageCmd cmd_type = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (String)parameter, true);
            switch (cmd_type)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                // The lock toggle only happens when a device is connected, but the switch to the
                // custom programming page happens either way.
                case MixEnterPageCmd.LOCK:
                    MixEnterLock_Save();
                    PageCmd.Execute("PROG");
                    break;
                // Hides the selector and deselects the current key, but leaves curKey and its
                // coordinates set.
                case MixEnterPageCmd.SELECTOR_RETURN:
                    SelectorVisible_Off();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.RESET:
                    MixEnterReset_Save();
                    PageCmd.Execute("PROG");
                    break;
                case MixEnterPageCmd.SINGLE:
                    CurPage = new Uri("/Keyboard/U98/M71S/View/ME_Single.xaml", UriKind.Relative);
                    SelectorVisible_Off();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("/Keyboard/U98/M71S/View/ME_Area.xaml", UriKind.Relative);
                    SelectorVisible_Off();
                    break;
                // After saving, the button is deselected and reloaded from the stored data so it
                // shows what was written. With the whole-board button selected the coordinates are
                // 255,255, so ReloadKey refreshes enb instead of a grid cell.
                case MixEnterPageCmd.LAZER:
                    ME_Save(ME_MODE.LAZER);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    SelectorVisible_Off();
                    break;
                case MixEnterPageCmd.RIPPLE:
                    ME_Save(ME_MODE.RIPPLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    SelectorVisible_Off();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("/Keyboard/U98/M72B2_009/View/ME_Custom.xaml", UriKind.Relative);
                    SelectorVisible_Off();
                    break;
                // Runs the unload cleanup directly; that method never reads its parameter, so null
                // is fine.
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                // Writes the ME_M1 memory to the chosen .bin file; cancelling the dialog does
                // nothing.
                case MixEnterPageCmd.EXPORT:
                    SaveFileDialog saveFileDlg = new SaveFileDialog();
                    saveFileDlg.Filter = "bin文件(*.bin)|*.bin";
                    if (saveFileDlg.ShowDialog() == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, true, saveFileDlg.FileName);
                    }
                    break;
                // EnabledLevel is lowered before the dialog opens. Every cancel or failure path
                // raises it back, but only if it is below zero; for example 0 goes to -1 and back
                // to 0. On a successful import with a device connected it stays lowered after the
                // start packet is queued, and this file does not raise it again.
                case MixEnterPageCmd.IMPORT:
                    MainWindowViewModel.Instance.EnabledLevel--;
                    OpenFileDialog openFileDlg = new OpenFileDialog();
                    openFileDlg.Filter = "bin文件(*.bin)|*.bin";
                    if (openFileDlg.ShowDialog() == true)
                    {
                        // A false result means the file was not accepted, so nothing is reloaded
                        // or sent.
                        bool isSupport = NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.ME_M1, openFileDlg.FileName);
                        if (isSupport == false)
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                            return;
                        }
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, false, null);
                        // Refreshes every button and the whole-board button from the newly loaded
                        // data before anything is sent.
                        ReloadAllKeys();
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            MixEnterImport_Send();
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

                    break;
                default:
                    break;
            }
        }

        public RelayCommand KeyCmd
        {
            get;
            set;
        }
        /// <summary>
        /// Only Common-style buttons react. The parameter must be a MixEnterButton: `as` gives null
        /// for anything else, and the CurStyle read then throws. Before switching, the previous
        /// key's two bindings are cut so that its displayed values no longer follow the shared
        /// data.
        /// </summary>
        public void KeyCmd_Execute(Object parameter)
        {
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                if ((object)curKey != null)
                {
                    #region  修改当前选择框依赖属性的绑定以及绑定源的数据
                    // The value is captured before ClearBinding because clearing a binding also
                    // clears the property's value, which reverts it to its default.
                    bool curCustomRGB = Convert.ToBoolean(this.IsCustomRGB);
                    System.Windows.Data.BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);//清除原Key键IsCustomRGB的绑定
                    this.curKey.IsCustomRGB = curCustomRGB;//这种修改会破坏原Key键的依赖属性与绑定源的绑定依赖
                    /*
                        上述两行代码复合运用
                        作用-1：修改数据源会使数据时时显示在控件上，清除绑定后，这种改变只会影响控件，不会影响数据源数据（这种控件独立性的特点如果在wpf模块中涉及到数据共享的关联性的需求，要注意也设计这个特点的使用）
                        作用-2：可以想象对已经建立绑定的进行了【数据源数据】与【控件当前值】的同步，但只是同步了一次，绑定依赖已经断开
                    */
                    System.Windows.Data.BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);//参照IsCustomRGB
                    this.curKey.CustomColor = this.CustomColor;//参照IsCustomRGB
                    #endregion
                }
                var se = parameter as MixEnterButton;
                this.curKey = se;//获取新的选择框
                // The entire button gets the 255,255 marker that ReloadKey, MixEnterReset_Save and
                // SendMEData test for.
                if (se.IsEntireButton == true)
                {
                    this.curKeyRowNum = 255;
                    this.curKeyColNum = 255;
                    this.IsEntireSelected = true;
                }
                else
                {
                    this.curKeyRowNum = se.RowNum;
                    this.curKeyColNum = se.ColNum;
                    this.IsEntireSelected = false;
                }

                // The selector is shown after the new key and its coordinates are set, so anything
                // bound to the selector sees the new selection.
                SelectorVisible_On();
            }           
        }
        /// <summary>
        /// The guard raises PropertyChanged only when visibility actually changes.
        /// </summary>
        private void SelectorVisible_On()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        /// <summary>
        /// Also used by several page commands, so closing an already-hidden selector does nothing.
        /// </summary>
        private void SelectorVisible_Off()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Clears the pressed flag on every placed button; it needs meb, so it can only run after a
        /// load.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 18; i++)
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

        /// <summary>
        /// Refreshes all 108 grid cells, where empty cells are skipped inside ReloadKey, then the
        /// whole-board button.
        /// </summary>
        private void ReloadAllKeys()
        {
            for (int i = 0; i < 18; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    ReloadKey(i, j);
                }
            }
            ReloadKey(255, 255);
        }

        /// <summary>
        /// Arguments are column then row, the same order meb and mixEnter.key use; 255,255 selects
        /// the whole-board button. A locked or isCustomRGB byte of 1 sets the flag and 0 clears it,
        /// and any other value leaves the button's flag as it was. Colour and mode are always
        /// overwritten. Nothing happens when mixEnter is null or the cell is empty.
        /// </summary>
        public void ReloadKey(int curCol, int curRow)
        {
            if (curCol == 255 && curRow == 255)
            {
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        enb.IsCustomRGB = false;
                    }
                    enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
            }
            else
            {
                if (meb[curCol, curRow] != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                    {
                        meb[curCol, curRow].IsLocked = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                    {
                        meb[curCol, curRow].IsLocked = false;
                    }
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 1)
                    {
                        meb[curCol, curRow].IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0)
                    {
                        meb[curCol, curRow].IsCustomRGB = false;
                    }
                    meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }
            }
        }

        /// <summary>
        /// 修改锁定状态
        /// </summary>
        private void MixEnterLock_Save()
        {
            // With no connection, nothing changes and nothing is queued. Otherwise the locked byte
            // flips between 1 and 0 in both the data and the button. Any other byte value is left
            // alone, but the packet is still queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is lowered here and not raised again anywhere in this file.
                MainWindowViewModel.Instance.EnabledLevel--;
                if (NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].locked = 0;
                    meb[curKeyColNum, curKeyRowNum].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].locked = 1;
                    meb[curKeyColNum, curKeyRowNum].IsLocked = true;
                }
                // Packet layout: bytes 0 and 1 are 8 and 9, byte 2 is the command, bytes 5 and 6
                // are column and row, and byte 7 is the new lock state. Bytes 3 and 4 are not
                // written, so they keep what that slot last held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)PROG_CMD.PROG_SINGE_SET;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = curKeyColNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curKeyRowNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].locked;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The send buffer is a 512-slot ring: a write at slot 511 moves writeAddr to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        private void MixEnterReset_Save()
        {
            // As in lock and save, with conn_index -1 nothing changes and nothing is queued.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            // EnabledLevel is lowered here and not raised again anywhere in this file.
            MainWindowViewModel.Instance.EnabledLevel--;
            // With the whole-board marker only the whole-board fields are reset: mode 1, custom
            // colour off, colour 255,0,255.
            if (curKeyColNum == 255 && curKeyRowNum == 255)
            {
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else
            {
                // A single key is also unlocked and given a fresh ME_Custom with rollDelay 200.
                // The old programmed steps are replaced before GetAllStep runs below, so the total
                // no longer counts them.
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].r = 255;
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].g = 0;
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].b = 255;
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].custom.rollDelay = 200;
            }

            // The total step count goes out little-endian: 300 is sent as byte 3 = 44 and byte 4 =
            // 1.
            ushort allStep = GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(allStep);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)PROG_CMD.PROG_SINGE_RESET;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = curKeyColNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curKeyRowNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // Redraws the reset target; with 255,255 this refreshes the whole-board button.
            ReloadKey(curKeyColNum, curKeyRowNum);
        }

        /// <summary>
        /// 获得总变化步数
        /// </summary>
        /// <returns>总变化步数</returns>
        public ushort GetAllStep()
        {
            // Adds custom.step for every key whose mode byte is 5, walking rows 0 to 5 and columns
            // 0 to 17 as key[column, row]. For example, two such keys with 120 and 180 steps give
            // 300. The sum is a ushort, so it wraps past 65535. The result is also stored in
            // mixEnter.allStep.
            ushort allStep = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 18; j++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[j, i].mode == 5)
                    {
                        allStep += (NavigationViewModel.Instance.mixEnter.key[j, i].custom.step);
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = allStep;
            return allStep;
        }

        /// <summary>
        /// 自定义编程标记全部置零
        /// </summary>
        public void ProgFlagClear()
        {
            // Hides the programming marker on every placed button; empty cells are skipped.
            for (int i = 0; i < 18; i++)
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
        /// 自定义编程页标记初始化
        /// </summary>
        /// <param name="mecKey">自定义数据</param>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            // Marks the first step entries of the col and row arrays. Each column must be below 18
            // and each row below 6, and a position listed twice is simply marked twice.
            for (int i = 0; i < mecKey.step; i++)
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
        /// Builds one 13-byte packet in the current send slot. The step total is computed fresh for
        /// every packet. There is no connection check here, so conn_index must already point at a
        /// device; ME_Save only calls it when connected.
        /// </summary>
        public void SendMEData(ME_MODE mode, byte phy_row, byte phy_col, PROG_CMD prog_cmd, byte is_custom_rgb, byte r, byte g, byte b)
        {
            ushort allStep = Instance.GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(allStep);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            // For the whole-board marker the key bytes 5 to 7 are all set to 255, since 255,255
            // is not a grid cell.
            if (phy_col != 255 || phy_row != 255)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 255;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = 255;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 255;
            }
            // Byte 8 is the mode, byte 9 the custom-colour flag as 0 or 1, and bytes 10 to 12 are
            // red, green and blue.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = is_custom_rgb;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = b;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            // The same 512-slot ring advance as the other packet writers.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// 保存并发送
        /// </summary>
        /// <param name="mode">灯效模式</param>
        public void ME_Save(ME_MODE mode)
        {
            // With no connection, nothing changes. Which data is written is chosen by
            // NavigationViewModel's MixEnterEntire flag, while the packet's target comes from the
            // current key's coordinates.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                if (NavigationViewModel.Instance.MixEnterEntire == true)
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    // The colour and flag come from the current key's button through Instance.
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
                // Row is passed before column, matching SendMEData's phy_row and phy_col order.
                SendMEData(mode, Instance.curKeyRowNum, Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET, IsCustomRGB, CustomColor.Color.R, CustomColor.Color.G, CustomColor.Color.B);
            }
        }

        /// <summary>
        /// 发送导入命令
        /// </summary>
        private void MixEnterImport_Send()
        {
            // Only the header bytes 8, 9 and the start command are written; the rest of the slot
            // keeps its earlier contents. It is called only after a successful import while a
            // device is connected.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)PROG_CMD.PROG_ALL_DATA_START;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
