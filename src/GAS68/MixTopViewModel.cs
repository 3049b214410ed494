/*
 * Edits the per-key lighting of the upper key area and streams each edit to the connected device.
 * LoadedCmd_Execute fills the mtkb grid from the page's buttons and
 * NavigationViewModel.Instance.mixTop.led. KeyCmd_Execute picks a key and shows the mode selector,
 * and PageCmd_Execute applies a mode, binds the key to the CurLed* properties and opens a sub
 * page. Setters of those properties copy each value to the key, its row or the whole grid
 * according to MixTopRegion, and bump newTaskID. PageThread_Proc writes the selected key's state
 * as one record into the device send buffer, and UnloadedCmd_Execute copies every key back into
 * mixTop.led.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.GAS68
{
    #region ViewModel：上键区
    /// <summary>
    /// 上键区页面视图模型
    /// </summary>
    public class MixTopViewModel : ViewModelBase
    {
        #region 属性声明
        /// <summary>为解决WPF性能的问题，静态的操作应该使用单例，此外访问也比较方便</summary>
        private static MixTopViewModel _instance;

        /// <summary>
        /// The key chosen by KeyCmd_Execute; null while none is selected, and both
        /// CurLed_ClearBinding and SELECTOR_RETURN set it back to null.
        /// </summary>
        public RenraDex.UserControl.MixTopKeyboardButton curLed;
        /// <summary>
        /// Row and column of the chosen key, copied out of curLed so the region setters and
        /// PageThread_Proc can still address that key after curLed is cleared.
        /// </summary>
        private byte curRowNum;
        private byte curColNum;

        /// <summary>
        /// Buttons indexed [row, col], 5 rows by 15 columns; cells without a button stay null,
        /// which is why the row and whole-grid loops test for null. mixTop.led uses the opposite
        /// order [col, row].
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;

        /// <summary>
        /// 为解决WPF性能的问题，静态的操作应该使用单例，此外访问也比较方便
        /// </summary>
        public static MixTopViewModel Instance
        {
            get {
                // Created on first read, so every caller shares one instance until the setter
                // replaces it.
                if (_instance == null) {
                    _instance = new MixTopViewModel();
                } return _instance;
            }
            set { _instance = value; }
        }

        public MixTopViewModel()
        {
            // KeyCmd hands its parameter to KeyCmd_Execute, which expects the clicked
            // MixTopKeyboardButton.
            KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
        }

        /// <summary>
        /// 右侧区域的名字显示位置
        /// </summary>
        private Thickness pfloatMargin = new Thickness(481, 182, 0, 0);

        /// <summary>
        /// ALT键的名字显示位置
        /// </summary>
        private Thickness floatMargin = new Thickness(528, 182, 0, 0);
        /// <summary>
        /// Chosen by the last character of RomVer: when it is "A", the Fn label takes (481, 182)
        /// and AltMargin takes (528, 182); for any other last character the two positions are
        /// swapped. RomVer must not be empty, since Substring at Length - 1 would then throw.
        /// </summary>
        public Thickness FnMargin
        {
            get {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "A") {
                    return pfloatMargin;
                }
                else {
                    return floatMargin;
                }
            }
        }
        /// <summary>
        /// Mirror of FnMargin: it returns whichever of the two margins FnMargin does not.
        /// </summary>
        public Thickness AltMargin
        {
            get {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "A") {
                    return floatMargin;
                }
                else {
                    return pfloatMargin;
                }
            }
        }

        /// <summary>
        /// Reads and writes devCfg.mtBreathSpeed directly; NavigationViewModel's own newTaskID is
        /// bumped only when the value actually changes, so writing the same speed again leaves that
        /// counter as it is.
        /// </summary>
        public byte MT_BreathSpeed
        {
            get => NavigationViewModel.Instance.devCfg.mtBreathSpeed;
            set {
                if (NavigationViewModel.Instance.devCfg.mtBreathSpeed != value) {
                    NavigationViewModel.Instance.devCfg.mtBreathSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Same pattern as MT_BreathSpeed, for devCfg.mtGradientSpeed.
        /// </summary>
        public byte MT_GradientSpeed
        {
            get => NavigationViewModel.Instance.devCfg.mtGradientSpeed;
            set {
                if (NavigationViewModel.Instance.devCfg.mtGradientSpeed != value) {
                    NavigationViewModel.Instance.devCfg.mtGradientSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// Starts hidden; KeyCmd_Execute shows it, and opening a sub page, SELECTOR_RETURN or
        /// unloading hides it again.
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get => selectorVisible;
            set {
                selectorVisible = value;
                RaisePropertyChanged("SelectorVisible");
            }
        }

        private bool curLedActiced;
        /// <summary>
        /// Setting it also pushes the value to the keys picked by MixTopRegion: 1 is the single key
        /// at (curRowNum, curColNum), 2 is every non-null key in that row across columns 0 to 14,
        /// and 5 is all 5 × 15 cells; any other region touches no key. Example: region 2 with
        /// curRowNum 3 sets mtkb[3, 0] through mtkb[3, 14]. Region 1 needs a button in the selected
        /// cell. Each set, even with an unchanged value, bumps newTaskID.
        /// </summary>
        public bool CurLedActiced
        {
            get => curLedActiced;
            set {
                curLedActiced = value;
                switch (MixTopRegion) {
                    case 1: mtkb[curRowNum, curColNum].IsActived = value; break;
                    case 2:
                        for (uint i = 0; i < 15; i++) if (mtkb[curRowNum, i] != null) { mtkb[curRowNum, i].IsActived = value; }
                        break;
                    case 5:
                        for (uint i = 0; i < 15; i++) {
                            for (uint j = 0; j < 5; j++) {
                                if (mtkb[j, i] != null) { mtkb[j, i].IsActived = value; }
                            }
                        } break;
                }
                RaisePropertyChanged("CurLedActiced");
                newTaskID++;
            }
        }

        private byte curLedMode;
        /// <summary>
        /// Spreads the mode over MixTopRegion like CurLedActiced; the bound key receives it through
        /// the direct assignment in the switch, as this setter raises no PropertyChanged. Bumps
        /// newTaskID on every set.
        /// </summary>
        public byte CurLedMode
        {
            get => curLedMode;
            set {
                curLedMode = value;
                switch (MixTopRegion) {
                    case 1: mtkb[curRowNum, curColNum].Mode = value; break;
                    case 2:
                        for (uint i = 0; i < 15; i++) if (mtkb[curRowNum, i] != null) { mtkb[curRowNum, i].Mode = value; }
                        break;
                    case 5:
                        for (uint i = 0; i < 15; i++) {
                            for (uint j = 0; j < 5; j++) {
                                if (mtkb[j, i] != null) { mtkb[j, i].Mode = value; }
                            }
                        } break;
                }
                newTaskID++;
            }
        }

        private SolidColorBrush curLedColor;
        /// <summary>
        /// Applied only when the brush reference differs, so assigning the same brush object does
        /// nothing and bumps no counter. A new brush with an equal color still counts as a change,
        /// because SolidColorBrush is compared by reference.
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get => curLedColor;
            set {
                if (curLedColor != value) {
                    curLedColor = value;
                    switch (MixTopRegion) {
                        case 1: mtkb[curRowNum, curColNum].LedColor = value; break;
                        case 2:
                            for (uint i = 0; i < 15; i++) if (mtkb[curRowNum, i] != null) { mtkb[curRowNum, i].LedColor = value; }
                            break;
                        case 5:
                            for (uint i = 0; i < 15; i++) {
                                for (uint j = 0; j < 5; j++) {
                                    if (mtkb[j, i] != null) { mtkb[j, i].LedColor = value; }
                                }
                            } break;
                    }
                    RaisePropertyChanged("CurLedColor");
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Defaults to 1, the single-key region.
        /// </summary>
        private byte curLedArea = 1;
        public byte MixTopRegion
        {
            get => curLedArea;
            set {
                // Zero and the current value are both ignored, so the area can never become 0 and
                // repeats raise no notification.
                if (value != 0 && curLedArea != value) {
                    curLedArea = value;
                    RaisePropertyChanged("MixTopRegion");
                }
            }
        }

        private bool curLedReset;
        /// <summary>
        /// One-shot flag: a read returns true only on the first read after it was set true, and
        /// clears it. PageThread_Proc reads it once per call, so each set sends at most one reset.
        /// Setting it, to true or false, deactivates the keys of the current MixTopRegion and bumps
        /// newTaskID; their colors and modes are left unchanged.
        /// </summary>
        public bool CurLedReset
        {
            get {
                if (curLedReset) {
                    curLedReset = false;
                    return true;
                }
                else {
                    return false;
                }
            }
            set {
                curLedReset = value;
                switch (MixTopRegion) {
                    case 1: mtkb[curRowNum, curColNum].IsActived = false; break;
                    case 2:
                        for (uint i = 0; i < 15; i++) if (mtkb[curRowNum, i] != null) { mtkb[curRowNum, i].IsActived = false; }
                        break;
                    case 5:
                        for (uint i = 0; i < 15; i++) {
                            for (uint j = 0; j < 5; j++) {
                                if (mtkb[j, i] != null) { mtkb[j, i].IsActived = false; }
                            }
                        } break;
                }
                newTaskID++;
            }
        }
        #endregion

        #region 属性绑定
        /// <summary>
        /// 绑定属性
        /// </summary>
        private void CurLed_Binding()
        {
            // Order matters for each property: the view-model value is taken from the key first,
            // so the OneWay binding attached right after starts from the key's own value instead
            // of the previous selection's. Going through the setters also spreads the key's color,
            // mode and state over the current MixTopRegion.
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new System.Windows.Data.Binding { Source = this, Path = new PropertyPath("CurLedColor"), Mode = System.Windows.Data.BindingMode.OneWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new System.Windows.Data.Binding { Source = this, Path = new PropertyPath("CurLedMode"), Mode = System.Windows.Data.BindingMode.OneWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new System.Windows.Data.Binding { Source = this, Path = new PropertyPath("CurLedActiced"), Mode = System.Windows.Data.BindingMode.OneWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
        }
        /// <summary>
        /// 清除属性绑定
        /// </summary>
        public void CurLed_ClearBinding()
        {
            // Removing a binding leaves the property without the bound value, so each cleared
            // property is at once reassigned from the view model to keep what was shown. It ends
            // by unchecking and forgetting the key, and does nothing when no key is selected.
            if (curLed != null) {
                System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                curLed.LedColor = CurLedColor;
                System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.ModeProperty);
                curLed.Mode = CurLedMode;
                System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.IsActivedProperty);
                curLed.IsActived = CurLedActiced;
                curLed.IsChecked = false;
                curLed = null;
            }
        }
        #endregion

        #region 命令声明和响应
        private RelayCommand keyCmd;
        public RelayCommand KeyCmd
        {
            get => keyCmd;
            set => keyCmd = value;
        }
        public void KeyCmd_Execute(object parameter)
        {
            // With a sub page open, the key being edited is unbound and the page closed first, so
            // the old key is released before the new one is taken. The parameter must be a
            // MixTopKeyboardButton, since its row and column are read right away.
            if (CurPage != null) { CurLed_ClearBinding(); CurPage = null; }
            curLed = parameter as MixTopKeyboardButton;
            curColNum = curLed.ColNum;
            curRowNum = curLed.RowNum;
            SelectorVisible_Change();
        }
        #endregion

        #region 重载的命令异步执行函数
        /// <summary>
        /// 页面卸载前处理
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Releases the selected key and hides the selector before saving. Resetting mre and
            // setting oldTaskID equal to newTaskID happen only when tPage exists.
            CurLed_ClearBinding();
            SelectorVisible_H();
            CurPage = null;
            if (tPage != null) {
                mre.Reset();
                oldTaskID = newTaskID;
            }
            // Copies every button back into mixTop.led, switching from mtkb's [row, col] to led's
            // [col, row]; active state becomes 0 or 1. The color goes to the normally or breath
            // slot that matches the key's mode, and keys in any other mode leave both stored
            // colors untouched.
            for (uint i = 0; i < 15; i++) {
                for (uint j = 0; j < 5; j++) {
                    if (mtkb[j, i] != null) {
                        NavigationViewModel.Instance.mixTop.led[i, j].actived = Convert.ToByte(mtkb[j, i].IsActived);
                        NavigationViewModel.Instance.mixTop.led[i, j].mode = mtkb[j, i].Mode;
                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[i, j].mode) {
                            case MT_MODE_CMD.NORMALLY:
                                NavigationViewModel.Instance.mixTop.led[i, j].normally.r = mtkb[j, i].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[i, j].normally.g = mtkb[j, i].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[i, j].normally.b = mtkb[j, i].LedColor.Color.B;
                                break;
                            case MT_MODE_CMD.BREATH:
                                NavigationViewModel.Instance.mixTop.led[i, j].breath.r = mtkb[j, i].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[i, j].breath.g = mtkb[j, i].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[i, j].breath.b = mtkb[j, i].LedColor.Color.B;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The parameter must be the Grid whose children are all MixTopKeyboardButtons, and mtkb is
        /// rebuilt on each load. The first button found for a cell is kept in mtkb, but every
        /// button, duplicates included, takes its active state, mode and color from mixTop.led[col,
        /// row]. Only the normally and breath modes load a stored color; other modes keep the
        /// button's current brush. Region returns to 1 and OPEN runs last, once the grid is ready.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            mtkb = new MixTopKeyboardButton[5, 15];
            foreach (var item in (parameter as Grid).Children) {
                var tKey = item as MixTopKeyboardButton;
                if (mtkb[tKey.RowNum, tKey.ColNum] == null) {
                    mtkb[tKey.RowNum, tKey.ColNum] = item as MixTopKeyboardButton;
                }
                tKey.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[tKey.ColNum, tKey.RowNum].actived);
                tKey.Mode = NavigationViewModel.Instance.mixTop.led[tKey.ColNum, tKey.RowNum].mode;
                switch ((MT_MODE_CMD)tKey.Mode) {
                    case MT_MODE_CMD.NORMALLY:
                        tKey.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[tKey.ColNum, tKey.RowNum].normally.r, NavigationViewModel.Instance.mixTop.led[tKey.ColNum, tKey.RowNum].normally.g, NavigationViewModel.Instance.mixTop.led[tKey.ColNum, tKey.RowNum].normally.b)); break;
                    case MT_MODE_CMD.BREATH:
                        tKey.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[tKey.ColNum, tKey.RowNum].breath.r, NavigationViewModel.Instance.mixTop.led[tKey.ColNum, tKey.RowNum].breath.g, NavigationViewModel.Instance.mixTop.led[tKey.ColNum, tKey.RowNum].breath.b)); break;
                }
            }
            MixTopRegion = 1;
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Page commands are always allowed.
            return true;
        }
        /// <summary>
        /// 页面命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; a string that names no MixTopPageCmd makes Enum.Parse throw,
            // and a non-string parameter fails the cast.
            MixTopPageCmd pageCmd = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true);
            switch (pageCmd) {
                case MixTopPageCmd.OPEN:
                    // The page thread is created once, on the first OPEN with tPage null; later
                    // OPENs only set mre and enable the page.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    IsEnabled = true;
                    break;
                case MixTopPageCmd.NORMALLY:
                    // NORMALLY and BREATH need a selected key. Each sets its mode (1 or 2), loads
                    // the color stored for that mode at [curColNum, curRowNum], activates it,
                    // binds it, and opens the same MixTop_Normally.xaml sub page. Binding comes
                    // after these assignments, so the view model starts from the stored color.
                    curLed.Mode = 1;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                        NavigationViewModel.Instance.mixTop.led[this.curColNum, this.curRowNum].normally.r,
                        NavigationViewModel.Instance.mixTop.led[this.curColNum, this.curRowNum].normally.g,
                        NavigationViewModel.Instance.mixTop.led[this.curColNum, this.curRowNum].normally.b));
                    curLed.IsActived = true;
                    CurLed_Binding();
                    CurPage = new Uri("Keyboard/MixTop_Normally.xaml", UriKind.Relative);
                    SelectorVisible_H();
                    break;
                case MixTopPageCmd.BREATH:
                    curLed.Mode = 2;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                        NavigationViewModel.Instance.mixTop.led[this.curColNum, this.curRowNum].breath.r,
                        NavigationViewModel.Instance.mixTop.led[this.curColNum, this.curRowNum].breath.g,
                        NavigationViewModel.Instance.mixTop.led[this.curColNum, this.curRowNum].breath.b));
                    curLed.IsActived = true;
                    CurLed_Binding();
                    CurPage = new Uri("Keyboard/MixTop_Normally.xaml", UriKind.Relative);
                    SelectorVisible_H();
                    break;
                case MixTopPageCmd.GRADIENT:
                    // GRADIENT binds nothing and opens no page: mode 3 and the active state go
                    // through the CurLed* setters, which spread them over MixTopRegion, and
                    // SELECTOR_RETURN then hides the selector and releases curLed.
                    curLed.Mode = 3;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    PageCmd_Execute("SELECTOR_RETURN");
                    break;
                case MixTopPageCmd.RESET:
                    // The setter deactivates the region at once and leaves the flag set for
                    // PageThread_Proc to send; this case then goes through PageCmd.Execute with
                    // SELECTOR_RETURN.
                    CurLedReset = true;
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixTopPageCmd.SELECTOR_RETURN:
                    // Unchecks and forgets the key but leaves any binding on it in place;
                    // CurLed_ClearBinding is the path that removes bindings.
                    SelectorVisible_H();
                    if (curLed != null) {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    // Only closes the sub page; curLed stays selected and keeps its bindings.
                    CurPage = null;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 子页面控制
        /// <summary>
        /// 进入选择页面
        /// </summary>
        private void SelectorVisible_Change()
        {
            // Assigns only on a real change, so repeated requests raise no PropertyChanged.
            if (SelectorVisible != Visibility.Visible) {
                SelectorVisible = Visibility.Visible;
            }
        }
        /// <summary>
        /// 退出选择页面
        /// </summary>
        private void SelectorVisible_H()
        {
            if (SelectorVisible == Visibility.Visible) {
                SelectorVisible = Visibility.Hidden;
            }
        }
        #endregion

        #region 线程处理
        /// <summary>
        /// Does nothing without a connection (conn_index -1). Otherwise it stores the selected
        /// key's active state and mode into mixTop.led and fills one record at
        /// sendBuf.data[writeAddr, 0..9]: bytes 0 and 1 are fixed, 2 is the column, 3 the row, 4
        /// MixTopRegion, 5 the action, 6 the mode and 7 to 9 the RGB color. Each call advances
        /// writeAddr by one record.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1) {
                NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].mode = curLedMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0X08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0X08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = curColNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = curRowNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MixTopRegion;
                // A pending reset returns the stored entry to inactive, mode 1 and fixed colors in
                // both the normally and breath slots, and sets byte 5 to 0xFF; bytes 6 to 9 are
                // not written on this path.
                if (CurLedReset) {
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].actived = 0X00;
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].mode = 1;
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.r = 0XFF;
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.g = 0X00;
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.b = 0XFF;
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].breath.r = 0XFF;
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].breath.g = 0X00;
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].breath.b = 0XFF;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xFF;
                }
                else {
                    // Byte 5 is 1 for active and 0 for inactive.
                    if (CurLedActiced) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0X01;
                    }
                    else {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0X00;
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curLedMode;
                    // The brush is read inside Dispatcher.Invoke because a WPF brush that is not
                    // frozen can only be used on the thread that owns it. Invoke waits until the
                    // delegate has run, so bytes 7 to 9 are in place before writeAddr advances.
                    // With no brush yet, the color bytes are skipped.
                    Application.Current.Dispatcher.Invoke(delegate {
                        if (CurLedColor != null) {
                            // The slot follows the mode stored from curLedMode at the top of this
                            // call.
                            switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].mode) {
                                case MT_MODE_CMD.NORMALLY:
                                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.b = CurLedColor.Color.B;
                                    break;
                                case MT_MODE_CMD.BREATH:
                                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].breath.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].breath.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].breath.b = CurLedColor.Color.B;
                                    break;
                            }
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.R;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.G;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CurLedColor.Color.B;
                        }
                    });
                }
                // writeAddr wraps at 512, so records cycle through indices 0 to 511: from 511 it
                // becomes 512, and the modulo brings it back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion

    }
    #endregion
}
