namespace RenraDex.ViewModel
{
    // App.gTexts 的下标 (界面文字表)
    public enum LangID
    {
        Lang_Tips,
        Lang_ProgFullTipInfo,
    }
}
