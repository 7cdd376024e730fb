/// <summary>
/// Music kinds; num equals 2, the count of values before it.
/// </summary>
public enum eMusic
{
	ambient,
	battle,
	num
}
