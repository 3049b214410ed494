/*
 * Backs the mix-enter page of the keyboard editor. It maps the page's buttons into a 14-column by
 * 5-row array, tracks which key is selected, and copies per-key and whole-keyboard settings
 * between those buttons and the device model held by NavigationViewModel. Selecting a keycap shows
 * a selector, and its page commands either open a sub page or lock, reset or save the key
 * directly. Lock, reset and save each edit the model, lower MainWindowViewModel.EnabledLevel and
 * queue one record into the connected device's 512-slot send ring. Throughout, column 255 with row
 * 255 stands for the whole-keyboard button.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard.Pro64;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex
{
    namespace Keyboard
    {
        namespace Pro64
        {
            public class MixEnterViewModel : ViewModelBase
            {
                /// <summary>
                /// Created on the first read of Instance. Assigning Instance replaces it for every
                /// caller, including ME_SingleViewModel, which reaches this class only through the
                /// property.
                /// </summary>
                private static MixEnterViewModel mInstance;
                public static MixEnterViewModel Instance
                {
                    get
                    {
                        if (mInstance == null)
                        {
                            mInstance = new MixEnterViewModel();
                        }
                        return mInstance;
                    }
                    set
                    {
                        mInstance = value;
                    }
                }

                #region Page动画
                private RelayCommand mRecUpDown;
                private RelayCommand mKeyUpDown;
                private RelayCommand mKeyCmd;
                private Thickness mStLocation;
                private bool mIsEntireSelected;
                private bool mIsEntireTipShow;
                /// <summary>
                /// The selector starts hidden and becomes visible only through Open_Selector when a
                /// keycap is picked.
                /// </summary>
                private Visibility mStVisible = Visibility.Hidden;

                /// <summary>
                /// Two fixed positions that FnMargin and AltMargin hand out either as they are or
                /// swapped, depending on the last character of RomVer.
                /// </summary>
                private Thickness mFnMargin = new Thickness(481, 182, 0, 0);
                private Thickness mAltMargin = new Thickness(528, 182, 0, 0);

                /// <summary>
                /// Grid buttons indexed [column, row], 14 by 5, filled in LoadedCmd_Execute.
                /// Positions without a button stay null, so every loop over the array checks for
                /// null.
                /// </summary>
                public MixEnterButton[,] meb;
                /// <summary>
                /// The whole-keyboard button, kept apart from meb because it has no grid position.
                /// </summary>
                public MixEnterButton enb;
                /// <summary>
                /// The selected button and its coordinates. When the whole-keyboard button is
                /// selected, both coordinates are 255, which is the value ReloadKey, Reset_Action
                /// and ME_Save test for.
                /// </summary>
                public MixEnterButton curKey;
                public byte curKeyRowNum, curKeyColNum;
                #endregion
                public MixEnterViewModel()
                {
                    // Each command forwards to the matching _Execute method on this instance.
                    KeyCmd = new RelayCommand(KeyCmd_Execute);
                    RecUpDown = new RelayCommand(RecUpDown_Execute);
                    KeyUpDown = new RelayCommand(KeyUpDown_Execute);
                }

                #region Command对象
                public RelayCommand RecUpDown
                {
                    get
                    {
                        return mRecUpDown;
                    }
                    set
                    {
                        mRecUpDown = value;
                    }
                }
                public void RecUpDown_Execute(object parameter)
                {
                    // Acts only while whole-keyboard mode is on. The parameter "1" shows the
                    // whole-keyboard tip and any other value hides it, so one command handles both
                    // directions.
                    if (NavigationViewModel.Instance.MixEnterEntire)
                    {
                        if (parameter.ToString() == "1")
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
                    get
                    {
                        return mKeyUpDown;
                    }
                    set
                    {
                        mKeyUpDown = value;
                    }
                }
                public void KeyUpDown_Execute(object parameter)
                {
                    // When ME_CustomViewModel holds a hook, the key event is recorded into it;
                    // otherwise the event only toggles the custom page tip.
                    Hook hook = null;
                    if (ME_CustomViewModel.Instance.hook != null)
                    {
                        hook = ME_CustomViewModel.Instance.hook;
                    }
                    // The parameter is a comma-separated "state,row,col" string; for example
                    // "1,2,3" gives state 1, row 2 and column 3. In the recording branch all three
                    // parts must be present and each must parse as a byte, or the index or Convert
                    // throws.
                    string[] p_arr = parameter.ToString().Split(',');
                    if (hook != null)
                    {
                        Byte state = Convert.ToByte(p_arr[0]);
                        Byte row = Convert.ToByte(p_arr[1]);
                        Byte col = Convert.ToByte(p_arr[2]);

                        // Fills the slot at writeAddr in the hook's circular buffer with type 0,
                        // the delay read from progTim, and the state, row and column. It then
                        // advances writeAddr modulo MAX_PROG_STEP, so writing continues at slot 0
                        // after slot MAX_PROG_STEP - 1.
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (UInt16)hook.progTim.GetDelay();
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                        hook.clickKeyboardFIFO.writeAddr++;
                        hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                    }
                    else
                    {
                        // The tip is toggled only while the custom page is the current sub page. A
                        // first part of "1" shows the tip and anything else hides it.
                        if (CurPage == new Uri("KBPro/Page/ME_Custom.xaml", UriKind.Relative))
                        {
                            if(p_arr[0] == "1")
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

                #endregion


                /// <summary>
                /// Reads and writes the device configuration directly. A changed value increments
                /// newTaskID, and setting the same value does nothing. This property raises no
                /// change notification.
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
                            NavigationViewModel.Instance.newTaskID += 1;
                        }
                    }
                }

                /// <summary>
                /// Follows the same pattern as MixEnterArgbSpeed, for the spread speed stored in
                /// devCfg.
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
                            NavigationViewModel.Instance.newTaskID += 1;
                        }
                    }
                }

                public Thickness SelectorLocation
                {
                    get
                    {
                        return mStLocation;
                    }
                    set
                    {
                        mStLocation = value;
                        OnPropertyChanged("SelectorLocation");
                    }
                }
                public Visibility SelectorVisible
                {
                    get
                    {
                        return mStVisible;
                    }
                    set
                    {
                        mStVisible = value;
                        OnPropertyChanged("SelectorVisible");
                    }
                }

                /// <summary>
                /// Exposes the selected button's custom-color flag as 0 or 1 for the device record,
                /// and any nonzero byte written here sets the flag true. curKey must be set,
                /// because both accessors go through it.
                /// </summary>
                public Byte IsCustomRGB
                {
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
                /// Passes straight through to the selected button's brush. ME_Save reads the R, G
                /// and B it stores and sends from here.
                /// </summary>
                public System.Windows.Media.SolidColorBrush CustomColor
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

                public bool IsEntireSelected
                {
                    get
                    {
                        return mIsEntireSelected;
                    }
                    set
                    {
                        mIsEntireSelected = value;
                        OnPropertyChanged("IsEntireSelected");
                    }
                }

                public bool IsEntireTipShow
                {
                    get
                    {
                        return mIsEntireTipShow;
                    }
                    set
                    {
                        mIsEntireTipShow = value;
                        OnPropertyChanged("IsEntireTipShow");
                    }
                }


                /// <summary>
                /// Picks a margin from the last character of RomVer. If that character is "1", Fn
                /// gets (481, 182) and Alt gets (528, 182); otherwise the two swap. RomVer must be
                /// non-empty for Substring to succeed.
                /// </summary>
                public Thickness FnMargin
                {
                    get
                    {
                        if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                        {
                            return mFnMargin;
                        }
                        else
                        {
                            return mAltMargin;
                        }
                    }
                }
                /// <summary>
                /// Always returns the margin FnMargin does not return, so the two buttons never
                /// share a position.
                /// </summary>
                public Thickness AltMargin
                {
                    get
                    {
                        if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                        {
                            return mAltMargin;
                        }
                        else
                        {
                            return mFnMargin;
                        }
                    }
                }

                //初始化
                public override void LoadedCmd_Execute(object parameter)
                {
                    //初始化矩阵阵列
                    meb = new MixEnterButton[14, 5];

                    // The foreach casts every child of the Grid to MixEnterButton, and each ColNum
                    // and RowNum must lie within 14 by 5. If several children are whole-keyboard
                    // buttons, the last one wins.
                    foreach (MixEnterButton value in (parameter as Grid).Children)
                    {
                        if (value.IsEntireButton == false)
                        {
                            meb[value.ColNum, value.RowNum] = value;
                        }
                        else
                        {
                            enb = value;
                        }
                    }

                    // Buttons are filled from the model only once device data exists. The "open"
                    // command then enables the page in either case.
                    if (NavigationViewModel.Instance.mixEnter != null)
                    {
                        ReloadAllKeys();

                    }
                    PageCmd.Execute("open");
                }

                //退出收尾
                public override void UnloadedCmd_Execute(object parameter)
                {
                    // Tears down view state only, and writes nothing to the model or the device.
                    // ProgFlagClear relies on meb having been built by LoadedCmd_Execute.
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

                /// <summary>
                /// Page commands are always available, whatever the connection or selection.
                /// </summary>
                public override bool PageCmd_CanExecute(object parameter) => true;
                //界面内子菜单的动画控制
                public override void PageCmd_Execute(object parameter)
                {
                    // The parse ignores case, so the lowercase "open" and the uppercase names this
                    // class sends to itself both match. An unknown name throws.
                    MixEnterPageCmd pageCmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
                    switch (pageCmd)
                    {
                        case MixEnterPageCmd.OPEN:
                            IsEnabled = true;
                            break;
                        case MixEnterPageCmd.LOCK:
                            // Lock and reset act on the stored coordinates. They then run
                            // SELECTOR_RETURN through the command, so the selector closes and the
                            // key is deselected the same way as on a plain return.
                            Lock_Action(curKeyColNum, curKeyRowNum);
                            PageCmd.Execute("SELECTOR_RETURN");
                            break;
                        case MixEnterPageCmd.SELECTOR_RETURN:
                            Close_Selector();
                            if (curKey != null)
                            {
                                curKey.IsSelected = false;
                            }
                            break;
                        case MixEnterPageCmd.RESET:
                            Reset_Action(curKeyColNum, curKeyRowNum);
                            PageCmd.Execute("SELECTOR_RETURN");
                            break;
                        case MixEnterPageCmd.SINGLE:
                            // Sub pages keep curKey selected and only hide the selector, so the
                            // page they open keeps working on the same key. ME_SingleViewModel
                            // deselects the key when it saves or closes.
                            CurPage = new Uri("KBPro/Page/ME_Single.xaml", UriKind.Relative);
                            Close_Selector();
                            break;
                        case MixEnterPageCmd.AREA:
                            CurPage = new Uri("KBPro/Page/ME_AREA.xaml", UriKind.Relative);
                            Close_Selector();
                            break;
                        case MixEnterPageCmd.LAZER:
                            // Laser and ripple have no settings page and are saved at once with
                            // the current color settings. The button is then reloaded from the
                            // model so it shows what was stored.
                            ME_Save(MixEnterButton.ME_MODE.LAZER);
                            if (Instance.curKey != null)
                            {
                                Instance.curKey.IsSelected = false;
                                Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                            }
                            Close_Selector();
                            break;
                        case MixEnterPageCmd.RIPPLE:
                            ME_Save(MixEnterButton.ME_MODE.RIPPLE);
                            if (Instance.curKey != null)
                            {
                                Instance.curKey.IsSelected = false;
                                Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                            }
                            Close_Selector();
                            break;
                        case MixEnterPageCmd.PROG:
                            CurPage = new Uri("KBPro/Page/ME_Custom.xaml",UriKind.Relative);
                            Close_Selector();
                            break;
                        case MixEnterPageCmd.SUB_CLOSE:  //作废
                            break;
                        case MixEnterPageCmd.SUB_CLOSE_OVER:
                            // Runs the same cleanup as unloading, passing a null parameter that
                            // UnloadedCmd_Execute does not use.
                            UnloadedCmd_Execute(null);
                            break;
                    }
                }

                //选择按键（键帽或外框）功能响应
                public RelayCommand KeyCmd
                {
                    get
                    {
                        return mKeyCmd;
                    }
                    set
                    {
                        mKeyCmd = value;
                    }
                }

                public void KeyCmd_Execute(object parameter)
                {
                    // Outer frame buttons are ignored; only keycap-style buttons change the
                    // selection.
                    if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)      //只允许键盘键帽被按下，外框不响应
                    {
                        // Before switching, the previous button's color flag and brush are read
                        // through the properties, and after their bindings are cleared they are
                        // set back as local values. The reads must come first, because clearing a
                        // WPF binding drops the bound value and the button would lose what it
                        // showed.
                        if (curKey != null)
                        {
                            bool curCustomRGB = Convert.ToBoolean(IsCustomRGB);
                            BindingOperations.ClearBinding(curKey,MixEnterButton.IsCustomRGBProperty);
                            curKey.IsCustomRGB = curCustomRGB;
                            BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                            curKey.CustomColor = CustomColor;
                        }
                        curKey = parameter as MixEnterButton;

                        // The whole-keyboard button has no grid position, so 255, 255 marks it.
                        // Picking the key at column 3, row 1, for example, stores 3 and 1 and
                        // clears IsEntireSelected.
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
                        //Selector常驻
                        Open_Selector();
                    }
                }

                //// 动画
                private void Open_Selector()
                {
                    // Assigns only when the value changes, so repeated selections raise no extra
                    // change notification.
                    if (SelectorVisible != Visibility.Visible)
                    {
                        SelectorVisible = Visibility.Visible;
                    }
                }
                /// <summary>
                /// Hides the selector only when it is visible, so a second call does nothing.
                /// </summary>
                private void Close_Selector()
                {
                    if (SelectorVisible == Visibility.Visible)
                    {
                        SelectorVisible = Visibility.Hidden;
                    }
                }
                /// <summary>
                /// Clears the pressed state on every grid button and skips empty positions.
                /// </summary>
                public void KeyDownClear()
                {
                    for (int i = 0; i < 14; i++)
                    {
                        for (int j = 0; j < 5; j++)
                        {
                            if (meb[i, j] != null)
                            {
                                meb[i, j].IsKeyDown = false;
                            }
                        }
                    }
                }
                //加载时界面刷新
                private void ReloadAllKeys()
                {
                    // Refreshes all 70 grid positions and then the whole-keyboard button, so the
                    // page matches the model after loading.
                    for (int c = 0; c < 14; c++)
                    {
                        for (int r = 0; r < 5; r++)
                        {
                            ReloadKey(c, r);
                        }
                    }
                    ReloadKey(255, 255);
                }
                //单按键刷新界面
                public void ReloadKey(int curCol, int curRow)
                {
                    // Copies one key's stored settings from the model onto its button. For locked
                    // and isCustomRGB, 1 maps to true and 0 to false, and any other value leaves
                    // the button's flag as it was. Color and mode are always overwritten. Nothing
                    // happens if the button or the model is missing.
                    if (curCol == 255 && curRow == 255)     //整体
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

                            enb.CustomColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));

                            // The stored byte is cast straight to ME_MODE, so the model's numbers
                            // must match the enum's values.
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

                            meb[curCol, curRow].CustomColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));

                            meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                        }
                    }
                }
                //锁定
                private void Lock_Action(Byte a, Byte b)
                {
                    // Toggles the lock, with conn_index as the only guard: 1 becomes 0 and 0
                    // becomes 1, on both the model and the button. A stored value other than these
                    // is left alone but is still sent.
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        MainWindowViewModel.Instance.EnabledLevel--;

                        if (NavigationViewModel.Instance.mixEnter.key[a, b].locked == 1)
                        {
                            NavigationViewModel.Instance.mixEnter.key[a, b].locked = 0;
                            meb[a, b].IsLocked = false;
                        }
                        else if (NavigationViewModel.Instance.mixEnter.key[a, b].locked == 0)
                        {
                            NavigationViewModel.Instance.mixEnter.key[a, b].locked = 1;
                            meb[a, b].IsLocked = true;
                        }

                        // Queues one record in the send ring at writeAddr. Bytes 0 to 2 match
                        // ME_Save, and bytes 5 to 7 carry the column, the row and the new lock
                        // value.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0 /*offset*/] = 0x08;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1 /*offset*/] = 0x09;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 /*offset*/] = 0x00;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 /*offset*/] = a;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6 /*offset*/] = b;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7 /*offset*/] = NavigationViewModel.Instance.mixEnter.key[a, b].locked;
                        // The ring has 512 slots, so writeAddr goes from 511 to 0 rather than to
                        // 512. Reset and save wrap the same way.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                    }
                }
                //重置
                private void Reset_Action(Byte a, Byte b)
                {
                    // As in lock and save, with conn_index -1 nothing changes and nothing is queued.
                    if (NavigationViewModel.Instance.conn_index == -1) return;
                    // Resetting writes mode 1, unlocked, custom color off, and R 255, G 0, B 255.
                    // These go either to the whole-keyboard fields or to the single key at a, b.
                    MainWindowViewModel.Instance.EnabledLevel--;

                    if (a == 255 && b == 255)   //整体
                    {
                        NavigationViewModel.Instance.mixEnter.entireMode = 1;
                        NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                        NavigationViewModel.Instance.mixEnter.entireR = 255;
                        NavigationViewModel.Instance.mixEnter.entireG = 0;
                        NavigationViewModel.Instance.mixEnter.entireB = 255;
                    }
                    else    //单个按键
                    {
                        NavigationViewModel.Instance.mixEnter.key[a, b].mode = 1;
                        NavigationViewModel.Instance.mixEnter.key[a, b].locked = 0;
                        NavigationViewModel.Instance.mixEnter.key[a, b].isCustomRGB = 0;
                        NavigationViewModel.Instance.mixEnter.key[a, b].r = 255;
                        NavigationViewModel.Instance.mixEnter.key[a, b].g = 0;
                        NavigationViewModel.Instance.mixEnter.key[a, b].b = 255;
                        //Reset custom
                        NavigationViewModel.Instance.mixEnter.key[a, b].custom = new ME_Custom();
                        NavigationViewModel.Instance.mixEnter.key[a, b].custom.rollDelay = 200;
                    }

                    // The total is recomputed after the reset, so a key that was in mode 5 no
                    // longer counts. For example, steps of 10 and 20 on two custom keys give 30,
                    // and resetting the first leaves 20. The total is sent low byte first: 300
                    // goes out as 0x2C in byte 3 and 0x01 in byte 4.
                    UInt16 gas = GetAllStep();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 /*offset*/] = (Byte)gas;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 /*offset*/] = (Byte)(gas >> 8);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
                    // Byte 2 is 1 here, where lock and save send 0. For a whole-keyboard reset,
                    // bytes 5 and 6 carry 255.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = a;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = b;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                    // Refreshes the button from the reset model; with 255, 255 this updates the
                    // whole-keyboard button.
                    ReloadKey(a, b);
                }
                //获取走位步数
                public UInt16 GetAllStep()
                {
                    // Sums the step count of every key in mode 5 across the 14 by 5 model, stores
                    // the sum in mixEnter.allStep and returns it. Each such key needs a non-null
                    // custom. In the default unchecked context, a total above 65535 wraps around.
                    UInt16 allStep = 0;
                    for (int row = 0; row < 5; row++)
                    {
                        for (int col = 0; col < 14; col++)
                        {
                            if (NavigationViewModel.Instance.mixEnter.key[col, row].mode == 5/*CUSTOM*/)
                            {
                                allStep += NavigationViewModel.Instance.mixEnter.key[col, row].custom.step;
                            }
                        }
                    }
                    NavigationViewModel.Instance.mixEnter.allStep = allStep;
                    return allStep;
                }
                /// <summary>
                /// Hides the path markers on all grid buttons. Unloading calls this.
                /// </summary>
                public void ProgFlagClear()
                {
                    for (int c = 0; c < 14; c++)
                    {
                        for (int r = 0; r < 5; r++)
                        {
                            if (meb[c, r] != null)
                            {
                                meb[c, r].ProgFlagVisible = false;
                            }
                        }
                    }
                }
                /// <summary>
                /// Shows a marker on each button named by the first step entries of mecKey's col
                /// and row arrays. Each pair must lie within 14 by 5, and a position without a
                /// button is skipped.
                /// </summary>
                public void ProgFlagInit(ME_Custom mecKey)
                {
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
                //综合保存到设备
                public void ME_Save(MixEnterButton.ME_MODE mode)
                {
                    // Writes the chosen mode and the selected button's color settings to the
                    // whole-keyboard fields when MixEnterEntire is set, or to the selected key
                    // otherwise. It then queues one record that carries the step total in bytes 3
                    // and 4.
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        MainWindowViewModel.Instance.EnabledLevel--;

                        if (NavigationViewModel.Instance.MixEnterEntire)    //整体
                        {
                            NavigationViewModel.Instance.mixEnter.entireMode = (Byte)mode;
                            NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB;
                            NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R;
                            NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G;
                            NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B;
                        }
                        else    //单键
                        {
                            NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (Byte)mode;
                            NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;
                            NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R;
                            NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G;
                            NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B;
                        }
                        // The step total is computed after this save's mode is written, so it
                        // counts the mode now being stored.
                        UInt16 gas = Instance.GetAllStep();
                        //数据发送
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;           //端口
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;           //信息类型
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;           //画面ID
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)gas;   //ME所有按键走位量
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(gas >> 8);
                        // Column, row and lock are written only for a grid key. For the
                        // whole-keyboard selection, bytes 5 to 7 of the slot are left untouched.
                        if (curKeyColNum != 255 || curKeyRowNum != 255)   //非整体
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Instance.curKeyColNum;                                 //列数
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Instance.curKeyRowNum;                                 //行数
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].locked;        //锁定机制
                        }
                        // Bytes 8 to 12 carry the mode, the 0 or 1 custom-color flag, and the
                        // brush's R, G and B, which are the same values just stored in the model.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (Byte)mode;   //动态效果
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = IsCustomRGB;           //RGB
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CustomColor.Color.R; //指定R
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CustomColor.Color.G; //指定G
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = CustomColor.Color.B; //指定B
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                    }
                }
            }
        }
    }
}
