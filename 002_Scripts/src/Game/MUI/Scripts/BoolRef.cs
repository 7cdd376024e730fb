/// <summary>
/// Boxes one bool in a class so several holders can share and change it.
/// </summary>
public class BoolRef
{
	public bool val;
}
