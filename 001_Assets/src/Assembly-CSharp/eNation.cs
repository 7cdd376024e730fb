// 13 nations 0..12 (Nations.Count; Nations flag arrays); syndicate, security and transport are 8..10 (Quest picks 8 + n).
public enum eNation
{
	player = 0,
	pirates = 1,
	neutral = 2,
	concordia = 3,
	union = 4,
	theta = 5,
	earth = 6,
	mars = 7,
	syndicate = 8,
	security = 9,
	transport = 10,
	saturn = 11,
	abandoned = 12,
	_NONE = 13,
	num = 14
}
