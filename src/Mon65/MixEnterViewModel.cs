/*
 * Drives the mix lighting page, which has a grid of up to 15 columns by 5 rows of MixEnterButton
 * controls plus one whole-board button. On load it sorts the Grid's buttons into meb, indexed
 * [column, row], and enb, then copies NavigationViewModel.Instance.mixEnter onto them. KeyCmd
 * records the selected button in curKey with its column and row, where 255,255 stands for the
 * whole-board button. The page command opens sub-pages through CurPage or runs lock, reset and
 * save actions. Those actions change mixEnter, lower MainWindowViewModel's EnabledLevel, write one
 * record into the connected device's sendBuf ring and redraw via ReloadKey.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.Mon65
{
    public class MixEnterViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created singleton; the sub-page view models reach the shared selection and save
        /// logic through Instance.
        /// </summary>
        private static MixEnterViewModel instance;
        public static MixEnterViewModel Instance
        {
            get
            {
                if (MixEnterViewModel.instance == null)
                {
                    MixEnterViewModel.instance = new MixEnterViewModel();
                }
                return MixEnterViewModel.instance;
            }
            set
            {
                MixEnterViewModel.instance = value;
            }
        }

        /// <summary>
        /// 单个按键控件数组（15 * 5）
        /// </summary>
        public MixEnterButton[,] meb;
        /// <summary>
        /// 整灯按键控件
        /// </summary>
        public MixEnterButton enb;
        /// <summary>
        /// 当前选中的按键
        /// </summary>
        public MixEnterButton curKey;
        /// <summary>
        /// Set by KeyCmd_Execute and used as indices into mixEnter.key and meb by LockKey, ResetKey
        /// and ME_Save. The value 255 in both means the whole-board button is selected.
        /// </summary>
        public byte curKeyRowNum;
        public byte curKeyColNum;

        #region 构造函数
        /// <summary>
        /// Only the keyboard commands are created here; the page and load handlers are overrides
        /// further down.
        /// </summary>
        public MixEnterViewModel()
        {
            this.KeyCmd = new RelayCommand(KeyCmd_Execute);
            this.RecUpDown = new RelayCommand(RecUpDown_Execute);
            this.KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }
        #endregion

        /// <summary>
        /// 执行键盘反馈按键
        /// </summary>
        private RelayCommand recUpDown;
        public RelayCommand RecUpDown
        {
            get { return this.recUpDown; }
            set { this.recUpDown = value; }
        }
        /// <summary>
        /// Acts only while NavigationViewModel.Instance.MixEnterEntire is set. Then "1" shows the
        /// whole-board tip and any other text hides it; otherwise the tip keeps its state.
        /// </summary>
        public void RecUpDown_Execute(object parameter)
        {
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                if (parameter.ToString() == "1")
                {
                    this.IsEntireTipShow = true;
                }
                else
                {
                    this.IsEntireTipShow = false;
                }
            }


        }


        /// <summary>
        /// 执行键盘按键
        /// </summary>
        private RelayCommand keyUpDown;
        public RelayCommand KeyUpDown
        {
            get { return this.keyUpDown; }
            set { this.keyUpDown = value; }
        }
        /// <summary>
        /// The parameter is text of the form "state,row,col", e.g. "1,2,7" gives state 1, row 2,
        /// column 7. With a hook on ME_CustomViewModel each event is appended to the hook's
        /// clickKeyboardFIFO. Without one, the state toggles the custom page's tip while that page
        /// is open.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook hook = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }


            // Splitting happens before the hook check; the path without a hook reads param[0]
            // alone.
            string[] param = parameter.ToString().Split(',');

            if (hook != null)
            {
                // Convert.ToByte throws on non-numeric text or values above 255, so each field
                // must be 0..255.
                byte keyState = Convert.ToByte(param[0]);
                byte row = Convert.ToByte(param[1]);
                byte col = Convert.ToByte(param[2]);

                // 添加硬件按键相关逻辑（监听指令）
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                // The delay comes from the hook's progTim at the moment of the event, cast to
                // UInt16.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (UInt16)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = keyState;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                // writeAddr is advanced and then wrapped modulo MAX_PROG_STEP. With a limit of N,
                // slot N-1 is followed by slot 0.
                hook.clickKeyboardFIFO.writeAddr++;
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
            else
            {
                // Uri equality compares values, so a new relative Uri with the same text matches
                // the one PROG assigns to CurPage.
                if (CurPage == (new Uri("mon65/mixEnter/ME_Custom.xaml", UriKind.Relative)))
                {
                    if (param[0] == "1")
                    {
                        ME_CustomViewModel.Instance.IsTipShow = true;
                    }
                    else
                    {
                        ME_CustomViewModel.Instance.IsTipShow = false;
                    }
                }
            }

        }// public void KeyUpDown_Execute(object parameter)



        #region 显示器 疾速/疾速混合执行过程设置

        /// <summary>
        /// 设置/返回 "细节设置"_"疾速/疾速混合执行过程" 滑动条的值
        /// </summary>
        public UInt16 MixEnterArgbSpeed
        {
            get
            {
                // Reads and writes go straight to devCfg. The setter raises no property change.
                return NavigationViewModel.Instance.devCfg.meArgbSpeed;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    // newTaskID rises once per real change; setting the value it already holds
                    // leaves both fields untouched.
                    NavigationViewModel.Instance.newTaskID++;
                }
            }// set end
        }


        /// <summary>
        /// 设置/返回 "细节设置"_"疾速/疾速混合执行过程" 滑动条的值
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
                    // Same pattern as MixEnterArgbSpeed: a change is stored in devCfg and bumps
                    // newTaskID.
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }// set end
        }


        #endregion 显示器 疾速/疾速混合工程 执行过程设置


        /// <summary>
        /// 设置选择器位置 - 控制显示器上面选择高亮框位置
        /// </summary>
        private Thickness selectorLocation = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// Every set raises the change, even when the value is the same.
        /// </summary>
        public Thickness SelectorLocation
        {
            get 
            { 
                return selectorLocation; 
            }
            set 
            {
                selectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }
        }
        /// <summary>
        /// 设置选择器可见性
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Starts Hidden. SelectorShow and SelectorClose switch it between Hidden and Visible.
        /// </summary>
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
        /// 设置IsCustomRGB值绑定
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                // Reads through Instance.curKey, so a key must be selected. The button's flag
                // comes back as 0 or 1, the form ME_Save stores in mixEnter.
                return Convert.ToByte(MixEnterViewModel.Instance.curKey.IsCustomRGB);
            }
            set
            {
                // Convert.ToBoolean treats any non-zero byte as true, e.g. 2 becomes true.
                MixEnterViewModel.Instance.curKey.IsCustomRGB = Convert.ToBoolean(value);
                
            }// set end
        }//public byte IsCustomRGB

        /// <summary>
        /// 设置CustomColor值绑定
        /// </summary>
        public SolidColorBrush CustomColor
        {
            // Also reads through Instance.curKey; ME_Save takes the R, G and B it stores and sends
            // from this brush.
            get { return MixEnterViewModel.Instance.curKey.CustomColor; }
            set { MixEnterViewModel.Instance.curKey.CustomColor = value; }
        }//public SolidColorBrush CustomColor



        /// <summary>
        /// 整灯被选中状态
        /// </summary>
        private bool isEntireSelected = false;
        /// <summary>
        /// Set by KeyCmd_Execute: true when the whole-board button was pressed, false for a grid
        /// key.
        /// </summary>
        public bool IsEntireSelected
        {
            get
            {
                return this.isEntireSelected;
            }
            set
            {
                this.isEntireSelected = value;
                OnPropertyChanged("IsEntireSelected");

            }// set end
        }// public bool IsEntireSelected

        /// <summary>
        /// 整灯提示状态
        /// </summary>
        private bool isEntireTipShow = false;
        /// <summary>
        /// Written by RecUpDown_Execute while whole-board mode is on.
        /// </summary>
        public bool IsEntireTipShow
        {
            get
            {
                return this.isEntireTipShow;
            }
            set
            {
                this.isEntireTipShow = value;
                OnPropertyChanged("IsEntireTipShow");

            }// set end
        }// public bool IsEntireTipShow


        /// <summary> FN按键显示调整
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                // Looks at the last character of RomVer, so RomVer needs at least one character. A
                // final "1" gives the left margin (481,182); anything else gives the right one
                // (528,182).
                if(NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length -1,1)=="1")
                {
                    return keyMarginLeft; 
                }
                    return keyMarginRight; 
            }
        }

        /// <summary>
        /// The two positions differ only in their left offset, 481 versus 528. FnMargin and
        /// AltMargin pick them in opposite order, so the two keys swap places.
        /// </summary>
        private Thickness keyMarginLeft = new Thickness(481, 182, 0, 0);
        private Thickness keyMarginRight = new Thickness(528, 182, 0, 0);

        /// <summary> ALT按键显示调整
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                // Mirror of FnMargin: a RomVer ending in "1" puts Alt on the right, otherwise on
                // the left.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return keyMarginRight;
                }
                return keyMarginLeft;
                    
            }
        }

        
        #region 控件事件处理

        /// <summary>
        /// (载入)控件事件触发命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // 设置15 * 5数组包含按键的DP
            this.meb = new MixEnterButton[15, 5];

            // The parameter must be the Grid holding the buttons. Every child is expected to be a
            // MixEnterButton, because mib is dereferenced right after the as-cast.
            var items = ((parameter as Grid).Children);
            foreach (var item in items)
            {
                MixEnterButton mib = item as MixEnterButton;
                // Grid buttons are stored at [ColNum, RowNum]; two buttons with the same position
                // leave the later one. The whole-board button goes to enb, and if several are
                // flagged the last one wins.
                if (mib.IsEntireButton != true)
                {
                    this.meb[mib.ColNum, mib.RowNum] = mib;
                }
                else
                {
                    this.enb = mib;
                }

            }//foreach end


            // Redraws from stored data only when mixEnter exists; otherwise the buttons keep the
            // state they were declared with.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                ReloadPageEntire();
            }
        
            // Runs OPEN through the page command after the grid is filled, so handlers can rely
            // on meb and enb being set.
            this.PageCmd.Execute(MixEnterPageCmd.OPEN.ToString());
        }// OnLoadedCmdExecute

        /// <summary>
        /// (卸载)控件事件触发命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {//离开【混合工程】界面
            // Also reached from SUB_CLOSE_OVER with a null parameter, which it ignores.
            // ProgFlagClear at the end needs meb, so LoadedCmd must have run first.
            if (this.curKey != null)
            {//执行后退出按键状态
                this.curKey.IsSelected = false;
            }

            // 关闭混合工程界面副界面回调
            if (CurPage != null)
            {
                // Clearing CurPage leaves no sub-page Uri, so KeyUpDown_Execute no longer matches
                // the custom page.
                CurPage = null;
            }


            // Hides the selector without clearing curKey, so the last key stays recorded while no
            // longer shown as selected.
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }


            // 清除进度标志
            ProgFlagClear();
        }
        #endregion 控件事件处理



        /// <summary>
        /// Every page command can run in any state.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }



        #region 页面指令
        public override void PageCmd_Execute(object parameter)
        {

            // Same parsing rule as the sub-page: case-insensitive member names of MixEnterPageCmd,
            // and any other text throws.
            MixEnterPageCmd flag = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (String)parameter, true);
            switch (flag)
            {
                case MixEnterPageCmd.OPEN:
                    this.IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // Acts on the stored current indices. It then goes back through PageCmd with
                    // SELECTOR_RETURN to hide the selector and deselect the key.
                    LockKey(this.curKeyColNum, this.curKeyRowNum);
                    this.PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    SelectorClose();
                    if (this.curKey != null)
                    {
                        this.curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.RESET:
                    // Resets the selected key, or the whole board for 255,255, then finishes like
                    // LOCK through SELECTOR_RETURN.
                    ResetKey(this.curKeyColNum, this.curKeyRowNum);
                    this.PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SINGLE:
                    // SINGLE, AREA and PROG switch CurPage and hide the selector but leave curKey
                    // selected. The sub-page's save then works on that same key.
                    CurPage = new Uri("mon65/mixEnter/ME_Single.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("mon65/mixEnter/ME_Area.xaml", UriKind.Relative);
                    SelectorClose();
                    break;

                case MixEnterPageCmd.LAZER:
                case MixEnterPageCmd.RIPPLE:
                    // LAZER and RIPPLE share one case and save straight away with no sub-page. The
                    // flag picks the mode; the key is then deselected and redrawn.
                    if (flag == MixEnterPageCmd.LAZER)
                    {
                        ME_Save(MixEnterButton.ME_MODE.LAZER);
                    }
                    else
                    {
                        ME_Save(MixEnterButton.ME_MODE.RIPPLE);
                    }
                    //执行后退出按键状态
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    SelectorClose();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("mon65/mixEnter/ME_Custom.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    // 子页面：关闭并返回
                    UnloadedCmd_Execute(null);
                    break;    
            }

        }// public void PageCmd_Execute(object parameter)
        #endregion //页面指令


        #region VM属性
        /// <summary>
        /// 键盘按键事件处理
        /// </summary>
        private RelayCommand keyCmd;
        public RelayCommand KeyCmd 
        {
            get { return this.keyCmd; }
            set { this.keyCmd = value; }
        }
        /// <summary>
        /// The parameter must be the pressed MixEnterButton; its CurStyle is read before any null
        /// check.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {

            // Only a press in the Common style changes the selection; other styles are ignored.
            if ((parameter as RenraDex.UserControl.MixEnterButton).CurStyle == RenraDex.UserControl.MixEnterButtonStyle.Common)
            {//点击按键


                // 取消前次键盘按键绑定
                if (this.curKey != null)
                {//清除绑定
                    // The current values are read first (both read curKey), then each binding is
                    // cleared and the value written back as a local value, so the old key keeps its
                    // last colour and RGB flag instead of following the next key.
                    bool prevCustomRGB = Convert.ToBoolean(this.IsCustomRGB);
                    SolidColorBrush prevCustomColor = this.CustomColor;
                    BindingOperations.ClearBinding(this.curKey, RenraDex.UserControl.MixEnterButton.IsCustomRGBProperty);
                    this.curKey.IsCustomRGB = prevCustomRGB;
                    BindingOperations.ClearBinding(this.curKey, RenraDex.UserControl.MixEnterButton.CustomColorProperty);
                    this.curKey.CustomColor = prevCustomColor;
                }

                // The new key's bindings are not set here. The lines above release the old key's
                // bindings and keep its values as local values.
                this.curKey = parameter as RenraDex.UserControl.MixEnterButton;
                // The whole-board button gets the marker 255 for both indices. ME_Save and
                // ResetKey test for this marker to avoid indexing mixEnter.key.
                if (this.curKey.IsEntireButton == true)
                {
                    this.curKeyRowNum = 255;
                    this.curKeyColNum = 255;
                    this.IsEntireSelected = true;
                }
                else
                {
                    this.curKeyRowNum = this.curKey.RowNum;
                    this.curKeyColNum = this.curKey.ColNum;
                    this.IsEntireSelected = false;
                }
                // The selector is shown for any Common key, including one already selected.
                SelectorShow();
            }//if (parameter == "enter1")


                                                  
        }// public void KeyCmd_Execute(object parameter)
        #endregion


        #region 方法
        /// <summary>
        /// 选择器显示
        /// </summary>
        private void SelectorShow() 
        {
            // Sets the value only when it differs, which avoids a redundant change notification
            // since the setter always raises one.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        /// <summary>
        /// 选择器隐藏
        /// </summary>
        private void SelectorClose() 
        {
            // Hides by setting Hidden, the same value SelectorVisible starts with.
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        #region 处理灯按键相关

        /// <summary>
        /// 按键按下状态清理
        /// </summary>
        public void KeyDownClear()
        {
            // Walks all 15 by 5 slots, skipping empty ones; meb must have been built by LoadedCmd.
            int i;
            int j;
            for (i = 0; i < 15; i++)
            {
                for (j = 0; j < 5; j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].IsKeyDown = false;
                    }
                }
            }
        }//public void KeyDownClear()


        /// <summary>
        /// 界面重载
        /// </summary>
        private void ReloadPageEntire()
        {
            // Redraws all 75 slots, and ReloadKey skips positions with no button. The 255,255 call
            // then updates the whole-board button.
            int i;
            int j;
            for (i=0; i<15; i++)
            {
                for (j=0; j<5; j++)
                {
                    ReloadKey(i, j);
                }
            }
            ReloadKey(255, 255);
        }


        /// <summary>
        /// 界面更新（相关控件状态更新）
        /// </summary>
        public void ReloadKey(int curCol, int curRow)
        {
            // 处理整灯同步
            if (curCol == 255 && curRow == 255)
            {
                // Whole-board path: enb takes its custom-RGB flag, colour and mode from the entire
                // fields of mixEnter. An entireCustomRGB value other than 0 or 1 leaves the
                // button's flag unchanged.
                if (this.enb != null)
                {
                    if (NavigationViewModel.Instance.mixEnter != null)
                    {//同步控件显示与后台数据
                        if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                            this.enb.IsCustomRGB = true;
                        else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                            this.enb.IsCustomRGB = false;
                        this.enb.CustomColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                        this.enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                    }//if (this.mixEnter != null)
                }
            }
            // 处理单键
            else if (this.meb[curCol, curRow] != null)
            {
                if (NavigationViewModel.Instance.mixEnter != null)
                {//同步控件显示与后台数据
                    // locked and isCustomRGB change the button only when they are 0 or 1; e.g. a
                    // stored 2 leaves the button's current flag in place.
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                    {
                        this.meb[curCol, curRow].IsLocked = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                    {
                        this.meb[curCol, curRow].IsLocked = false;
                    }
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 1)
                        this.meb[curCol, curRow].IsCustomRGB = true;
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0)
                        this.meb[curCol, curRow].IsCustomRGB = false;
                    // A new brush is built from the stored r, g and b each time. The mode byte is
                    // cast directly to ME_MODE.
                    this.meb[curCol, curRow].CustomColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    this.meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }//if (this.mixEnter != null)
            }


        }



        /// <summary>
        /// With a connection, flips the stored locked value between 0 and 1 on both the data and
        /// the button, then queues one record. Other locked values are sent unchanged. The indices
        /// come from curKey and must be a grid position.
        /// </summary>
        private void LockKey(byte col, byte row) 
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel drops by one for each record queued, as in ResetKey and ME_Save.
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

                // sendBuf.data is addressed as [slot, byte] with writeAddr as the slot. This
                // record writes bytes 0 to 2 as 8, 9, 0, then column, row and locked into bytes 5
                // to 7.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[col, row].locked;


                // writeAddr then cycles through 0..511: slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }// if (conn_index != -1)
        }


        /// <summary>
        /// Writes defaults into the stored data: mode 1, custom RGB off, colour (255,0,255). A
        /// single key is also unlocked and gets a fresh ME_Custom with rollDelay 200. Because its
        /// mode becomes 1, the key drops out of GetAllStep's sum.
        /// </summary>
        private void ResetKey(byte col, byte row)
        {
            // As in LockKey and ME_Save, with conn_index -1 nothing changes and nothing is queued.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel--;

            // 重置后，数据同步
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
                NavigationViewModel.Instance.mixEnter.key[col, row].custom.rollDelay = 200;
            }


            // 执行流程步骤总数
            UInt16 ME_step;
            // Recounted after the reset, so a key that was in mode 5 no longer adds its steps.
            ME_step = GetAllStep();


            //--->3.1 预进入"总步骤数"
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)((ME_step & 0xff));       // 步总数低字节
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((ME_step >> 8) & 0xff); // 步总数高字节
            //--->3.2 预进入"百键混合工程设置"
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;

            // Advances the same 512-slot ring as LockKey and ME_Save.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // 界面相关元素根据后台数据重新加载更新
            this.ReloadKey(col, row);
        }//private void ResetKey(byte col, byte row)



        /// <summary>
        /// 计算灯执行工程总步数相关
        /// </summary>
        /// <returns>返回整灯或按键所有步骤数之和</returns>
        public UInt16 GetAllStep()
        {
            // Walks rows 0..4 and columns 0..14 of mixEnter.key, adding custom.step for keys whose
            // mode is 5. The whole-board entry is not counted. The sum is cast back to UInt16, so
            // totals above 65535 wrap. Example: two mode-5 keys with 10 and 25 steps give 35. The
            // result is also stored in mixEnter.allStep.
            UInt16 allStep = 0;
            byte i;
            byte j;
            for (i = 0; i < 5; i++)
            {
                for (j = 0; j < 15; j++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[j, i].mode == 5)
                    {
                        allStep = (UInt16)(allStep + NavigationViewModel.Instance.mixEnter.key[j, i].custom.step);
                    }
                }
            }
            
            NavigationViewModel.Instance.mixEnter.allStep = allStep;
            return allStep;
        }// public UInt16 GetAllStep()

        /// <summary>
        /// 清除多个按键的运行状态
        /// </summary>
        public void ProgFlagClear()
        {
            // Hides the progress flag on every button present in the grid; meb must already be
            // built.
            int i;
            int j;
            for (i = 0; i < 15; i++)
            {
                for (j = 0; j < 5; j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }//public void ProgFlagClear()

        /// <summary>
        /// 登陆软件时，加载设备上混合工程的所属按键
        /// </summary>
        /// <param name="mecKey"></param>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            // Reads the first step entries of mecKey.col and mecKey.row and shows the flag on each
            // listed button. Example: step 3 with columns {0,4,4} and rows {1,2,2} flags two
            // buttons, the repeat setting one again. Each position must lie inside the 15 by 5
            // grid.
            int i;
            int col;
            int row;
            for (i = 0; i < mecKey.step; i++)
            {
                col = mecKey.col[i];
                row = mecKey.row[i];
                if (meb[col, row] != null)
                {
                    meb[col, row].ProgFlagVisible = true;
                }
            }
        }//public void ProgFlagInit(ME_Custom mecKey)

        /// <summary>
        /// With a connection, stores the selected mode, custom-RGB flag and colour, then queues one
        /// record. MixEnterEntire decides whether the whole-board fields or the key at the current
        /// indices are written. IsCustomRGB and CustomColor read curKey, so a key must be selected.
        /// </summary>
        public void ME_Save(MixEnterButton.ME_MODE mode)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                UInt16 ME_step;



                //--->3.执行"执行流程步骤总数"和"百键混合工程设置"燃灯操作【步骤总数 = 各灯按键执行流程总和】
                if (NavigationViewModel.Instance.MixEnterEntire)
                {
                    // The enum is converted to its integer value and narrowed to a byte for
                    // storage and for byte 8 of the record.
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)(Convert.ToInt32(mode));
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = this.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = this.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = this.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = this.CustomColor.Color.B;
                }
                else
                {//个体按键燃灯
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = (byte)(Convert.ToInt32(mode));
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = this.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = this.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = this.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = this.CustomColor.Color.B;
                }
                // The step count is taken after this save changes the mode, so switching a key
                // into or out of mode 5 is counted.
                ME_step = MixEnterViewModel.Instance.GetAllStep();

                //--->3.1 预进入"总步骤数"
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)((ME_step & 0xff)); // 步总数低字节
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((ME_step >> 8) & 0xff);  // 步总数高字节
                //--->3.2 预进入"百键混合工程设置"                
                if (MixEnterViewModel.Instance.curKeyColNum != 255 || MixEnterViewModel.Instance.curKeyRowNum != 255)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;
                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
                }
                // Bytes 8 to 12 carry the mode, the 0/1 custom-RGB flag and R, G, B. They are read
                // again from curKey, the same source used for the stored data.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((Convert.ToInt32(mode)));// 模式
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.IsCustomRGB;// 自定义色彩传输
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.CustomColor.Color.R;// 自定义色彩:R
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.CustomColor.Color.G;// 自定义色彩:G
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = this.CustomColor.Color.B;// 自定义色彩:B



                // Moves to the next slot of the 512-slot ring, wrapping from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }// if (conn_index != -1)
        }// public void ME_Save(MixEnterButton.ME_MODE mode)


        #endregion 处理灯按键相关



        #endregion 方法



    }//class MixEnterViewModel
}
