using System;

namespace RenraDex.Keyboard.IFD68
{
    /// <summary>
    /// index, the media key value (data), and a flag for clearing the value when the key is
    /// released. Clone copies all three value fields.
    /// </summary>
    [Serializable]
    public class MediaKey
    {
        public byte index;
        public byte data; // 多媒体键值
        public byte is_up_clear; // 弹起时清空

        public MediaKey Clone()
        {
            MediaKey newProgKey = new MediaKey();
            newProgKey.index = this.index;
            newProgKey.data = this.data;
            newProgKey.is_up_clear = this.is_up_clear;
            return newProgKey;
        }
    }
}
