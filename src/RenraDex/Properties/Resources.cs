namespace RenraDex.Properties
{
    /// <summary>
    /// The program's string resources that the view models read by name. Each text is the one
    /// its caller's context gives (the same text other models write there as a literal).
    /// </summary>
    internal class Resources
    {
        /// <summary>ID68 macro editor: the delay put in the delay box when it opens.</summary>
        internal static string ME_CustomViewModel_TipMessage07 => "0";

        /// <summary>ID68 macro editor: a macro with no steps can't be shown.</summary>
        internal static string ME_CustomViewModel_warnning01 => "宏步数为0";

        /// <summary>LT67 combo key: the macros together pass 600 steps.</summary>
        internal static string cbk_prog_full => "组合键宏总步数超过600，请缩短宏后再设置";

        internal static string msgbox_title_str_error => "错误";

        /// <summary>U87 MixTop: the page for a single key's light mode.</summary>
        internal static string pMixTopLedMode => "Keyboard/U87/Subpage/MixTop/MixTopLedMode.xaml";

        /// <summary>YU65 key profile export and import: the file-dialog filter.</summary>
        internal static string String280 => "bin文件|*.bin";
    }
}
