/// <summary>
/// A single callback, OnSelect, for objects that can be selected.
/// </summary>
public interface ISelectable
{
	void OnSelect();
}
