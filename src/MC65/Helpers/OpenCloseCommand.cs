// Kept in the model namespace: a RenraDex.Keyboard.MC65.Helpers namespace would capture the name Helpers.ViewModelBase that every MC65 view model uses.
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.MC65
{
    // The open/close command the effect pages send to their own PageCmd at load: its description
    // is parsed as a member name of the page's command enum (MB_NormallyPageCmd, MB_RainPageCmd, ...).
    public enum OpenCloseCommand
    {
        [Description("OPEN")] OPEN,
        [Description("CLOSE")] CLOSE,
    }

    public enum NormallyPageCmd
    {
        [Description("OPEN")] OPEN,
        [Description("CLOSE")] CLOSE,
    }

    public static class EnumDescription
    {
        // The value's [Description] text, or its name where it has none.
        public static string GetDescriptionString(this Enum value)
        {
            string name = value.ToString();
            var field = value.GetType().GetField(name);
            var attr = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attr == null ? name : attr.Description;
        }
    }
}

namespace RenraDex.Keyboard.MC65
{
    // The MixTop page's edit scope (MT_SingleState), with the values the other models' MixTop pages switch on:
    // 1 the selected key, 2 its row, 5 all keys; 0 is no scope and is never stored.
    public enum MT_STATE
    {
        TAB = 1,
        ROW = 2,
        ALL = 5,
    }
}
