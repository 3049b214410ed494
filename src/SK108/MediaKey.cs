/*
 * Holds three bytes for a media key entry and can copy them into a new instance.
 */
namespace RenraDex.Keyboard.SK108
{
    [System.Serializable]
    public class MediaKey
    {
        public byte index;
        public byte data;
        public byte is_up_clear;

        public MediaKey Clone() => new MediaKey()
        {
            index = this.index,
            data = this.data,
            is_up_clear = this.is_up_clear
        };
    }
}
