/*
 * Drives a keyboard-lighting page. It keeps a 15 by 5 grid of key buttons plus one "entire"
 * button, reads them from the page's grid when it loads, and paints them from
 * NavigationViewModel.Instance.mixEnter. Page commands and key clicks edit that shared store for
 * one key or for the whole board, then queue a frame in the connected device's sendBuf ring. Col
 * 0xff with row 0xff is the "entire" target throughout. LoadedCmd_Execute must run before anything
 * that touches meb. Some methods use this and others use Instance, so they act on the same object
 * only when this is the singleton.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MixEnterViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it is created on first read and can be replaced through the
        /// setter.
        /// </summary>
        private static MixEnterViewModel instance;
        public static MixEnterViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MixEnterViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        /// <summary>
        /// Bound command that runs RecUpDown_Execute, which only changes the entire-mode tip.
        /// </summary>
        public RelayCommand RecUpDown { get; set; }
        private RelayCommand keyCmd;

        private RelayCommand keyUpDown;

        /// <summary>
        /// Starts hidden, so the selector only appears once a key has been clicked.
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;

        private Thickness selectorLocation;

        /// <summary>
        /// Two fixed positions, handed out by FnMargin and AltMargin in either order depending on
        /// FnAltSwap.
        /// </summary>
        private Thickness fnMargin1 = new Thickness(481, 182, 0, 0);

        private Thickness altMargin1 = new Thickness(528, 182, 0, 0);

        private bool isEntireSelected;

        private bool isEntireTipShow;

        /// <summary>
        /// Key buttons indexed [ColNum, RowNum], 15 columns by 5 rows. Cells with no button stay
        /// null, and every loop over the grid skips them.
        /// </summary>
        public UserControl.MixEnterButton[,] meb;

        /// <summary>
        /// The single button flagged IsEntireButton, kept apart from the grid and painted from the
        /// entire* fields of mixEnter.
        /// </summary>
        public UserControl.MixEnterButton enb;

        /// <summary>
        /// The button last clicked in Common style. IsCustomRGB and CustomColor read and write
        /// through it.
        /// </summary>
        public UserControl.MixEnterButton curKey;

        /// <summary>
        /// Coordinates of curKey, or 0xff for both when the entire button is selected. Lock, reset
        /// and save use these to pick their target.
        /// </summary>
        public byte curKeyRowNum;
        public byte curKeyColNum;

        /// <summary>
        /// All three commands are created here, and KeyCmd and KeyUpDown are exposed through plain
        /// properties with no change notification.
        /// </summary>
        public MixEnterViewModel()
        {
            this.KeyCmd = new RelayCommand(this.KeyCmd_Execute);
            this.RecUpDown = new RelayCommand(this.RecUpDown_Execute);
            this.KeyUpDown = new RelayCommand(this.KeyUpDown_Execute);

        }
        /// <summary>
        /// Only reacts while NavigationViewModel's MixEnterEntire is set. The parameter "Entire"
        /// shows the tip, and any other value hides it.
        /// </summary>
        public void RecUpDown_Execute(object parameter)
        {
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                if ((parameter.ToString() == "Entire"))
                {
                    this.IsEntireTipShow = true;
                }
                else
                {
                    this.IsEntireTipShow = false;
                }
            }
        }

        public RelayCommand KeyUpDown
        {
            get { return keyUpDown; }
            set { keyUpDown = value; }
        }

        /// <summary>
        /// The parameter is a comma-separated string. When a hook is recording, parts 0, 1 and 2
        /// are parsed as state, row and col bytes, so a non-numeric part or a value above 255 makes
        /// Convert.ToByte throw.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook vm = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                vm = ME_CustomViewModel.Instance.hook;
            }
            // The split happens before the hook check because the tip branch below also reads
            // data[0].
            string[] data = parameter.ToString().Split(',');
            if (vm != null)
            {
                byte state = Convert.ToByte(data[0]);
                byte row = Convert.ToByte(data[1]);
                byte col = Convert.ToByte(data[2]);
                // writeAddr marks the slot to fill next. The step is written in full first, then
                // the index advances, so a reader never sees a half-filled slot at writeAddr.
                vm.clickKeyboardFIFO.data[vm.clickKeyboardFIFO.writeAddr].type = 0;
                vm.clickKeyboardFIFO.data[vm.clickKeyboardFIFO.writeAddr].delay = (ushort)vm.progTim.GetDelay();
                vm.clickKeyboardFIFO.data[vm.clickKeyboardFIFO.writeAddr].state = state;
                vm.clickKeyboardFIFO.data[vm.clickKeyboardFIFO.writeAddr].row = row;
                vm.clickKeyboardFIFO.data[vm.clickKeyboardFIFO.writeAddr].col = col;
                // Ring index: with MAX_PROG_STEP of 100, writeAddr 99 becomes 100 and then wraps
                // to 0, overwriting the oldest step.
                vm.clickKeyboardFIFO.writeAddr++;
                vm.clickKeyboardFIFO.writeAddr %= vm.MAX_PROG_STEP;
                // A recorded key press never reaches the tip logic below.
                return;
            }
            // Uri equality compares the relative strings, so this only matches while the PROG page
            // set by PageCmd is shown.
            if (CurPage == new Uri("/Subwindow/ME_Custom/ME_Custom.xaml", UriKind.Relative))
            {
                if ((data[0] == "Entire"))
                {
                    ME_CustomViewModel.Instance.IsTipShow = true;
                }
                else
                {
                    ME_CustomViewModel.Instance.IsTipShow = false;
                }
            }
        }

        /// <summary>
        /// Stored in the shared devCfg rather than here. newTaskID is bumped only when the value
        /// actually changes, so writing the same speed again does nothing.
        /// </summary>
        public ushort MixEnterArgbSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.meArgbSpeed; }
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
        /// Same pattern as MixEnterArgbSpeed, but for devCfg.meSpreadSpeed.
        /// </summary>
        public ushort MixEnterSpreadSpeed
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
            get { return selectorLocation; }
            set
            {
                selectorLocation = value;
                RaisePropertyChanged("SelectorLocation");
            }
        }

        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set
            {
                selectorVisible = value;
                RaisePropertyChanged("SelectorVisible");
            }
        }

        /// <summary>
        /// Exposes the current key's bool as 0 or 1 so it can be copied straight into the byte
        /// fields of mixEnter. It needs curKey to be set, or the access throws.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return Convert.ToByte(MixEnterViewModel.Instance.curKey.IsCustomRGB); }
            set { MixEnterViewModel.Instance.curKey.IsCustomRGB = Convert.ToBoolean(value); }
        }

        /// <summary>
        /// Forwards to curKey's brush. ME_Save reads its Color channels for the stored and sent
        /// RGB.
        /// </summary>
        public SolidColorBrush CustomColor
        {
            get { return MixEnterViewModel.Instance.curKey.CustomColor; }
            set { MixEnterViewModel.Instance.curKey.CustomColor = value; }
        }

        public bool IsEntireSelected
        {
            get { return isEntireSelected; }
            set
            {
                isEntireSelected = value;
                RaisePropertyChanged("IsEntireSelected");
            }
        }

        public bool IsEntireTipShow
        {
            get { return isEntireTipShow; }
            set
            {
                isEntireTipShow = value;
                RaisePropertyChanged("IsEntireTipShow");
            }
        }

        /// <summary>
        /// With FnAltSwap set, Fn gets fnMargin1 and Alt gets altMargin1. Otherwise the two
        /// positions are swapped, and AltMargin below mirrors this.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return fnMargin1;
                }
                else
                {
                    return altMargin1;
                }
            }
        }

        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return altMargin1;
                }
                else
                {
                    return fnMargin1;
                }
            }
        }

        /// <summary>
        /// The parameter must be the Grid holding the key buttons, and every child is assumed to be
        /// a MixEnterButton. Any other child makes the cast yield null and the property read throw.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // A fresh array on every load, so buttons from an earlier load are dropped.
            this.meb = new UserControl.MixEnterButton[15, 5];
            foreach (var child in (parameter as System.Windows.Controls.Grid).Children)
            {
                if ((child as UserControl.MixEnterButton).IsEntireButton == false)
                {
                    // A child whose ColNum or RowNum falls outside 15 by 5 throws. A later child
                    // at the same position replaces an earlier one.
                    this.meb[(child as UserControl.MixEnterButton).ColNum, (child as UserControl.MixEnterButton).RowNum] = (child as UserControl.MixEnterButton);
                }
                else
                {
                    this.enb = (child as UserControl.MixEnterButton);
                }
            }

            // Painting from the store is skipped until mixEnter exists, and the buttons keep their
            // control defaults.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                ReloadAllKey();
            }
            // Every load ends on the PROG page, which sets CurPage to ME_Custom and hides the
            // selector.
            PageCmd.Execute("PROG");
        }

        /// <summary>
        /// Undoes the page state: deselects curKey, clears the sub-page, hides the selector and
        /// hides all program flags. SUB_CLOSE_OVER calls it with a null parameter, which it never
        /// reads.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (this.curKey != null)
            {
                this.curKey.IsSelected = false;
            }
            if (CurPage != null)
            {
                CurPage = null;
            }
            if ((byte)SelectorVisible == (byte)Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
            ProgFlagClear();
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string is parsed case-insensitively into MixEnterPageCmd, so "lock" works, but a
            // name that is not in the enum throws.
            switch ((MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, ignoreCase: true))
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // Toggles the stored lock for curKey, then reuses the SELECTOR_RETURN case
                    // through the command instead of repeating its code.
                    Lock_Save(this.curKeyColNum, this.curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    HideSelector();
                    if (curKey != null)
                    {
                        this.curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.RESET:
                    // Resets curKey, or the entire settings when the coordinates are 0xff, then
                    // closes the selector the same way as LOCK.
                    keyReset(this.curKeyColNum, this.curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SINGLE:
                    CurPage = new Uri("Subwindow/ME_Custom/ME_Single.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("Subwindow/ME_Custom/ME_Area.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixEnterPageCmd.LAZER:
                    // Saves and sends the chosen mode, then repaints the key from the store so the
                    // button shows what was written. With curKey on the entire button, the 0xff
                    // coordinates send ReloadKey to the entire branch.
                    ME_Save(ME_MODE.LAZER);
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    HideSelector();
                    break;
                case MixEnterPageCmd.RIPPLE:
                    ME_Save(ME_MODE.RIPPLE);
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    HideSelector();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("/Subwindow/ME_Custom/ME_Custom.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                case MixEnterPageCmd.EXPORT:

                    // Writes ME_M1 to the file the user picks. Nothing is written if the dialog is
                    // cancelled.
                    Microsoft.Win32.SaveFileDialog st = new Microsoft.Win32.SaveFileDialog();
                    st.Filter = "mixEnter col files(*.mecol)|*.mecol";

                    Nullable<bool> result_st = st.ShowDialog();
                    if (result_st == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, true, st.FileName);
                    }
                    break;
                case MixEnterPageCmd.IMPORT:
                    // The import lowers EnabledLevel first. On cancel, a failed load or a load with
                    // no device it is raised back, but only while it is below zero.
                    MainWindowViewModel.Instance.EnabledLevel--;

                    Microsoft.Win32.OpenFileDialog ot = new Microsoft.Win32.OpenFileDialog();
                    ot.Filter = "mixEnter col files(*.mecol)|*.mecol";

                    Nullable<bool> result_ot = ot.ShowDialog();
                    if (result_ot == true)
                    {
                        if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.ME_M1, ot.FileName))
                        {
                            // After a successful load the grid is repainted from the store. The
                            // device is only sent the init frame while conn_index shows a
                            // connection.
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, false, null);
                            ReloadAllKey();
                            if (NavigationViewModel.Instance.conn_index != -1)
                            {
                                ME_Init();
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
                    break;
            }
        }

        public RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set { keyCmd = value; }
        }

        /// <summary>
        /// Only Common-style buttons change the selection. Other styles are ignored, and the
        /// selector stays as it was.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if ((parameter as UserControl.MixEnterButton).CurStyle == UserControl.MixEnterButtonStyle.Common)
            {
                if (curKey != null)
                {
                    // The value is read through the view model before ClearBinding, because
                    // clearing a binding drops the value it supplied. Writing it back as a local
                    // value lets the old key keep its colour after curKey moves on.
                    bool curCustomRGB = Convert.ToBoolean(this.IsCustomRGB);
                    System.Windows.Data.BindingOperations.ClearBinding(curKey, UserControl.MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = curCustomRGB;
                    System.Windows.Data.BindingOperations.ClearBinding(curKey, UserControl.MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = this.CustomColor;
                }
                curKey = parameter as UserControl.MixEnterButton;
                if (curKey.IsEntireButton)
                {
                    // 0xff in both coordinates is the entire target that ReloadKey, keyReset and
                    // SendMEData check for.
                    curKeyRowNum = 0xff; curKeyColNum = 0xff;
                    IsEntireSelected = true;
                }
                else
                {
                    curKeyRowNum = curKey.RowNum; curKeyColNum = curKey.ColNum;
                    IsEntireSelected = false;
                }
                ShowSelector();
            }
        }

        /// <summary>
        /// The visibility is only set when it differs, so no redundant PropertyChanged is raised.
        /// HideSelector below works the same way.
        /// </summary>
        private void ShowSelector()
        {
            if ((byte)SelectorVisible != (byte)Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        private void HideSelector()
        {
            if ((byte)SelectorVisible == (byte)Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Releases the pressed look on every grid button. The entire button is not touched.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 5; j++)
                {

                    if (this.meb[i, j] != null)
                    {
                        this.meb[i, j].IsKeyDown = false;
                    }
                }
            }
        }

        /// <summary>
        /// Repaints all 75 grid cells, then the entire button through the 0xff sentinel.
        /// </summary>
        private void ReloadAllKey()
        {
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    ReloadKey(i,j);
                }
            }
            ReloadKey(0xff,0xff);
        }

        /// <summary>
        /// Copies one stored key, or the entire settings, onto its button. A locked or isCustomRGB
        /// value other than 0 or 1 leaves that button property unchanged, while colour and mode are
        /// always overwritten.
        /// </summary>
        public void ReloadKey(int curCol,int curRow)
        {
            if (curCol == 0xff && curRow == 0xff)
            {
                if ((enb != null) && (NavigationViewModel.Instance.mixEnter != null))
                {
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        enb.IsCustomRGB = false;
                    }
                    enb.CustomColor = new SolidColorBrush(
                        Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR,
                                      NavigationViewModel.Instance.mixEnter.entireG,
                                      NavigationViewModel.Instance.mixEnter.entireB));
                    // The stored mode byte is cast straight to the control's enum, with no range
                    // check.
                    enb.Mode = (UserControl.MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
            }
            else
            {
                // Needs meb to exist. A cell with no button, or a store that is not loaded yet, is
                // skipped without error.
                if ((meb[curCol, curRow] != null) && (NavigationViewModel.Instance.mixEnter != null))
                {
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                    {
                        this.meb[curCol, curRow].IsLocked = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                    {
                        this.meb[curCol, curRow].IsLocked = false;
                    }
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 1)
                    {
                        this.meb[curCol, curRow].IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0)
                    {
                        this.meb[curCol, curRow].IsCustomRGB = false;
                    }
                    this.meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r,
                        NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g,
                        NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    this.meb[curCol, curRow].Mode = (UserControl.MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol,curRow].mode;
                }
            }
        }

        /// <summary>
        /// Does nothing without a connection. Otherwise it flips the stored lock between 0 and 1,
        /// mirrors it on the button, and queues one frame.
        /// </summary>
        void Lock_Save(byte col,byte row)
        {
            if ((NavigationViewModel.Instance.conn_index != -1))
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                if (NavigationViewModel.Instance.mixEnter.key[col, row].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[col, row].locked = 0;
                    this.meb[col, row].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[col, row].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[col, row].locked = 1;
                    this.meb[col, row].IsLocked = true;
                }
                // Frame bytes: 0 and 1 hold 8 and 9, as in every frame here, 2 holds 1, 5 and 6
                // hold col and row, and 7 holds the new lock value. All are written into the row
                // at writeAddr.
                NavigationViewModel.Instance.
                   fastConnList[NavigationViewModel.Instance.conn_index].
                       hidDev.sendBuf.data[NavigationViewModel.Instance.
                       fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                       0] = 8;
                NavigationViewModel.Instance.
                     fastConnList[NavigationViewModel.Instance.conn_index].
                         hidDev.sendBuf.data[NavigationViewModel.Instance.
                         fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                         1] = 9;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        2] = 1;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        5] = col;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        6] = row;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        7] = NavigationViewModel.Instance.mixEnter.key[col, row].locked;
                // Advances the 512-row send ring: writeAddr 511 becomes 512 and then wraps to 0.
                NavigationViewModel.Instance.
                   fastConnList[NavigationViewModel.Instance.conn_index].
                   hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.
                   fastConnList[NavigationViewModel.Instance.conn_index].
                   hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Does nothing without a connection. Otherwise it restores the entire settings or one key
        /// to mode 1 with colour (255, 0, 255). A single key is also unlocked and given a fresh
        /// ME_Custom with rollDelay 200.
        /// </summary>
        void keyReset(byte col, byte row)
        {
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel--;
            if ((col == 0xff) && (row == 0xff))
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
                NavigationViewModel.Instance.mixEnter.key[col, row].custom.rollDelay = 200;
            }
            // Recomputed after the reset. The reset key now has mode 1, so its steps drop out of
            // the total.
            ushort allStep = GetAllStep();

            // allStep is split little-endian: 300 goes out as 44 in byte 3 and 1 in byte 4.
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    3] = (byte)allStep;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    4] = (byte)(allStep >> 8);

            NavigationViewModel.Instance.
                   fastConnList[NavigationViewModel.Instance.conn_index].
                       hidDev.sendBuf.data[NavigationViewModel.Instance.
                       fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                       0] = 8;
            NavigationViewModel.Instance.
                 fastConnList[NavigationViewModel.Instance.conn_index].
                     hidDev.sendBuf.data[NavigationViewModel.Instance.
                     fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                     1] = 9;
            // Sub-command 2 in byte 2. Bytes 7 and above are left as they already were in that
            // ring row.
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    2] = 2;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    5] = col;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    6] = row;
            NavigationViewModel.Instance.
               fastConnList[NavigationViewModel.Instance.conn_index].
               hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.
               fastConnList[NavigationViewModel.Instance.conn_index].
               hidDev.sendBuf.writeAddr %= 512;

            // Repaints the button, or the entire button for 0xff, from the values just reset.
            ReloadKey(col, row);
        }

        /// <summary>
        /// Adds custom.step for every key whose mode is 5, caches the total in mixEnter.allStep,
        /// and returns it. The ushort total wraps silently above 65535, since the code runs in the
        /// default unchecked context.
        /// </summary>
        public ushort GetAllStep()
        {
            ushort allStep = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[j, i].mode == 5)
                    {
                        allStep += NavigationViewModel.Instance.mixEnter.key[j, i].custom.step;
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = allStep;
            return allStep;
        }

        /// <summary>
        /// Hides the program flag on every grid button. It needs meb, so it must not run before the
        /// first load.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Marks each key used by the first step entries of mecKey. A key listed in several steps
        /// is simply marked again, and a col or row outside the grid throws.
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            for (int i = 0; i < mecKey.step; i++)
            {
                var col = mecKey.col[i];
                var row = mecKey.row[i];
                if (meb[col, row] != null)
                {
                    meb[col, row].ProgFlagVisible = true;
                }
            }
        }

        /// <summary>
        /// Queues one settings frame. It reads conn_index without checking it, so callers must make
        /// sure a device is connected. Note that row comes before col in the parameters, but col is
        /// written first in the frame.
        /// </summary>
        public void SendMEData(ME_MODE mode, byte phy_row, byte phy_col, PROG_CMD prog_cmd,byte is_custom_rgb,byte r,byte g,byte b)
        {
            // Recomputed for every frame, so bytes 3 and 4 always carry the current program step
            // total.
            ushort allStep = Instance.GetAllStep();

            NavigationViewModel.Instance.
               fastConnList[NavigationViewModel.Instance.conn_index].
                   hidDev.sendBuf.data[NavigationViewModel.Instance.
                   fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                   0] = 8;
            NavigationViewModel.Instance.
                 fastConnList[NavigationViewModel.Instance.conn_index].
                     hidDev.sendBuf.data[NavigationViewModel.Instance.
                     fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                     1] = 9;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    2] = (byte)prog_cmd;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    3] = (byte)allStep;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    4] = (byte)(allStep >> 8);
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    5] = phy_col;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    6] = phy_row;
            // The lock byte is only filled for a real key. The entire target has no key entry to
            // read, so byte 7 keeps whatever that ring row already held.
            if ((phy_col != 0xff) || (phy_row != 0xff))
            {
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            }
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    8] = (byte)mode;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    9] = is_custom_rgb;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    10] = r;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    11] = g;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    12] = b;
            NavigationViewModel.Instance.
               fastConnList[NavigationViewModel.Instance.conn_index].
               hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.
               fastConnList[NavigationViewModel.Instance.conn_index].
               hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Does nothing without a connection. Where the data is stored depends on
        /// NavigationViewModel's MixEnterEntire, not on IsEntireSelected. In both cases it sends
        /// curKey's coordinates and colour with PROG_SINGE_SET.
        /// </summary>
        public void ME_Save(ME_MODE mode)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                if (NavigationViewModel.Instance.MixEnterEntire)
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = this.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = this.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = this.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = this.CustomColor.Color.B;
                }
                else
                {
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = this.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = this.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = this.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = this.CustomColor.Color.B;
                }
                SendMEData(mode, Instance.curKeyRowNum, Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET, this.IsCustomRGB, CustomColor.Color.R, CustomColor.Color.G, CustomColor.Color.B);
            }
        }

        /// <summary>
        /// Queues a frame whose only written bytes are 8, 9 and sub-command 5. The rest of the ring
        /// row is left as it was, and callers check conn_index first.
        /// </summary>
        void ME_Init()
        {
            NavigationViewModel.Instance.
               fastConnList[NavigationViewModel.Instance.conn_index].
                   hidDev.sendBuf.data[NavigationViewModel.Instance.
                   fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                   0] = 8;
            NavigationViewModel.Instance.
                 fastConnList[NavigationViewModel.Instance.conn_index].
                     hidDev.sendBuf.data[NavigationViewModel.Instance.
                     fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                     1] = 9;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    2] = 5;
            NavigationViewModel.Instance.
               fastConnList[NavigationViewModel.Instance.conn_index].
               hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.
               fastConnList[NavigationViewModel.Instance.conn_index].
               hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
