/*
 * Drives a MixEnter lighting page: a singleton view model whose loaded handler files the grid's
 * MixEnterButton children into a 14-column by 5-row array plus one whole-board button, then copies
 * each key's stored state from NavigationViewModel.Instance.mixEnter onto them. Clicking a key
 * records it in curKey and its column and row, with 255, 255 standing for the whole-board button,
 * and shows the selector. Page commands then lock, reset or save that selection: mixEnter is
 * changed first, then a packet is written into the connected device's 512-slot send ring. Import
 * and export move the same mixEnter memory through a bin file. Lock, reset and save lower
 * MainWindowViewModel.Instance.EnabledLevel, and in this class it is raised again only on import
 * paths that do not call ReFactory.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using static RenraDex.UserControl.DeviceTips;
using static RenraDex.UserControl.MixEnterButton;
using Microsoft.Win32;
using System.IO;
using System.Windows.Media.Converters;
using System.Windows.Input;

namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// IsCustomRGB, CustomColor and ME_Save reach curKey through Instance, so they act on the
    /// object held by Instance even when called on another object of this class.
    /// </summary>
    public class MixEnterViewModel : ViewModelBase
    {
        /// <summary>
        /// Indexed [column, row], 14 by 5. It is rebuilt on every load, and a slot stays null where
        /// the grid has no button at that position, which is why the loops below test for null.
        /// </summary>
        public MixEnterButton[,] meb;
        /// <summary>
        /// The button whose IsEntireButton is set. It stays null until a load finds one, and
        /// ReloadKey(255, 255) does nothing while it is null.
        /// </summary>
        public MixEnterButton enb = null;
        /// <summary>
        /// The last Common-style button clicked, or null before any click. SELECTOR_RETURN and
        /// unload only clear its IsSelected flag and keep the reference.
        /// </summary>
        public MixEnterButton curKey = null;
        /// <summary>
        /// Set to 255 together with curKeyColNum when the whole-board button is chosen. LOCK, RESET
        /// and the LAZER/RIPPLE reload address mixEnter.key and meb through this pair.
        /// </summary>
        public byte curKeyRowNum;//当前选中的键grid的Row
        public byte curKeyColNum;//当前选中的键grid的Col

        /// <summary>
        /// Created on the first read of Instance. The public setter lets another object replace it,
        /// after which every Instance-based member follows the new object.
        /// </summary>
        private static MixEnterViewModel _Instance = null;
        public static MixEnterViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MixEnterViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        /// <summary>
        /// Only the three RelayCommands are created here. Page, load and unload handling arrive
        /// through the overrides below, and meb stays null until LoadedCmd_Execute runs.
        /// </summary>
        public MixEnterViewModel()
        {
            //初始化
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            RecUpDown = new RelayCommand(RecUpDown_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }

        private RelayCommand _RecUpDown;
        public RelayCommand RecUpDown
        {
            get { return _RecUpDown; }
            set { _RecUpDown = value; }
        }

        /// <summary>
        /// The parameter must be non-null, because ToString is called on it. While MixEnterEntire
        /// is false nothing changes, so a tip that is already shown stays shown. Otherwise "down"
        /// shows the tip and any other text hides it.
        /// </summary>
        public void RecUpDown_Execute(object parameter)
        {
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                if (parameter.ToString() == "down")
                {
                    IsEntireTipShow = true; ;
                }
                else
                {
                    IsEntireTipShow = false;
                }
            }
        }

        private RelayCommand _KeyUpDown;
        public RelayCommand KeyUpDown
        {
            get { return _KeyUpDown; }
            set { _KeyUpDown = value; }
        }

        /// <summary>
        /// The parameter is a comma-separated string. While ME_CustomViewModel holds a hook, its
        /// first three fields become state, row and col; for example "1,2,3" gives state 1, row 2,
        /// col 3. Without a hook, only the first field is compared with "down", and only on the
        /// NP_Keyboard page.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook hk = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                hk = ME_CustomViewModel.Instance.hook;
            }
            // Splitting happens before the hook test because both branches read Values. In the
            // hook branch, Convert.ToByte throws on a non-numeric field or a value above 255.
            string[] Values = parameter.ToString().Split(',');
            if (hk != null)
            {
                byte state = Convert.ToByte(Values[0]);
                byte row = Convert.ToByte(Values[1]);
                byte col = Convert.ToByte(Values[2]);
                // Each click fills the slot at writeAddr in place, with type, delay, state, row
                // and col, before the index moves on.
                hk.clickKeyboardFIFO.data[hk.clickKeyboardFIFO.writeAddr].type = (byte)ClickBlock_TYPE.CLK_KEY;
                hk.clickKeyboardFIFO.data[hk.clickKeyboardFIFO.writeAddr].delay = (UInt16)hk.progTim.GetDelay();  // 开始时间 
                hk.clickKeyboardFIFO.data[hk.clickKeyboardFIFO.writeAddr].state = state;
                hk.clickKeyboardFIFO.data[hk.clickKeyboardFIFO.writeAddr].row = row;
                hk.clickKeyboardFIFO.data[hk.clickKeyboardFIFO.writeAddr].col = col;
                // The increment and modulo make the index wrap: at MAX_PROG_STEP - 1 it goes back
                // to 0, so later clicks reuse the earliest slots.
                hk.clickKeyboardFIFO.writeAddr++;
                hk.clickKeyboardFIFO.writeAddr %= hk.MAX_PROG_STEP; // 循环存
            }
            else
            {
                // Uri overloads ==, so a freshly built Uri with the same relative string compares
                // equal to CurPage. A CurPage of null simply fails the test.
                if ((CurPage == new Uri("UserControl/NavPage/NP_Keyboard.xaml", UriKind.Relative)))
                {
                    if (Values[0] == "down")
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
        /// No backing field: the value lives in devCfg.meArgbSpeed. newTaskID is incremented once
        /// per real change, so writing the current value again does nothing, and no property-change
        /// notification is raised.
        /// </summary>
        public UInt16 MixEnterArgbSpeed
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
        /// Same pattern as MixEnterArgbSpeed, over devCfg.meSpreadSpeed: newTaskID moves only when
        /// the stored speed actually changes.
        /// </summary>
        public UInt16 MixEnterSpreadSpeed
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

        /// <summary>
        /// The setter raises a change notification on every assignment, even when the new margin
        /// equals the old one.
        /// </summary>
        private Thickness _SelectorLocation = new Thickness(0, 0, 0, 0);
        public Thickness SelectorLocation
        {
            get { return _SelectorLocation; }
            set
            {
                _SelectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }
        }

        /// <summary>
        /// Starts Hidden. UpdateSelector shows it, while HideSelctor and the unload handler hide
        /// it, so the key settings panel follows this one property.
        /// </summary>
        private Visibility _SelectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get { return _SelectorVisible; }
            set
            {
                _SelectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }

        //一定要选中Key后update
        public byte IsCustomRGB
        {
            // Converts the selected key's bool to the 0/1 byte stored in mixEnter: true gives 1,
            // false gives 0. The setter treats any non-zero byte as true, so 2 also gives true.
            get
            {
                return Convert.ToByte(Instance.curKey.IsCustomRGB);
            }
            set
            {
                Instance.curKey.IsCustomRGB = Convert.ToBoolean(value);
            }
        }

        /// <summary>
        /// Passes curKey's brush straight through. ME_Save splits its Color into the R, G and B
        /// bytes it stores and sends.
        /// </summary>
        public SolidColorBrush CustomColor
        {
            get
            {
                return Instance.curKey.CustomColor;
            }
            set
            {
                Instance.curKey.CustomColor = value;
            }
        }

        /// <summary>
        /// Set true in KeyCmd_Execute when the whole-board button is chosen, and false for any
        /// single key.
        /// </summary>
        private bool _IsEntireSelected = false;
        public bool IsEntireSelected
        {
            get { return _IsEntireSelected; }
            set
            {
                _IsEntireSelected = value;
                OnPropertyChanged("IsEntireSelected");
            }
        }

        /// <summary>
        /// Written only by RecUpDown_Execute, and only while MixEnterEntire is set.
        /// </summary>
        private bool _IsEntireTipShow = false;
        public bool IsEntireTipShow
        {
            get { return _IsEntireTipShow; }
            set
            {
                _IsEntireTipShow = value;
                OnPropertyChanged("IsEntireTipShow");
            }
        }

        #region Fn,Alt对调
        /// <summary>
        /// Fixed margins for the two swappable keys. With FnAltSwap false, FnMargin gives (528,182)
        /// and AltMargin gives (481,182); true exchanges them. These getters raise no change
        /// notification of their own.
        /// </summary>
        private Thickness FnThickness = new Thickness(481, 182, 0, 0);
        private Thickness AltThickness = new Thickness(528, 182, 0, 0);
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return FnThickness;
                }
                else
                {
                    return AltThickness;
                }
            }
        }
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return AltThickness;
                }
                else
                {
                    return FnThickness;
                }
            }
        }
        #endregion

        /// <summary>
        /// The parameter must be a Grid whose every child is a MixEnterButton, since the foreach
        /// casts each one. Each ColNum must be below 14 and each RowNum below 5. If two children
        /// share a position, the later one wins, and the last whole-board child becomes enb.
        /// </summary>
        public override void LoadedCmd_Execute(Object parameter)
        {
            //get mixEnterButons
            meb = new MixEnterButton[14, 5];
            foreach (MixEnterButton kl in (parameter as Grid).Children)
            {
                if (!kl.IsEntireButton)
                {
                    meb[kl.ColNum, kl.RowNum] = kl;
                }
                else
                {
                    enb = kl;
                }
            }
            // With no mixEnter data, the buttons keep their own defaults, but OPEN still runs and
            // enables the page.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                MixEnterButton_LoadParam();
            }
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Unload deselects, leaves the sub-page, hides the selector and drops progress marks.
        /// ProgFlagClear reads meb, so a load must have run first.
        /// </summary>
        public override void UnloadedCmd_Execute(Object parameter)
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

        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// The string is parsed case-insensitively, so "lock" maps to LOCK. An unknown name makes
        /// Enum.Parse throw, and a null parameter fails as well.
        /// </summary>
        public override void PageCmd_Execute(Object parameter)
        {
            MixEnterPageCmd cpc = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (cpc)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // LOCK and RESET finish by sending SELECTOR_RETURN back through PageCmd, which
                    // hides the selector and deselects the key.
                    VKLock(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    HideSelctor();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.RESET:
                    MixEnterReset(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SINGLE:
                    // SINGLE, AREA and PROG switch the sub-page and hide the selector, but leave
                    // the key selected so the sub-page can work on it.
                    CurPage = new Uri("UserControl/NavPage/ME_Custom.xaml", UriKind.Relative);
                    HideSelctor();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("UserControl/NavPage/ME_Area.xaml", UriKind.Relative);
                    HideSelctor();
                    break;
                case MixEnterPageCmd.LAZER:
                case MixEnterPageCmd.RIPPLE:
                    // The mode is saved first, then the button is reloaded from mixEnter. With no
                    // device connected, ME_Save stores nothing, so the reload puts the stored mode
                    // and colour back on the button. With 255, 255 it reloads the whole-board
                    // button.
                    if (cpc == MixEnterPageCmd.LAZER)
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
                    HideSelctor();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("UserControl/NavPage/NP_Keyboard.xaml", UriKind.Relative);
                    HideSelctor();
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    // Reuses the unload handler with a null parameter, which that handler never
                    // reads.
                    UnloadedCmd_Execute(null);
                    break;
                #region 读取混合灯bin、写入混合灯bin
                case MixEnterPageCmd.EXPORT:  // 导出混合灯的灯效
                    // The filter offers only files whose names start with MixEnter and end in
                    // .bin. Cancelling returns without touching mixEnter.
                    SaveFileDialog saveDlg = new SaveFileDialog();
                    saveDlg.Filter = "MixEnter Config File|MixEnter*.bin";
                    if (saveDlg.ShowDialog() == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, true, saveDlg.FileName);
                    }
                    else
                        return;
                    break;
                case MixEnterPageCmd.IMPORT: // 导入混合灯的灯效
                    // EnabledLevel is lowered before the dialog opens. Each exit that does not
                    // call ReFactory raises it by one again, but only while it is below zero; for
                    // example 0 becomes -1 and cancelling brings it back to 0.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    OpenFileDialog openDlg = new OpenFileDialog();
                    openDlg.Filter = "MixEnter Config File|MixEnter*.bin";
                    if (openDlg.ShowDialog() == true)
                    {
                        // When BinFileToMem returns false, the buttons are not reloaded and
                        // nothing is sent.
                        if (!NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.ME_M1, openDlg.FileName))
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                            return;

                        }
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, false, null);
                        // All 70 grid positions and then the whole-board button are reloaded, so
                        // the imported values show on every button.
                        for (int i = 0; i < 14; i++)
                        {
                            for (int j = 0; j < 5; j++)
                            {
                                ReloadKey(i, j);
                            }
                        }
                        ReloadKey(255, 255); // 重装键盘全部
                        // With a device connected, ReFactory writes a packet and EnabledLevel
                        // stays lowered here. Without one, only the level is restored.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            ReFactory();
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
                        return;
                    }
                    break;
                #endregion
                // SUB_CLOSE and any other parsed value fall through with no effect.
                case MixEnterPageCmd.SUB_CLOSE:     // 灯效页面空白处被点击时 
                default:
                    break;
            }

        }
        private RelayCommand _KeyCmd;
        public RelayCommand KeyCmd
        {
            get { return _KeyCmd; }
            set { _KeyCmd = value; }
        }

        /// <summary>
        /// This only reacts to buttons in the Common style.
        /// </summary>
        public void KeyCmd_Execute(Object parameter)
        {
            // The parameter must be a MixEnterButton: for any other type the as-cast yields null
            // and reading CurStyle throws. Buttons in other styles are ignored, so the current
            // selection stays.
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                if (curKey != null)
                {
                    // IsCustomRGB is captured before ClearBinding because removing a WPF binding
                    // makes the property drop its bound value. The captured value is then written
                    // back as a local value on the button being left.
                    bool curCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = curCustomRGB;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = CustomColor;
                }

                curKey = parameter as MixEnterButton;
                // For the whole-board button, both coordinates become 255. Later code tests that
                // pair to tell whole-board work from single-key work.
                if (curKey.IsEntireButton)
                {
                    curKeyRowNum = 255;
                    curKeyColNum = 255;
                    IsEntireSelected = true;
                }
                else
                {
                    curKeyRowNum = curKey.RowNum;
                    curKeyColNum = curKey.ColNum;
                    IsEntireSelected = false;
                }
                // The selector is shown but not moved, and clicking the same key again leaves it
                // visible.
                UpdateSelector();
            }
        }

        /// <summary>
        /// Tests before assigning because the SelectorVisible setter notifies on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        private void UpdateSelector()
        {
            if (SelectorVisible != Visibility.Visible)//弹出键设置界面
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// Same guard as UpdateSelector, for hiding.
        /// </summary>
        private void HideSelctor()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Clears IsKeyDown on every non-null grid button but leaves enb untouched. meb must
        /// already be built.
        /// </summary>
        public void KeyDownClear()   // Enter的
        {
            for (Int32 i = 0; i < 14; i++)
            {
                for (Int32 j = 0; j < 5; j++)
                {
                    if(meb[i, j] != null)
                    meb[i, j].IsKeyDown = false;
                }
            }
        }

        // 初始化验证
        private void MixEnterButton_LoadParam()
        {
            // Walks all 70 grid positions and then the whole-board pair. Its only caller is
            // LoadedCmd_Execute, and only when mixEnter is non-null.
            for (int col = 0; col < 14; col++)
            {
                for (int row = 0; row < 5; row++)
                {
                    ReloadKey(col, row); // 加载对应行列的数据
                }
            }
            ReloadKey(255, 255);
        }

        /// <summary>
        /// The pair (255, 255) selects enb; any other pair indexes meb and mixEnter.key directly,
        /// so it must lie within 14 by 5. A stored flag of 1 sets the button's flag and 0 clears
        /// it, while any other value leaves it as it was. Colour and mode are copied every time.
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
                    // The stored byte is cast straight to ME_MODE, so a value with no named member
                    // still becomes the button's mode.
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
                    meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r,
                        NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g,
                        NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }
            }
        }

        // 上锁
        private void VKLock(byte curCol, byte curRow)
        {
            // A conn_index of -1 means no device is connected. In that case, or with the whole
            // board (255, 255) selected, nothing changes, neither the stored lock nor the button.
            if (NavigationViewModel.Instance.conn_index != -1 && (curCol != 255 || curRow != 255))
            {
                // The level is lowered before the packet is written and is not raised again
                // anywhere in this method.
                MainWindowViewModel.Instance.EnabledLevel--;

                // Toggles between 1 and 0: a key stored as 1 becomes 0 and its IsLocked turns
                // false. Any other stored value is left unchanged and still sent in byte 7.
                if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked = 0;
                    meb[curCol, curRow].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked = 1;
                    meb[curCol, curRow].IsLocked = true;
                }

                // Packet layout: bytes 0 and 1 are the fixed header, byte 2 the command, 5 the
                // column, 6 the row and 7 the new lock value. This method does not write bytes 3
                // and 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                 sendBuf.data[
                 NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;  // set Device Attr
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)VK_STYLE_TYPE.VS_LOCK;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = curCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked;
                // Moves the ring index on and wraps it at 512, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;//发送端口
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        // 混合灯复位
        private void MixEnterReset(byte curCol, byte curRow)
        {
            // As in VKLock and ME_Save, with conn_index -1 nothing changes and nothing is queued.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            // Lowered once per reset and not raised here.
            MainWindowViewModel.Instance.EnabledLevel--;
            // A whole-board reset stores mode 1, custom colour off and r 255, g 0, b 255 in the
            // entire fields. It touches no lock, since the board has no lock entry.
            if (curCol == 255 && curRow == 255)
            {
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else
            {
                // A single-key reset also unlocks the key and replaces its custom data with a
                // fresh ME_Custom whose rollDelay is 200.
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r = 255;
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g = 0;
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b = 255;
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].custom.rollDelay = 200;
            }

            // Runs after the new mode is stored, so the step total reflects the reset. The total
            // is split little-endian: 300 gives byte 3 = 44 and byte 4 = 1.
            UInt16 allStep = GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                 sendBuf.data[
                 NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;  // set Device Attr
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)VK_STYLE_TYPE.VS_RESET;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = curCol;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curRow;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;//发送端口
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // Reloads the same pair, so a whole-board reset refreshes enb and a key reset
            // refreshes that button.
            ReloadKey( curCol, curRow);// 将复位的键显示出来
        }

        // 把当前所有自定义动作键的步数相加，求下位机整个混合灯自定义动作键的动态内存分区需求
        public UInt16 GetAllStep()
        {
            // Adds the step count of every key whose mode is CUSTOM; for example, two such keys
            // with 10 and 25 steps give 35. In the default unchecked context the UInt16 sum wraps
            // past 65535, so 65535 + 2 gives 1.
            UInt16 allStep = 0;
            for (int row=0;row< 5;row++)
            {
                for (int col=0;col< 14;col++)
                {
                    if(NavigationViewModel.Instance.mixEnter.key[col,row].mode== (Byte)ME_MODE.CUSTOM)
                    {
                        allStep += NavigationViewModel.Instance.mixEnter.key[col, row].custom.step;
                    }
                }
            }
            // Caches the total in mixEnter.allStep as well as returning it, so every call
            // refreshes the stored figure.
            NavigationViewModel.Instance.mixEnter.allStep = allStep;
            
            return allStep;
        }

        // 清除进度条所有的键 --> 在切换键盘灯页面时清除
        public void ProgFlagClear()
        {
            // Hides the step marker on every non-null grid button. meb must already be built.
            for (int i = 0; i < 14; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (meb[i, j] != null)
                    meb[i, j].ProgFlagVisible = false;
                }
            }
        }

        // 进度条 按键步骤 初始化界面时显示
        public void ProgFlagInit(ME_Custom mecKey)
        {
            // Marks the button of each of the first step entries in mecKey's col and row arrays,
            // and a key listed twice is simply marked twice. Marks from earlier calls stay, so
            // ProgFlagClear must run first to show only this key's steps. Each coordinate must lie
            // within 14 by 5.
            for (int step=0; step<mecKey.step;step++)
            {
                byte curCol = mecKey.col[step];
                byte curRow = mecKey.row[step];
                if (meb[curCol, curRow] != null)
                    meb[curCol, curRow].ProgFlagVisible = true;
            }
        }

        // 程序编辑器send
        public void SendMEData(ME_MODE mode, byte phy_row, byte phy_col, PROG_CMD prog_cmd, byte is_custom_rgb, byte r, byte g, byte b)
        {
            // Indexes fastConnList with conn_index directly, so a connection must exist; ME_Save
            // checks this before calling. GetAllStep also refreshes mixEnter.allStep.
            UInt16 allStep = MixEnterViewModel.Instance.GetAllStep(); 
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;  // set Device Attr
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            // The row is taken before the column in the parameter list, but the packet carries the
            // column in byte 5 and the row in byte 6. ME_Save passes row then column to match.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // For the whole-board pair there is no key entry to read a lock from, so byte 7 is
            // left unwritten.
            if (phy_col != 255 || phy_row != 255)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                     data[
                     NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            }
            // Bytes 8 to 12 carry the mode, the custom-colour flag and the R, G and B values, in
            // that order.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                 data[
                 NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                 data[
                 NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = is_custom_rgb;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                 data[
                 NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                 data[
                 NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                 data[
                 NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = b;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;//发送端口
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// The MixEnterEntire flag, not the selected coordinates, decides whether the entire fields
        /// or one key entry are written. curKey must be non-null because IsCustomRGB and
        /// CustomColor read it; a brush colour (10,20,30) stores r 10, g 20, b 30.
        /// </summary>
        public void ME_Save(ME_MODE mode)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                if (NavigationViewModel.Instance.MixEnterEntire)
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = Instance.CustomColor.Color.B;
                }
                else
                {
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = Instance.CustomColor.Color.B;
                }
                //发
                SendMEData(mode, Instance.curKeyRowNum, Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET, IsCustomRGB, Instance.CustomColor.Color.R, Instance.CustomColor.Color.G, Instance.CustomColor.Color.B);
            }
        }

        // 混合灯恢复出厂设置
        void ReFactory()
        {
            // Reached only after a successful import with a device connected. Only header bytes 0
            // and 1 and command byte 2 are written before the index moves on and wraps at 512.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8; // set Device  Attr
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)VK_STYLE_TYPE.VS_FACTORY;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;//发送端口  
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
