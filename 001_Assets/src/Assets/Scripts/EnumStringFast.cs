/*
 * Caches enum names in a shared dictionary so repeated conversions skip Enum.ToString. It also
 * splits flag values into their single-bit members or translated names. The first lookup of any
 * value stores every defined member of its type, plus the value requested.
 */
using System;
using System.Collections.Generic;

internal static class EnumStringFast
{
    private static readonly Dictionary<Enum, string> dict = new Dictionary<Enum, string>();

    private static void Add(Enum type)
    {
        foreach (Enum value in Enum.GetValues(type.GetType()))
        {
            dict[value] = value.ToString();
        }
        dict[type] = type.ToString(); // also a value that is no single name (combined flags)
    }

    public static string GetEnumString(Enum value)
    {
        if (!dict.ContainsKey(value))
        {
            Add(value);
        }
        return dict[value];
    }

    public static string ToStringFast(this Enum value)
    {
        if (!dict.ContainsKey(value))
        {
            Add(value);
        }
        return dict[value];
    }

    public static string ToTrlString(this Enum value)
    {
        return Trl.Get("t" + value.ToStringFast());
    }

    public static Enum[] GetFlags(this Enum type)
    {
        Type enumType = type.GetType();
        int count = Enum.GetNames(enumType).Length;
        // The bits tested run from 1 up to, but excluding, 1 shifted by the name count. For
        // example, with 3 names the loop checks bits 1, 2 and 4.
        int endBit = 1 << count;
        int bit = 1;
        // Unboxing to int succeeds only for enums whose underlying type is int.
        int flagsValue = (int)(object)type;
        List<Enum> flags = new List<Enum>(count);
        do
        {
            if ((flagsValue & bit) != 0)
            {
                flags.Add((Enum)Enum.ToObject(enumType, bit));
            }
        }
        while ((bit = bit << 1) < endBit);
        return flags.ToArray();
    }

    public static string[] GetFlagNames(this Enum type)
    {
        Type enumType = type.GetType();
        int count = Enum.GetNames(enumType).Length;
        int endBit = 1 << count;
        int bit = 1;
        int flagsValue = (int)(object)type;
        List<string> names = new List<string>(count);
        do
        {
            if ((flagsValue & bit) != 0)
            {
                // Same bit walk as GetFlags, but each set bit yields its translated name.
                names.Add(((Enum)Enum.ToObject(enumType, bit)).ToTrlString());
            }
        }
        while ((bit = bit << 1) < endBit);
        return names.ToArray();
    }
}
