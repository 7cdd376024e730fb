/// <summary>
/// Kind of video reward: the normal one, or a doubled reward.
/// </summary>
public enum eVideoRewardType
{
	normal,
	doubleReward
}
