/*
 * Backs the Pro17 mix-top light grid. On load it gathers the grid's buttons into a 5-row by
 * 4-column array and fills them from the shared NavigationViewModel.mixTop table; on unload it
 * copies them back. A click remembers the button and shows a selector. Selector commands set a
 * mode, bind the button's colour, mode and on-state one way to the CurLed properties, and may open
 * a sub-page. The CurLed setters apply each value to one light, its row or every light, as
 * MixTopRegion says, and bump newTaskID. PageThread_Proc then stores the current light in mixTop
 * and queues a report for the connected device.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro17
{
    public class MixTopViewModel : Helpers.ViewModelBase
    {
        #region 属性
        /// <summary>
        /// Lazily created shared instance. MT_NormallyViewModel reaches this object through
        /// Instance to release bindings, and the setter lets another instance take its place.
        /// </summary>
        private static MixTopViewModel _Instance;

        public static MixTopViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MixTopViewModel();

                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// The button last clicked, or null once the selector is dismissed or its bindings are
        /// cleared. PageCmd and the binding helpers act on it.
        /// </summary>
        public MixTopKeyboardButton curLed;
        /// <summary>
        /// Column and row of the last clicked button. Unlike curLed they are not cleared, so
        /// PageThread_Proc still addresses the last light. ledRow indexes the first dimension of
        /// mtkb, while mixTop.led is indexed [ledCol, ledRow].
        /// </summary>
        private byte ledCol, ledRow;

        #region Margin
        /// <summary>
        /// Two fixed positions that FnMargin and AltMargin hand out, swapped according to RomVer.
        /// </summary>
        private Thickness fnMargin = new Thickness(481, 182, 0, 0);
        private Thickness altMargin = new Thickness(528, 182, 0, 0);

        public Thickness FnMargin
        {
            get
            {
                // When RomVer ends in "3", each getter returns its own margin; for any other last
                // character the two are swapped. So a RomVer ending in "3" gives Fn left 481 and
                // Alt 528, and one ending in "2" gives Fn 528 and Alt 481. RomVer must not be
                // empty, since Substring at Length - 1 would throw.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "3")
                    return fnMargin;
                else
                    return altMargin;
            }
        }

        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "3")
                    return altMargin;
                else
                    return fnMargin;
            }
        }
        #endregion

        /// <summary>
        /// 混合顶光灯光:呼吸率
        /// </summary>
        public byte MT_BreathSpeed
        {
            // Reads and writes the device configuration directly. The setter bumps newTaskID only
            // when the value really changes and raises no change notification; MT_GradientSpeed
            // below works the same way.
            get { return NavigationViewModel.Instance.devCfg.mtBreathSpeed; }
            set
            {
                if (NavigationViewModel.Instance.devCfg.mtBreathSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtBreathSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// 混合顶光灯光:渐变率
        /// </summary>
        public byte MT_GradientSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.mtGradientSpeed; }
            set
            {
                if (NavigationViewModel.Instance.devCfg.mtGradientSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtGradientSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Hidden until a key click calls ShowSelector.
        /// </summary>
        private System.Windows.Visibility _SelectorVisible = System.Windows.Visibility.Hidden;

        /// <summary>
        /// 混合顶灯光 选择器可见性
        /// </summary>
        public System.Windows.Visibility SelectorVisible
        {
            get { return _SelectorVisible; }
            set
            {
                _SelectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }

        private bool _CurLedActiced = false;

        /// <summary>
        /// 单灯状态
        /// </summary>
        public bool CurLedActiced
        {
            get { return _CurLedActiced; }
            set
            {
                _CurLedActiced = value;
                // SINGLE changes only mtkb[ledRow, ledCol]. ROW walks the four columns of ledRow
                // and skips empty slots. ALL walks every row and column. With ROW and ledRow 2,
                // mtkb[2,0] to mtkb[2,3] change.
                switch (MixTopRegion)
                {
                    case (byte)KB_MIXTOP_REGION.SINGLE:
                        mtkb[ledRow, ledCol].IsActived = value;
                        break;
                    case (byte)KB_MIXTOP_REGION.ROW:
                        for (UInt32 i = 0; i < 4; i++)
                        {
                            if (mtkb[ledRow, i] != default(MixTopKeyboardButton))
                            {
                                mtkb[ledRow, i].IsActived = value;
                            }
                        }
                        break;
                    case (byte)KB_MIXTOP_REGION.ALL:
                        for (UInt32 i = 0; i < 4; i++)
                        {
                            // mtkb is indexed [row, col], so j (0 to 4) is the row and i (0 to 3)
                            // the column.
                            for (UInt32 j = 0; j < 5; j++)
                            {
                                if (mtkb[j, i] != default(MixTopKeyboardButton))
                                {
                                    mtkb[j, i].IsActived = value;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                OnPropertyChanged("CurLedActiced");
                // newTaskID grows on every set, even when the new value equals the old one.
                newTaskID++;
            }
        }

        /// <summary>
        /// The CurLedMode setter does not compare values and raises no notification, but it still
        /// spreads the mode over the region and bumps newTaskID each time.
        /// </summary>
        private byte _CurLedMode = (byte)MT_MODE_CMD.NORMALLY;

        /// <summary>
        /// 单灯模式
        /// </summary>
        public byte CurLedMode
        {
            get { return _CurLedMode; }
            set
            {
                _CurLedMode = value;
                switch (MixTopRegion)
                {
                    case (byte)KB_MIXTOP_REGION.SINGLE:
                        mtkb[ledRow, ledCol].Mode = value;
                        break;
                    case (byte)KB_MIXTOP_REGION.ROW:
                        for (UInt32 i = 0; i < 4; i++)
                        {
                            if (mtkb[ledRow, i] != default(MixTopKeyboardButton))
                            {
                                mtkb[ledRow, i].Mode = value;
                            }
                        }
                        break;
                    case (byte)KB_MIXTOP_REGION.ALL:
                        for (UInt32 i = 0; i < 4; i++)
                        {
                            for (UInt32 j = 0; j < 5; j++)
                            {
                                if (mtkb[j, i] != default(MixTopKeyboardButton))
                                {
                                    mtkb[j, i].Mode = value;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// Null until a light is first bound; PageThread_Proc skips the colour bytes while it is
        /// null.
        /// </summary>
        private System.Windows.Media.SolidColorBrush _CurLedColor;

        /// <summary>
        /// 单灯颜色
        /// </summary>
        public System.Windows.Media.SolidColorBrush CurLedColor
        {
            get { return _CurLedColor; }
            set
            {
                // Brushes are compared by reference, so a new brush with the same colour still
                // counts as a change and is spread over the region.
                if (_CurLedColor != value)
                {
                    _CurLedColor = value;
                    switch (MixTopRegion)
                    {
                        case (byte)KB_MIXTOP_REGION.SINGLE:
                            mtkb[ledRow, ledCol].LedColor = value;
                            break;
                        case (byte)KB_MIXTOP_REGION.ROW:
                            for (UInt32 i = 0; i < 4; i++)
                            {
                                if (mtkb[ledRow, i] != default(MixTopKeyboardButton))
                                {
                                    mtkb[ledRow, i].LedColor = value;
                                }
                            }
                            break;
                        case (byte)KB_MIXTOP_REGION.ALL:
                            for (UInt32 i = 0; i < 4; i++)
                            {
                                for (UInt32 j = 0; j < 5; j++)
                                {
                                    if (mtkb[j, i] != default(MixTopKeyboardButton))
                                    {
                                        mtkb[j, i].LedColor = value;
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    OnPropertyChanged("CurLedColor");
                    newTaskID++;
                }
            }
        }

        private byte _MixTopRegion = (byte)KB_MIXTOP_REGION.SINGLE;

        /// <summary>
        /// 混合区域设置
        /// </summary>
        public byte MixTopRegion
        {
            get { return _MixTopRegion; }
            set
            {
                // A value of 0 is ignored, and setting the current region again raises no
                // notification.
                if ((value != 0) && (_MixTopRegion != value))
                {
                    _MixTopRegion = value;
                    OnPropertyChanged("MixTopRegion");
                }
            }
        }

        private bool _CurLedReset = false;

        /// <summary>
        /// 还原灯效设置
        /// </summary>
        public bool CurLedReset
        {
            // A read-once flag: a true value is returned a single time and then cleared, so the
            // first reader after a reset consumes it. PageThread_Proc reads it once per run.
            get
            {
                if (_CurLedReset)
                {
                    _CurLedReset = false;
                    return true;
                }
                return false;
            }
            // Setting this property turns off every light in the current region, back in steady
            // mode with the default colour, whatever value is given, and it always queues a report.
            set
            {
                _CurLedReset = value;
                switch (MixTopRegion)
                {
                    case (byte)KB_MIXTOP_REGION.SINGLE:
                        mtkb[ledRow, ledCol].IsActived = false;
                        mtkb[ledRow, ledCol].Mode = 1;
                        mtkb[ledRow, ledCol].LedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                        break;
                    case (byte)KB_MIXTOP_REGION.ROW:
                        for (UInt32 i = 0; i < 4; i++)
                        {
                            if (mtkb[ledRow, i] != default(MixTopKeyboardButton))
                            {
                                mtkb[ledRow, i].IsActived = false;
                                mtkb[ledRow, i].Mode = 1;
                                mtkb[ledRow, i].LedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                            }
                        }
                        break;
                    case (byte)KB_MIXTOP_REGION.ALL:
                        for (UInt32 i = 0; i < 4; i++)
                        {
                            for (UInt32 j = 0; j < 5; j++)
                            {
                                if (mtkb[j, i] != default(MixTopKeyboardButton))
                                {
                                    mtkb[j, i].IsActived = false;
                                    mtkb[j, i].Mode = 1;
                                    mtkb[j, i].LedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// Each view-model property is loaded from the button before it is bound. A OneWay binding
        /// pushes the source value into the button at once, so binding first would overwrite the
        /// button with the previous light's state. Loading through the setters also spreads the
        /// value over MixTopRegion and bumps newTaskID.
        /// </summary>
        private void CurLed_SetBinding()
        {
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("CurLedColor"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("CurLedMode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("CurLedActiced"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        /// <summary>
        /// Removing a binding drops the bound value from the button. Each property is therefore
        /// written back from the view model right after its binding is cleared, so the button keeps
        /// what was shown. The button is then unchecked and forgotten.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            // Does nothing when no button is selected, so both the CLOSE command in
            // MT_NormallyViewModel and unload can call it.
            if (curLed != default(MixTopKeyboardButton))
            {
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                curLed.LedColor = CurLedColor;
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.ModeProperty);
                curLed.Mode = CurLedMode;
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.IsActivedProperty);
                curLed.IsActived = CurLedActiced;
                curLed.IsChecked = false;
                curLed = null;
            }
        }

        /// <summary>
        /// Buttons by [row, col], 5 by 4, built on load. Slots with no button stay null, and every
        /// loop over the array skips them.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;
        #endregion

        public MixTopViewModel()
        {
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
        }

        #region KeyCmd
        private RelayCommand _KeyCmd;

        /// <summary>
        /// 键盘点击命令
        /// </summary>
        public RelayCommand KeyCmd
        {
            get { return _KeyCmd; }
            set
            {
                _KeyCmd = value;
            }
        }

        public void KeyCmd_Execute(object parameter)
        {
            // A click first closes any open sub-page.
            if (CurPage != default(Uri))
            {
                CurPage = null;
            }

            // parameter must be the clicked MixTopKeyboardButton. Its row and column pick the
            // light for the selector commands and for PageThread_Proc.
            curLed = parameter as MixTopKeyboardButton;

            ledCol = curLed.ColNum;
            ledRow = curLed.RowNum;

            ShowSelector();
        }
        #endregion

        #region OnUnloadedCmd
        public override void UnloadedCmd_Execute(object parameter)
        {
            #region 卸载按键绑定
            // Bindings are released first so the buttons hold their final values before they are
            // copied into mixTop below.
            CurLed_ClearBinding();
            #endregion

            #region 关闭左键菜单
            HideSelector();
            #endregion

            CurPage = null;

            #region 结束页面线程
            // mre is reset here and set again by OPEN on the next load. The two task counters are
            // left equal. tPage is not cleared, so a later OPEN reuses the existing thread.
            if (tPage != default(Thread))
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }
            #endregion

            #region 灯效参数赋值
            // Copies every button back into mixTop.led, swapping [row, col] to [col, row]. The
            // colour goes only into the slot for the button's mode, and the other slot keeps its
            // earlier value. Modes other than NORMALLY and BREATH store no colour.
            for (UInt32 i = 0; i < 4; i++)
            {
                for (UInt32 j = 0; j < 5; j++)
                {
                    if (mtkb[j, i] != default(MixTopKeyboardButton))
                    {
                        NavigationViewModel.Instance.mixTop.led[i, j].actived = Convert.ToByte(mtkb[j, i].IsActived);
                        NavigationViewModel.Instance.mixTop.led[i, j].mode = mtkb[j, i].Mode;
                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[i, j].mode)
                        {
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
                            default:
                                break;
                        }
                    }
                }
            }
            #endregion
        }
        #endregion

        #region OnLoadedCmd
        public override void LoadedCmd_Execute(object parameter)
        {
            // Every child of the Grid must be a MixTopKeyboardButton, because foreach casts each
            // one, and RowNum must be below 5 and ColNum below 4. If two buttons share a cell, the
            // first keeps the slot, yet both are still filled from mixTop.
            mtkb = new MixTopKeyboardButton[5, 4];
            foreach (MixTopKeyboardButton button in (parameter as System.Windows.Controls.Grid).Children)
            {
                if (mtkb[button.RowNum, button.ColNum] == default(MixTopKeyboardButton))
                {
                    mtkb[button.RowNum, button.ColNum] = button;
                }

                button.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[button.ColNum, button.RowNum].actived);
                button.Mode = NavigationViewModel.Instance.mixTop.led[button.ColNum, button.RowNum].mode;
                // Only NORMALLY and BREATH carry a colour; other modes leave the button's colour
                // as it was.
                switch ((MT_MODE_CMD)(button.Mode))
                {
                    case MT_MODE_CMD.NORMALLY:
                        button.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[button.ColNum, button.RowNum].normally.r,
                            NavigationViewModel.Instance.mixTop.led[button.ColNum, button.RowNum].normally.g,
                            NavigationViewModel.Instance.mixTop.led[button.ColNum, button.RowNum].normally.b));
                        break;
                    case MT_MODE_CMD.BREATH:
                        button.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[button.ColNum, button.RowNum].breath.r,
                            NavigationViewModel.Instance.mixTop.led[button.ColNum, button.RowNum].breath.g,
                            NavigationViewModel.Instance.mixTop.led[button.ColNum, button.RowNum].breath.b));
                        break;
                    default:
                        break;
                }
            }
            // Each load starts in the single-light region, and OPEN then starts or resumes the
            // page thread.
            MixTopRegion = (byte)KB_MIXTOP_REGION.SINGLE;
            PageCmd.Execute("Open");
        }
        #endregion

        #region PageCmd
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "Open" and "Selector_Return" match their enum values. A
            // string outside the enum throws.
            MixTopPageCmd _cmd = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true);

            switch (_cmd)
            {
                case MixTopPageCmd.OPEN:
                    // The thread is created only while tPage is unset. Later OPENs just set mre
                    // again and re-enable the page.
                    if (tPage == default(Thread))
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                case MixTopPageCmd.NORMALLY:
                    // The mode and the stored colour for that mode are put on the button before
                    // binding, so CurLed_SetBinding copies them into the CurLed properties. A
                    // light whose normally colour is (0,128,255) shows that colour here, whatever
                    // its breath colour is.
                    curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].normally.r,
                        NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].normally.g,
                        NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].normally.b));
                    curLed.IsActived = true;
                    CurLed_SetBinding();
                    // NORMALLY and BREATH open the same sub-page; only the mode and the colour
                    // slot differ.
                    CurPage = new Uri("KeyboardPro17/MixTopNormally.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixTopPageCmd.BREATH:
                    curLed.Mode = (byte)MT_MODE_CMD.BREATH;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].breath.r,
                        NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].breath.g,
                        NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].breath.b));
                    curLed.IsActived = true;
                    CurLed_SetBinding();
                    CurPage = new Uri("KeyboardPro17/MixTopNormally.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixTopPageCmd.GRADIENT:
                    // GRADIENT has no colour and no sub-page. The mode and on-state go through the
                    // CurLed setters so the region gets them and newTaskID grows, then the
                    // selector closes without binding.
                    curLed.Mode = (byte)MT_MODE_CMD.GRADIENT;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    PageCmd_Execute("Selector_Return");
                    break;
                case MixTopPageCmd.RESET:
                    // The setter resets the region's buttons and bumps newTaskID; the flag stays
                    // true until PageThread_Proc reads it.
                    CurLedReset = true;
                    PageCmd.Execute("Selector_Return");
                    break;
                case MixTopPageCmd.SELECTOR_RETURN:
                    // Dismisses the selector without clearing bindings; the button is unchecked
                    // and forgotten, and ledCol and ledRow keep its position.
                    HideSelector();
                    if (curLed != default(MixTopKeyboardButton))
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    // Only forgets the sub-page. Bindings are released separately through
                    // CurLed_ClearBinding.
                    CurPage = null;
                    break;
            }
        }
        #endregion

        #region 选择器显示
        private void ShowSelector()
        {
            // The property is set only on a real change, so repeated clicks raise no extra
            // notifications.
            if (SelectorVisible != System.Windows.Visibility.Visible)
            {
                SelectorVisible = System.Windows.Visibility.Visible;
            }
        }

        private void HideSelector()
        {
            if (SelectorVisible == System.Windows.Visibility.Visible)
            {
                SelectorVisible = System.Windows.Visibility.Hidden;
            }
        }
        #endregion

        #region PageThread_Proc
        public override void PageThread_Proc()
        {
            // Nothing is stored or queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                #region 保存灯效参数
                // Only the light at [ledCol, ledRow] is saved into mixTop here, whatever the
                // region. The other lights changed by a row or all-lights edit reach mixTop when
                // the page unloads.
                NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].mode = CurLedMode;

                // Each queued report fills one row of sendBuf.data at writeAddr. Bytes 0 and 1
                // are the command channel and MASTER_CMD.MT, bytes 2 and 3 give column and row, and byte 4 gives
                // the region. Byte 5 is 0xff on reset and otherwise 0 or 1 for on or off. Byte 6
                // is the mode, and bytes 7 to 9 are R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MT;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = ledCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = ledRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MixTopRegion;
                // Reading CurLedReset clears it, so each reset is reported once. On reset both
                // colour slots get 255, 0, 255 and byte 5 is 0xff; bytes 6 to 9 are not written.
                if (CurLedReset)
                {
                    NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].actived = 0x00;
                    NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].mode = 0x01;
                    NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].normally.r = 255;
                    NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].normally.g = 0;
                    NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].normally.b = 255;
                    NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].breath.r = 255;
                    NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].breath.g = 0;
                    NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].breath.b = 255;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xff;
                }
                else
                {
                    if (CurLedActiced)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x01;
                    }
                    else
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x00;
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedMode;
                    // The brush is read through the UI dispatcher because a SolidColorBrush is a
                    // WPF DispatcherObject owned by the thread that made it. Invoke waits for the
                    // delegate, so bytes 7 to 9 are in place before writeAddr moves on. With no
                    // colour yet, those bytes and the stored colour stay unchanged.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        if (CurLedColor != default(SolidColorBrush))
                        {
                            switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].mode)
                            {
                                case MT_MODE_CMD.NORMALLY:
                                    NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].normally.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].normally.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].normally.b = CurLedColor.Color.B;
                                    break;
                                case MT_MODE_CMD.BREATH:
                                    NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].breath.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].breath.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[ledCol, ledRow].breath.b = CurLedColor.Color.B;
                                    break;
                                default:
                                    break;
                            }
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.R;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.G;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CurLedColor.Color.B;
                        }
                    }));
                }
                // The send buffer is a ring of 512 rows: a writeAddr of 511 becomes 512 and then
                // wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                #endregion
            }
        }
        #endregion
    }
}
