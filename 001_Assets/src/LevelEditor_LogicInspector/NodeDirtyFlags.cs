/// <summary>
/// Bit flags that can combine Normal and Name; None is zero.
/// </summary>
[System.Flags]
public enum NodeDirtyFlags
{
	None = 0,
	Normal = 1,
	Name = 2
}
