/*
 * Holds three bytes, index, data and is_up_clear. Clone returns a new instance with all three
 * copied.
 */
using System;

namespace RenraDex.Keyboard.Pro17
{
    [Serializable]
    public class MediaKey
    {
        public byte index;
        public byte data;
        public byte is_up_clear;
        public MediaKey Clone()
        {
            MediaKey m = new MediaKey
            {
                index = this.index,
                data = this.data,
                is_up_clear = this.is_up_clear
            };
            return m;
        }
    }
}
