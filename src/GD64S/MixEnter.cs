/*
 * Holds the settings model for a 14 by 5 grid of keys and a view model that shows one step of a
 * recorded key sequence. MixEnter owns one ME_Key for every grid cell. Each ME_Key can point at an
 * ME_Custom, whose parallel arrays record, per step, a delay, a key position (col, row) and a
 * status byte. ME_CustomStep wraps one ME_Custom and a step index and turns that step into display
 * strings: a label from ME_list.keyStr, a status text and an interval. Name and Status read the
 * shared ME_Custom on every access, so later edits to its arrays show up there, but the Interval
 * string is captured once at construction.
 */
namespace RenraDex.Keyboard.GD64S
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;

    public class ME_list
    {
        /// <summary>
        /// Label table indexed [row, col], with 5 rows and 14 columns. ME_CustomStep.Name indexes
        /// it with a step's row and col bytes, so a row above 4 or a col above 13 throws
        /// IndexOutOfRangeException. Cells holding an empty string give an empty Name. The index
        /// order is the reverse of MixEnter.key, which is sized [14, 5].
        /// </summary>
        public static readonly string[,] keyStr = new string[,] {
                                                                  { ObfuscatorRuntime.HiddenStrings.Get(0xc5fc),  ObfuscatorRuntime.HiddenStrings.Get(0x4b16), ObfuscatorRuntime.HiddenStrings.Get(0x43e), ObfuscatorRuntime.HiddenStrings.Get(0x4b1c),  ObfuscatorRuntime.HiddenStrings.Get(0x12c6), ObfuscatorRuntime.HiddenStrings.Get(0x178a), ObfuscatorRuntime.HiddenStrings.Get(0x4b22), ObfuscatorRuntime.HiddenStrings.Get(0x4b28), ObfuscatorRuntime.HiddenStrings.Get(0x4b2e), ObfuscatorRuntime.HiddenStrings.Get(0x4b34), ObfuscatorRuntime.HiddenStrings.Get(0x12c0), ObfuscatorRuntime.HiddenStrings.Get(0xdbc), ObfuscatorRuntime.HiddenStrings.Get(0x4b3a), ObfuscatorRuntime.HiddenStrings.Get(0x4b40) },
                                                                  { ObfuscatorRuntime.HiddenStrings.Get(0x4b8a),  ObfuscatorRuntime.HiddenStrings.Get(0x4b94), ObfuscatorRuntime.HiddenStrings.Get(0x4b9a), ObfuscatorRuntime.HiddenStrings.Get(0x4ba0), ObfuscatorRuntime.HiddenStrings.Get(0x4ba6), ObfuscatorRuntime.HiddenStrings.Get(0x4bac), ObfuscatorRuntime.HiddenStrings.Get(0x4bb2), ObfuscatorRuntime.HiddenStrings.Get(0x4bb8), ObfuscatorRuntime.HiddenStrings.Get(0x4bbe), ObfuscatorRuntime.HiddenStrings.Get(0x4bc4), ObfuscatorRuntime.HiddenStrings.Get(0x4bca), ObfuscatorRuntime.HiddenStrings.Get(0x4bd0), ObfuscatorRuntime.HiddenStrings.Get(0x4bd6), ObfuscatorRuntime.HiddenStrings.Get(0x4bdc) },
                                                                  { ObfuscatorRuntime.HiddenStrings.Get(0x4c28),  ObfuscatorRuntime.HiddenStrings.Get(0x4c34), ObfuscatorRuntime.HiddenStrings.Get(0x4c3a), ObfuscatorRuntime.HiddenStrings.Get(0x4c40), ObfuscatorRuntime.HiddenStrings.Get(0x4c46), ObfuscatorRuntime.HiddenStrings.Get(0x4c4c), ObfuscatorRuntime.HiddenStrings.Get(0x4c52), ObfuscatorRuntime.HiddenStrings.Get(0x4c58), ObfuscatorRuntime.HiddenStrings.Get(0x4c5e), ObfuscatorRuntime.HiddenStrings.Get(0x4c64), ObfuscatorRuntime.HiddenStrings.Get(0x4c6a), ObfuscatorRuntime.HiddenStrings.Get(0x4c70), "", ObfuscatorRuntime.HiddenStrings.Get(0x4c76) },
                                                                  { ObfuscatorRuntime.HiddenStrings.Get(0x4cba),  ObfuscatorRuntime.HiddenStrings.Get(0x4ccc), ObfuscatorRuntime.HiddenStrings.Get(0x4cd2), ObfuscatorRuntime.HiddenStrings.Get(0x4cd8), ObfuscatorRuntime.HiddenStrings.Get(0x4cde), ObfuscatorRuntime.HiddenStrings.Get(0x4ce4), ObfuscatorRuntime.HiddenStrings.Get(0x4cea), ObfuscatorRuntime.HiddenStrings.Get(0x4cf0), ObfuscatorRuntime.HiddenStrings.Get(0x4cf6), ObfuscatorRuntime.HiddenStrings.Get(0x4540), ObfuscatorRuntime.HiddenStrings.Get(0x4cfc), ObfuscatorRuntime.HiddenStrings.Get(0x4d02), ObfuscatorRuntime.HiddenStrings.Get(0x4d14), ObfuscatorRuntime.HiddenStrings.Get(0x4ad6) },
                                                                  { ObfuscatorRuntime.HiddenStrings.Get(0x4d58),  ObfuscatorRuntime.HiddenStrings.Get(0x4d68), ObfuscatorRuntime.HiddenStrings.Get(0x4d76), "", "", ObfuscatorRuntime.HiddenStrings.Get(0x4d84), "", "", "", ObfuscatorRuntime.HiddenStrings.Get(0x4d92), ObfuscatorRuntime.HiddenStrings.Get(0x4db0), ObfuscatorRuntime.HiddenStrings.Get(0x4db8), ObfuscatorRuntime.HiddenStrings.Get(0x4dbe), ObfuscatorRuntime.HiddenStrings.Get(0x4dc4) },
                                                              };
    }

    public class ME_Normal
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    /// <summary>
    /// A recorded sequence stored as four parallel arrays (delay, col, row, status), where index i
    /// of each array describes step i. All four must hold at least as many entries as any step
    /// index used, because ME_CustomStep indexes all of them with the same curstep and Clone copies
    /// them together.
    /// </summary>
    [Serializable]
    public class ME_Custom
    {
        public const int MAX_STEP = 800;
        public byte isMulti;
        public byte isRoll;
        /// <summary>
        /// Clone uses this count, not the array lengths, to decide whether the arrays are copied.
        /// </summary>
        public ushort step;
        public uint rollDelay;
        /// <summary>
        /// Per-step delays. ME_CustomStep reads them either as separate values or as a running
        /// total, depending on its isSumDelay argument.
        /// </summary>
        public uint[] delay;
        public byte[] col;
        public byte[] row;
        /// <summary>
        /// Per-step status byte. ME_CustomStep.Status tells only the value 1 apart from every other
        /// value.
        /// </summary>
        public byte[] status;
        public int downCnt;
        public  int upCnt;

        /// <summary>
        /// Allocates each of the four parallel arrays with step zero-filled entries.
        /// </summary>
        public ME_Custom(ushort step)
        {
            delay = new uint[step];
            col = new byte[step];
            row = new byte[step];
            status = new byte[step];
        }

        /// <summary>
        /// Leaves all four arrays null. Clone starts from this and assigns the fields itself.
        /// </summary>
        public ME_Custom()
        {
        }

        /// <summary>
        /// Makes an independent copy. Scalars are copied by value, and each array is duplicated
        /// with Array.Clone, which copies the values of these value-type elements. Edits to the
        /// copy's arrays therefore do not reach the original.
        /// </summary>
        public ME_Custom Clone()
        {
            ME_Custom pk = new ME_Custom();
            pk.isMulti = this.isMulti;
            pk.isRoll = this.isRoll;
            pk.rollDelay = this.rollDelay;
            pk.step = this.step;
            pk.downCnt = this.downCnt;
            pk.upCnt = this.upCnt;
            // Arrays are copied only when step is above zero. With step 0 the clone's arrays stay
            // null even if the source has allocated arrays, and with step above zero a null source
            // array throws NullReferenceException.
            if (this.step > 0)
            {
                pk.delay = (uint[])this.delay.Clone();
                pk.col = (byte[])this.col.Clone();
                pk.row = (byte[])this.row.Clone();
                pk.status = (byte[])this.status.Clone();
            }
            return pk;
        }
    }

    /// <summary>
    /// Settings for one grid key: a mode byte, a custom-colour flag with RGB bytes, and an optional
    /// recorded sequence.
    /// </summary>
    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        byte fromOffset;
        byte toOffset;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        /// <summary>
        /// Stays null until a caller assigns it; MixEnter's constructor creates the ME_Key but not
        /// this sequence.
        /// </summary>
        public ME_Custom custom;
    }

    /// <summary>
    /// Board-level mode and colour bytes sit alongside the per-key grid.
    /// </summary>
    [Serializable]
    public class MixEnter
    {
        public uint allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        /// <summary>
        /// Grid of per-key settings sized [14, 5]. The constructor fills every cell, so no element
        /// is null after construction, although each element's custom field still is.
        /// </summary>
        public ME_Key[,] key;

        public MixEnter()
        {
            this.key = new ME_Key[14, 5];
            for (int i = 0; i < 14; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    this.key[i, j] = new ME_Key();
                }
            }
        }
    }

    /// <summary>
    /// Row for showing one step of an ME_Custom in a bound list. Step is one-based, Name and Status
    /// are computed on each read, and Interval is a string that raises PropertyChanged when set.
    /// </summary>
    public class ME_CustomStep : INotifyPropertyChanged
    {
        PropertyChangedEventHandler propertyChanged;
        ME_Custom pk;
        int curstep;
        int step;
        string interval;

        internal void OnPropertyChanged(string info)
        {
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        /// <summary>
        /// Subscribers are added and removed without a lock. Each loop builds a new combined
        /// delegate and publishes it with Interlocked.CompareExchange, retrying if another thread
        /// changed the field in between, so concurrent subscriptions are not lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler current = propertyChanged;
                do
                {
                    handler2 = current;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Combine(handler2, value);
                    current = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChanged, handler3, handler2);
                }
                while (current != handler2);
            }
            remove
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler current = propertyChanged;
                do
                {
                    handler2 = current;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Remove(handler2, value);
                    current = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChanged, handler3, handler2);
                }
                while (current != handler2);
            }
        }

        /// <summary>
        /// curstep must be a valid index into pk.delay, or IndexOutOfRangeException is thrown. With
        /// isSumDelay the stored delays are read as a running total, and the interval is this
        /// step's value minus the previous one. For example, delays {100, 250, 400} give 400 - 250
        /// = 150 at curstep 2 and 100 at curstep 0.
        /// </summary>
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            this.pk = pk;
            this.curstep = curstep;
            // One-based for display: curstep 0 shows as 1.
            this.Step = this.curstep + 1;
            if (isSumDelay)
            {
                if (curstep > 0)
                {
                    // This is uint subtraction, so if the previous delay is larger, the result
                    // wraps around (in the default unchecked context) to a large number instead of
                    // going negative.
                    this.Interval = (pk.delay[curstep] - pk.delay[curstep - 1]).ToString();
                }
                else
                {
                    this.Interval = pk.delay[curstep].ToString();
                }
            }
            else
            {
                this.Interval = pk.delay[curstep].ToString();
            }
        }

        public int Step
        {
            get
            {
                return this.step;
            }
            // Raises no PropertyChanged, unlike Interval.
            set
            {
                this.step = value;
            }
        }

        public string Name
        {
            get
            {
                // Looks up the label of the key recorded at this step. The table is indexed [row,
                // col].
                return ME_list.keyStr[this.pk.row[this.curstep], this.pk.col[this.curstep]];
            }
        }

        public string Status
        {
            get
            {
                // Only status 1 selects the first string; 0 and any other value select the second.
                if (this.pk.status[this.curstep] == 1)
                {
                    return ObfuscatorRuntime.HiddenStrings.Get(0x4ece);
                }
                return ObfuscatorRuntime.HiddenStrings.Get(0x4ed8);
            }
        }

        public string Interval
        {
            get
            {
                return this.interval;
            }
            set
            {
                this.interval = value;
                // Also runs during construction, before any handler can be attached, so
                // subscribers see only later changes.
                this.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(0x4ee6));
            }
        }
    }
}
