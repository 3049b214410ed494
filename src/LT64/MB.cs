/*
 * Per-mode lighting settings. MixButtom holds a mode byte, a filler byte and one settings struct
 * per mode, declared in MB_MODE_CMD order from eq (1) to helix (23). Most modes reuse MB_Breath or
 * MB_Light, so a field of one of these shared types keeps its layout across modes. The null*
 * fields are filler, and removing one shifts every later field.
 */
namespace RenraDex.Keyboard.LT64 {
    public struct MixButtom {
        public byte mode;
        public byte nullA;

        public MB_Eq eq;
        public MB_Normally normally;
        public MB_Breath breath;
        public MB_Light gradient;
        public MB_Breath stream;
        public MB_Light star;
        public MB_Breath roll;
        public MB_Breath ripple;

        public MB_Light wind;
        public MB_Breath wave;

        public MB_Breath ladder;
        public MB_Breath rain;

        public MB_Associate associate;
        public MB_Breath cross;
        public MB_Breath bump;
        public MB_Breath wv;
        public MB_Breath rotation;
        public MB_Breath blink;
        public MB_Breath donut;

        public MB_Breath love;
        public MB_Breath moba;
        public MB_Breath fps;
        public MB_Breath helix;
    };
    public struct MB_Normally {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    };
    /// <summary>
    /// 8 bytes: nullA keeps isCustomRGB at offset 2, and speed1 sits at 6.
    /// </summary>
    public struct MB_Breath {
        public byte dir;
        public byte nullA;

        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    };
    public struct MB_Associate {
        public byte mode;
        byte nullA;
        byte nullB;
        byte nullC;
    };

    public struct MB_Light {
        public byte dir;
        public byte r;
        public byte g;
        public byte b;

        public ushort speed1;
        public ushort speed2;
    };
    /// <summary>
    /// Gains are sbyte, range -128..127. nullA at 6 puts main_gain at 7 and spec_gain1..6 at 8..13.
    /// </summary>
    public struct MB_Eq {
        public byte mode;
        public byte buttomMode;

        public ushort stream_speed;
        public ushort spec_speed;
        public byte nullA;

        public sbyte main_gain;
        public sbyte spec_gain1;
        public sbyte spec_gain2;
        public sbyte spec_gain3;
        public sbyte spec_gain4;
        public sbyte spec_gain5;
        public sbyte spec_gain6;
    }

    /// <summary>
    /// Three consecutive codes, 0xA0..0xA2.
    /// </summary>
    public enum FN_EVENT
    {
        SET=0xA0, 
        EXECUTE=0xA1,
        RESTORE=0xA2,
    }

    public enum EqAssociateMode
    {
        AssociateCancel = 0x00,
        AssociateMod = 0x01,
    }
}
