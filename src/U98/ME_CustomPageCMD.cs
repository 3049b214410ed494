namespace RenraDex.Keyboard.U98
{
    public enum ME_CustomPageCMD
    {
        /// <summary>
        /// Sub-commands fill 16 to 23; 31 stays reserved for closing.
        /// </summary>
        OPEN = 16,             //!< 打开
        SAVE = 17,             //!< 保存
        RECORD = 18,           //!< 自定义录制
        COMPLETE = 19,         //!< 录制完成
        MOUSE_HOOK_PAUSE = 20, //!< 鼠标 Hook 暂停指令
        MOUSE_HOOK_RESUME = 21, //!< 鼠标 Hook 通知驱动恢复
        APPLY_DELAY = 22,        //!< 编程应用延时
        CANCEL_DELAY = 23,       //!< 取消延时应用
        CLOSE = 31               //!< 关闭
    };
}
