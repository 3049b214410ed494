/*
 * ComboKeyProg holds a fixed set of 32 combo entries together with a count and a step total.
 * ProgStep presents one step of a ProgKey program for an editable view. It reads and writes the
 * ProgKey's parallel arrays directly at its step index, so edits through it land in the shared
 * program object.
 */
using System;
using System.ComponentModel;

using WinForm = System.Windows.Forms;
using System.Windows;

namespace RenraDex.Keyboard.LT64
{
    [Serializable]

    public class ComboKeyProg

    {

        public uint uid;

        public ushort allStep;

        public byte nullA;

        public byte key_cnt;

        public ComboKey[] key;

        public ComboKeyProg()

        {

            // All 32 slots are filled with default, inactive ComboKey objects, so the array size
            // does not follow key_cnt.
            key = new ComboKey[32];
            for (int i = 0; i < 32; i++)
			{
                key[i] = new ComboKey();
			}
        }

    }

    public class ProgStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private ProgKey prog;
        private int _cur_step;
        private int _step;

        internal void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Step is the 1-based number shown for index curstep; for example, curstep 0 shows step 1.
        /// </summary>
        public ProgStep(ProgKey pk, int curstep)
        {
            prog = pk;
            _cur_step = curstep;
            Step = _cur_step + 1;
        }

        public int Step
        {
            get { return _step; }
            set { _step = value; }
        }

        public string Name
        {
            get
            {
                // type 0 names a key through KeyList.keyStr and type 1 names a mouse button
                // through mouseStr; any other type throws.
                if (prog.type[_cur_step] == 0)
                {
                    return KeyList.keyStr[prog.keyRow[_cur_step], prog.keyCol[_cur_step]];
                }
                else if (prog.type[_cur_step] == 1)
                {
                    return KeyList.mouseStr[prog.mouseButton[_cur_step]];
                }
                else
                {
                    throw new System.Exception(ObfuscatorRuntime.HiddenStrings.Get(20134));
                }
            }
        }

        public string Status
        {
            get
            {
                // Status 1 maps to one label and any other value maps to the second, the same two
                // labels ME_CustomStep uses.
                if (prog.status[_cur_step] == 1)
                    return ObfuscatorRuntime.HiddenStrings.Get(20174);
                return ObfuscatorRuntime.HiddenStrings.Get(20184);
            }
        }

        public string Interval
        {
            get
            {
                return prog.interval[_cur_step].ToString();
            }
			set
			{
				// Convert.ToUInt16 throws for non-numeric text and for values outside 0 to 65535.
				// On success, the value is written into the shared ProgKey before the change
				// notice is raised.
				prog.interval[_cur_step] = System.Convert.ToUInt16(value);
				OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20198));
			}
        }
    }
}
