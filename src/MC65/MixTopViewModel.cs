using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using RenraDex.Helpers;
using System.Management;
using System.Windows.Threading;
using System.Windows.Input;
using RenraDex.Properties;

namespace RenraDex.Keyboard.MC65
{
    public class MixTopViewModel : ViewModelBase
    {
        private static MixTopViewModel _instance;

        /// <summary>
        /// Creates the shared view model on first read; assigning it replaces the object that every
        /// later reader gets.
        /// </summary>
        public static MixTopViewModel Instance
        {
            get
            {
                if (_instance is null)
                {
                    _instance = new MixTopViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Holds the page's buttons indexed [row, column], 5 by 16, filled by LoadedCmd_Execute; a
        /// slot stays null where the grid has no button. mixTop.led uses the opposite order,
        /// [column, row], so every copy between the two swaps the indices.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;

        #region 构造函数 

        public MixTopViewModel()
        {
            // KeyCmd expects the clicked button as its parameter.
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }

        #endregion

        #region 页面控制属性和函数

        #region 顶排键灯控制

        /// <summary>
        /// FnText and AltText return the two labels exchanged whenever FnAltSwap is set, so views
        /// bound to both swap their captions together.
        /// </summary>
        public string FnText
        {
            get
            {
                return NavigationViewModel.Instance.FnAltSwap ? "Fn" : "Alt";
            }
        }
        public string AltText
        {
            get
            {
                return NavigationViewModel.Instance.FnAltSwap ? "Alt" : "Fn";
            }
        }

        /// <summary>
        /// The speed setters write straight into the shared device configuration and advance
        /// NavigationViewModel's newTaskID, not this view model's, only when the value actually
        /// changes; no change notification is raised.
        /// </summary>
        public byte MT_BreathSpeed
        {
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
        /// Starts Hidden; the setter raises PropertyChanged on every assignment, which is why
        /// ShowSelector and HideSelector compare first.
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
                OnPropertyChanged(nameof(SelectorVisible));
            }
        }

        /// <summary>
        /// The button last clicked, or null; while a Normally or Breath sub page is open its
        /// LedColor, Mode and IsActived are bound one-way to the Cur* properties below.
        /// </summary>
        public MixTopKeyboardButton curLed; 

        /// <summary>
        /// Coordinates of the last clicked button; they stay set after curLed is cleared, and both
        /// start at 0, so before any click the Cur* properties and the page thread address position
        /// (0,0).
        /// </summary>
        byte MixTopLed_Col;
        byte MixTopLed_Row;

        bool _curLedActiced;
        public bool CurLedActiced
        {
            get
            {
                return _curLedActiced;
            }
            set
            {
                _curLedActiced = value;

                // Pushes the flag to the buttons by scope: TAB touches only mtkb[row, col] with no
                // null check, ROW the 16 slots of the selected row and ALL the whole 5 by 16 grid,
                // skipping empty slots. For example, in ROW state with row 2 selected, setting
                // true lights every non-null mtkb[2, 0..15]. A state outside the three cases
                // changes only the backing field.
                switch (MT_SingleState)
                {
                    case (int)MT_STATE.TAB:
                        mtkb[MixTopLed_Row, MixTopLed_Col].IsActived = value;
                        break;
                    case (int)MT_STATE.ROW:
                        for (uint c = 0; c < 16; c++)
                        {
                            if (mtkb[MixTopLed_Row, c] != null)
                            {
                                mtkb[MixTopLed_Row, c].IsActived = value;
                            }
                        }
                        break;
                    case (int)MT_STATE.ALL:
                        for (uint c = 0; c < 16; c++)
                        {
                            for (uint r = 0; r < 5; r++)
                            {
                                if (mtkb[r, c] != null)
                                {
                                    mtkb[r, c].IsActived = value;
                                }
                            }
                        }
                        break;
                }
                OnPropertyChanged(nameof(CurLedActiced));
                // newTaskID advances on every assignment, even when the value is unchanged.
                newTaskID++;
            }
        }
        byte _curLedMode;
        public byte CurLedMode
        {
            get
            {
                return _curLedMode;
            }
            set
            {
                _curLedMode = value;

                // Spreads the mode by the same TAB, ROW and ALL scope; this property raises no
                // PropertyChanged, so the bound curLed gets a new mode from these direct writes
                // rather than through its binding.
                switch (MT_SingleState)
                {
                    case (int)MT_STATE.TAB:
                        mtkb[MixTopLed_Row, MixTopLed_Col].Mode = value;
                        break;
                    case (int)MT_STATE.ROW:
                        for (uint c = 0; c < 16; c++)
                        {
                            if (mtkb[MixTopLed_Row, c] != null)
                            {
                                mtkb[MixTopLed_Row, c].Mode = value;
                            }
                        }
                        break;
                    case (int)MT_STATE.ALL:
                        for (uint c = 0; c < 16; c++)
                        {
                            for (uint r = 0; r < 5; r++)
                            {
                                if (mtkb[r, c] != null)
                                {
                                    mtkb[r, c].Mode = value;
                                }
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }

        SolidColorBrush _curLedColor;
        public SolidColorBrush CurLedColor
        {
            get
            {
                return _curLedColor;
            }
            set
            {
                // The comparison is by reference: reassigning the same brush object is ignored,
                // but a new brush with an equal color still spreads to the scope and advances
                // newTaskID.
                if (_curLedColor != value)
                {
                    _curLedColor = value;
                    switch (MT_SingleState)
                    {
                        case (int)MT_STATE.TAB:
                            mtkb[MixTopLed_Row, MixTopLed_Col].LedColor = value;
                            break;
                        case (int)MT_STATE.ROW:
                            for (uint c = 0; c < 16; c++)
                            {
                                if (mtkb[MixTopLed_Row, c] != null)
                                {
                                    mtkb[MixTopLed_Row, c].LedColor = value;
                                }
                            }
                            break;
                        case (int)MT_STATE.ALL:
                            for (uint c = 0; c < 16; c++)
                            {
                                for (uint r = 0; r < 5; r++)
                                {
                                    if (mtkb[r, c] != null)
                                    {
                                        mtkb[r, c].LedColor = value;
                                    }
                                }
                            }
                            break;
                    }
                    OnPropertyChanged(nameof(CurLedColor));
                    newTaskID++;
                }
            }
        }


        public byte CurLedA
        {
            get
            {
                // Reads and writes the normally alpha straight in the table rather than on a
                // button; the ROW and ALL cases index it as [c, row] and [c, r], matching its
                // column-first order, so ROW covers 16 lights and ALL 80.
                return NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].normally.a;
            }
            set
            {
                // The change check compares only against the selected light, so in ROW or ALL
                // state a value equal to the selected light's alpha is not spread even where other
                // lights differ.
                if (NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].normally.a != value)
                {
                    switch (MT_SingleState)
                    {
                        case (int)MT_STATE.TAB:
                            NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].normally.a = value;
                            break;
                        case (int)MT_STATE.ROW:
                            for (uint c = 0; c < 16; c++)
                            {
                                NavigationViewModel.Instance.mixTop.led[c, MixTopLed_Row].normally.a = value;
                            }
                            break;
                        case (int)MT_STATE.ALL:
                            for (uint c = 0; c < 16; c++)
                            {
                                for (uint r = 0; r < 5; r++)
                                {
                                    NavigationViewModel.Instance.mixTop.led[c, r].normally.a = value;
                                }
                            }
                            break;
                    }
                    OnPropertyChanged(nameof(CurLedA));
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Picks the scope, one key, one row or the whole grid, that the Cur* setters apply to;
        /// PageThread_Proc also casts it to MT_CMD as the command byte of each frame. Assigning 0
        /// is rejected and leaves the state as it was.
        /// </summary>
        byte _MT_SingleState = (int)MT_STATE.TAB;
        public byte MT_SingleState
        {
            get
            {
                return _MT_SingleState;
            }
            set
            {
                if (value != 0 && _MT_SingleState != value)
                {
                    _MT_SingleState = value;
                    OnPropertyChanged(nameof(MT_SingleState));
                }
            }
        }
        bool curLedReset = false;
        public bool CurLedReset
        {
            get
            {
                // One-shot flag: the getter returns true once and clears it, so PageThread_Proc,
                // which reads it on every call, queues exactly one reset frame per set.
                if (curLedReset)
                {
                    curLedReset = false;
                    return true;
                }
                return false;
            }
            set
            {
                // The backing fields are reset directly, bypassing their setters, so no color,
                // mode or PropertyChanged reaches the buttons; only IsActived is cleared on the
                // buttons in scope. The reset happens whatever value is assigned, but only true
                // arms the flag.
                curLedReset = value;
                _curLedActiced = false;
                _curLedMode = (byte)MT_MODE_CMD.NORMALLY;
                _curLedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));

                switch (MT_SingleState)
                {
                    case (int)MT_STATE.TAB:
                        mtkb[MixTopLed_Row, MixTopLed_Col].IsActived = false;
                        break;
                    case (int)MT_STATE.ROW:
                        for (uint c = 0; c < 16; c++)
                        {
                            if (mtkb[MixTopLed_Row, c] != null)
                            {
                                mtkb[MixTopLed_Row, c].IsActived = false;
                            }
                        }
                        break;
                    case (int)MT_STATE.ALL:
                        for (uint c = 0; c < 16; c++)
                        {
                            for (uint r = 0; r < 5; r++)
                            {
                                if (mtkb[r, c] != null)
                                {
                                    mtkb[r, c].IsActived = false;
                                }
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }


        void BindingLedData()
        {
            // Each value is copied from the button into the view model before its binding is set,
            // so the one-way binding's first transfer carries the button's own value back to it.
            // Because these assignments go through the scoped setters, in ROW or ALL state they
            // also copy the selected button's color, mode and flag onto the rest of its row or
            // grid.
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

        public void CurLed_ClearBinding()
        {
            // Clearing a binding removes the property's local value, which would drop the button
            // back to its default, so each property is reassigned from the view model right after.
            // With no selected button nothing happens.
            if (curLed != null)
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

        #endregion

        public RelayCommand KeyCmd { get; set; }


        public void KeyCmd_Execute(object parameter)
        {
            // An open sub page means the previous button is still bound; it is released and the
            // page closed before the new selection is taken.
            if (CurPage != null)
            {
                CurLed_ClearBinding();
                CurPage = null;
            }
            // A click on a different button releases the previous one; a repeated click on the
            // same button keeps it selected along with any bindings.
            if (!ReferenceEquals(curLed, parameter))
            {
                CurLed_ClearBinding();
            }
            // The parameter is expected to be a MixTopKeyboardButton; its RowNum and ColNum become
            // the coordinates used by every Cur* property and by the page thread.
            curLed = parameter as MixTopKeyboardButton;
            MixTopLed_Col = curLed.ColNum;
            MixTopLed_Row = curLed.RowNum;

            ShowSelector();

        }
        #endregion

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Unbinding first reassigns the selected button's local values, so the save loop below
            // reads what the user last saw.
            CurLed_ClearBinding();
            HideSelector();
            CurPage = null;

            // 说明曾经启动过页面线程。这时，要清空线程
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;// 关闭线程
            }

            // 保存当前窗口修改之后的数据
            for (uint m = 0; m < 16; m++)
            {
                for (uint n = 0; n < 5; n++)
                {
                    if (mtkb[n, m] != null)
                    {
                        // Buttons are indexed [n, m] and the table [m, n]; for example the button
                        // at row 1, column 3 is saved into mixTop.led[3, 1].
                        NavigationViewModel.Instance.mixTop.led[m, n].actived = Convert.ToByte(mtkb[n, m].IsActived);
                        NavigationViewModel.Instance.mixTop.led[m, n].mode = mtkb[n, m].Mode;

                        // Only NORMALLY and BREATH colors are written back, each into its own
                        // slot, so a GRADIENT light keeps its stored colors and only its flag and
                        // mode are updated.
                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[m, n].mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                NavigationViewModel.Instance.mixTop.led[m, n].normally.r = mtkb[n, m].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[m, n].normally.g = mtkb[n, m].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[m, n].normally.b = mtkb[n, m].LedColor.Color.B;
                                break;
                            case MT_MODE_CMD.BREATH:
                                NavigationViewModel.Instance.mixTop.led[m, n].breath.r = mtkb[n, m].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[m, n].breath.g = mtkb[n, m].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[m, n].breath.b = mtkb[n, m].LedColor.Color.B;
                                break;
                        }
                    }
                }
            }

        }

        // 读取当前页面的数据
        public override void LoadedCmd_Execute(object parameter)
        {
            // A fresh array is built on every load, so buttons kept from an earlier load are
            // dropped.
            mtkb = new MixTopKeyboardButton[5, 16];

            Grid grid = (Grid)parameter;

            // Every child of the grid must be a MixTopKeyboardButton, since the foreach casts each
            // one, with RowNum below 5 and ColNum below 16; when two buttons share a position the
            // first in child order is kept.
            foreach (MixTopKeyboardButton mtkBut in grid.Children)
            {
                if (mtkb[mtkBut.RowNum, mtkBut.ColNum] == null)
                {
                    mtkb[mtkBut.RowNum, mtkBut.ColNum] = mtkBut;
                }
            }
            // Buttons are painted from the table before OPEN starts or resumes the page thread.
            PageCmd_Init();
            PageCmd.Execute("OPEN");
        }

        void PageCmd_Init()
        {
            // Paints each button from the table with the same index swap as the unload loop; a
            // button whose stored mode is neither NORMALLY nor BREATH keeps its current brush.
            // This also runs after a successful import.
            for (uint m = 0; m < 16; m++)
            {
                for (uint n = 0; n < 5; n++)
                {
                    if (mtkb[n, m] != null)
                    {
                        mtkb[n, m].IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[m, n].actived);
                        mtkb[n, m].Mode = NavigationViewModel.Instance.mixTop.led[m, n].mode;
                        switch ((MT_MODE_CMD)mtkb[n, m].Mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                mtkb[n, m].LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[m, n].normally.r,
                                                                                NavigationViewModel.Instance.mixTop.led[m, n].normally.g,
                                                                                NavigationViewModel.Instance.mixTop.led[m, n].normally.b));
                                break;
                            case MT_MODE_CMD.BREATH:
                                mtkb[n, m].LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[m, n].breath.r,
                                                                                NavigationViewModel.Instance.mixTop.led[m, n].breath.g,
                                                                                NavigationViewModel.Instance.mixTop.led[m, n].breath.b));
                                break;
                        }
                    }
                }
            }
            // Every load and import returns the scope to a single key.
            MT_SingleState = (int)MT_STATE.TAB;
        }


        void PageCmd_Normally()
        {
            // Mode and the stored NORMALLY color are put on the button before BindingLedData
            // copies them into the Cur* properties, so the sub page opens with the stored color
            // rather than the button's previous one.
            curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
            curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].normally.r,
                NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].normally.g,
                NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].normally.b));
            curLed.IsActived = true;
            BindingLedData();
            CurPage = new Uri("Keyboard/MC65/MixTopNormally.xaml", UriKind.Relative);
            HideSelector();
        }
        void PageCmd_Breath()
        {
            curLed.Mode = (byte)MT_MODE_CMD.BREATH;
            curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].breath.r,
                NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].breath.g,
                NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].breath.b));
            curLed.IsActived = true;
            BindingLedData();
            // Breath opens the same sub page as Normally; the two differ only in the mode and in
            // which color slot is loaded here and later written by SetCurLedRGB.
            CurPage = new Uri("Keyboard/MC65/MixTopNormally.xaml", UriKind.Relative);
            HideSelector();
        }
        void PageCmd_Gradient()
        {
            curLed.Mode = (byte)MT_MODE_CMD.GRADIENT;
            curLed.IsActived = true;
            // Gradient has no color and binds nothing; these assignments spread the mode and flag
            // across the current scope and advance newTaskID.
            CurLedMode = curLed.Mode;
            CurLedActiced = curLed.IsActived;

            // This calls PageCmd_Execute directly, whereas PageCmd_Reset goes through
            // PageCmd.Execute. Both parse the same "SUB_CLOSE_OVER" string.
            PageCmd_Execute("SUB_CLOSE_OVER");
        }
        void PageCmd_Reset()
        {
            // Clears the scoped buttons and arms the one-shot flag that the page thread turns into
            // a reset frame; the sub page is then closed.
            CurLedReset = true;
            PageCmd.Execute("SUB_CLOSE_OVER");
        }

        void PageCmd_Selector_RETURN()
        {
            // Returning from the selector hides it and unchecks and releases the clicked button;
            // no mode is applied.
            HideSelector();
            if (curLed != null)
            {
                curLed.IsChecked = false;
                curLed = null;
            }
        }
        void PageCmd_Sub_Close_Over()
        {
            // Closing the sub page keeps curLed and its bindings; they are released on the next
            // click of another button or on unload.
            CurPage = null;
        }

        void PageCmd_Export()
        {
            Microsoft.Win32.SaveFileDialog openFileDialog = new Microsoft.Win32.SaveFileDialog();
            openFileDialog.Filter = "TOPMIX Bin Files|*.bin";

            // The MT_M1 memory is written to the chosen file; cancelling the dialog writes
            // nothing.
            if (openFileDialog.ShowDialog() == true)
            {
                NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MT_M1, true, openFileDialog.FileName);
            }
        }

        void PageCmd_Import()
        {
            // EnabledLevel is lowered before the dialog and raised again on cancel, on a failed
            // load and on a successful load with no connection, each time only if it has gone
            // below zero; for example 0 becomes -1 and then back to 0.
            MainWindowViewModel.Instance.EnabledLevel--;
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "TOPMIX Bin Files|*.bin";
            if (openFileDialog.ShowDialog() == true)
            {
                // When BinFileToMem reports failure the buttons are not repainted.
                if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.MT_M1, openFileDialog.FileName) == false)
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        MainWindowViewModel.Instance.EnabledLevel++;
                    return;
                }
                else
                {
                    // After a successful import, the buttons are reloaded from memory and, when
                    // connected, one frame with command 7 is queued; that path does not restore
                    // EnabledLevel.
                    PageCmd_Init();
                    if (NavigationViewModel.Instance.conn_index != -1)
                        mixTop_PlayFinish();
                    else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        MainWindowViewModel.Instance.EnabledLevel++;
                }
            }else
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    MainWindowViewModel.Instance.EnabledLevel++;
                return;
            }

        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MixTopPageCmd, matched ignoring case, so
            // "open" and "OPEN" both select OPEN; any other string makes Enum.Parse throw.
            MixTopPageCmd cmd = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (String)parameter, true);
            switch (cmd)
            {
                case MixTopPageCmd.OPEN:
                    // The page thread is created only on the first OPEN; later OPENs only signal
                    // mre, so a thread paused by unload continues, and the page is enabled.
                    if (tPage == null)
                    {
                        PageThreadInit(30);//启动线程, 30 ms 一次
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;

                case MixTopPageCmd.NORMALLY:
                    PageCmd_Normally();
                    break;
                case MixTopPageCmd.BREATH:
                    PageCmd_Breath();
                    break;
                case MixTopPageCmd.GRADIENT:
                    PageCmd_Gradient();
                    break;
                case MixTopPageCmd.RESET:
                    PageCmd_Reset();
                    break;

                case MixTopPageCmd.SELECTOR_RETURN:
                    PageCmd_Selector_RETURN();
                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    PageCmd_Sub_Close_Over();
                    break;
                case MixTopPageCmd.EXPORT:
                    PageCmd_Export();
                    break;
                case MixTopPageCmd.IMPORT:
                    PageCmd_Import();
                    break;
                default:
                    break;
            }

        }



        //---------------------------------------------------------
        void ShowSelector()
        {
            // Both helpers assign only on an actual change, so PropertyChanged fires only when
            // visibility flips; Hidden, unlike Collapsed, keeps the selector's layout space.
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
        }

        void HideSelector()
        {
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }


        #region 页面控制：页面运行线程里面会不断调用的函数

        public void SendMTData(MT_Led led, byte row, byte col, bool is_reset, MT_CMD cmd)
        {
            // Builds one frame in the slot at writeAddr of the connected device's send buffer:
            // bytes 0 and 1 are 8, byte 2 the command, byte 3 the column and byte 4 the row,
            // followed by 255 in byte 5 for a reset or else the active flag, mode and colors.
            // conn_index must not be -1, since it indexes fastConnList.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = row;
            if (is_reset)
            {
                // A reset frame writes only bytes 0 to 5; the rest of the slot keeps whatever it
                // held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 255;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = led.actived;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = led.mode;
                // Color bytes follow the mode stored for the selected light: NORMALLY fills bytes
                // 7 to 10 with alpha, red, green and blue, BREATH only bytes 8 to 10, and any
                // other mode leaves bytes 7 to 10 as the slot already held.
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = led.normally.a;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.normally.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.normally.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.normally.b;
                        break;
                    case MT_MODE_CMD.BREATH:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.breath.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.breath.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.breath.b;
                        break;
                }
            }

            // Advances around a 512-slot ring, so after slot 511 the next frame goes to slot 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

        }

        public override void PageThread_Proc()
        {
            // When conn_index is not -1, each call queues exactly one frame whether or not
            // anything changed; when it is -1 nothing is written or queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Reading CurLedReset clears it, so the reset branch runs for a single call.
                if (CurLedReset)
                {       // 全键复位命令
                    // Defaults are written into the selected light only, even in ROW or ALL state;
                    // the scope reaches the device through the command byte taken from
                    // MT_SingleState.
                    NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].actived = 0;
                    NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].mode = (byte)MT_MODE_CMD.NORMALLY;
                    NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].normally.a = 255;
                    NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].normally.r = 255;
                    NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].normally.g = 0;
                    NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].normally.b = 255;
                    NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].breath.r = 255;
                    NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].breath.g = 0;
                    NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].breath.b = 255;
                    SendMTData(NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row], MixTopLed_Row, MixTopLed_Col, true, (MT_CMD)MT_SingleState);
                }
                else
                {
                    NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].actived = Convert.ToByte(CurLedActiced);
                    NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].mode = CurLedMode;

                    // The brush is a WPF object owned by the UI thread and reading an unfrozen one
                    // from another thread throws, so its color is read through the dispatcher;
                    // Invoke waits until SetCurLedRGB has finished, so the table holds the color
                    // before the frame is built.
                    Application.Current.Dispatcher.Invoke(SetCurLedRGB);
                    SendMTData(NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row], MixTopLed_Row, MixTopLed_Col, false, (MT_CMD)MT_SingleState);
                }
            }

        }

        void mixTop_PlayFinish()
        {
            // Queues a short frame of 8, 8 and command 7 into the same 512-slot ring as
            // SendMTData, leaving the rest of the slot as it was; like SendMTData it needs
            // conn_index not to be -1, which PageCmd_Import checks before calling.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 7;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

        }


        void SetCurLedRGB()
        {
            // Copies CurLedColor into the color slot that matches the selected light's mode, which
            // PageThread_Proc has just set from CurLedMode; a GRADIENT light or a null brush
            // leaves the stored colors untouched.
            if (CurLedColor != null)
            {
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].normally.r = CurLedColor.Color.R;
                        NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].normally.g = CurLedColor.Color.G;
                        NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].normally.b = CurLedColor.Color.B;
                        break;
                    case MT_MODE_CMD.BREATH:
                        NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].breath.r = CurLedColor.Color.R;
                        NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].breath.g = CurLedColor.Color.G;
                        NavigationViewModel.Instance.mixTop.led[MixTopLed_Col, MixTopLed_Row].breath.b = CurLedColor.Color.B;
                        break;
                }
            }
        }


        #endregion
    }

}
