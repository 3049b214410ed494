/*
 * Provides the view model for a 5-row by 14-column key grid, where the user picks one key and
 * edits its LED state, mode and colour. LoadedCmd_Execute collects the grid's buttons into mtkb
 * and fills them from NavigationViewModel.Instance.mixTop.led. Picking a key sets curLed,
 * curLedRow and curLedCol and shows a selector, and PageCmd_Execute then applies a mode and binds
 * the button to the CurLed* properties. Each CurLed* setter applies its value to the selected key,
 * its row or the whole grid, depending on MT_SingleState, and increments newTaskID.
 * PageThread_Proc writes the selected LED into the shared model and queues a record for the
 * connected device, and UnloadedCmd_Execute copies every button back into the model.
 */
using RenraDex.UserControl;
using Microsoft.Win32;
using System;
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
namespace RenraDex.Keyboard.LT64
{
    public class MixTopViewModel : ViewModelBase
    {
        #region 实例
        /// <summary>
        /// Backing field for the lazily created shared instance; the setter on Instance can replace
        /// it.
        /// </summary>
        private static MixTopViewModel _Instance;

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
            set
            {
                MixTopViewModel._Instance = value;
            }
        }
        #endregion

        #region 字段和属性
        /// <summary>
        /// Button the user last picked, or null when nothing is selected; CurLed_ClearBinding and
        /// SELECTOR_RETURN reset it to null.
        /// </summary>
        public RenraDex.UserControl.MixTopKeyboardButton curLed;
        /// <summary>
        /// Column and row of the selected key, taken from the button in KeyCmd_Execute; they stay
        /// set after curLed is cleared, so PageThread_Proc keeps addressing the last picked key.
        /// </summary>
        private byte curLedCol;
        private byte curLedRow;
        /// <summary>
        /// Buttons indexed [row, column], 5 by 14, while mixTop.led is indexed [column, row]; every
        /// access below swaps the indices accordingly, and cells without a button stay null.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;
        private Visibility _SelectorVisible = System.Windows.Visibility.Hidden;
        /// <summary>
        /// The key command is created here, so every button bound to KeyCmd reaches KeyCmd_Execute
        /// with itself as the parameter.
        /// </summary>
        public MixTopViewModel()
        {
            this.KeyCmd = new RelayCommand(this.KeyCmd_Execute);
        }


        /// <summary>
        /// Label text for the Fn position; when FnAltSwap is set, this label and AltText exchange
        /// their texts.
        /// </summary>
        public String FnText
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                    return "Alt";
                else
                    return "Fn";
            }
        }

        public String AltText
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                    return "Fn";
                else
                    return "Alt";
            }
        }

        /// <summary>
        /// Reads and writes the breath speed stored in the device configuration; newTaskID is
        /// bumped only when the value actually changes, so setting the same speed again queues
        /// nothing.
        /// </summary>
        public Byte MT_BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.mtBreathSpeed;
            }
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
        /// Same pattern as MT_BreathSpeed, but for the gradient speed byte in devCfg.
        /// </summary>
        public Byte MT_GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.mtGradientSpeed;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.mtGradientSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtGradientSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }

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
                _SelectorVisible = value;
                this.OnPropertyChanged("SelectorVisible");
            }
        }


        private bool curLedActiced;
        /// <summary>
        /// Active flag for the selection; the setter always runs, even for an unchanged value, and
        /// pushes the flag to as many buttons as MT_SingleState selects.
        /// </summary>
        public bool CurLedActiced
        {
            get
            {
                return curLedActiced;
            }
            set
            {
                curLedActiced = value;
                // Scope of an edit: 1 changes only the selected key, 2 changes every key in its
                // row, and 5 changes every key in the grid; any other value changes only the
                // stored field. Example: with scope 2 and row 3 selected, mtkb[3,0] through
                // mtkb[3,13] are updated, skipping null cells.
                switch (MT_SingleState)
                {
                    case 1:
                        mtkb[curLedRow, curLedCol].IsActived = value;
                        break;
                    case 2:
                        for (var j = 0; j < 14; j++)
                        {
                            if (mtkb[curLedRow, j] != null)
                            {
                                mtkb[curLedRow, j].IsActived = value;
                            }
                        }
                        break;
                    case 5:
                        for (var j = 0; j < 14; j++)
                        {
                            for (var k = 0; k < 5; k++)
                            {
                                if (mtkb[k, j] != null)
                                {
                                    mtkb[k, j].IsActived = value;
                                }
                            }
                        }
                        break;
                }
                this.OnPropertyChanged("CurLedActiced");
                // newTaskID is left different from oldTaskID, which UnloadedCmd_Execute makes
                // equal to it, so the change is marked as pending.
                newTaskID++;
            }
        }

        private byte curLedMode;
        /// <summary>
        /// Mode of the selection, applied with the same scope rules as CurLedActiced; values are
        /// MT_MODE_CMD members stored as bytes.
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
                switch (MT_SingleState)
                {
                    case 1:
                        mtkb[curLedRow, curLedCol].Mode = value;
                        break;
                    case 2:
                        for (var j = 0; j < 14; j++)
                        {
                            if (mtkb[curLedRow, j] != null)
                            {
                                mtkb[curLedRow, j].Mode = value;
                            }

                        }
                        break;
                    case 5:
                        for (var j = 0; j < 14; j++)
                        {
                            for (var k = 0; k < 5; k++)
                            {
                                if (mtkb[k, j] != null)
                                {
                                    mtkb[k, j].Mode = value;
                                }
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }


        private SolidColorBrush curLedColor;
        /// <summary>
        /// Colour of the selection; a reference equal to the current brush is ignored, otherwise it
        /// is applied to the scoped buttons and change notification is raised so the bound selected
        /// button repaints.
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get
            {
                return curLedColor;
            }
            set
            {
                if (curLedColor != value)
                {
                    curLedColor = value;
                    switch (MT_SingleState)
                    {
                        case 1:
                            mtkb[curLedRow, curLedCol].LedColor = value;
                            break;
                        case 2:
                            for (var j = 0; j < 14; j++)
                            {
                                if (mtkb[curLedRow, j] != null)
                                {
                                    mtkb[curLedRow, j].LedColor = value;
                                }
                            }
                            break;
                        case 5:
                            for (var j = 0; j < 14; j++)
                            {
                                for (var k = 0; k < 5; k++)
                                {
                                    if (mtkb[k, j] != null)
                                    {
                                        mtkb[k, j].LedColor = value;
                                    }
                                }
                            }
                            break;
                    }
                    this.OnPropertyChanged("CurLedColor");
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Brightness byte of the normal mode, read from the model for the selected key. Unlike the
        /// other CurLed* properties it writes directly to mixTop.led and touches no button.
        /// </summary>
        public byte CurLedA
        {
            get
            {
                return NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.a;
            }
            set
            {
                if (NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.a != value)
                {
                    switch (MT_SingleState)
                    {
                        case 1:
                            NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.a = value;
                            break;
                        case 2:
                            // The model holds an entry for every cell, so the row and grid loops
                            // need no null checks here, unlike the loops over mtkb.
                            for (var j = 0; j < 14; j++)
                            {
                                NavigationViewModel.Instance.mixTop.led[j, curLedRow].normally.a = value;
                            }
                            break;
                        case 5:
                            for (var j = 0; j < 14; j++)
                            {
                                for (var k = 0; k < 5; k++)
                                {
                                    NavigationViewModel.Instance.mixTop.led[j, k].normally.a = value;
                                }
                            }
                            break;
                    }
                    this.OnPropertyChanged("CurLedA");
                    newTaskID++;
                }
            }
        }

        private byte mtSingleState = 1;
        /// <summary>
        /// Current edit scope, starting at 1. A value of 0 is rejected and an equal value is
        /// ignored, so no notification fires in either case.
        /// </summary>
        public byte MT_SingleState
        {
            get
            {
                return mtSingleState;
            }
            set
            {
                if (value != 0 && mtSingleState != value)
                {
                    mtSingleState = value;
                    this.OnPropertyChanged("MT_SingleState");
                }
            }
        }

        private Boolean isReset;
        /// <summary>
        /// One-shot reset flag: reading the getter returns true at most once and clears the flag,
        /// so PageThread_Proc sends a given reset request only once.
        /// </summary>
        public Boolean CurLedReset
        {
            get
            {
                if (isReset)
                {
                    isReset = false;
                    return true;
                }
                return false;
            }
            set
            {
                // The backing fields are set directly, so the CurLed* setters do not run: nothing
                // is spread to other buttons and no notifications fire for them. Only IsActived is
                // cleared on the scoped buttons.
                isReset = value;
                curLedActiced = false;
                curLedMode = (byte)MT_MODE_CMD.NORMALLY;
                // Magenta, the same 255/0/255 values that PageThread_Proc writes into the model
                // when it handles the reset.
                curLedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                switch (MT_SingleState)
                {
                    case 1:
                        mtkb[curLedRow, curLedCol].IsActived = false;
                        break;
                    case 2:
                        for (var j = 0; j < 14; j++)
                        {
                            if (mtkb[curLedRow, j] != null)
                            {
                                mtkb[curLedRow, j].IsActived = false;
                            }
                        }
                        break;
                    case 5:
                        for (var j = 0; j < 14; j++)
                        {
                            for (var k = 0; k < 5; k++)
                            {
                                if (mtkb[k, j] != null)
                                {
                                    mtkb[k, j].IsActived = false;
                                }
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// Ties the selected button to this view model. Each CurLed* property is first loaded from
        /// the button and only then bound one way, so the binding starts from the button's own
        /// value instead of overwriting it with the previous selection. Because the setters apply
        /// the edit scope, loading under scope 2 or 5 also copies the selected button's values to
        /// its row or to the grid.
        /// </summary>
        private void BindLed()
        {
            this.CurLedColor = this.curLed.LedColor;
            this.curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath("CurLedColor"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });

            CurLedMode = this.curLed.Mode;
            this.curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath("CurLedMode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });

            CurLedActiced = this.curLed.IsActived;
            this.curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath("CurLedActiced"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
        }

        /// <summary>
        /// Detaches the selected button. ClearBinding clears the dependency property's local value,
        /// so each property is assigned again immediately afterwards to keep what the binding last
        /// showed. The button is then unchecked and the selection is dropped.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (this.curLed != null)
            {
                System.Windows.Data.BindingOperations.ClearBinding(this.curLed, MixTopKeyboardButton.LedColorProperty);
                curLed.LedColor = this.CurLedColor;
                System.Windows.Data.BindingOperations.ClearBinding(this.curLed, MixTopKeyboardButton.ModeProperty);
                curLed.Mode = this.CurLedMode;
                System.Windows.Data.BindingOperations.ClearBinding(this.curLed, MixTopKeyboardButton.IsActivedProperty);
                curLed.IsActived = this.CurLedActiced;
                this.curLed.IsChecked = false;
                this.curLed = null;
            }
        }


        private RelayCommand keyCmd;
        public RelayCommand KeyCmd
        {
            get
            {
                return this.keyCmd;
            }
            set
            {
                this.keyCmd = value;
            }
        }

        /// <summary>
        /// Handles a key click: closes any open sub-page, remembers the clicked button and its
        /// coordinates, and shows the mode selector. The parameter must be a MixTopKeyboardButton,
        /// because the coordinates are read from curLed straight away.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (this.CurPage != null)
            {
                this.CurPage = null;
            }
            curLed = parameter as MixTopKeyboardButton;
            this.curLedCol = curLed.ColNum;
            this.curLedRow = curLed.RowNum;
            this.SelectorVisible_Set();
        }

        /// <summary>
        /// Tears down the page: releases the selected button, hides the selector and closes the
        /// sub-page. If a page thread exists, it resets mre and sets oldTaskID to newTaskID, so no
        /// change is left pending. Finally it copies every button's active flag, mode and colour
        /// into mixTop.led.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            this.CurLed_ClearBinding();
            this.SelectorVisible_Reset();
            this.CurPage = null;
            if (tPage != null)
            {
                mre.Reset();
                this.oldTaskID = this.newTaskID;
            }

            for (var j = 0; j < 14; j++)
            {
                for (var k = 0; k < 5; k++)
                {
                    if (mtkb[k, j] != null)
                    {
                        NavigationViewModel.Instance.mixTop.led[j, k].actived = Convert.ToByte(mtkb[k, j].IsActived);
                        NavigationViewModel.Instance.mixTop.led[j, k].mode = mtkb[k, j].Mode;
                        // The colour is stored only for the normal and breath modes; for any other
                        // mode, such as gradient, the stored colours are left as they were.
                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[j, k].mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                NavigationViewModel.Instance.mixTop.led[j, k].normally.r = mtkb[k, j].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[j, k].normally.g = mtkb[k, j].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[j, k].normally.b = mtkb[k, j].LedColor.Color.B;
                                break;
                            case MT_MODE_CMD.BREATH:
                                NavigationViewModel.Instance.mixTop.led[j, k].breath.r = mtkb[k, j].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[j, k].breath.g = mtkb[k, j].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[j, k].breath.b = mtkb[k, j].LedColor.Color.B;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds mtkb from the children of the Grid passed in. Each child must be a
        /// MixTopKeyboardButton whose RowNum is below 5 and whose ColNum is below 14. When two
        /// buttons share a cell, the first one is kept. The buttons are then filled from the model
        /// and the page is opened, which starts the page thread.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            mtkb = new MixTopKeyboardButton[5, 14];
            foreach (MixTopKeyboardButton temp in (parameter as Grid).Children)
            {
                if (mtkb[temp.RowNum, temp.ColNum] == null)
                {
                    mtkb[temp.RowNum, temp.ColNum] = temp;
                }
            }
            this.Sync_mtkb_And_Led_Data();
            this.PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Copies the model into every button in mtkb, choosing the colour from the normally or
        /// breath fields according to the stored mode, then resets the edit scope to the single
        /// key. Both LoadedCmd_Execute and a successful import call it.
        /// </summary>
        private void Sync_mtkb_And_Led_Data()
        {
            MixTopKeyboardButton[,] mtkb_t = mtkb;
            int upper0 = mtkb_t.GetUpperBound(0);
            int upper1 = mtkb_t.GetUpperBound(1);

            for (int i = mtkb_t.GetLowerBound(0); i <= upper0; i++)
            {
                for (int j = mtkb_t.GetLowerBound(1); j <= upper1; j++)
                {

                    if (mtkb_t[i, j] != null)
                    {
                        // The model is indexed by the button's own ColNum and RowNum rather than
                        // by the loop indices; these match because LoadedCmd_Execute places each
                        // button at [RowNum, ColNum].
                        mtkb_t[i, j].IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[mtkb_t[i, j].ColNum, mtkb_t[i, j].RowNum].actived);
                        mtkb_t[i, j].Mode = NavigationViewModel.Instance.mixTop.led[mtkb_t[i, j].ColNum, mtkb_t[i, j].RowNum].mode;
                        switch ((MT_MODE_CMD)mtkb_t[i, j].Mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                mtkb_t[i, j].LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[mtkb_t[i, j].ColNum, mtkb_t[i, j].RowNum].normally.r, NavigationViewModel.Instance.mixTop.led[mtkb_t[i, j].ColNum, mtkb_t[i, j].RowNum].normally.g, NavigationViewModel.Instance.mixTop.led[mtkb_t[i, j].ColNum, mtkb_t[i, j].RowNum].normally.b));
                                break;
                            case MT_MODE_CMD.BREATH:
                                mtkb_t[i, j].LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[mtkb_t[i, j].ColNum, mtkb_t[i, j].RowNum].breath.r, NavigationViewModel.Instance.mixTop.led[mtkb_t[i, j].ColNum, mtkb_t[i, j].RowNum].breath.g, NavigationViewModel.Instance.mixTop.led[mtkb_t[i, j].ColNum, mtkb_t[i, j].RowNum].breath.b));
                                break;
                        }
                    }
                }
            }
            MT_SingleState = 1;
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Dispatches page commands given as strings; the name is parsed case-insensitively, so
        /// "open" and "OPEN" both work, and Enum.Parse throws for a name outside MixTopPageCmd.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MixTopPageCmd parameter2 = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true);
            switch (parameter2)
            {
                case MixTopPageCmd.OPEN:
                    {
                        // The page thread is created only once, with 30 passed to PageThreadInit,
                        // and later opens only set mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        IsEnabled = true;
                    }
                    break;
                case MixTopPageCmd.NORMALLY:
                    {
                        // Applies normal mode to the selected key, loading the colour stored for
                        // that mode, then binds the button and opens the editing sub-page.
                        // NORMALLY and BREATH load this same page and differ only in the mode and
                        // in which stored colour they use.
                        this.curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
                        this.curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[this.curLedCol, this.curLedRow].normally.r, NavigationViewModel.Instance.mixTop.led[this.curLedCol, this.curLedRow].normally.g, NavigationViewModel.Instance.mixTop.led[this.curLedCol, this.curLedRow].normally.b));
                        this.curLed.IsActived = true;
                        this.BindLed();
                        this.CurPage = new Uri("View/Keyboard/LT64/MTNormallyPage.xaml", UriKind.Relative);
                        this.SelectorVisible_Reset();
                    }
                    break;
                case MixTopPageCmd.BREATH:
                    {
                        this.curLed.Mode = (byte)MT_MODE_CMD.BREATH;
                        this.curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[this.curLedCol, this.curLedRow].breath.r, NavigationViewModel.Instance.mixTop.led[this.curLedCol, this.curLedRow].breath.g, NavigationViewModel.Instance.mixTop.led[this.curLedCol, this.curLedRow].breath.b));
                        this.curLed.IsActived = true;
                        this.BindLed();
                        this.CurPage = new Uri("View/Keyboard/LT64/MTNormallyPage.xaml", UriKind.Relative);
                        this.SelectorVisible_Reset();
                    }
                    break;

                case MixTopPageCmd.GRADIENT:
                    {
                        // Gradient mode has no colour page. The mode and active flag go through
                        // CurLedMode and CurLedActiced, so the current edit scope applies and
                        // newTaskID is bumped, and then the sub-page is closed.
                        this.curLed.Mode = (byte)MT_MODE_CMD.GRADIENT;
                        this.curLed.IsActived = true;
                        this.CurLedMode = this.curLed.Mode;
                        this.CurLedActiced = this.curLed.IsActived;
                        PageCmd_Execute("SUB_CLOSE_OVER");
                    }
                    break;

                case MixTopPageCmd.RESET:
                    {
                        // Raises the one-shot reset flag for the page thread and closes the
                        // sub-page.
                        this.CurLedReset = true;
                        PageCmd.Execute("SUB_CLOSE_OVER");
                    }
                    break;

                case MixTopPageCmd.SELECTOR_RETURN:
                    {
                        // Leaves the selector without applying a mode, unchecking and dropping the
                        // selected button.
                        this.SelectorVisible_Reset();
                        if (this.curLed != null)
                        {
                            curLed.IsChecked = false;
                            curLed = null;
                        }
                    }
                    break;

                case MixTopPageCmd.SUB_CLOSE_OVER:
                    {
                        this.CurPage = null;
                    }
                    break;

                // Saves the MT_M1 memory block to a file chosen by the user; cancelling the dialog
                // does nothing.
                case MixTopPageCmd.EXPORT:
                    {
                        var sfd = new SaveFileDialog();
                        sfd.Filter = "GARTARA MT Files|*.shmt";
                        var result = sfd.ShowDialog();
                        if (result == true)
                        {
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MT_M1, true, sfd.FileName);
                        }
                    }
                    break;

                case MixTopPageCmd.IMPORT:
                    {
                        // EnabledLevel is lowered for the whole import. On cancel or on a failed
                        // load it is raised again, but only while it is negative. On success it
                        // stays lowered after the buttons are refreshed from the loaded data and
                        // the single command record is queued.
                        MainWindowViewModel.Instance.EnabledLevel--;
                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        openFileDialog.Filter = "GARTARA MT Files|*.shmt";
                        Nullable<bool> dialogResult = openFileDialog.ShowDialog();
                        Boolean success = false;
                        if (dialogResult == true)
                        {
                            success = NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.MT_M1, openFileDialog.FileName);
                            if (success)
                            {
                                this.Sync_mtkb_And_Led_Data();
                                this.Send_mtLeds();
                            }

                        }
                        if (!success)
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                        }
                    }
                    break;
            }
        }

        private void SelectorVisible_Set()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        private void SelectorVisible_Reset()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Writes one record into the connection's send buffer at writeAddr. Bytes 0 and 1 are
        /// fixed, byte 2 is the edit scope as the command, and bytes 3 and 4 are the column and
        /// row. A reset writes 0xFF to byte 5 and nothing after it; otherwise bytes 5 and 6 hold
        /// the active flag and mode, and bytes 7 to 10 hold the colour.
        /// </summary>
        public void SendMTData(MT_Led led, byte row, byte col, bool is_reset, MT_CMD cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = row;
            if (is_reset)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xFF;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = led.actived;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = led.mode;
                // The colour bytes are chosen by the mode stored for the selected key in
                // mixTop.led. Breath mode leaves byte 7 unwritten, because only the normal colour
                // carries a brightness value.
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[this.curLedCol, this.curLedRow].mode)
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
            // writeAddr then moves to the next slot and wraps within 512 slots; for example, 511
            // becomes 512 and then 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Runs whenever a device connection exists (conn_index is not -1). A pending reset first
        /// restores the model entry of the selected key to its defaults and sends a reset record.
        /// Otherwise the current flag, mode and colour are copied into the model and a normal
        /// record is sent. Either way the command byte is the current edit scope.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (this.CurLedReset)
                {
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].actived = 0;
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].mode = (byte)MT_MODE_CMD.NORMALLY;
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.a = 255;
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.r = 255;
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.g = 000;
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.b = 255;
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].breath.r = 255;
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].breath.g = 000;
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].breath.b = 255;
                    this.SendMTData(NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow], curLedRow, curLedCol, true, (MT_CMD)MT_SingleState);
                }
                else
                {
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].actived = Convert.ToByte(CurLedActiced);
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].mode = this.CurLedMode;
                    // A SolidColorBrush belongs to the thread that created it, so its colour is
                    // read through the UI dispatcher. The synchronous Invoke makes sure the model
                    // is updated before SendMTData reads it.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (CurLedColor != null)
                        {
                            switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].mode)
                            {
                                case MT_MODE_CMD.NORMALLY:
                                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.b = CurLedColor.Color.B;
                                    break;
                                case MT_MODE_CMD.BREATH:
                                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].breath.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].breath.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].breath.b = CurLedColor.Color.B;
                                    break;
                            }
                        }
                    });
                    this.SendMTData(NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow], curLedRow, curLedCol, false, (MT_CMD)MT_SingleState);
                }
            }
        }

        /// <summary>
        /// Queues a single command record with only bytes 0 to 2 written, advancing writeAddr with
        /// the same 512-slot wrap as SendMTData; the import calls it after loading a file.
        /// </summary>
        private void Send_mtLeds()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x07;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        #endregion
    }
}
