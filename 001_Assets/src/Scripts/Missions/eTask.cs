/// <summary>
/// Task objective kinds; Task.GetResult judges only destroyEnemy and protectFriend.
/// </summary>
public enum eTask
{
	destroyEnemy,
	defendEnemy,
	ignoreFriend,
	protectFriend
}
