/*
 * Serializable media-key settings of three bytes; Clone returns a new instance that copies all
 * three fields.
 */
using System;

namespace RenraDex.Keyboard.SK98
{
    [Serializable]
    public class MediaKey
    {
        public byte index;
        public byte data;
        public byte is_up_clear;

        public MediaKey Clone()
        {
            return new MediaKey{ index = index, data = data, is_up_clear = is_up_clear};
        }
    }
}
