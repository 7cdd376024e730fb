/// <summary>
/// Empty marker interface for windows; it declares no members.
/// </summary>
public interface IWindow
{
}
