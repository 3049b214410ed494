using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.XKL68
{
    // The key memory's types, written from their callers (the key-programming, combo-key and
    // init code); XKL68's physical grid is 5 rows by 16 columns (KeyList.IsPhyKey).
    [Serializable]
    public class ModKey
    {
        public byte type;   // 0 = keyboard, 1 = mouse, 2 = media
        public byte keyCol;
        public byte keyRow;
        public byte mouseButton;
        public UInt16 mouseX;
        public UInt16 mouseY;
        public byte mouseWheel;
        public byte mode;
        public UInt16 interval;

        public ModKey Clone()
        {
            return (ModKey)MemberwiseClone();
        }
    }

    [Serializable]
    public class ProgKey
    {
        public UInt16 step;
        public byte isRoll;
        public byte isComboMode;
        public UInt16 rollDelay;
        public UInt32[] interval;
        public byte[] type;   // 0 = keyboard, 1 = mouse, 2 = media
        public byte[] keyCol;
        public byte[] keyRow;
        public byte[] mouseButton;
        public byte[] status;
        public int upCnt;
        public int downCnt;

        public ProgKey()
        {
        }

        public ProgKey(UInt16 step)
        {
            interval = new UInt32[step];
            type = new byte[step];
            keyCol = new byte[step];
            keyRow = new byte[step];
            mouseButton = new byte[step];
            status = new byte[step];
        }

        public ProgKey Clone()
        {
            ProgKey k = (ProgKey)MemberwiseClone();
            if (step > 0)
            {
                k.interval = (UInt32[])interval.Clone();
                k.type = (byte[])type.Clone();
                k.keyCol = (byte[])keyCol.Clone();
                k.keyRow = (byte[])keyRow.Clone();
                k.mouseButton = (byte[])mouseButton.Clone();
                k.status = (byte[])status.Clone();
            }
            return k;
        }
    }

    [Serializable]
    public class MediaKey
    {
        public byte index = 0x01;
        public byte data;

        public MediaKey Clone()
        {
            return new MediaKey { index = index, data = data };
        }
    }

    [Serializable]
    public class Key
    {
        public byte mode;
        public byte locked;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;
    }

    [Serializable]
    public class FullKeyProg
    {
        public uint uid;
        public UInt32 allStep;
        public Key[,] key;

        public FullKeyProg()
        {
            key = new Key[Total.REAL_ROW_SIZE, Total.REAL_COLUMN_SIZE];
            for (int i = 0; i < Total.REAL_ROW_SIZE; i++)
                for (int j = 0; j < Total.REAL_COLUMN_SIZE; j++)
                    key[i, j] = new Key { mod = new ModKey(), prog = new ProgKey(), media = new MediaKey() };
        }
    }

    public class TrigText : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _text;
        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text)));
            }
        }

        public TrigText(string s)
        {
            _text = s;
        }
    }

    // The physical key grid (KeyList: app rows 1..5 are physical rows 0..4, columns 0..15).
    public static class Total
    {
        public const int REAL_ROW_SIZE = 5;
        public const int REAL_COLUMN_SIZE = 16;
    }

    // The uid written into each saved memory file, checked when a file is read back.
    public enum driverMagic : uint
    {
        KEY_BIN = 0x4B455931,
        CBK_BIN = 0x43424B31,
        EQ_BIN = 0x45514731,
    }
}

namespace RenraDex.Keyboard.XKL68
{
    // ModKey.type and ModKey.mode as the combo-key page names them (ModModeViewModel writes the
    // same values as numbers: type 0 key, 1 mouse; mode 1 remapped, 2 repeating).
    public enum ModType : byte
    {
        MOD_KEYBOARD = 0,
        MOD_MOUSE = 1,
    }

    // DevCfg.devPlexConfig bits 0-2 (NavigationViewModel.DevPlexConfig: 000 os, 001 win, 101 usb).
    public enum DEV_MODE : byte
    {
        OS_MODE = 0,
        WIN_MODE = 1,
        USB_MODE = 5,
    }

    public enum KeyModType : byte
    {
        MOD_GENERAL = 1,
        MOD_SPEED = 2,
    }

    // The combo-key page's messages (hidden text: a token from the name).
    public static class MyStr
    {
        public const string PALY_TYPE_NOT_FOUND = "#PALY_TYPE_NOT_FOUND";
        public const string TOO_LONG = "#TOO_LONG";
        public const string INFO = "#INFO";
    }
}
