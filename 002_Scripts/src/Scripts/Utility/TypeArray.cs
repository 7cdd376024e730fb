/// <summary>
/// The parameterless constructor gives an empty array rather than null.
/// </summary>
public class TypeArray<T>
{
  // A little hack because unity doesn't support C#5 yet
  public T[] item;

  public TypeArray(params T[] p)
  {
    item = p;
  }

  public TypeArray()
  {
    item = new T[0];
  }
}
