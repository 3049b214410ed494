/*
 * View model for a keyboard lighting page that mirrors a 6-row by 15-column grid of key LED
 * buttons plus two indicator buttons, reading and writing per-LED settings held in
 * NavigationViewModel.Instance.mixTop and NavigationViewModel.Instance.indicator.
 * LoadedCmd_Execute collects the buttons from a Grid and loads stored state into them.
 * KeyCmd_Execute selects one button, PageCmd_Execute applies a mode and binds that button to the
 * CurLed* properties, and the setters spread each change over one key, its row or the whole grid
 * depending on MT_SingleState. Each change bumps newTaskID, and PageThread_Proc, the page-thread
 * callback started through PageThreadInit, packs the selected LED into a record of the active HID
 * connection's 512-slot send ring. UnloadedCmd_Execute pauses that thread and writes every
 * button's state back into the stored table; buttons are indexed [row, column] while stored LED
 * entries are indexed [column, row].
 */
#region Using Directives

using System;

using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using System.Windows.Controls;

using Microsoft.Win32;

using RenraDex.Helpers;
using System.Windows.Data;

using RenraDex.UserControl;


#endregion

namespace RenraDex.Keyboard.M75F
{
    public class MixTopViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared instance, created on the first read of Instance; the setter can replace it, and
        /// assigning null makes the next read create a fresh one.
        /// </summary>
        static MixTopViewModel _Instance = null;
        public static MixTopViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MixTopViewModel();
                }
                return MixTopViewModel._Instance;
            }
            set { MixTopViewModel._Instance = value; }
        }

        /// <summary>
        /// Button chosen by KeyCmd_Execute, or null when nothing is selected; between
        /// CurLed_MakeBinding and CurLed_ClearBinding its colour, mode and active flag follow the
        /// CurLed* properties one way.
        /// </summary>
        public MixTopKeyboardButton curLed;
        /// <summary>
        /// Key buttons indexed [row, column] in a 6 by 15 table built by LoadedCmd_Execute;
        /// positions with no button stay null, which is why the row and whole-grid loops check for
        /// null.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;
        /// <summary>
        /// The two indicator buttons, each stored at its own IndicatorIndex.
        /// </summary>
        public MixTopKeyboardButton[] indicator;

        /// <summary>
        /// Column, row and indicator index of the selected button, copied in KeyCmd_Execute and
        /// used by every setter and by the send code to address the stored entry, which is indexed
        /// [column, row].
        /// </summary>
        private byte colNum;
        private byte rowNum;
        private byte indicatorIndex;


        public MixTopViewModel()
        {
            // Each grid button's command runs KeyCmd_Execute with the clicked button as its
            // parameter.
            this.KeyCmd = new RelayCommand(this.KeyCmd_Execute);
        }

        /// <summary>
        /// When FnCtrlSwap is set, the Fn and Ctrl labels trade places, so this returns the Ctrl
        /// name and CtrlText returns the Fn name.
        /// </summary>
        public string FnText
        {
            get
            {

                return NavigationViewModel.Instance.FnCtrlSwap ? WebImageLinker.Resources.KeyName.Ctrl : WebImageLinker.Resources.KeyName.Fn;
            }
        }

        public string CtrlText
        {
            get
            {

                return NavigationViewModel.Instance.FnCtrlSwap ? WebImageLinker.Resources.KeyName.Fn : WebImageLinker.Resources.KeyName.Ctrl;
            }
        }




        /// <summary>
        /// Kept directly in the shared device configuration rather than in a field here; no change
        /// notification is raised.
        /// </summary>
        public byte MT_BreathSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.mtBreathSpeed; }
            set
            {
                if (value != NavigationViewModel.Instance.devCfg.mtBreathSpeed)
                {
                    NavigationViewModel.Instance.devCfg.mtBreathSpeed = value;
                    // Only a real change bumps a counter, and it is
                    // NavigationViewModel.Instance.newTaskID, the navigation model's counter, not
                    // this page's newTaskID.
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        public byte MT_GradientSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.mtGradientSpeed; }
            set
            {
                if (value != NavigationViewModel.Instance.devCfg.mtGradientSpeed)
                {
                    NavigationViewModel.Instance.devCfg.mtGradientSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }



        private Visibility selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Assigned through SelectorShow and SelectorHide, which only write when the value really
        /// changes.
        /// </summary>
        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set
            {
                selectorVisible = value;

                this.RaisePropertyChanged("SelectorVisible");
            }
        }



        private bool isIndicator = false; //是否指示灯
        /// <summary>
        /// Set from the selected button in KeyCmd_Execute; when true, the colour setter targets
        /// indicator[indicatorIndex] and the active flag and reset setters leave the key grid
        /// alone.
        /// </summary>
        public bool IsIndicator
        {
            get { return isIndicator; }
            set
            {
                isIndicator = value;

                this.RaisePropertyChanged("IsIndicator");
            }
        }

        private bool curLedActiced = false;
        /// <summary>
        /// Stores the flag and, for key LEDs, copies it to the buttons chosen by MT_SingleState: 1
        /// the selected key, 2 every button in its row, 5 every button in the grid; any other scope
        /// touches no button. The notification feeds the one-way binding on the selected button,
        /// and the newTaskID bump records a change in the counter that UnloadedCmd_Execute copies
        /// into oldTaskID.
        /// </summary>
        public bool CurLedActiced
        {
            get { return curLedActiced; }
            set
            {
                curLedActiced = value;

                if (!IsIndicator)
                {
                    switch (this.MT_SingleState)
                    {
                        case 1://单键

                            // Single scope expects a button at the selected position, which holds
                            // when the position came from a clicked button.
                            this.mtkb[this.rowNum, this.colNum].IsActived = value;

                            break;

                        case 2://横向
                            // Row scope walks the 15 columns of the selected row, e.g. rowNum 2
                            // visits mtkb[2,0] through mtkb[2,14], skipping empty positions.
                            for (uint i = 0; i < 15; i++)
                            {
                                if (this.mtkb[this.rowNum, i] != null)
                                {
                                    this.mtkb[this.rowNum, i].IsActived = value;
                                }
                            }
                            break;

                        case 5://整体
                            // Whole scope: outer loop over 15 columns, inner over 6 rows, so all
                            // 90 positions are visited.
                            for (uint i = 0; i < 15; i++)
                            {
                                for (uint j = 0; j < 6; j++)
                                {
                                    if (this.mtkb[j, i] != null)
                                    {
                                        this.mtkb[j, i].IsActived = value;
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }

                this.RaisePropertyChanged("CurLedActiced");
                this.newTaskID++;

            }
        }



        private byte curLedMode;             //灯光模式
        /// <summary>
        /// Unlike the colour and active-flag setters it does not check IsIndicator and raises no
        /// change notification; it always spreads the mode over the MT_SingleState scope (1, 2 or 5
        /// as in CurLedActiced) and bumps newTaskID.
        /// </summary>
        public byte CurLedMode
        {
            get { return curLedMode; }
            set
            {
                curLedMode = value;

                switch (this.MT_SingleState)
                {
                    case 1://单键

                        this.mtkb[this.rowNum, this.colNum].Mode = value;

                        break;

                    case 2://横向
                        for (uint i = 0; i < 15; i++)
                        {
                            if (this.mtkb[this.rowNum, i] != null)
                            {
                                this.mtkb[this.rowNum, i].Mode = value;
                            }
                        }
                        break;

                    case 5://整体
                        for (uint i = 0; i < 15; i++)
                        {
                            for (uint j = 0; j < 6; j++)
                            {
                                if (this.mtkb[j, i] != null)
                                {
                                    this.mtkb[j, i].Mode = value;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }

                this.newTaskID++;
            }
        }



        private SolidColorBrush curLedColor = null;             //灯光颜色
        /// <summary>
        /// Acts only when a different brush instance is assigned; the comparison is by reference,
        /// so a new brush with the same colour still counts as a change. Key LEDs receive the brush
        /// over the MT_SingleState scope, an indicator gets it on indicator[indicatorIndex], and
        /// every button reached ends up sharing that one brush object.
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get { return curLedColor; }
            set
            {
                if (this.curLedColor != value)
                {
                    this.curLedColor = value;

                    if (!IsIndicator)
                    {
                        switch (this.MT_SingleState)
                        {
                            case 1://单键

                                this.mtkb[this.rowNum, this.colNum].LedColor = value;

                                break;

                            case 2://横向
                                for (uint i = 0; i < 15; i++)
                                {
                                    if (this.mtkb[this.rowNum, i] != null)
                                    {
                                        this.mtkb[this.rowNum, i].LedColor = value;
                                    }
                                }
                                break;

                            case 5://整体
                                for (uint i = 0; i < 15; i++)
                                {
                                    for (uint j = 0; j < 6; j++)
                                    {
                                        if (this.mtkb[j, i] != null)
                                        {
                                            this.mtkb[j, i].LedColor = value;
                                        }
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        indicator[this.indicatorIndex].LedColor = value;
                    }

                    this.RaisePropertyChanged("CurLedColor");
                    this.newTaskID++;
                }
            }
        }



        /// <summary>
        /// Reads and writes the stored normally.a byte in mixTop.led, indexed [column, row], rather
        /// than a button property; there is no IsIndicator check and nothing happens unless the
        /// value really changes.
        /// </summary>
        public byte CurLedA //A参数
        {
            get { return NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].normally.a; }
            set
            {
                if (NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].normally.a != value)
                {
                    switch (this.MT_SingleState)
                    {
                        case 1://单键
                            NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].normally.a = value;
                            break;

                        case 2://横向
                            for (uint cnt = 0; cnt < 15; cnt++)
                            {
                                NavigationViewModel.Instance.mixTop.led[cnt, this.rowNum].normally.a = value;
                            }
                            for (uint cnt = 0; cnt < 15; cnt++)
                            {
                                NavigationViewModel.Instance.mixTop.led[cnt, this.rowNum].normally.a = value;
                            }
                            // In row scope, row 0 additionally writes the entry at column 12, row
                            // 3.
                            if (this.rowNum == 0)
                            {
                                NavigationViewModel.Instance.mixTop.led[12, 3].normally.a = value;
                            }
                            break;

                        case 5://整体
                            // Whole scope covers all 15 by 6 stored entries.
                            for (uint i = 0; i < 15; i++)
                            {
                                for (uint j = 0; j < 6; j++)
                                {
                                    NavigationViewModel.Instance.mixTop.led[i, j].normally.a = value;
                                }
                            }
                            break;

                        default:
                            break;
                    }



                    this.RaisePropertyChanged("CurLedA");
                    this.newTaskID++;
                }
            }
        }



        private byte singleState = 1;
        /// <summary>
        /// Zero is ignored, and the notification is raised only on a real change. The setters
        /// handle 1 (single key), 2 (row) and 5 (whole grid); the value is also cast to MT_CMD and
        /// sent in byte 2 of every key record by SendMTData.
        /// </summary>
        public byte MT_SingleState
        {
            get { return singleState; }
            set
            {
                if (value != 0)
                    if (singleState != value)
                    {
                        singleState = value;
                        RaisePropertyChanged("MT_SingleState");
                    }
            }
        }


        private bool resetLed = false;
        /// <summary>
        /// Read-once flag: the getter returns true once after the flag was set and clears it in the
        /// same call, so whichever code reads it first consumes the reset. PageThread_Proc reads it
        /// for key LEDs and DotSend1 for indicators.
        /// </summary>
        public bool CurLedReset
        {
            get
            {
                if (resetLed)
                {
                    resetLed = false;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // Setting it writes the backing fields directly, bypassing their setters, so
                // colour and mode are not spread over the scope and no notifications are raised;
                // for key LEDs it then clears IsActived on the buttons of the current scope.
                resetLed = value;

                if (!IsIndicator)
                {
                    this.curLedActiced = false;
                    this.curLedMode = (byte)MT_MODE_CMD.NORMALLY;
                    // Magenta (255, 0, 255), the same colour PageThread_Proc and DotSend1 store as
                    // the reset default.
                    this.curLedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                    switch (this.MT_SingleState)
                    {
                        case 1://单键

                            this.mtkb[this.rowNum, this.colNum].IsActived = false;

                            break;

                        case 2://横向
                            for (uint cnt = 0; cnt < 15; cnt++)
                            {
                                if (this.mtkb[this.rowNum, cnt] != null)
                                {
                                    this.mtkb[this.rowNum, cnt].IsActived = false;
                                }
                            }
                            break;

                        case 5://整体
                            for (uint i = 0; i < 15; i++)
                            {
                                for (uint j = 0; j < 6; j++)
                                {
                                    if (this.mtkb[j, i] != null)
                                    {
                                        this.mtkb[j, i].IsActived = false;
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }

                // Bumped for indicators as well, even though only the flag changed for them.
                this.newTaskID++;
            }
        }




        /// <summary>
        /// Copies the selected button's current values into the CurLed* properties first, so with
        /// row or whole scope its colour, mode and active flag spread to the other buttons in that
        /// scope; then it binds the button's dependency properties one way to those properties so
        /// later edits on the sub page show on it. Indicators get no mode binding.
        /// </summary>
        private void CurLed_MakeBinding()
        {
            this.CurLedColor = this.curLed.LedColor;
            this.curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("CurLedColor"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            if (!IsIndicator)
            {
                this.CurLedMode = this.curLed.Mode;
                this.curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding
                {
                    Source = this,
                    Path = new PropertyPath("CurLedMode"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
            }

            this.CurLedActiced = this.curLed.IsActived;
            this.curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("CurLedActiced"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        /// <summary>
        /// Clearing a binding drops the value it supplied, so each property is rewritten as a local
        /// value right after its binding is removed, leaving the button showing the last edited
        /// state. It then unchecks and deselects the button; with no selection it does nothing.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (this.curLed != null)
            {
                BindingOperations.ClearBinding(this.curLed, MixTopKeyboardButton.LedColorProperty);
                this.curLed.LedColor = this.CurLedColor;

                BindingOperations.ClearBinding(this.curLed, MixTopKeyboardButton.ModeProperty);
                this.curLed.Mode = this.CurLedMode;

                BindingOperations.ClearBinding(this.curLed, MixTopKeyboardButton.IsActivedProperty);
                this.curLed.IsActived = this.CurLedActiced;
                this.curLed.IsChecked = false;

                this.curLed = null;
            }
        }




        #region Command...

        private RelayCommand keyCmd;
        /// <summary>
        /// [GetSet] 
        /// </summary>
        public RelayCommand KeyCmd
        {
            get { return this.keyCmd; }
            set { this.keyCmd = value; }
        }

        /// <summary>
        /// Handles a click on a grid button: closes any open sub page, records the button with its
        /// column, row and indicator index for the setters and the send code, and shows the
        /// selector menu.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (this.CurPage != null)
                this.CurPage = null;

            // The parameter must be a MixTopKeyboardButton; anything else leaves curLed null and
            // the IsIndicator read below throws NullReferenceException.
            curLed = parameter as MixTopKeyboardButton;

            if (curLed.IsIndicator)
            {
                this.IsIndicator = true;
            }
            else
            {
                this.IsIndicator = false;
            }

            this.colNum = curLed.ColNum;
            this.rowNum = curLed.RowNum;
            this.indicatorIndex = curLed.IndicatorIndex;

            this.SelectorShow();
        }






        /// <summary>
        /// Teardown order: clear the selected button's bindings so its final values stay as local
        /// values, hide the menu and sub page, pause the page thread with mre.Reset and make
        /// oldTaskID equal newTaskID, then copy every button's active flag, mode and colour back
        /// into the stored table.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            this.CurLed_ClearBinding();  //清除绑定

            this.SelectorHide();
            this.CurPage = null;

            if (this.tPage != null)
            {
                this.mre.Reset();
                this.oldTaskID = this.newTaskID;
            }

            // cnt walks columns and cnt1 rows, matching mtkb[row, column] and led[column, row];
            // e.g. the button at row 1, column 4 is written to led[4, 1].
            for (uint cnt = 0; cnt < 15; cnt++)
            {
                for (uint cnt1 = 0; cnt1 < 6; cnt1++)
                {
                    if (this.mtkb[cnt1, cnt] != null)
                    {
                        NavigationViewModel.Instance.mixTop.led[cnt, cnt1].actived = Convert.ToByte(this.mtkb[cnt1, cnt].IsActived);
                        NavigationViewModel.Instance.mixTop.led[cnt, cnt1].mode = this.mtkb[cnt1, cnt].Mode;

                        // The colour goes to the normally or breath slot according to the mode
                        // just stored; other modes keep their stored colours untouched.
                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[cnt, cnt1].mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                NavigationViewModel.Instance.mixTop.led[cnt, cnt1].normally.r = this.mtkb[cnt1, cnt].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[cnt, cnt1].normally.g = this.mtkb[cnt1, cnt].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[cnt, cnt1].normally.b = this.mtkb[cnt1, cnt].LedColor.Color.B;
                                break;
                            case MT_MODE_CMD.BREATH:
                                NavigationViewModel.Instance.mixTop.led[cnt, cnt1].breath.r = this.mtkb[cnt1, cnt].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[cnt, cnt1].breath.g = this.mtkb[cnt1, cnt].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[cnt, cnt1].breath.b = this.mtkb[cnt1, cnt].LedColor.Color.B;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }






        /// <summary>
        /// Builds the button tables from the Grid passed as parameter, loads stored state into them
        /// and then opens the page, which creates or resumes the page thread. The foreach casts
        /// every Grid child to MixTopKeyboardButton, so the Grid must hold only such buttons.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.mtkb = new MixTopKeyboardButton[6, 15];
            this.indicator = new MixTopKeyboardButton[2];
            foreach (MixTopKeyboardButton item in (parameter as Grid).Children)
            {
                if (item.IsIndicator)
                {
                    // A later indicator with the same index replaces an earlier one.
                    indicator[item.IndicatorIndex] = item;
                }
                else
                {
                    // If two buttons claim the same row and column, the first one found is kept.
                    if (this.mtkb[item.RowNum, item.ColNum] == null)
                    {
                        this.mtkb[item.RowNum, item.ColNum] = item;
                    }
                }
            }

            //载入上次的配置内存镜像
            this.InitMtkbData();


            // OPEN runs last so the page thread only starts once the buttons hold the stored
            // state.
            this.PageCmd.Execute("OPEN");
        }


        /// <summary>
        /// Pushes the stored table into the buttons: active flag and mode from led[column, row],
        /// then the colour from the normally or breath slot for those modes; other modes keep the
        /// button's current brush. Called after loading and after a successful import.
        /// </summary>
        void InitMtkbData()
        {
            foreach (var item in this.mtkb)
            {
                if (item != null)
                {
                    item.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].actived);
                    item.Mode = NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].mode;
                    switch ((MT_MODE_CMD)item.Mode)
                    {
                        case MT_MODE_CMD.NORMALLY:
                            item.LedColor =
                                new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].normally.r,
                                                                  NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].normally.g,
                                                                  NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].normally.b));
                            break;
                        case MT_MODE_CMD.BREATH:
                            item.LedColor =
                                new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].breath.r,
                                                                  NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].breath.g,
                                                                  NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].breath.b));
                            break;
                        default:
                            break;
                    }
                }
            }


            // Expects both indicator slots to have been filled from the Grid; each takes its
            // colour from indicator.led at its own index.
            foreach (var item in this.indicator)
            {
                item.LedColor =
                                new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.indicator.led[item.IndicatorIndex].r, NavigationViewModel.Instance.indicator.led[item.IndicatorIndex].g, NavigationViewModel.Instance.indicator.led[item.IndicatorIndex].b));
            }


            // Every load or import returns the page to single-key scope.
            this.MT_SingleState = 1;
        }



        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Dispatches a page command given as a string; Enum.Parse ignores case, so
        /// "Sub_Close_Over" selects SUB_CLOSE_OVER, and a name that matches no member throws.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MixTopPageCmd cmd = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MixTopPageCmd.OPEN://打开菜单页
                    {
                        // The page thread is created only once, with the argument 30; mre.Set lets
                        // it run again after UnloadedCmd_Execute reset it.
                        if (this.tPage == null)
                            this.PageThreadInit(30);

                        this.mre.Set();
                        this.IsEnabled = true;

                        break;
                    }
                case MixTopPageCmd.NORMALLY://常亮
                    // Switches the selected key to steady mode showing its stored normally colour,
                    // or shows an indicator's stored colour, and marks it active before binding.
                    if (!IsIndicator)
                    {
                        this.curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
                        this.curLed.LedColor =
                                new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].normally.r,
                                                                  NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].normally.g,
                                                                  NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].normally.b));
                    }
                    else
                    {
                        this.curLed.LedColor =
                                new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.indicator.led[indicatorIndex].r,
                                                                  NavigationViewModel.Instance.indicator.led[indicatorIndex].g,
                                                                  NavigationViewModel.Instance.indicator.led[indicatorIndex].b));
                    }

                    this.curLed.IsActived = true;
                    // Binding comes after the button was updated, because CurLed_MakeBinding
                    // copies the button's values into the CurLed* properties and spreads them over
                    // the current scope.
                    this.CurLed_MakeBinding();


                    // Opening the sub page and hiding the selector leave the selected button bound
                    // until CurLed_ClearBinding runs.
                    this.CurPage = new Uri("SubPage/LedMenu/NormallyPage.xaml", UriKind.Relative);
                    this.SelectorHide();

                    break;
                case MixTopPageCmd.BREATH://呼吸
                    // Same steps as NORMALLY but with the stored breath colour; indicators keep
                    // their current colour, and both modes open the same sub page.
                    if (!IsIndicator)
                    {
                        this.curLed.Mode = (byte)MT_MODE_CMD.BREATH;
                        this.curLed.LedColor =
                                new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].breath.r,
                                                                  NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].breath.g,
                                                                  NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].breath.b));
                    }

                    this.curLed.IsActived = true;
                    this.CurLed_MakeBinding();

                    this.CurPage = new Uri("SubPage/LedMenu/NormallyPage.xaml", UriKind.Relative);
                    this.SelectorHide();

                    break;
                case MixTopPageCmd.GRADIENT://流光
                    // No colour and no binding: mode and active flag are set on the button and
                    // pushed through CurLedMode and CurLedActiced so the whole scope gets them and
                    // newTaskID is bumped, then the sub page is closed by a direct call rather
                    // than through PageCmd.
                    if (!IsIndicator)
                    {
                        this.curLed.Mode = (byte)MT_MODE_CMD.GRADIENT;
                        this.curLed.IsActived = true;
                        this.CurLedMode = this.curLed.Mode;
                        this.CurLedActiced = this.curLed.IsActived;
                    }

                    PageCmd_Execute("Sub_Close_Over");
                    break;
                case MixTopPageCmd.RESET:
                    // Setting CurLedReset arms the read-once flag and deactivates the scope's
                    // buttons; the stored entry and the device record are reset later by
                    // PageThread_Proc or DotSend1.
                    CurLedReset = true;
                    this.PageCmd.Execute("Sub_Close_Over");

                    break;
                case MixTopPageCmd.SELECTOR_RETURN://关闭按钮选择菜单
                    // Deselects without clearing bindings, since bindings are only made once a
                    // mode command has run.
                    this.SelectorHide();
                    if (this.curLed != null)
                    {
                        this.curLed.IsChecked = false;
                        this.curLed = null;
                    }

                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER://关闭子页
                    this.CurPage = null;

                    break;

                case MixTopPageCmd.EXPORT:
                    // Saves the MEM_NUM.MT_M1 memory image to the chosen file; a cancelled dialog
                    // does nothing.
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "bin files (*.bin)|*.bin|All files (*.*)|*.*";
                    bool? dialogResultSave = saveFileDialog.ShowDialog();
                    if (dialogResultSave == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MT_M1, true, saveFileDialog.FileName);
                    }
                    break;
                case MixTopPageCmd.IMPORT:
                    {
                        // EnabledLevel is decremented for the import; a cancelled dialog or a
                        // failed read increments it again, but only while it is below zero.
                        MainWindowViewModel.Instance.EnabledLevel--;

                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        openFileDialog.Filter = "bin files (*.bin)|*.bin|All files (*.*)|*.*";
                        bool? dialogResultOpen = openFileDialog.ShowDialog();
                        if (dialogResultOpen == true)
                        {
                            if (!NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.MT_M1, openFileDialog.FileName))
                            {
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                    MainWindowViewModel.Instance.EnabledLevel++;

                                // A failed read returns early, leaving the buttons and the device
                                // untouched.
                                return;
                            }

                            // On success the buttons are reloaded from the imported memory before
                            // the device is told to sync; SyncMemoryCMD restores EnabledLevel
                            // itself when there is no connection.
                            InitMtkbData();

                            SyncMemoryCMD();
                        }
                        else
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                MainWindowViewModel.Instance.EnabledLevel++;
                        }

                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Both selector helpers assign only when the state differs, so no redundant notification
        /// is raised; hiding uses Hidden, which keeps the layout space.
        /// </summary>
        void SelectorShow()
        {
            if (this.SelectorVisible != Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Visible;
            }
        }
        void SelectorHide()
        {
            if (this.SelectorVisible == Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Hidden;
            }
        }

        //---复制命令数据--
        public void SendMTData(MT_Led led, byte row, byte col, bool is_reset, MT_CMD cmd)
        {
            // Fills the ring-buffer slot at writeAddr of the active connection's send buffer: byte
            // 0 MASTER_PROC, byte 1 the constant 0x08, byte 2 the scope command, byte 3 column,
            // byte 4 row. A reset record puts 0xFF in byte 5 and writes nothing after it;
            // otherwise bytes 5 and 6 hold the active flag and mode.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC; ;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x08;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = col;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = row;

            if (is_reset)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xFF;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                   NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = led.actived;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = led.mode;

                // The payload follows the stored mode at the selected position, which is the same
                // entry every caller here passes as led. Steady mode sends a, r, g, b in bytes 7
                // to 10; breath sends r, g, b in bytes 8 to 10 and leaves byte 7 as it was in that
                // slot; other modes send no colour.
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].mode)
                {
                    case MT_MODE_CMD.NORMALLY://常量
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = led.normally.a;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.normally.r;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.normally.g;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.normally.b;

                        break;

                    case MT_MODE_CMD.BREATH://呼吸
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.breath.r;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.breath.g;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.breath.b;

                        break;
                    default:
                        break;
                }
            }

            // Advances the write index with wrap-around over 512 slots, e.g. 511 becomes 512 and
            // then 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= (512);
        }

        /// <summary>
        /// Builds one device record for the selected LED; with no connection (conn_index -1) it
        /// sends nothing. Brush colours are read inside Dispatcher.Invoke because a SolidColorBrush
        /// belongs to the UI thread that created it unless frozen.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
                return;

            if (!IsIndicator)
            {
                // Reading CurLedReset consumes the flag, so this branch runs once per RESET
                // command. Only the stored entry at the selected position gets the defaults,
                // whatever the scope; the record still carries the scope in byte 2.
                if (CurLedReset)
                {
                    NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].actived = 0;
                    NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].mode = (byte)MT_MODE_CMD.NORMALLY;
                    NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].normally.a = 255;
                    NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].normally.r = 255;
                    NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].normally.g = 0;
                    NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].normally.b = 255;
                    NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].breath.r = 255;
                    NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].breath.g = 0;
                    NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].breath.b = 255;

                    this.SendMTData(NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum],
                                    this.rowNum, this.colNum, true, (MT_CMD)this.MT_SingleState);
                }
                else
                {
                    // Active flag and mode are stored first so DotSend picks the colour slot
                    // matching the new mode.
                    NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].actived = Convert.ToByte(this.CurLedActiced);
                    NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].mode = this.CurLedMode;
                    App.Current.Dispatcher.Invoke(new Action(this.DotSend));


                    // Sent after DotSend returns, so the colour bytes come from the table DotSend
                    // just updated.
                    this.SendMTData(NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum],
                                    this.rowNum, this.colNum, false, (MT_CMD)this.MT_SingleState);
                }
            }
            else//指示灯
            {
                // Indicator record: bytes 0 to 2 are the header, the indicator command and the
                // index; DotSend1 fills the rest on the UI thread, then the slot advances as in
                // SendMTData.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.INDICATOR;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = this.indicatorIndex;

                App.Current.Dispatcher.Invoke(new Action(DotSend1));

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= (512);
            }


        }

        /// <summary>
        /// Queues a three-byte record (MASTER_PROC, 0x08, 0x07) after an import; with no connection
        /// it only restores EnabledLevel when it is below zero and returns.
        /// </summary>
        private void SyncMemoryCMD()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    MainWindowViewModel.Instance.EnabledLevel++;
                return;
            }

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x08;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x07;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= (512);
        }

        /// <summary>
        /// Runs on the UI thread for PageThread_Proc and copies the current brush colour into the
        /// stored slot of the stored mode. A null brush or a mode other than steady or breath
        /// leaves the table unchanged.
        /// </summary>
        private void DotSend()
        {
            if (this.CurLedColor != null)
            {
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].normally.r = this.CurLedColor.Color.R;
                        NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].normally.g = this.CurLedColor.Color.G;
                        NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].normally.b = this.CurLedColor.Color.B;
                        break;
                    case MT_MODE_CMD.BREATH:
                        NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].breath.r = this.CurLedColor.Color.R;
                        NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].breath.g = this.CurLedColor.Color.G;
                        NavigationViewModel.Instance.mixTop.led[this.colNum, this.rowNum].breath.b = this.CurLedColor.Color.B;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Completes the indicator record from the UI thread. Reading CurLedReset consumes the
        /// flag: on reset the stored colour and CurLedColor go back to magenta and byte 3 gets
        /// 0xFF; otherwise the current colour is stored and written to bytes 5 to 7.
        /// </summary>
        private void DotSend1()
        {
            if (CurLedReset)
            {
                NavigationViewModel.Instance.indicator.led[this.indicatorIndex].r = 255;
                NavigationViewModel.Instance.indicator.led[this.indicatorIndex].g = 0;
                NavigationViewModel.Instance.indicator.led[this.indicatorIndex].b = 255;

                // The new brush always differs by reference, so the setter pushes it to
                // indicator[indicatorIndex] and bumps newTaskID.
                this.CurLedColor = new SolidColorBrush(Color.FromRgb(255, 0, 255));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0xFF;

            }
            else
            {
                // Expects CurLedColor to be set, which CurLed_MakeBinding does for an indicator
                // selected through NORMALLY or BREATH.
                NavigationViewModel.Instance.indicator.led[this.indicatorIndex].r = this.CurLedColor.Color.R;
                NavigationViewModel.Instance.indicator.led[this.indicatorIndex].g = this.CurLedColor.Color.G;
                NavigationViewModel.Instance.indicator.led[this.indicatorIndex].b = this.CurLedColor.Color.B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = this.CurLedColor.Color.R;//顺序问题R、G、B
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = this.CurLedColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = this.CurLedColor.Color.B;
            }
        }
        #endregion
    }


}
