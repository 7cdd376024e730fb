/// <summary>
/// Enum of two values, notSaved0 as 0 and notSaved1 as 1.
/// </summary>
public enum eCheckNotSaved
{
	notSaved0,
	notSaved1
}
