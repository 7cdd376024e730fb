/// <summary>
/// Pairs two string arrays; the constructor stores the given references without copying.
/// </summary>
public class TwoStringArrays
{
  public string[] array1;
  public string[] array2;

  public TwoStringArrays(string[] _array1, string[] _array2)
  {
      array1 = _array1;
      array2 = _array2;
  }
}
