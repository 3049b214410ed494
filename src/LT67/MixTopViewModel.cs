/*
 * Backs a WPF page that edits the lighting of each key on a keyboard grid of 5 rows by 15 columns.
 * It keeps each key's button and its record in NavigationViewModel.Instance.mixTop.led in step,
 * and queues changes for a connected device. LoadedCmd_Execute collects the grid's buttons into
 * mtkb and fills them from mixTop.led, and KeyCmd_Execute selects a button. PageCmd_Execute then
 * picks a mode, and the CurLed* setters apply edits to the selected key, its row or every key,
 * depending on MT_SingleState. PageThread_Proc copies the selected key's values into mixTop.led
 * and writes a report into the connection's send ring buffer. UnloadedCmd_Execute writes every
 * button's state back to mixTop.led.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Data;
using Microsoft.Win32;
using Helpers;
using RenraDex.UserControl;
using RenraDex.Keyboard.LT67;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// Members used here without a declaration (OnPropertyChanged, newTaskID, oldTaskID, tPage,
    /// mre, CurPage, IsEnabled, PageCmd) must come from ViewModelBase, since the class is not
    /// partial.
    /// </summary>
    public class MixTopViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing store for Instance; created on first read of Instance, or replaced through its
        /// setter.
        /// </summary>
        private static MixTopViewModel instance;
        /// <summary>
        /// The button picked by the last KeyCmd_Execute, or null after CurLed_ClearBinding or
        /// SELECTOR_RETURN; the NORMALLY, BREATH and GRADIENT commands dereference it without a
        /// null check.
        /// </summary>
        public MixTopKeyboardButton curLed;
        /// <summary>
        /// Column and row of curLed, copied from its ColNum and RowNum. They index mtkb as [curRow,
        /// curCol] but led as [curCol, curRow].
        /// </summary>
        private byte curCol;
        private byte curRow;
        /// <summary>
        /// Backing values for CurLedActiced, CurLedMode and CurLedColor. They describe the selected
        /// key; the setters also copy them onto other buttons, depending on MT_SingleState.
        /// </summary>
        private bool curLedActived;
        private byte curLedMode;
        private SolidColorBrush curLedColor;
        /// <summary>
        /// One-shot flag. Reading CurLedReset returns it and clears it, so only the first read
        /// after a set sees true.
        /// </summary>
        private bool curLedReset;
        private RelayCommand keyCmd;
        /// <summary>
        /// Buttons of the grid indexed [row, col], sized [5, 15] in LoadedCmd_Execute; cells with
        /// no button stay null.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;
        /// <summary>
        /// Lazily creates the shared view model on first read; the setter lets another instance
        /// take its place.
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
        /// <summary>
        /// Starts with scope 1, the single selected key; LoadKeysFromMem also sets it back to 1.
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;
        private byte mtSingleState = 1;
        /// <summary>
        /// Wires KeyCmd to KeyCmd_Execute so that a grid button bound to KeyCmd can pass itself as
        /// the command parameter.
        /// </summary>
        public MixTopViewModel()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }
        /// <summary>
        /// FnText and AltText return the same two strings in opposite roles, swapped by
        /// NavigationViewModel.Instance.FnAltSwap, so the two labels always differ from each other.
        /// </summary>
        public string FnText
        {
            get
            {
                bool fnAltSwap = NavigationViewModel.Instance.FnAltSwap;
                if (fnAltSwap)
                {
                    return ObfuscatorRuntime.HiddenStrings.Get(145770);
                }
                return ObfuscatorRuntime.HiddenStrings.Get(19888);
            }
        }
        public string AltText
        {
            get
            {
                bool fnAltSwap = NavigationViewModel.Instance.FnAltSwap;
                if (fnAltSwap)
                {
                    return ObfuscatorRuntime.HiddenStrings.Get(19888);
                }
                return ObfuscatorRuntime.HiddenStrings.Get(145770);
            }
        }
        /// <summary>
        /// Stored in NavigationViewModel.Instance.devCfg rather than here. A real change bumps the
        /// navigation model's newTaskID, not this model's, and an equal value is ignored. No change
        /// notification is raised.
        /// </summary>
        public byte MT_BreathSpeed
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
                    NavigationViewModel.Instance.newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// Same pattern as MT_BreathSpeed, for devCfg.mtGradientSpeed.
        /// </summary>
        public byte MT_GradientSpeed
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
                    NavigationViewModel.Instance.newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// Raises the change on every assignment, even for an equal value; ShowSelector and
        /// HideSelector check the current value first to avoid redundant notifications.
        /// </summary>
        public Visibility SelectorVisible
        {
            get
            {
                return this.selectorVisible;
            }
            set
            {
                this.selectorVisible = value;
                this.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(21262));
            }
        }
        /// <summary>
        /// Stores the flag, then applies it to buttons by scope: 1 is the selected key, 2 is every
        /// column of curRow, and 5 is all 5 by 15 cells. Any other MT_SingleState changes no button
        /// but still notifies and bumps newTaskID.
        /// </summary>
        public bool CurLedActiced
        {
            get
            {
                return this.curLedActived;
            }
            set
            {
                this.curLedActived = value;
                switch (this.MT_SingleState)
                {
                    // No null check here, so a button must exist at [curRow, curCol];
                    // KeyCmd_Execute guarantees that by taking the position from a real button.
                    case 1:
                        this.mtkb[(int)this.curRow, (int)this.curCol].IsActived = value;
                        break;
                    // Rows can have fewer than 15 keys, so empty cells are skipped. For example,
                    // with curRow 4 only the non-null cells in mtkb[4, 0..14] change.
                    case 2:
                        {
                            uint col = 0u;
                            while (true)
                            {
                                if (col >= 15u)
                                {
                                    break;
                                }
                                if (this.mtkb[(int)this.curRow, (int)col] != null)
                                {
                                    this.mtkb[(int)this.curRow, (int)col].IsActived = value;
                                }
                                col += 1u;
                            }
                            break;
                        }
                    case 5:
                        {
                            uint col = 0u;
                            while (true)
                            {
                                if (col >= 15u)
                                {
                                    break;
                                }
                                uint row = 0u;
                                while (true)
                                {
                                    if (row >= 5u)
                                    {
                                        break;
                                    }
                                    if (this.mtkb[(int)row, (int)col] != null)
                                    {
                                        this.mtkb[(int)row, (int)col].IsActived = value;
                                    }
                                    row += 1u;
                                }
                                col += 1u;
                            }
                            break;
                        }
                }
                // The name notified here is the same HiddenStrings entry used as the binding path
                // for IsActivedProperty in CurLed_SetBinding, so the bound selected button picks
                // up the new value.
                this.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(21296));
                this.newTaskID += 1;
            }
        }
        /// <summary>
        /// Applies the mode with the same scope rules as CurLedActiced and bumps newTaskID, but
        /// raises no property change of its own.
        /// </summary>
        public byte CurLedMode
        {
            get
            {
                return this.curLedMode;
            }
            set
            {
                this.curLedMode = value;
                switch (this.MT_SingleState)
                {
                    case 1:
                        this.mtkb[(int)this.curRow, (int)this.curCol].Mode = value;
                        break;
                    case 2:
                        {
                            uint col = 0u;
                            while (true)
                            {
                                if (col >= 15u)
                                {
                                    break;
                                }
                                if (this.mtkb[(int)this.curRow, (int)col] != null)
                                {
                                    this.mtkb[(int)this.curRow, (int)col].Mode = value;
                                }
                                col += 1u;
                            }
                            break;
                        }
                    case 5:
                        {
                            uint col = 0u;
                            while (true)
                            {
                                if (col >= 15u)
                                {
                                    break;
                                }
                                uint row = 0u;
                                while (true)
                                {
                                    if (row >= 5u)
                                    {
                                        break;
                                    }
                                    if (this.mtkb[(int)row, (int)col] != null)
                                    {
                                        this.mtkb[(int)row, (int)col].Mode = value;
                                    }
                                    row += 1u;
                                }
                                col += 1u;
                            }
                            break;
                        }
                }
                this.newTaskID += 1;
            }
        }
        public SolidColorBrush CurLedColor
        {
            get
            {
                return this.curLedColor;
            }
            // Only a different brush instance counts as a change. The same brush object assigned
            // again does nothing and bumps no task ID.
            set
            {
                if (this.curLedColor != value)
                {
                    this.curLedColor = value;
                    switch (this.MT_SingleState)
                    {
                        case 1:
                            this.mtkb[(int)this.curRow, (int)this.curCol].LedColor = value;
                            break;
                        case 2:
                            {
                                uint col = 0u;
                                while (true)
                                {
                                    if (col >= 15u)
                                    {
                                        break;
                                    }
                                    if (this.mtkb[(int)this.curRow, (int)col] != null)
                                    {
                                        this.mtkb[(int)this.curRow, (int)col].LedColor = value;
                                    }
                                    col += 1u;
                                }
                                break;
                            }
                        case 5:
                            {
                                uint col = 0u;
                                while (true)
                                {
                                    if (col >= 15u)
                                    {
                                        break;
                                    }
                                    uint row = 0u;
                                    while (true)
                                    {
                                        if (row >= 5u)
                                        {
                                            break;
                                        }
                                        if (this.mtkb[(int)row, (int)col] != null)
                                        {
                                            this.mtkb[(int)row, (int)col].LedColor = value;
                                        }
                                        row += 1u;
                                    }
                                    col += 1u;
                                }
                                break;
                            }
                    }
                    // Same entry as the LedColorProperty binding path in CurLed_SetBinding.
                    this.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20808));
                    this.newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// Reads and writes the alpha of the normally record directly in mixTop.led, with no button
        /// involved. The change test looks only at the selected key's entry, so if that one already
        /// equals the value, no key in the scope is written.
        /// </summary>
        public byte CurLedA
        {
            get
            {
                return NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].normally.a;
            }
            set
            {
                if (NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].normally.a != value)
                {
                    switch (this.MT_SingleState)
                    {
                        case 1:
                            // Scope 2 writes all 15 columns of the row without a null check,
                            // because led entries are records rather than buttons.
                            NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].normally.a = value;
                            break;
                        case 2:
                            {
                                uint col = 0u;
                                while (true)
                                {
                                    if (col >= 15u)
                                    {
                                        break;
                                    }
                                    // Row scope: col is the column and curRow is fixed, so the
                                    // order is led[col, row].
                                    NavigationViewModel.Instance.mixTop.led[(int)col, (int)this.curRow].normally.a = value;
                                    col += 1u;
                                }
                                break;
                            }
                        case 5:
                            {
                                uint col = 0u;
                                while (true)
                                {
                                    if (col >= 15u)
                                    {
                                        break;
                                    }
                                    uint row = 0u;
                                    while (true)
                                    {
                                        if (row >= 5u)
                                        {
                                            break;
                                        }
                                        // All scope: col is the column (0 to 14) and row is the
                                        // row (0 to 4).
                                        NavigationViewModel.Instance.mixTop.led[(int)col, (int)row].normally.a = value;
                                        row += 1u;
                                    }
                                    col += 1u;
                                }
                                break;
                            }
                    }
                    this.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(27392));
                    this.newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// Scope codes handled by the CurLed* setters are 1, 2 and 5; PageThread_Proc also sends
        /// this value to the device as the MT_CMD byte. Zero and equal values are ignored.
        /// </summary>
        public byte MT_SingleState
        {
            get
            {
                return this.mtSingleState;
            }
            set
            {
                if (value != 0 && this.mtSingleState != value)
                {
                    this.mtSingleState = value;
                    this.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(27410));
                }
            }
        }
        /// <summary>
        /// The getter consumes the flag: after a true result, later reads return false until the
        /// setter runs again.
        /// </summary>
        public bool CurLedReset
        {
            get
            {
                bool result;
                if (this.curLedReset)
                {
                    this.curLedReset = false;
                    result = true;
                }
                else
                {
                    result = false;
                }
                return result;
            }
            // Whatever value is assigned, the buttons in the scope are switched off; only the
            // stored flag takes the value.
            set
            {
                this.curLedReset = value;
                switch (this.MT_SingleState)
                {
                    case 1:
                        this.mtkb[(int)this.curRow, (int)this.curCol].IsActived = false;
                        break;
                    case 2:
                        {
                            uint col = 0u;
                            while (true)
                            {
                                if (col >= 15u)
                                {
                                    break;
                                }
                                if (this.mtkb[(int)this.curRow, (int)col] != null)
                                {
                                    this.mtkb[(int)this.curRow, (int)col].IsActived = false;
                                }
                                col += 1u;
                            }
                            break;
                        }
                    case 5:
                        {
                            uint col = 0u;
                            while (true)
                            {
                                if (col >= 15u)
                                {
                                    break;
                                }
                                uint row = 0u;
                                while (true)
                                {
                                    if (row >= 5u)
                                    {
                                        break;
                                    }
                                    if (this.mtkb[(int)row, (int)col] != null)
                                    {
                                        this.mtkb[(int)row, (int)col].IsActived = false;
                                    }
                                    row += 1u;
                                }
                                col += 1u;
                            }
                            break;
                        }
                }
                // No property change is raised, only a task bump; PageThread_Proc later reads the
                // flag through the consuming getter.
                this.newTaskID += 1;
            }
        }
        /// <summary>
        /// Copies the selected button's values into the view model first, then binds the button
        /// one-way to those properties. WPF pushes the source value into the target as soon as a
        /// binding is set, so writing first keeps the button from being overwritten with stale
        /// values. In row or all scope, each assignment here also copies the selected button's
        /// value onto every button in that scope.
        /// </summary>
        private void CurLed_SetBinding()
        {
            this.CurLedColor = this.curLed.LedColor;
            this.curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(ObfuscatorRuntime.HiddenStrings.Get(20808), new object[0]),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            this.CurLedMode = this.curLed.Mode;
            this.curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(ObfuscatorRuntime.HiddenStrings.Get(21326), new object[0]),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            this.CurLedActiced = this.curLed.IsActived;
            this.curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(ObfuscatorRuntime.HiddenStrings.Get(21296), new object[0]),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }
        /// <summary>
        /// ClearBinding drops the bound value, so each property is written back right after,
        /// keeping what the button shows. The button is then unchecked and forgotten. Calling this
        /// with no selection does nothing.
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
                this.curLed.IsChecked = new bool?(false);
                this.curLed = null;
            }
        }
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
        /// <summary>
        /// Leaves any open sub-page, releases the previous selection if its Mode is still data
        /// bound, then takes the clicked button and shows the mode selector. A parameter that is
        /// not a MixTopKeyboardButton becomes null through the as cast, and the next line then
        /// throws.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (this.CurPage != null)
            {
                this.CurPage = null;
            }
            // Bindings exist only after NORMALLY or BREATH ran CurLed_SetBinding; checking Mode
            // alone stands for all three, since they are set and cleared together.
            if (this.curLed != null && BindingOperations.IsDataBound(this.curLed, MixTopKeyboardButton.ModeProperty))
            {
                this.CurLed_ClearBinding();
            }
            this.curLed = (parameter as MixTopKeyboardButton);
            this.curCol = this.curLed.ColNum;
            this.curRow = this.curLed.RowNum;
            this.ShowSelector();
        }
        /// <summary>
        /// Releases the selection, hides the selector, pauses the page thread by resetting mre, and
        /// makes oldTaskID equal newTaskID. It then saves every button into mixTop.led.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            this.CurLed_ClearBinding();
            this.HideSelector();
            this.CurPage = null;
            if (this.tPage != null)
            {
                this.mre.Reset();
                this.oldTaskID = this.newTaskID;
            }
            uint col = 0u;
            while (true)
            {
                if (col >= 15u)
                {
                    break;
                }
                uint row = 0u;
                while (true)
                {
                    if (row >= 5u)
                    {
                        break;
                    }
                    // mtkb is [row, col] while led is [col, row]; col is the column and row is
                    // the row.
                    if (this.mtkb[(int)row, (int)col] != null)
                    {
                        // The color goes to the normally or breath record, chosen by mode; for any
                        // other mode only actived and mode are stored and both color records keep
                        // their old values.
                        NavigationViewModel.Instance.mixTop.led[(int)col, (int)row].actived = Convert.ToByte(this.mtkb[(int)row, (int)col].IsActived);
                        NavigationViewModel.Instance.mixTop.led[(int)col, (int)row].mode = this.mtkb[(int)row, (int)col].Mode;
                        MT_MODE_CMD mT_MODE_CMD2 = (MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[(int)col, (int)row].mode;
                        if (mT_MODE_CMD2 != MT_MODE_CMD.NORMALLY)
                        {
                            if (mT_MODE_CMD2 == MT_MODE_CMD.BREATH)
                            {
                                NavigationViewModel.Instance.mixTop.led[(int)col, (int)row].breath.r = this.mtkb[(int)row, (int)col].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[(int)col, (int)row].breath.g = this.mtkb[(int)row, (int)col].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[(int)col, (int)row].breath.b = this.mtkb[(int)row, (int)col].LedColor.Color.B;
                            }
                        }
                        else
                        {
                            NavigationViewModel.Instance.mixTop.led[(int)col, (int)row].normally.r = this.mtkb[(int)row, (int)col].LedColor.Color.R;
                            NavigationViewModel.Instance.mixTop.led[(int)col, (int)row].normally.g = this.mtkb[(int)row, (int)col].LedColor.Color.G;
                            NavigationViewModel.Instance.mixTop.led[(int)col, (int)row].normally.b = this.mtkb[(int)row, (int)col].LedColor.Color.B;
                        }
                    }
                    row += 1u;
                }
                col += 1u;
            }
        }
        /// <summary>
        /// Rebuilds mtkb from the Grid passed as parameter. Every child must be a
        /// MixTopKeyboardButton, or the cast throws, and RowNum and ColNum must be below 5 and 15.
        /// If two buttons share a cell, the first one in child order is kept.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.mtkb = new MixTopKeyboardButton[5, 15];
            foreach (object value in (parameter as Grid).Children)
            {
                MixTopKeyboardButton mtKB = (MixTopKeyboardButton)value;
                if (this.mtkb[(int)mtKB.RowNum, (int)mtKB.ColNum] == null)
                {
                    this.mtkb[(int)mtKB.RowNum, (int)mtKB.ColNum] = mtKB;
                }
            }
            // Fills the buttons from memory before the page command runs; the command string is
            // parsed by PageCmd_Execute into a MixTopPageCmd.
            this.LoadKeysFromMem();
            this.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }
        /// <summary>
        /// Reverse of the save loop in UnloadedCmd_Execute: each button takes actived, mode and the
        /// color of the record matching its mode from led[ColNum, RowNum]. For other modes the
        /// button keeps its current LedColor.
        /// </summary>
        private void LoadKeysFromMem()
        {
            MixTopKeyboardButton[,] mtkb = this.mtkb;
            int upperBound = mtkb.GetUpperBound(0);
            int upperBound2 = mtkb.GetUpperBound(1);
            int j = mtkb.GetLowerBound(0);
            while (j <= upperBound)
            {
                int k = mtkb.GetLowerBound(1);
                while (k <= upperBound2)
                {
                    MixTopKeyboardButton mixTopKeyboardButton = mtkb[j, k];
                    if (mixTopKeyboardButton != null)
                    {
                        mixTopKeyboardButton.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[(int)mixTopKeyboardButton.ColNum, (int)mixTopKeyboardButton.RowNum].actived);
                        mixTopKeyboardButton.Mode = NavigationViewModel.Instance.mixTop.led[(int)mixTopKeyboardButton.ColNum, (int)mixTopKeyboardButton.RowNum].mode;
                        MT_MODE_CMD mT_MODE_CMD2 = (MT_MODE_CMD)mixTopKeyboardButton.Mode;
                        if (mT_MODE_CMD2 != MT_MODE_CMD.NORMALLY)
                        {
                            if (mT_MODE_CMD2 == MT_MODE_CMD.BREATH)
                            {
                                mixTopKeyboardButton.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[(int)mixTopKeyboardButton.ColNum, (int)mixTopKeyboardButton.RowNum].breath.r, NavigationViewModel.Instance.mixTop.led[(int)mixTopKeyboardButton.ColNum, (int)mixTopKeyboardButton.RowNum].breath.g, NavigationViewModel.Instance.mixTop.led[(int)mixTopKeyboardButton.ColNum, (int)mixTopKeyboardButton.RowNum].breath.b));
                            }
                        }
                        else
                        {
                            mixTopKeyboardButton.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[(int)mixTopKeyboardButton.ColNum, (int)mixTopKeyboardButton.RowNum].normally.r, NavigationViewModel.Instance.mixTop.led[(int)mixTopKeyboardButton.ColNum, (int)mixTopKeyboardButton.RowNum].normally.g, NavigationViewModel.Instance.mixTop.led[(int)mixTopKeyboardButton.ColNum, (int)mixTopKeyboardButton.RowNum].normally.b));
                        }
                    }
                    k++;
                }
                j++;
            }
            // Loading always returns the scope to the single selected key, so a later edit cannot
            // spread to a row or the whole board.
            this.MT_SingleState = 1;
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A string that names no MixTopPageCmd throws ArgumentException,
            // and a non-string parameter throws InvalidCastException from the cast.
            switch ((MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true))
            {
                case MixTopPageCmd.OPEN:
                    {
                        // The page thread is created once with the value 30. Later OPEN commands
                        // only signal mre again to let it run.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        this.mre.Set();
                        this.IsEnabled = true;
                        break;
                    }
                // Sets mode 1, loads the color from the normally record, turns the key on, binds
                // it, opens the sub-page given by the stored relative Uri and hides the selector.
                // BREATH does the same with mode 2 and the breath record.
                case MixTopPageCmd.NORMALLY:
                    this.curLed.Mode = 1;
                    this.curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].normally.r, NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].normally.g, NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].normally.b));
                    this.curLed.IsActived = true;
                    this.CurLed_SetBinding();
                    this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(21350), UriKind.Relative);
                    this.HideSelector();
                    break;
                case MixTopPageCmd.BREATH:
                    this.curLed.Mode = 2;
                    this.curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].breath.r, NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].breath.g, NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].breath.b));
                    this.curLed.IsActived = true;
                    this.CurLed_SetBinding();
                    this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(21350), UriKind.Relative);
                    this.HideSelector();
                    break;
                // Sets mode 3 and activation on the button, copies both into the view model (which
                // also spreads them in row or all scope), then runs the same follow-up command as
                // RESET. It does this without binding and without loading a color.
                case MixTopPageCmd.GRADIENT:
                    this.curLed.Mode = 3;
                    this.curLed.IsActived = true;
                    this.CurLedMode = this.curLed.Mode;
                    this.CurLedActiced = this.curLed.IsActived;
                    this.PageCmd_Execute(ObfuscatorRuntime.HiddenStrings.Get(21394));
                    break;
                // Setting the flag switches off the buttons in the scope and bumps newTaskID;
                // PageThread_Proc later consumes the flag and writes defaults for the selected
                // key.
                case MixTopPageCmd.RESET:
                    this.CurLedReset = true;
                    this.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(21394));
                    break;
                // Closes the selector without choosing a mode and drops the selection; the button
                // is unchecked but no binding is cleared here.
                case MixTopPageCmd.SELECTOR_RETURN:
                    {
                        this.HideSelector();
                        if (this.curLed != null)
                        {
                            this.curLed.IsChecked = new bool?(false);
                            this.curLed = null;
                        }
                        break;
                    }
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    this.CurPage = null;
                    break;
                case MixTopPageCmd.EXPORT:
                    {
                        SaveFileDialog saveFileDialog = new SaveFileDialog();
                        saveFileDialog.Filter = ObfuscatorRuntime.HiddenStrings.Get(160694);
                        bool? flag2 = saveFileDialog.ShowDialog();
                        // Both tests together are true only when the dialog returned true; false
                        // or null, as on cancel, skips the export.
                        if (flag2.GetValueOrDefault() == true & flag2 != null)
                        {
                            // Writes the memory block MT_M1 to the chosen file through
                            // NavigationViewModel.
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MT_M1, true, saveFileDialog.FileName);
                        }
                        break;
                    }
                case MixTopPageCmd.IMPORT:
                    {
                        // The window's EnabledLevel is lowered while the dialog is open. It is
                        // raised back on cancel or a failed load only if it went below zero. A
                        // successful import leaves it lowered here while a device is connected.
                        MainWindowViewModel windowToLower = MainWindowViewModel.Instance;
                        int enabledLevel;
                        windowToLower.EnabledLevel = (enabledLevel = windowToLower.EnabledLevel - 1);
                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        openFileDialog.Filter = ObfuscatorRuntime.HiddenStrings.Get(160694);
                        bool? flag2 = openFileDialog.ShowDialog();
                        if (flag2.GetValueOrDefault() == true & flag2 != null)
                        {
                            if (!NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.MT_M1, openFileDialog.FileName))
                            {
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    MainWindowViewModel windowToRaise = MainWindowViewModel.Instance;
                                    windowToRaise.EnabledLevel = (enabledLevel = windowToRaise.EnabledLevel + 1);
                                }
                                // A failed load returns straight away; with no break left to run,
                                // this ends the method just as break would.
                                return;
                            }
                            // After a good import the buttons are refreshed from memory before a
                            // device is told to reload. With no connection (conn_index -1) the
                            // level is raised back instead, but only if it went below zero.
                            this.LoadKeysFromMem();
                            if (NavigationViewModel.Instance.conn_index != -1)
                            {
                                this.SendReloadCmd();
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
                                MainWindowViewModel windowToRaise = MainWindowViewModel.Instance;
                                windowToRaise.EnabledLevel = (enabledLevel = windowToRaise.EnabledLevel + 1);
                            }
                        }
                        break;
                    }
            }
        }
        private void ShowSelector()
        {
            if (this.SelectorVisible != Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Visible;
            }
        }
        private void HideSelector()
        {
            if (this.SelectorVisible == Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Fills the ring-buffer slot at writeAddr of the active connection: bytes 0 and 1 are 8,
        /// byte 2 is cmd, then column and row. On reset, byte 5 is 255 and nothing else follows.
        /// Otherwise it writes actived and mode, then alpha and RGB for normally mode (bytes 7 to
        /// 10) or RGB for breath mode (bytes 8 to 10). Bytes not written keep the slot's old
        /// contents. conn_index must not be -1.
        /// </summary>
        public void SendMTData(MT_Led led, byte row, byte col, bool is_reset, MT_CMD cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = row;
            if (is_reset)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = byte.MaxValue;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = led.actived;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = led.mode;
                // The mode is read from the stored entry at curCol and curRow rather than from
                // led.mode; both callers pass that same entry, so the two agree.
                MT_MODE_CMD mT_MODE_CMD2 = (MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].mode;
                if (mT_MODE_CMD2 != MT_MODE_CMD.NORMALLY)
                {
                    if (mT_MODE_CMD2 == MT_MODE_CMD.BREATH)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.breath.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.breath.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.breath.b;
                    }
                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = led.normally.a;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.normally.r;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.normally.g;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.normally.b;
                }
            }
            // Moves to the next slot and wraps at 512: after slot 511, writeAddr goes to 512 and
            // the modulo makes it 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Does nothing while no device is connected, and in that case the reset flag is not
        /// consumed. Only the selected key's entry in mixTop.led is updated here, even in row or
        /// all scope; the scope reaches the device as the command byte cast from MT_SingleState.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Reading CurLedReset clears the flag, so one reset request yields one reset
                // report.
                bool curLedReset = this.CurLedReset;
                if (curLedReset)
                {
                    // Reset defaults for the selected key: off, mode 1, normally alpha 255 with
                    // RGB 255, 0, 255, and breath RGB 255, 0, 255. The report itself carries only
                    // the 255 marker in byte 5.
                    NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].actived = 0;
                    NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].mode = 1;
                    NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].normally.a = byte.MaxValue;
                    NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].normally.r = byte.MaxValue;
                    NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].normally.g = 0;
                    NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].normally.b = byte.MaxValue;
                    NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].breath.r = byte.MaxValue;
                    NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].breath.g = 0;
                    NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].breath.b = byte.MaxValue;
                    this.SendMTData(NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow], this.curRow, this.curCol, true, (MT_CMD)this.MT_SingleState);
                }
                else
                {
                    NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].actived = Convert.ToByte(this.CurLedActiced);
                    NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].mode = this.CurLedMode;
                    // CurLedColor is a WPF brush owned by the UI thread, so its Color is read
                    // there through Dispatcher.Invoke, which blocks until the copy is done. The
                    // mode written on the line before decides which record receives it.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(this.SaveCurLedColor));
                    this.SendMTData(NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow], this.curRow, this.curCol, false, (MT_CMD)this.MT_SingleState);
                }
            }
        }
        /// <summary>
        /// Queues a one-slot report with bytes 8, 8, 7, telling the device to reload; IMPORT sends
        /// it only when conn_index is not -1. The slot advances and wraps at 512, as in SendMTData.
        /// </summary>
        private void SendReloadCmd()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 7;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Copies the RGB of CurLedColor into the normally or breath record of the selected key,
        /// chosen by the stored mode. It does nothing when the brush is null or the mode is neither
        /// of the two, and it never changes alpha.
        /// </summary>
        private void SaveCurLedColor()
        {
            if (this.CurLedColor != null)
            {
                MT_MODE_CMD mT_MODE_CMD2 = (MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].mode;
                if (mT_MODE_CMD2 != MT_MODE_CMD.NORMALLY)
                {
                    if (mT_MODE_CMD2 == MT_MODE_CMD.BREATH)
                    {
                        NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].breath.r = this.CurLedColor.Color.R;
                        NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].breath.g = this.CurLedColor.Color.G;
                        NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].breath.b = this.CurLedColor.Color.B;
                    }
                }
                else
                {
                    NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].normally.r = this.CurLedColor.Color.R;
                    NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].normally.g = this.CurLedColor.Color.G;
                    NavigationViewModel.Instance.mixTop.led[(int)this.curCol, (int)this.curRow].normally.b = this.CurLedColor.Color.B;
                }
            }
        }
    }
}
