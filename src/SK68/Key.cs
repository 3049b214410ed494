using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.SK68
{
    /// <summary>
    /// One programmed key: step arrays sized by the constructor, step count set by the caller.
    /// </summary>
    [Serializable]
    public class ProgKey
    {
        public UInt16 step;
        public Byte isRoll;
        public UInt16 rollDelay;
        public UInt32[] interval;
        public Byte[] type;
        public Byte[] keyCol;
        public Byte[] keyRow;
        public Byte[] mouseButton;
        public Byte[] status;
        public Int32 upCnt;
        public Int32 downCnt;

        public ProgKey(UInt16 size)
        {
            interval = new UInt32[size];
            type = new Byte[size];
            keyCol = new Byte[size];
            keyRow = new Byte[size];
            mouseButton = new Byte[size];
            status = new Byte[size];
        }

        public ProgKey Clone()
        {
            ProgKey k = new ProgKey((UInt16)interval.Length) { step = step, isRoll = isRoll, rollDelay = rollDelay };
            Array.Copy(interval, k.interval, interval.Length);
            Array.Copy(type, k.type, type.Length);
            Array.Copy(keyCol, k.keyCol, keyCol.Length);
            Array.Copy(keyRow, k.keyRow, keyRow.Length);
            Array.Copy(mouseButton, k.mouseButton, mouseButton.Length);
            Array.Copy(status, k.status, status.Length);
            return k;
        }
    }

    [Serializable]
    public class MediaKey
    {
        public Byte index;
        public Byte data;
        public Byte is_up_clear;

        public MediaKey Clone()
        {
            return new MediaKey { index = index, data = data, is_up_clear = is_up_clear };
        }
    }

    /// <summary>
    /// One combo-key action (the class form of ModeKeyStruct).
    /// </summary>
    [Serializable]
    public class ModKey
    {
        public byte type;
        public byte keyCol;
        public byte keyRow;
        public byte mouseButton;
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;
        public byte mode;
        public ushort interval;

        public ModKey Clone()
        {
            return (ModKey)MemberwiseClone();
        }
    }

    [Serializable]
    public class Key
    {
        public Byte mode;
        public Byte locked;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;
    }

    /// <summary>
    /// The whole board's keys, [row, col] on the 6 x 17 grid of FullKeyProgStruct.
    /// </summary>
    [Serializable]
    public class FullKeyProg
    {
        public uint allStep;
        public Key[,] key = new Key[6, 17];

        public FullKeyProg()
        {
            for (int i = 0; i < 6; i++)
                for (int j = 0; j < 17; j++)
                    key[i, j] = new Key();
        }
    }

    /// <summary>
    /// One MixEnter cell, the class form of ME_KeyStruct.
    /// </summary>
    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_Custom custom;
    }

    /// <summary>
    /// One row of the macro step list, reading and writing step curStep of its ProgKey.
    /// </summary>
    public class ProgStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private readonly ProgKey progKey;
        private readonly int curStep;

        public ProgStep(ProgKey pk, int curstep)
        {
            progKey = pk;
            curStep = curstep;
        }

        public int Step { get { return curStep + 1; } }

        public string Name
        {
            get
            {
                return progKey.type[curStep] == 0x00
                    ? KeyList.keyStr[progKey.keyRow[curStep], progKey.keyCol[curStep]]
                    : KeyList.mouseStr[progKey.mouseButton[curStep]];
            }
        }

        public string Interval
        {
            get { return progKey.interval[curStep].ToString(); }
            set
            {
                progKey.interval[curStep] = Convert.ToUInt32(value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Interval)));
            }
        }
    }

    /// <summary>
    /// Bytes of a Prog key inside KeyStruct (KEY_PROG_INDEX).
    /// </summary>
    public struct ProgKeyStruct
    {
        public UInt16 step;
        public byte isRoll;
        public byte nullA;
        public UInt16 rollDelay;
    }

    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
        public byte is_up_clear;
        public byte nullA;
    }

    /// <summary>
    /// The fixed fields of ME_Custom inside ME_KeyStruct.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public UInt16 step;
        public UInt32 rollDelay;
    }
}
