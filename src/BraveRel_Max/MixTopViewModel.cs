/*
 * Manages the eight lighting keys of the top mixed-light keyboard: it collects the key buttons,
 * lets the user pick one and a mode, mirrors that key's colour, mode and active state through WPF
 * bindings, and queues the result for the connected HID device. LoadedCmd_Execute fills mtkb from
 * the grid and from NavigationViewModel.Instance.mix_top, then OPEN starts the page thread.
 * KeyCmd_Execute selects a key and shows the selector, PageCmd_Execute applies the chosen mode,
 * and PageThread_Proc writes one record per pass into the send ring buffer. The mix_top table is
 * the shared store: it is read on load, written in each thread pass and written back on unload.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RenraDex.Keyboard.BraveRel_Max
{
    /// <summary>
    /// 上混光键盘-视图模型
    /// </summary>
    public class MixTopViewModel : ViewModelBase
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static MixTopViewModel instance = null;
        /// <summary>
        /// Created on the first get if none exists. MT_NormallyViewModel reaches this same instance
        /// to release the bindings on the selected key.
        /// </summary>
        public static MixTopViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MixTopViewModel();
                }
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        //当前操作的灯
        public MixTopKeyboardButton curLed;
        /// <summary>
        /// 当前操作灯的列号
        /// </summary>
        private byte curLedColNum = 0;
        /// <summary>
        /// 选择器是否可见
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get
            {
                return selectorVisible;
            }
            set
            {
                selectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }
        /// <summary>
        /// 当前灯是否被激活
        /// </summary>
        private bool curLedActived = false;
        /// <summary>
        /// Setting this also switches the button stored at mtkb[curLedColNum], so mtkb must already
        /// be filled. Each set bumps newTaskID and raises the change that the OneWay binding from
        /// BindingDelegate carries to curLed.
        /// </summary>
        public bool CurLedActiced
        {
            get
            {
                return curLedActived;
            }
            set
            {
                curLedActived = value;
                mtkb[curLedColNum].IsActived = value;
                newTaskID++;
                OnPropertyChanged("CurLedActiced");
            }
        }
        /// <summary>
        /// 当前灯的模式
        /// </summary>
        private byte curLedMode = 1;
        /// <summary>
        /// Writes through to mtkb[curLedColNum].Mode and bumps newTaskID, but raises no property
        /// change.
        /// </summary>
        public byte CurLedMode
        {
            get
            {
                return curLedMode;
            }
            set
            {
                curLedMode = value;
                mtkb[curLedColNum].Mode = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// 当前灯的颜色
        /// </summary>
        private SolidColorBrush curLedColor = null;
        public SolidColorBrush CurLedColor
        {
            get
            {
                return curLedColor;
            }
            set
            {
                // This compares references. Assigning the same brush object again does nothing,
                // not even the newTaskID bump. A new brush with an equal colour still counts as a
                // change.
                if (curLedColor != value)
                {
                    curLedColor = value;
                    mtkb[curLedColNum].LedColor = value;
                    OnPropertyChanged("CurLedColor");
                    newTaskID++;
                    
                }
            }
        }
        /// <summary>
        /// 当前灯重置
        /// </summary>
        private Boolean curLedReset = false;
        public bool CurLedReset
        {
            get
            {
                // This is a read-once flag: the first read after a set returns true and clears it,
                // so each reset request is seen by one read only.
                if(curLedReset == true)
                {
                    curLedReset = false;
                    return true;
                }
                return false;
            }
            set
            {
                curLedReset = value;
                // Any assignment, even false, deactivates the key at curLedColNum and bumps
                // newTaskID.
                mtkb[curLedColNum].IsActived = false;
                newTaskID++;
            }
        }
        /// <summary>
        /// 呼吸速度
        /// </summary>
        public UInt16 BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.breath_speed;
            }
            set
            {
                // The change goes straight into NavigationViewModel's device config and bumps that
                // instance's newTaskID, not this class's. Equal values are ignored, and no
                // property change is raised.
                if(NavigationViewModel.Instance.devCfg.breath_speed != value)
                {
                    NavigationViewModel.Instance.devCfg.breath_speed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// 流光速度
        /// </summary>
        public UInt16 GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.gradient_speed;
            }
            set
            {
                // Same pattern as BreathSpeed: only a differing value is stored, and it bumps
                // NavigationViewModel's newTaskID.
                if(NavigationViewModel.Instance.devCfg.gradient_speed != value)
                {
                    NavigationViewModel.Instance.devCfg.gradient_speed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// 当前灯颜色模式激活的绑定委托实现
        /// </summary>
        void BindingDelegate()
        {
            // Each property is copied from curLed before it is bound, so the OneWay binding starts
            // from the button's own value rather than from the previously selected key. The copy
            // also runs the setter, which writes to mtkb[curLedColNum] and bumps newTaskID.
            CurLedColor = curLed.LedColor;
            curLed.SetBinding
            (
                MixTopKeyboardButton.LedColorProperty, 
                new Binding()
                { 
                    Source = this, 
                    Path = new PropertyPath("CurLedColor"), 
                    Mode = BindingMode.OneWay, 
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                }
            );

            CurLedMode = curLed.Mode;
            curLed.SetBinding(
                MixTopKeyboardButton.ModeProperty,
                new Binding()
                {
                    Source = this,
                    Path = new PropertyPath("CurLedMode"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                }
            );

            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(
                MixTopKeyboardButton.IsActivedProperty,
                new Binding()
                {
                    Source = this,
                    Path = new PropertyPath("CurLedActiced"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                }
            );
        }
        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                // Only LedColor is tested. BindingDelegate sets all three bindings together, so a
                // bound colour means all three are bound.
                if (BindingOperations.IsDataBound(curLed, MixTopKeyboardButton.LedColorProperty))
                {
                    BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                    // Clearing a binding drops the bound value, so the last view-model value is
                    // written back as a local value. This keeps the key's appearance after it is
                    // released.
                    curLed.LedColor = CurLedColor;
                    BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.ModeProperty);
                    curLed.Mode = CurLedMode;
                    BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.IsActivedProperty);
                    curLed.IsActived = CurLedActiced;
                }
                // The key is unchecked and forgotten even if it was never bound, for example after
                // GRADIENT.
                curLed.IsChecked = false;
                curLed = null;
            }
        }

        /// <summary>
        /// 键盘点击命令
        /// </summary>
        private RelayCommand keyCmd;
        public RelayCommand KeyCmd
        {
            get
            {
                return keyCmd;
            }
            set
            {
                keyCmd = value;
            }
        }
        public void KeyCmd_Execute(object parameter)
        {
            //若当前页面存在
            if (CurPage != null)
            {
                // Picking a key first closes any open sub page.
                CurPage = null;
            }
            // The parameter must be a MixTopKeyboardButton. Otherwise the as-cast yields null and
            // reading ColNum throws.
            curLed = parameter as MixTopKeyboardButton;
            // The column is kept apart from curLed because SELECTOR_RETURN and CurLed_ClearBinding
            // null curLed, while the setters and the page thread still index by column.
            curLedColNum = curLed.ColNum;
            SelectorDisplay();
        }

        public MixTopViewModel()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }



        //颜色模式列表
        public MixTopKeyboardButton[] mtkb;
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Bindings are cleared first, so each button holds its final values as local values
            // before they are copied into mix_top below.
            CurLed_ClearBinding();
            SelectorUnDisplay();
            CurPage = null;
            //“事件”波形，事件完成
            if(tPage != null)
            {
                // This undoes the mre.Set done by OPEN and brings oldTaskID level with newTaskID.
                mre.Reset();
                oldTaskID = newTaskID;
            }

            // Walks all eight columns. A null slot means no grid child had that ColNum, and its
            // mix_top entry is left untouched.
            for (UInt32 i = 0; i < 8; i++)
            {
                if (mtkb[i] != null)
                {
                    NavigationViewModel.Instance.mix_top.led[i].actived = Convert.ToByte(mtkb[i].IsActived);
                    NavigationViewModel.Instance.mix_top.led[i].mode = mtkb[i].Mode;

                    // The colour goes into the slot of the key's current mode. For example, a key
                    // stored red in normally mode and later switched to breath keeps red in its
                    // normally slot. GRADIENT and any other mode store no colour. In NORMALLY and
                    // BREATH, LedColor must be non-null.
                    switch ((MT_MODE_CMD)NavigationViewModel.Instance.mix_top.led[i].mode)
                    {
                        case MT_MODE_CMD.NORMALLY: 
                        {
                         
                            NavigationViewModel.Instance.mix_top.led[i].normally.r = mtkb[i].LedColor.Color.R;
                            NavigationViewModel.Instance.mix_top.led[i].normally.g = mtkb[i].LedColor.Color.G;
                            NavigationViewModel.Instance.mix_top.led[i].normally.b = mtkb[i].LedColor.Color.B;
                            break;
                        }
                        case MT_MODE_CMD.BREATH:
                        {

                            NavigationViewModel.Instance.mix_top.led[i].breath.r = mtkb[i].LedColor.Color.R;
                            NavigationViewModel.Instance.mix_top.led[i].breath.g = mtkb[i].LedColor.Color.G;
                            NavigationViewModel.Instance.mix_top.led[i].breath.b = mtkb[i].LedColor.Color.B;
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 页面加载命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // The array has eight slots, so every grid child must be a MixTopKeyboardButton with
            // ColNum 0 to 7. Otherwise the foreach cast or the index throws.
            mtkb = new MixTopKeyboardButton[8];
            foreach (MixTopKeyboardButton kbBtn in (parameter as Grid).Children)
            {
                // When two children share a column, only the first goes into mtkb, but every child
                // still gets its state from mix_top below.
                if (mtkb[kbBtn.ColNum] == null)
                {
                    mtkb[kbBtn.ColNum] = kbBtn;
                }

                kbBtn.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mix_top.led[kbBtn.ColNum].actived);
                kbBtn.Mode = NavigationViewModel.Instance.mix_top.led[kbBtn.ColNum].mode;
                // Only NORMALLY and BREATH carry a stored colour. Other modes leave LedColor as
                // the button already had it.
                switch ((MT_MODE_CMD)kbBtn.Mode)
                {

                    case MT_MODE_CMD.NORMALLY:
                        {
                            kbBtn.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[kbBtn.ColNum].normally.r, 
                                                                               NavigationViewModel.Instance.mix_top.led[kbBtn.ColNum].normally.g, 
                                                                               NavigationViewModel.Instance.mix_top.led[kbBtn.ColNum].normally.b));
                            break;
                        }
                    case MT_MODE_CMD.BREATH:
                        {
                            kbBtn.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[kbBtn.ColNum].breath.r, 
                                                                               NavigationViewModel.Instance.mix_top.led[kbBtn.ColNum].breath.g, 
                                                                               NavigationViewModel.Instance.mix_top.led[kbBtn.ColNum].breath.b));
                            break;
                        }
                }
            }
            // OPEN runs after mtkb is filled, because the setters and the page thread it starts
            // index into mtkb.
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// 页面命令执行判断：目前所有页面命令均可执行
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// 页面命令执行
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The parse is case-insensitive, and an unknown name throws.
            MixTopPageCmd cmd = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MixTopPageCmd.OPEN:
                {
                    // The page thread is created on the first OPEN only, with the argument 30.
                    // Later OPENs only set mre again.
                    if(tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                }
                case MixTopPageCmd.NORMALLY:
                {
                    // Mode and stored colour are set on the button before BindingDelegate copies
                    // them into the view-model properties. This way the colour page opens with the
                    // colour saved for this key in this mode.
                    curLed.Mode = (Byte)MT_MODE_CMD.NORMALLY;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.r,
                                                            NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.g,
                                                            NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.b));
                    curLed.IsActived = true;
                    BindingDelegate();
                    // NORMALLY and BREATH both open the same MT_NormallyPage.
                    CurPage = new Uri("Keyboard/BraveRel_Max/MixTopKeyboard/MT_NormallyPage.xaml", UriKind.Relative);
                    SelectorUnDisplay();
                    break;
                }
                case MixTopPageCmd.BREATH:
                {
                    curLed.Mode = (Byte)MT_MODE_CMD.BREATH;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.r,
                                                            NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.g,
                                                            NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.b));
                    curLed.IsActived = true;
                    BindingDelegate();
                    CurPage = new Uri("Keyboard/BraveRel_Max/MixTopKeyboard/MT_NormallyPage.xaml", UriKind.Relative);
                    SelectorUnDisplay();
                    break;
                }
                case MixTopPageCmd.GRADIENT:
                {
                    // GRADIENT has no colour page and makes no binding. CurLedMode and
                    // CurLedActiced are set directly, so their setters update mtkb and bump
                    // newTaskID.
                    curLed.Mode = (Byte)MT_MODE_CMD.GRADIENT;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    SelectorUnDisplay();
                    break;
                }
                case MixTopPageCmd.RESET:
                {
                    // Setting the flag deactivates the key. SELECTOR_RETURN then drops curLed, but
                    // curLedColNum still names the column, so the next page thread pass sends the
                    // reset for it.
                    CurLedReset = true;
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                }

                case MixTopPageCmd.SELECTOR_RETURN:
                {
                    SelectorUnDisplay();
                    // Guarded because curLed may already be null, for instance after
                    // CurLed_ClearBinding.
                    if(curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                }

                case MixTopPageCmd.SUB_CLOSE_OVER:
                {
                    CurPage = null;
                    break;
                }
            }
        }

        /// <summary>
        /// 显示选择器
        /// </summary>
        void SelectorDisplay()
        {
            // Assigning only on change avoids raising SelectorVisible again when it is already
            // shown.
            if(SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// 取消选择器
        /// </summary>
        void SelectorUnDisplay()
        {
            if(SelectorVisible == Visibility.Visible)
            {
                // Hidden rather than Collapsed, so the selector keeps its layout space.
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 页面线程
        /// </summary>
        public override void PageThread_Proc()
        {
            // Nothing is written while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The current column's state is stored into mix_top before the record is built,
                // and a reset below overwrites it.
                NavigationViewModel.Instance.mix_top.led[curLedColNum].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mix_top.led[curLedColNum].mode = CurLedMode;

                // Each pass fills row writeAddr of the send buffer. Bytes 0 and 1 get the fixed
                // value 8, byte 2 the column, byte 5 the active flag (or 255 on reset), byte 6 the
                // mode, and bytes 7 to 9 the colour.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;            
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = curLedColNum;
                // Reading CurLedReset clears it, so a reset goes out in one pass only. That record
                // carries 255 in byte 5, leaves bytes 6 to 9 unwritten, and puts mix_top back to
                // its default values.
                if(CurLedReset)
                {
                    NavigationViewModel.Instance.mix_top.led[curLedColNum].actived = 0;
                    NavigationViewModel.Instance.mix_top.led[curLedColNum].mode = 1;
                    NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.r = 255;
                    NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.g = 0;
                    NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.b = 255;

                    NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.r = 255;
                    NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.g = 0;
                    NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.b = 255;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 255;
                }
                else
                {
                    if (CurLedActiced)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)BOOL.TRUE;
                    }
                    else
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)BOOL.FALSE;
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedMode;

                    // CurLedColor is a WPF brush owned by the UI thread, so its colour is read
                    // there. Invoke waits until the delegate finishes, so bytes 7 to 9 are in
                    // place before writeAddr moves on.
                    Application.Current.Dispatcher.Invoke(delegate { PageThread_ActionInvoke(); });
                }
                // writeAddr steps by one and wraps at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
	        }
        }

        void PageThread_ActionInvoke()
        {
            // With no colour set yet, bytes 7 to 9 keep whatever that row held before.
            if(CurLedColor != null)
            {
                // PageThread_Proc has just set this mode from CurLedMode, so the colour lands in
                // the slot of the mode being sent.
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mix_top.led[curLedColNum].mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        {
                            NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.r = CurLedColor.Color.R;
                            NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.g = CurLedColor.Color.G;
                            NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.b = CurLedColor.Color.B;
                            break;
                        }
                    case MT_MODE_CMD.BREATH:
                        {
                            NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.r = CurLedColor.Color.R;
                            NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.g = CurLedColor.Color.G;
                            NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.b = CurLedColor.Color.B;
                            break;
                        }
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CurLedColor.Color.B;
            }
        }
    }
}
