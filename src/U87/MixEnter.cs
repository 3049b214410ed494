/*
 * Defines the in-memory model for per-key colour and recorded-sequence settings. MixEnter holds
 * whole-board fields plus a 17-by-6 grid of ME_Key, and each key may carry an ME_Custom sequence.
 * ME_list supplies the key names. An ME_Custom stores its steps as parallel arrays indexed by
 * step, and Clone copies them so that an edited copy leaves the original untouched.
 */
using System;

namespace RenraDex.Keyboard.U87 {
    public class ME_list {
        /// <summary>
        /// Key names laid out as 6 rows of 17 columns and read as [row, col]; empty strings mark
        /// positions with no key.
        /// </summary>
        public static readonly string[,] keyStr =
            new string[,] { {   "ESC",    "",        "F1",    "F2"   ,"F3",      "F4" , "F5",    "F6",   "F7",          "F8" ,         "F9" ,         "F10",      "F11"   ,      "F12",   "PRINT",      "S.LOCK" ,                   "PAUSE" },
                   {   "`",      "1" ,      "2" ,      "3"    ,"4"   ,      "5" ,   "6",    "7",    "8",           "9"   ,        "0"   ,        "-"  ,       "+/="  ,      "BK"   , "INSERT" ,        "HOME"   ,                   "PAGEUP"  },
                   {   "TAB",    "Q" ,      "W" ,      "E"    ,"R"   ,      "T"  ,  "Y",    "U",    "I",           "O"   ,        "P"   ,        "["  ,       "]"    ,      "\\"   , "DELETE" ,        "End"    ,                   "PAGEDOWN"     },
                   {   "CAPS",   "A"  ,     "S"   ,     "D"   ,"F"   ,      "G" ,   "H",    "J",    "K",           "L"   ,        ";"   ,        "'"  ,       ""     ,      "ENTER",  "",                      "",                         "" } ,
                   {   "LEFT SHIFT",   "",    "Z"   ,      "X"  ,"C"   ,      "V"  ,  "B",    "N",    "M",           ","   ,        "."  ,        "/"  ,       "",     "RIGHT SHIFT", "", "UP", ""} ,
                   {   "CTRL", "WIN",  "ALT" ,   "",     "",    "",     "SPACE"  ,         "",         "",      "",      "ALT",    "FN",              "MENU"   ,    "CTRL",    "LEFT",      "DOWN"   ,        "RIGHT"   }
          };

    }

    public class ME_Normal {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }


    [System.Serializable]
    public class ME_Custom {
        /// <summary>
        /// Upper step limit; nothing in this class checks it.
        /// </summary>
        public const int MAX_STEP = 800;
        public byte isMulti;			// 传入信号是否为组合键，是则模仿按下所有的按键，否则只按下第一个键
        public byte isRoll;			// 是否循环
        /// <summary>
        /// Number of used entries in each of the four parallel arrays below.
        /// </summary>
        public ushort step;
        public uint rollDelay;

        public uint[] delay;		// 对于按下事件offset = 0, 对于释放offset为上一个按下的offset，不允许出现两个按下事件连续  单位ms
        public byte[] col;
        public byte[] row;
        public byte[] status;

        /// <summary>
        /// Counts kept alongside the sequence. Clone does not copy them, so a clone starts with
        /// both at 0.
        /// </summary>
        public int downCnt;
        public int upCnt;

        /// <summary>
        /// Allocates all four arrays at the given length but does not assign the step field, which
        /// stays 0.
        /// </summary>
        public ME_Custom (ushort step) {
            this.delay = new uint[step];
            this.col = new byte[step];
            this.row = new byte[step];
            this.status = new byte[step];
        }
        /// <summary>
        /// Leaves every array null and step at 0.
        /// </summary>
        public ME_Custom () {

        }
        public ME_Custom Clone () {
            ME_Custom clone = new ME_Custom();

            // Copy basic scalar values
            clone.isMulti = this.isMulti;
            clone.isRoll = this.isRoll;
            clone.rollDelay = this.rollDelay;
            clone.step = this.step;

            // Copy arrays
            if (this.step > 0)
            {
                clone.delay = (uint[])this.delay.Clone();
                clone.col = (byte[])this.col.Clone();
                clone.row = (byte[])this.row.Clone();
                clone.status = (byte[])this.status.Clone();
            }

            return clone;
        }
    }

    [System.Serializable]
    public class ME_Key {
        public byte locked; //before: last_key_used
        public byte mode;   //right now: extra tag
        /// <summary>
        /// Private fields also take part in [Serializable] serialization, so these two remain part
        /// of each ME_Key's stored data.
        /// </summary>
        byte unusedByte0; //before: last_key_bright
        byte unusedByte1; //before: last_key_animation
        public byte isCustomRGB;//before: mode; 0;normal mode; 1:custom color;
        public byte r;
        public byte g;
        public byte b;

        //===different memory size==
        public ME_Custom custom;
    }

    [System.Serializable]
    public class MixEnter {
        public uint uid;
        public uint allStep;// T_KEYBOARD_TOP
        public byte entireMode;//before: topKeyMode
        public byte entireCustomRGB;//before: Toptopkeycustom : 0 normal mode; 1:custom color;
        public byte entireR;
        public byte entireG;
        public byte entireB;

        /// <summary>
        /// Sized 17 by 6, the transpose of ME_list.keyStr's 6-by-17 layout, so the first index runs
        /// over the 17 columns.
        /// </summary>
        public ME_Key[,] key;

        public MixEnter () {
            // Sets the fixed uid and fills every grid cell with a fresh ME_Key, so no cell is
            // null.
            this.uid = 0x00070002;
            this.key = new ME_Key[17,6];
            for(int i=0; i<17; ++i) {
                for(int j=0; j<6; ++j) {
                    this.key[i,j]=new ME_Key();
                }
            }
        }
    }
}
