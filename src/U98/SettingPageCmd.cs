namespace RenraDex.Keyboard.U98
{
	public enum SettingPageCmd
	{
		/// <summary>
		/// DC, DC_PLUS and PWM come after CLOSE, at 33 to 35.
		/// </summary>
		OPEN = 16,
		CLOSE = 31,
		DC = 33, //!< DC 变亮
		DC_PLUS = 34, //!< DC 变亮
		PWM = 35, //!< PWM 变亮
	}
}
