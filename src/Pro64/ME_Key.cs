namespace RenraDex.Keyboard.Pro64
{
    [System.Serializable]
    public class ME_Key // 要和Struct一一对应
    {
        public byte locked; // 0 解锁，1 锁定
        public byte mode; // 0 正常模式，1 自定义模式
        private byte reserved1;
        private byte reserved2;
        public byte isCustomRGB; // 自定义选项
        public byte r, g, b; // 用户自定义的颜色
        public ME_Custom custom; // 自定义模式
    }
}
