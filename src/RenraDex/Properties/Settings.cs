namespace RenraDex.Properties
{
    /// <summary>
    /// The program's settings class. No code reads a setting; GAS68/DataManage.cs names it by
    /// an alias.
    /// </summary>
    internal sealed class Settings
    {
    }
}
