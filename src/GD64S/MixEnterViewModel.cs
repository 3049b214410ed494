/*
 * Drives the key-matrix lighting page. It collects the page's buttons into a table indexed by
 * column and row, 14 by 5, plus one whole-board button, and tracks which button is selected and
 * whether the selector shows. Selector commands change the settings held in
 * NavigationViewModel.Instance.mixEnter and queue a fixed-layout report into the current
 * connection's 512-slot send ring. ReloadKey then redraws the affected button from those settings.
 * The column and row pair 255,255 stands for the whole board throughout. LoadedCmd_Execute must
 * run first, since the redraw, lock and flag methods read the table it builds.
 */
using System;
using Helpers;
using RenraDex.UserControl;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.GD64S
{
    public class MixEnterViewModel : ViewModelBase
    {
        #region 公共变量声明
        //非公共变量声明
        private static MixEnterViewModel _instance;
        private RelayCommand _RecUpDown;
        private RelayCommand _KeyUpDown;
        private RelayCommand _KeyCmd;
        /// <summary>
        /// Starts hidden, so the selector stays out of view until KeyCmd_Execute picks a key.
        /// </summary>
        private Visibility _SelectorVisible = Visibility.Hidden;
        private Thickness _SelectorLocation;
        /// <summary>
        /// FnMargin and AltMargin hand out these two margins, swapping them by the last character
        /// of RomVer.
        /// </summary>
        private Thickness myFnMargin_atos = new Thickness(481, 182, 0, 0);
        private Thickness myAltMargin_atos = new Thickness(528, 182, 0, 0);
        private bool _IsEntireSelected = false;
        private bool _IsEntireTipShow = false;
        //公共变量声明
        public MixEnterButton[,] meb; //存放5×14的键表
        public MixEnterButton enb; //存放总体按钮
        /// <summary>
        /// Stays set after deselection and unload, because KeyCmd_Execute uses the old value to
        /// detach that button's bindings before a new key takes its place.
        /// </summary>
        public MixEnterButton curKey; //当前选择按键
        /// <summary>
        /// Copied from curKey on selection, or set to 255 for both when the whole-board button is
        /// picked. ME_Save, lock and reset read these numbers, not curKey itself.
        /// </summary>
        public byte curKeyRowNum;
        public byte curKeyColNum;
        #endregion
        #region 公共属性声明
        //单例
        public static MixEnterViewModel Instance
        {
            get
            {
                // The first read creates the shared instance. ME_SingleViewModel and the save path
                // go through Instance rather than this, so an object put in by the setter is the
                // one whose settings they read.
                if (_instance == null)
                {
                    _instance = new MixEnterViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion

        public MixEnterViewModel()
        {
            // PageCmd and LoadedCmd come from the base class; only these three commands are bound
            // to their handlers here.
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            RecUpDown = new RelayCommand(RecUpDown_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }

        #region 顶部进入按钮和
        /// <summary>
        /// 顶部进入按钮
        /// </summary>
        public RelayCommand RecUpDown
        {
            get
            {
                return _RecUpDown;
            }
            set
            {
                _RecUpDown = value;
            }
        }
        /// <summary>
        /// 顶部进入按钮
        /// </summary>
        /// <param name="parameter"></param>
        public void RecUpDown_Execute(object parameter)
        {
            // The tip is shown only while MixEnterEntire is set. The parameter is compared as
            // text, so a bool true or the string "True" shows it and any other value hides it.
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                if (parameter.ToString() == "True")
                {
                    IsEntireTipShow = true;
                }
                else
                {
                    IsEntireTipShow = false;
                }
            }
        }
        #endregion
        #region 矩阵按键进入按钮
        /// <summary>
        /// 矩阵按键进入按钮
        /// </summary>
        public RelayCommand KeyUpDown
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
        /// 矩阵按键进入按钮
        /// </summary>
        /// <param name="parameter"></param>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook temp = null; //存放指向Hook的指针
            // A non-null hook on the custom page means key presses are being recorded, so this
            // event goes into the recording queue instead of toggling the tip.
            if (ME_CustomViewModel.Instance.hook != null) //如果Hook不为空
            {
                temp = ME_CustomViewModel.Instance.hook; //赋值Hook指针
            }
            // While recording, the parameter holds three numbers: state, row and column. For
            // example "1,2,3" gives state 1, row 2, column 3. Otherwise only the first field is
            // read and compared with "True".
            string[] m_string = parameter.ToString().Split(new Char[] { ',' });
            if (temp != null) //如果是宏键盘点击事件
            {
                // Convert.ToByte throws on text that is not a whole number from 0 to 255.
                byte m_state = Convert.ToByte(m_string[0]);
                byte m_row = Convert.ToByte(m_string[1]);
                byte m_col = Convert.ToByte(m_string[2]);
                // Each event fills the slot at writeAddr with type 0, the elapsed delay, the state
                // and the position, and only then advances the index.
                temp.clickKeyboardFIFO.data[temp.clickKeyboardFIFO.writeAddr].type = 0; //对应事件类型
                temp.clickKeyboardFIFO.data[temp.clickKeyboardFIFO.writeAddr].delay = (ushort)temp.progTim.GetDelay(); //对应延时
                temp.clickKeyboardFIFO.data[temp.clickKeyboardFIFO.writeAddr].state = m_state; //对应按键被按下或抬起
                temp.clickKeyboardFIFO.data[temp.clickKeyboardFIFO.writeAddr].row = m_row; //对应按键的行
                temp.clickKeyboardFIFO.data[temp.clickKeyboardFIFO.writeAddr].col = m_col; //对应按键的列
                temp.clickKeyboardFIFO.writeAddr++; //队列头指针自动偏移
                // The modulo makes the queue circular: after the slot at MAX_PROG_STEP minus 1,
                // the next write reuses slot 0.
                temp.clickKeyboardFIFO.writeAddr %= temp.MAX_PROG_STEP; //限幅
            }
            else //是键位灯光点击事件
            {
                // The tip is toggled only on the macro page. The Uri compared here is built from
                // the same text that the PROG command stores in CurPage.
                if (CurPage == new Uri("AP_MixEnter_Prog.xaml", UriKind.Relative)) //如果当前界面是宏灯效界面
                {
                    // A first field of "True" shows the tip on the custom page; anything else
                    // hides it.
                    if (m_string[0] == "True") //如果是进入按钮
                    {
                        ME_CustomViewModel.Instance.IsTipShow = true;
                    }
                    else //如果是退出按钮
                    {
                        ME_CustomViewModel.Instance.IsTipShow = false;
                    }
                }
            }
        }
        #endregion
        #region MixEnter的公共属性
        public ushort MixEnterArgbSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meArgbSpeed;
            }
            set
            {
                // The device config is written, and newTaskID advanced, only when the value
                // changes, so setting the same speed again leaves newTaskID alone. No change
                // notification is raised here.
                if (NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        public ushort MixEnterSpreadSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meSpreadSpeed;
            }
            set
            {
                // Same rule as MixEnterArgbSpeed, applied to the spread speed.
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        public Thickness SelectorLocation
        {
            get
            {
                return _SelectorLocation;
            }
            set
            {
                // Raises the notification on every set, even when the margin is unchanged.
                _SelectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }
        }
        public Visibility SelectorVisible
        {
            get
            {
                return _SelectorVisible;
            }
            set
            {
                // Inside this class it is only set behind checks of its current value, so a
                // notification follows a real change.
                _SelectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }
        /// <summary>
        /// 自定义光效时属性
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                // Converts the selected button's bool to 1 or 0, and the setter treats any nonzero
                // byte as true. Reads go through Instance.curKey, so a key must be selected first.
                return Convert.ToByte(Instance.curKey.IsCustomRGB);
            }
            set
            {
                Instance.curKey.IsCustomRGB = Convert.ToBoolean(value);
            }
        }
        public SolidColorBrush CustomColor
        {
            get
            {
                // Returns the selected button's own brush, so ME_Save reads the colour shown on
                // that button at save time.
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
                return _IsEntireSelected;
            }
            set
            {
                _IsEntireSelected = value;
                OnPropertyChanged("IsEntireSelected");
            }
        }
        public bool IsEntireTipShow
        {
            get
            {
                return _IsEntireTipShow;
            }
            set
            {
                _IsEntireTipShow = value;
                OnPropertyChanged("IsEntireTipShow");
            }
        }
        public Thickness FnMargin
        {
            get
            {
                // A RomVer ending in G gives FnMargin 481,182 and AltMargin 528,182; any other
                // last character swaps them. RomVer must not be empty, or Substring is asked for
                // index -1 and throws.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "G")
                {
                    return myFnMargin_atos;
                }
                else
                {
                    return myAltMargin_atos;
                }
            }
        }
        public Thickness AltMargin
        {
            get
            {
                // Mirror of FnMargin, so the two properties always return different margins.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "G")
                {
                    return myAltMargin_atos;
                }
                else
                {
                    return myFnMargin_atos;
                }
            }
        }
        #endregion
        #region MixEnter的公共方法
        public override void LoadedCmd_Execute(object parameter)
        {
            // A fresh table on each load drops the references to buttons from an earlier page
            // instance.
            meb = new MixEnterButton[14, 5]; //初始化
            // Every child of the Grid must be a MixEnterButton with ColNum below 14 and RowNum
            // below 5. When two buttons share a position the later one stays in the table, and of
            // several whole-board buttons the last one wins.
            foreach (var child in (parameter as Grid).Children) //对矩阵进行循环
            {
                MixEnterButton _child = child as MixEnterButton; //强转为键位矩阵类型
                if (!_child.IsEntireButton) //如果是非总体按钮
                {
                    meb[_child.ColNum, _child.RowNum] = _child; //将指向地址给到表中
                }
                else //如果是总体按钮
                {
                    enb = _child; //将指向地址给到总体按键指针
                }
            }
            // Without stored settings the buttons keep their own defaults until a later reload.
            if (NavigationViewModel.Instance.mixEnter != null) //如果光效结构已经初始化
            {
                ReloadKeyAll(); //初始化键表按键
            }
            // The area page is opened on every load, whatever page was current before.
            PageCmd.Execute("AREA"); //打开分区灯效界面
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Only the selection mark is cleared; curKey itself stays, so the next KeyCmd_Execute
            // can detach its bindings.
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            // Clearing CurPage also stops KeyUpDown_Execute from toggling the macro tip, since
            // that needs the macro page to be current.
            if (CurPage != null)
            {
                CurPage = null;
            }
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
            // Needs the table from LoadedCmd_Execute. SUB_CLOSE_OVER calls this method with a null
            // parameter, which it does not read.
            ProgFlagClear();
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Always allowed; a name that is not a command member fails later, in Enum.Parse.
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "area" and "AREA" both open the area page; text that is not
            // a member name makes Enum.Parse throw.
            MixEnterPageCmd cmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true); //解析cmd
            switch (cmd)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // Lock and reset act on the stored current column and row, then close the
                    // selector.
                    LockCurKey(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    // Hides the selector and clears the selection mark, but keeps curKey and its
                    // numbers so later commands still find them.
                    SelectorHide();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.RESET:
                    // For the whole-board selection the numbers are 255,255, and SetCurKeyInit
                    // then resets the board settings instead of a key.
                    SetCurKeyInit(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SINGLE:
                    // The single, area and macro pages are swapped in through CurPage, and the
                    // selector closes.
                    CurPage = new Uri("AP_MixEnter_Single.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("AP_MixEnter_Area.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                case MixEnterPageCmd.LAZER:
                    // Saves the selector's colour under the laser mode, then redraws the key from
                    // stored settings. With no connection ME_Save stores nothing, so the redraw
                    // puts back the previous look.
                    ME_Save(MixEnterButton.ME_MODE.LAZER);
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    SelectorHide();
                    break;
                case MixEnterPageCmd.RIPPLE:
                    // Same steps as LAZER, with the ripple mode.
                    ME_Save(MixEnterButton.ME_MODE.RIPPLE);
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    SelectorHide();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("AP_MixEnter_Prog.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                case MixEnterPageCmd.SUB_CLOSE:
                    // Nothing is done here; SUB_CLOSE_OVER runs the same cleanup as unloading the
                    // page.
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 键矩阵按下按钮时
        /// <summary>
        /// 矩阵按下按钮
        /// </summary>
        public RelayCommand KeyCmd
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
        /// <summary>
        /// 按键中有按钮按下时触发
        /// </summary>
        /// <param name="parameter"></param>
        public void KeyCmd_Execute(object parameter)
        {
            // Buttons whose style is not Common ignore clicks, and the parameter must be a
            // MixEnterButton.
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common) //如果按键不是灰色的
            {
                if (curKey != null)
                {
                    // The old button's IsCustomRGB and CustomColor are read first and set back as
                    // plain values after ClearBinding, which resets a property to its default.
                    // This keeps the old button showing its own settings once its bindings are
                    // dropped.
                    bool oldCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    SolidColorBrush oldColor = CustomColor;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = oldCustomRGB;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = oldColor;
                }
                curKey = parameter as MixEnterButton; //将此时按下按键的指针给到当前按键
                if (curKey.IsEntireButton) //如果是总体按键
                {
                    // 255 in both numbers marks the whole board, which ReloadKey, SetCurKeyInit
                    // and ME_Save test for.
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
                // The selector is shown again even when the same key is clicked twice.
                SelectorShow();
            }
        }
        #endregion
        #region 菜单栏功能
        /// <summary>
        /// 使能显示菜单栏
        /// </summary>
        private void SelectorShow()
        {
            // Setting the value only when it differs keeps SelectorVisible from raising
            // notifications when nothing changed; SelectorHide follows the same rule.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        /// <summary>
        /// 隐藏菜单栏
        /// </summary>
        private void SelectorHide()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        #endregion
        #region 键矩阵操作方法
        /// <summary>
        /// 释放清除按键
        /// </summary>
        public void KeyDownClear()
        {
            // Clears the pressed look on every matrix button; the whole-board button enb is not
            // touched.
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
        /// <summary>
        /// 全部久制初始化
        /// </summary>
        private void ReloadKeyAll()
        {
            // Redraws all 70 positions and then the whole-board button through the 255,255 pair;
            // empty positions are skipped inside ReloadKey.
            for (int i = 0; i < 14; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    ReloadKey(i, j);
                }
            }
            ReloadKey(255, 255);
        }
        /// <summary>
        /// 久制按键
        /// </summary>
        /// <param name="curCol">矩阵中按键所在的列</param>
        /// <param name="curRow">矩阵中按键所在的行</param>
        public void ReloadKey(int curCol, int curRow)
        {
            // Only the exact pair 255,255 selects the whole-board button; any other pair must lie
            // within 0 to 13 and 0 to 4.
            if (curCol == 255 && curRow == 255) //如果是总体灯效
            {
                if (enb != null && NavigationViewModel.Instance.mixEnter != null) //如果灯效结构不为空
                {
                    // A stored flag other than 0 or 1 leaves the button's flag as it was, while
                    // colour and mode are always overwritten.
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1) //如果是自定义RGB灯光
                    {
                        enb.IsCustomRGB = true; //标记为自定义RGB灯光
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0) //如果不是自定义RGB灯光
                    {
                        enb.IsCustomRGB = false; //标记为不是自定义RGB灯光
                    }
                    enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB)); //配置RGB
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode; //配置模式
                }
            }
            else if (meb[curCol, curRow] != null && NavigationViewModel.Instance.mixEnter != null) //如果对应的矩阵键不为空并且灯效结构不为空
            {
                // For example, a stored key with locked 1, isCustomRGB 0, colour 255,0,255 and
                // mode 1 makes the button locked, not custom, with that brush and mode 1.
                if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1) //如果按键被锁定
                {
                    meb[curCol, curRow].IsLocked = true; //标记为按键被锁定
                }
                else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0) //如果按键未被锁定
                {
                    meb[curCol, curRow].IsLocked = false; //标记按键未锁定
                }
                if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 1) //如果是自定义RGB灯光
                {
                    meb[curCol, curRow].IsCustomRGB = true; //标记为自定义RGB灯光
                }
                else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0) //如果不是自定义RGB灯光
                {
                    meb[curCol, curRow].IsCustomRGB = false; //标记为不是自定义RGB灯光
                }
                meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b)); //配置RGB
                meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode; //配置模式
            }
        }
        /// <summary>
        /// 锁定按键
        /// </summary>
        /// <param name="curCol">按键所在矩阵的列</param>
        /// <param name="curRow">按键所在矩阵的行</param>
        private void LockCurKey(byte curCol, byte curRow)
        {
            // Nothing changes without a connection. conn_index selects the entry of fastConnList
            // whose send ring receives the report.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel drops once per queued report, as in ME_Save and SetCurKeyInit.
                MainWindowViewModel.Instance.EnabledLevel--;
                // Toggles the stored flag and the button together: 1 becomes 0 and 0 becomes 1.
                // Any other value is left as it is but is still sent.
                if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1) //如果按键是锁定的
                {
                    NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked = 0; //标记为按键没有锁定
                    meb[curCol, curRow].IsLocked = false; //标记为按键没有锁定
                }
                else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0) //如果按键没有被锁定
                {
                    NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked = 1; //标记为按键锁定
                    meb[curCol, curRow].IsLocked = true; //标记为按键锁定
                }
                // Report layout: bytes 0 and 1 are 0x08 and 0x09, byte 2 is 0x00, bytes 5 and 6
                // are the column and row, and byte 7 is the new lock state. Bytes 3 and 4 are not
                // written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;   //MixEnter
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;   //MixEnter
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;   //Lock Key
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = curCol; //按键所在矩阵的列
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curRow; //按键所在矩阵的行
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked;  //是否锁定
                // The index advances only after every byte of the slot is written. With the
                // modulo, slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; //队列头指针偏移
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512; //限幅
            }
        }
        /// <summary>
        /// 重置按键
        /// </summary>
        /// <param name="curCol">所在矩阵列</param>
        /// <param name="curRow">所在矩阵行</param>
        private void SetCurKeyInit(byte curCol, byte curRow)
        {
            // As in lock and save, with conn_index -1 nothing changes and nothing is queued.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel--;
            // A whole-board reset sets mode 1, not custom, and colour 255,0,255; no lock flag is
            // touched.
            if (curCol == 255 && curRow == 255) //如果是总体
            {
                NavigationViewModel.Instance.mixEnter.entireMode = 1; //模式初始化
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0; //非自定义RGB灯光
                NavigationViewModel.Instance.mixEnter.entireR = 0xFF; //红光亮度初始化
                NavigationViewModel.Instance.mixEnter.entireG = 0x00; //绿光亮度初始化
                NavigationViewModel.Instance.mixEnter.entireB = 0xFF; //蓝光亮度初始化
            }
            else
            {
                // A key reset also unlocks the key and replaces its custom data with a new
                // ME_Custom whose rollDelay is 200.
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode = 1; //模式初始化
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked = 0; //非锁定状态
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB = 0; //非自定义RGB灯光
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r = 0xFF; //红光亮度初始化
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g = 0x00; //绿光亮度初始化
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b = 0xFF; //蓝光亮度初始化
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].custom = new ME_Custom(); //自定义指针清空
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].custom.rollDelay = 200; //轮询时间初始化
            }
            // The total is taken after the reset, so a key that was in mode 5 no longer adds its
            // steps. For example, a total of 300 goes out as byte 3 = 44 and byte 4 = 1, low byte
            // first.
            ushort step = GetAllStep(); //获得当前进度
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(step & 0xFF); //记录当前进度
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((step >> 8) & 0xFF); //记录当前进度
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;   //MixEnter
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;   //MixEnter
            // Byte 2 is 0x01 here, and bytes 5 and 6 carry 255,255 for the whole board; byte 7 is
            // not written.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;   //Reset Key
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = curCol; //按键所在矩阵的列
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curRow; //按键所在矩阵的行
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; //队列头指针自动偏移
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512; //限幅
            // Redraws the button from the values just reset, so the page matches the stored
            // settings.
            ReloadKey(curCol, curRow); //键位久制
        }
        /// <summary>
        /// 查询灯效指令当前所有进度累加
        /// </summary>
        /// <returns></returns>
        public ushort GetAllStep()
        {
            // Sums custom.step over every key in mode 5, stores the sum in mixEnter.allStep and
            // returns it. For example, two mode-5 keys with 10 and 25 steps give 35. Each mode-5
            // key needs a non-null custom.
            ushort _step = 0;
            for (int row = 0; row < 5; row++)
            {
                for (int col = 0; col < 14; col++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[col, row].mode == 5) //如果按键模式是自定义
                    {
                        _step += NavigationViewModel.Instance.mixEnter.key[col, row].custom.step; //获得自定义灯效进度
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = _step; //更新当前总进度
            return _step;
        }
        #endregion
        #region 宏定义
        /// <summary>
        /// 清空所有宏正在编辑的标志
        /// </summary>
        public void ProgFlagClear()
        {
            // Hides the macro mark on every matrix button; the whole-board button is not touched.
            for (int i = 0; i < 14; i++)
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
        /// 初始化宏灯效编辑标记
        /// </summary>
        /// <param name="mecKey">自定义的宏结构</param>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            // Only the first step entries of col and row are read, and each must name a position
            // inside the 14 by 5 table. A key recorded several times is simply marked again.
            for (int num = 0; num < mecKey.step; num++) //根据自定义结构遍历键表
            {
                int m_col = mecKey.col[num]; //宏所录制按键所在的矩阵的列
                int m_row = mecKey.row[num]; //宏所录制按键所在的矩阵的行
                if (meb[m_col, m_row] != null) //如果这个按键被录制进宏中
                {
                    meb[m_col, m_row].ProgFlagVisible = true; //标记宏所录制的按键
                }
            }
        }
        #endregion
        /// <summary>
        /// 保存灯效函数（将RGB参数与模式通过数据发送缓冲队列发送）
        /// </summary>
        /// <param name="mode">模式</param>
        public void ME_Save(MixEnterButton.ME_MODE mode)
        {
            // Without a connection everything is skipped, including the stored settings.
            // IsCustomRGB and CustomColor read the selected button, so a key must be selected.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // The step total is taken after the key is changed, so it matches the stored
                // modes.
                // The board or key branch follows MixEnterEntire, while bytes 5 to 7 below follow
                // the 255 sentinel; the two must agree or the report will not match the stored
                // data.
                if (NavigationViewModel.Instance.MixEnterEntire) //如果是总体灯效
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode; //保存模式
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB; //保存是否是自定义RGB
                    NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R; //保存R强度
                    NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G; //保存G强度
                    NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B; //保存B强度
                }
                else //独立灯效
                {
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode; //保存模式
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = IsCustomRGB; //保存是否是自定义RGB
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R; //保存R强度
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G; //保存G强度
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B; //保存B强度
                }
                ushort step = Instance.GetAllStep(); //获得当前总进度
                // Report layout: bytes 0 to 2 are 0x08, 0x09 and 0x00, and bytes 3 and 4 are the
                // step total, low byte first. Bytes 5 to 7 are the position and lock state, byte 8
                // the mode, byte 9 the custom flag, and bytes 10 to 12 red, green and blue.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;   //MixEnter
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;   //MixEnter
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;   //Save Single Key
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(step & 0xFF);   //总进度字低8位
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((step >> 8) & 0xFF);   //总进度字高有8位
                // For the whole board bytes 5 and 6 carry the 255 marker, as in the reset command;
                // byte 7 is not written.
                if (curKeyColNum != 0xFF || curKeyRowNum != 0xFF) //如果是独立按键灯光
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Instance.curKeyColNum; //按键所在矩阵的列        
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Instance.curKeyRowNum; //按键所在矩阵的行
                    // The lock byte is read from the stored key, so saving sends the current lock
                    // state without changing it.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].locked; //保存锁定状态
                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xFF;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = 0xFF;
                }                                                                                             
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;  //Mixenter Mode 
                // The flag and colour bytes are read from the selected button now, the same values
                // stored above.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = IsCustomRGB; //保存是否是自定义RGB
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CustomColor.Color.R; //Mixenter Red
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CustomColor.Color.G; //Mixenter Green
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = CustomColor.Color.B; //Mixenter Blue
                // Advancing last keeps the slot complete before the index moves past it; slot 511
                // wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; //队列头指针自动偏移
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512; //限幅
            }
        }
    }
}
