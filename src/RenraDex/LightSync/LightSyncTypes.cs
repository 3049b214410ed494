using System;

namespace RenraDex.LightSync
{
    /// <summary>
    /// The light-sync settings: the mode sent to every synced keyboard (byte 7 of the 08 AA row) and each
    /// effect's colour and speed. Kept in LightSync.bin with BinaryFormatter.
    /// </summary>
    [Serializable]
    public struct light_sync_t
    {
        public byte actived;
        public byte mode;
        public light_sync_eq_t eq;
        public light_sync_color_t normally;
        public light_sync_color_t breath;
        public light_sync_speed_t gradient;
        public light_sync_speed_t stream;
        public light_sync_speed_t star;
        public light_sync_speed_t wind;
        public light_sync_speed_t pad64_combostream;
        public light_sync_speed_t pad87_combostream;
    }

    /// <summary>EQ mode (1): the gains and speeds CommonMusic and MixEQ apply to synced keyboards.</summary>
    [Serializable]
    public struct light_sync_eq_t
    {
        public byte mode;
        public byte buttomMode;
        public byte spec_count;
        public sbyte main_gain;
        public sbyte spec_gain1;
        public sbyte spec_gain2;
        public sbyte spec_gain3;
        public sbyte spec_gain4;
        public sbyte spec_gain5;
        public sbyte spec_gain6;
        public UInt16 stream_speed;
        public UInt16 spec_speed;
    }

    /// <summary>A colour effect (steady, breath): custom-colour flag, r g b, speed.</summary>
    [Serializable]
    public struct light_sync_color_t
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public UInt16 speed1;
    }

    /// <summary>A moving effect: its speed (star: speed2 is the star count).</summary>
    [Serializable]
    public struct light_sync_speed_t
    {
        public UInt16 speed1;
        public UInt16 speed2;
    }

    /// <summary>The modes whose frames the frame tick paces (light_sync.mode).</summary>
    public enum light_sync_mode_t : byte
    {
        BREATH = 3,
        GRADIENT = 4
    }

    /// <summary>Page commands of the light-sync page.</summary>
    public enum NaviPageCMD
    {
        NULL = 0,
        OPEN = 0x10,
        SYNC_DEVICE = 0x11,
        MIX_BUTTOM = 0x12,
        CLOSE = 0x1F,
        SYNC_RESET = 0xCC,
        ABOUT = 0xFE
    }

    public enum MixButtomPageCmd
    {
        OPEN = 0x10,
        MB_EQ = 0x11,
        MB_BREATH = 0x12,
        MB_STREAM = 0x13,
        MB_STAR = 0x14,
        MB_NORMALLY = 0x15,
        MB_GRADIENT = 0x16,
        MB_WIND = 0x19,
        MB_PAD64_COMBOSTREAM = 0x1A,
        MB_PAD87_COMBOSTREAM = 0x1B,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E
    }

    /// <summary>The EQ page's commands; the sync-device page also sends SAVE and REFRESH through it.</summary>
    public enum MB_EqPageCmd
    {
        SET_RECORD_DEVICE = 0x01,
        OPEN = 0x10,
        EQ_EXT_RESET = 0x1E,
        CLOSE = 0x1F,
        SAVE = 0x20,
        REFRESH = 0x21
    }

    public enum MB_NormallyPageCmd { OPEN = 0x10, CLOSE = 0x1F }
    public enum MB_BreathPageCmd { OPEN = 0x10, CLOSE = 0x1F }
    public enum MB_GradientPageCmd { OPEN = 0x10, CLOSE = 0x1F }
    public enum MB_StreamPageCmd { OPEN = 0x10, CLOSE = 0x1F }
    public enum MB_StarPageCmd { OPEN = 0x10, CLOSE = 0x1F }
    public enum MB_WindPageCmd { OPEN = 0x10, CLOSE = 0x1F }
    public enum MB_Pad64_ComboStreamPageCmd { OPEN = 0x10, CLOSE = 0x1F }

    /// <summary>The start's pages a light-sync view hands back to (MainWindowViewModel.PageCmd).</summary>
    public enum MainPageType
    {
        Setting
    }
}
