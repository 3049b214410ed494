/*
 * Holds an isCustomRGB flag byte and three bytes r, g and b.
 */
namespace RenraDex.Keyboard.Pro17
{
    // 混合插入模式--按键自定义部分
    public class ME_Normal
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }
}
