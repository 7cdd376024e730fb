// Slots of MUI_data.statesB (17 saved flags; defaults set by MUI_data.InitDefaults).
public enum eCheck
{
	SUBTITLES = 0,
	UseVirtualJoystick = 1,
	supportVibrations = 2,
	invert_y = 3,
	autoAvoid = 4,
	device_motion = 5,
	acceptControllers = 6,
	relativeIcons = 7,
	virtual_joystick_fixed_position = 8,
	translate_texts = 9,
	Cheat = 10,
	simple_camera = 16,
	/// <summary>
	/// _NULL is 17, one past the last statesB slot.
	/// </summary>
	_NULL = 17
}
