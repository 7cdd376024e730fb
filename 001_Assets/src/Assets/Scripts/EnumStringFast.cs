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
        Type type2 = type.GetType();
        int count = Enum.GetNames(type2).Length;
        int num = 1 << count;
        int num2 = 1;
        int num3 = (int)(object)type;
        List<Enum> list = new List<Enum>(count);
        do
        {
            if ((num3 & num2) != 0)
            {
                list.Add((Enum)Enum.ToObject(type2, num2));
            }
        }
        while ((num2 = num2 << 1) < num);
        return list.ToArray();
    }

    public static string[] GetFlagNames(this Enum type)
    {
        Type type2 = type.GetType();
        int count = Enum.GetNames(type2).Length;
        int num = 1 << count;
        int num2 = 1;
        int num3 = (int)(object)type;
        List<string> list = new List<string>(count);
        do
        {
            if ((num3 & num2) != 0)
            {
                list.Add(((Enum)Enum.ToObject(type2, num2)).ToTrlString());
            }
        }
        while ((num2 = num2 << 1) < num);
        return list.ToArray();
    }
}
