namespace RenraDex.Keyboard.U98
{
    public struct ModeKeyStruct
    {
        /// <summary>
        /// 12 bytes when sequential: 4 single bytes, two 16-bit coordinates, 2 bytes, then a 16-bit
        /// interval.
        /// </summary>
        public byte type;             //!< 键盘按键或鼠标按键
        public byte keyRow;          //!< 目标行号
        public byte keyCol;          //!< 目标列号
        public byte mouseButton;     //!< 键盘鼠标按键
        public ushort mouseX;         //!< 鼠标 x
        public ushort mouseY;         //!< 鼠标 y
        public byte mouseWheel;      //!< 鼠标 wheel
        public byte mode;            //!< 模式 [0正常，1组合键，2连击]
        /// <summary>
        /// Limited to 0 to 1000.
        /// </summary>
        public ushort interval;       //!< 按键热键[0~1000]
    };
}
