// Slots of MUI_data.statesF (8 saved values; defaults set by MUI_data.InitDefaults).
public enum eSlider
{
	/// <summary>
	/// MUI_data clamps every slider value to 0..1 on read and write.
	/// </summary>
	SoundVolume = 0,
	RADIO = 1,
	Music = 2,
	accelerometer_sensitivity = 3,
	distToJump = 4,
	UI_TRANSPARENT = 5,
	joystickSize = 6,
	soundFX = 7
}
