/*
 * Stores a set of numbers from 0 to 255 as bits in four ulongs. Add, Remove and Contains map each
 * value to one bit. Count, the first element, strings and enumeration scan the bits in ascending
 * order. ToString and FromString convert to and from a string of '0' and '1', with one character
 * per value.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;

struct ByteListEnumerator: IEnumerator<int>
{
    /// <summary>
    /// These mark the scan position. idx is post-incremented, so after a hit it points one past the
    /// bit that was found.
    /// </summary>
    private int row, idx;

    /// <summary>
    /// The enumerator reads the same array the ByteList owns, so changes made during enumeration
    /// show up as the scan continues.
    /// </summary>
    private readonly ulong[] array;

    public ByteListEnumerator(ulong[] array)
    {
        row = idx = 0;
        this.array = array;
    }

    /// <summary>
    /// For example, stopping at row 1 with idx 4 means bit 3 of the second ulong, which is value
    /// 67.
    /// </summary>
    public int Current => (idx - 1) + (row * 64);

    object IEnumerator.Current => Current;

    public void Dispose()
    {
    }

    /// <summary>
    /// Scanning resumes from the saved position and stops at the next set bit, returning false once
    /// all four rows are done.
    /// </summary>
    public bool MoveNext()
    {
        while(row < ByteList.TOTAL)
        {
            while(idx < ByteList.LENGTH)
            {
                if((array[row] & ((ulong) 1 << idx++)) != 0)
                {
                    return true;
                }
            }

            idx = 0;
            row++;
        }

        return false;
    }

    public void Reset()
    {
        row = idx =0;
    }
}

/// <summary>
/// byte based storage
/// handles up to 256 bits/ bools 
/// </summary>
public class ByteList : IEnumerable<int>
{
    /// <summary>
    /// LENGTH is the number of bits per ulong. TOTAL is 64 / 16 = 4 rows, so the capacity is 256,
    /// which covers every byte value and keeps indexing in range.
    /// </summary>
    public const byte LENGTH = 64;
    public const int TOTAL = LENGTH/16;

    private readonly ulong[] array = new ulong[TOTAL];

    /// <summary>
    /// Count walks all 256 bits each time it is read.
    /// </summary>
    public int Count
    {
        get
        {
            int row = 0, idx = 0, count = 0;
            while(row < TOTAL)
            {
                while(idx < LENGTH)
                {
                    if((array[row] & ((ulong)1 << idx++)) != 0)
                    {
                        count++;
                    }
                }
                idx = 0;
                row++;
            }
            return count;
        }
    }

    /// <summary>
    /// Returns the lowest stored value, or -1 when the set is empty.
    /// </summary>
    public int GetFirstElement()
    {
        int row = 0, idx = 0;
        while (row < TOTAL)
        {
            while (idx < LENGTH)
            {
                if ((array[row] & ((ulong)1 << idx++)) != 0)
                {
                    return (idx - 1) + (row * 64);
                }
            }
            idx = 0;
            row++;
        }
        return -1;
    }

    public void Add(byte b)
    {
        // For b = 200, this gives row 3 and bit 200 - 192 = 8.
        int i = b / 64;
        ulong l = (ulong)1 << (b - (i * 64));
        array[i] |= l;
    }
    
    public void Remove(byte b)
    {
        int i = b / 64;
        ulong l = (ulong)1 << (b - (i * 64));
        array[i] &= ~l;
    }

    /// <summary>
    /// O(1)
    /// </summary>
    public bool Contains(byte b)
    {
        int i = b / 64;
        ulong l = (ulong)1 << (b - (i * 64));
        return (array[i] & l) != 0;
    }

    public void Clear()
    {
        for (int i = 0; i < TOTAL; i++)
        {
            array[i] = 0;
        }
    }

    public override string ToString()
    {
        // Character i is '1' exactly when value i is stored, giving 256 characters in all.
        char[] chars = new char[LENGTH*TOTAL];
        int row = 0, idx = 0;
        while (row < TOTAL)
        {
            while (idx < LENGTH)
            {
                if ((array[row] & ((ulong)1 << idx)) == 0)
                {
                    chars[(row * LENGTH) + idx] = '0';
                }
                else
                {
                    chars[(row * LENGTH) + idx] = '1';
                }
                idx++;
            }
            idx = 0;
            row++;
        }
        return new string(chars);
    }

    /// <summary>
    /// Slightly faster than ToString()
    /// </summary>
    /// <returns>first X elements</returns>
    public string ToString(int length)
    {
        // Only the first length characters are filled, and the scan stops at index length - 1.
        char[] chars = new char[length];
        int row = 0, idx = 0;
        length--;

        while (row < TOTAL)
        {
            while (idx < LENGTH)
            {
                int n = (row * LENGTH) + idx;
                if ((array[row] & ((ulong)1 << idx)) == 0)
                {
                    chars[n] = '0';
                }
                else
                {
                    chars[n] = '1';
                }
                idx++;

                if(n == length)
                {
                    row = TOTAL;
                    break;
                }
            }
            idx = 0;
            row++;
        }
        return new string(chars);
    }

    /// <summary>
    /// The set is cleared first. Any character other than '0' adds its index, and characters beyond
    /// 256 are ignored.
    /// </summary>
    public void FromString(string str)
    {
        Clear();

        int min = math.min(LENGTH*TOTAL, str.Length);

        for (int i = 0; i < min; i++)
        {
            if (str[i] != '0')
                Add((byte)i);
        }
    }

    public IEnumerator<int> GetEnumerator()
    {
        return new ByteListEnumerator(array);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
