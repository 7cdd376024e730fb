using System;

public static class EnumExt
{
  public static bool HasFlag(this Enum variable, Enum value)
  {
    // A null variable gives false before value is checked, so no exception.
    if (variable == null)
      return false;

    // Check if type is Enum.
    CheckExceptions(variable, value);

    // Binary AND: Type has to be converted to ulong.
    ulong flagBits = Convert.ToUInt64(value);
    // Example: variable 0b0110 and value 0b0010 give true. A value of 0 always gives true.
    return (Convert.ToUInt64(variable) & flagBits) == flagBits;
  }

  private static void CheckExceptions(Enum variable, Enum value)
  {
    if (value == null)
      throw new ArgumentNullException("value");
    // The flag must be exactly the same enum type, not just the same underlying type.
    if (value.GetType() != variable.GetType())
      throw new ArgumentException(String.Format(
         "Enumeration type mismatch.  The flag is of type '{0}', was expecting '{1}'.",
         value.GetType(), variable.GetType()));
  }
}
