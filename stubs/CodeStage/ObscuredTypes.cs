// Stand-in for CodeStage Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): value wrappers that keep their value XOR-ed with a crypto key.
// Each value remembers the key it was made with, so SetNewCryptoKey affects only values made afterwards.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	static class Bits
	{
		internal static int Hide(float v, int key) => BitConverter.SingleToInt32Bits(v) ^ key;
		internal static float Show(int hidden, int key) => BitConverter.Int32BitsToSingle(hidden ^ key);
	}

	public struct ObscuredInt
	{
		static int cryptoKey = 444444;
		readonly int key, hidden;
		ObscuredInt(int v) { key = cryptoKey; hidden = v ^ key; }
		public static void SetNewCryptoKey(int newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredInt(int v) => new ObscuredInt(v);
		/// <summary>
		/// Reading only XORs the two fields back and checks nothing, as do all the other types
		/// here. In the toolkit the value is checked against a kept fake value, and a mismatch is
		/// reported to a running ObscuredCheatingDetector.
		/// </summary>
		public static implicit operator int(ObscuredInt o) => o.hidden ^ o.key;
		public override string ToString() => ((int)this).ToString();
	}

	public struct ObscuredUInt
	{
		static uint cryptoKey = 240513;
		readonly uint key, hidden;
		ObscuredUInt(uint v) { key = cryptoKey; hidden = v ^ key; }
		public static void SetNewCryptoKey(uint newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredUInt(uint v) => new ObscuredUInt(v);
		public static implicit operator uint(ObscuredUInt o) => o.hidden ^ o.key;
		public override string ToString() => ((uint)this).ToString();
	}

	public struct ObscuredLong
	{
		static long cryptoKey = 444442;
		readonly long key, hidden;
		ObscuredLong(long v) { key = cryptoKey; hidden = v ^ key; }
		public static void SetNewCryptoKey(long newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredLong(long v) => new ObscuredLong(v);
		public static implicit operator long(ObscuredLong o) => o.hidden ^ o.key;
		public override string ToString() => ((long)this).ToString();
	}

	public struct ObscuredULong
	{
		static ulong cryptoKey = 444443;
		readonly ulong key, hidden;
		ObscuredULong(ulong v) { key = cryptoKey; hidden = v ^ key; }
		public static void SetNewCryptoKey(ulong newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredULong(ulong v) => new ObscuredULong(v);
		public static implicit operator ulong(ObscuredULong o) => o.hidden ^ o.key;
		public override string ToString() => ((ulong)this).ToString();
	}

	public struct ObscuredShort
	{
		static short cryptoKey = 214;
		readonly short key, hidden;
		ObscuredShort(short v) { key = cryptoKey; hidden = (short)(v ^ key); }
		public static void SetNewCryptoKey(short newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredShort(short v) => new ObscuredShort(v);
		public static implicit operator short(ObscuredShort o) => (short)(o.hidden ^ o.key);
		public override string ToString() => ((short)this).ToString();
	}

	public struct ObscuredUShort
	{
		static ushort cryptoKey = 224;
		readonly ushort key, hidden;
		ObscuredUShort(ushort v) { key = cryptoKey; hidden = (ushort)(v ^ key); }
		public static void SetNewCryptoKey(ushort newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredUShort(ushort v) => new ObscuredUShort(v);
		public static implicit operator ushort(ObscuredUShort o) => (ushort)(o.hidden ^ o.key);
		public override string ToString() => ((ushort)this).ToString();
	}

	public struct ObscuredByte
	{
		static byte cryptoKey = 244;
		readonly byte key, hidden;
		ObscuredByte(byte v) { key = cryptoKey; hidden = (byte)(v ^ key); }
		public static void SetNewCryptoKey(byte newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredByte(byte v) => new ObscuredByte(v);
		public static implicit operator byte(ObscuredByte o) => (byte)(o.hidden ^ o.key);
		public override string ToString() => ((byte)this).ToString();
	}

	public struct ObscuredSByte
	{
		static sbyte cryptoKey = 112;
		readonly sbyte key, hidden;
		ObscuredSByte(sbyte v) { key = cryptoKey; hidden = (sbyte)(v ^ key); }
		public static void SetNewCryptoKey(sbyte newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredSByte(sbyte v) => new ObscuredSByte(v);
		public static implicit operator sbyte(ObscuredSByte o) => (sbyte)(o.hidden ^ o.key);
		public override string ToString() => ((sbyte)this).ToString();
	}

	public struct ObscuredChar
	{
		static char cryptoKey = '\x2014';
		readonly char key, hidden;
		ObscuredChar(char v) { key = cryptoKey; hidden = (char)(v ^ key); }
		public static void SetNewCryptoKey(char newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredChar(char v) => new ObscuredChar(v);
		public static implicit operator char(ObscuredChar o) => (char)(o.hidden ^ o.key);
		public override string ToString() => ((char)this).ToString();
	}

	public struct ObscuredBool
	{
		static byte cryptoKey = 215;
		readonly byte key, hidden;
		ObscuredBool(bool v) { key = cryptoKey; hidden = (byte)((v ? 1 : 0) ^ key); }
		public static void SetNewCryptoKey(byte newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredBool(bool v) => new ObscuredBool(v);
		public static implicit operator bool(ObscuredBool o) => (o.hidden ^ o.key) != 0;
		public override string ToString() => ((bool)this).ToString();
	}

	public struct ObscuredFloat
	{
		static int cryptoKey = 230887;
		readonly int key, hidden;
		ObscuredFloat(float v) { key = cryptoKey; hidden = Bits.Hide(v, key); }
		public static void SetNewCryptoKey(int newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredFloat(float v) => new ObscuredFloat(v);
		public static implicit operator float(ObscuredFloat o) => Bits.Show(o.hidden, o.key);
		public override string ToString() => ((float)this).ToString();
	}

	public struct ObscuredDouble
	{
		static long cryptoKey = 210987;
		readonly long key, hidden;
		ObscuredDouble(double v) { key = cryptoKey; hidden = BitConverter.DoubleToInt64Bits(v) ^ key; }
		public static void SetNewCryptoKey(long newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredDouble(double v) => new ObscuredDouble(v);
		public static implicit operator double(ObscuredDouble o) => BitConverter.Int64BitsToDouble(o.hidden ^ o.key);
		public override string ToString() => ((double)this).ToString();
	}

	public struct ObscuredDecimal
	{
		static long cryptoKey = 209208;
		readonly long key;
		readonly int lo, mid, hi, flags;
		ObscuredDecimal(decimal v)
		{
			key = cryptoKey;
			int[] b = decimal.GetBits(v);
			lo = b[0] ^ (int)key;
			mid = b[1] ^ (int)(key >> 32);
			hi = b[2];
			flags = b[3];
		}
		public static void SetNewCryptoKey(long newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredDecimal(decimal v) => new ObscuredDecimal(v);
		public static implicit operator decimal(ObscuredDecimal o) => new decimal(new[] { o.lo ^ (int)o.key, o.mid ^ (int)(o.key >> 32), o.hi, o.flags });
		public override string ToString() => ((decimal)this).ToString();
	}

	public struct ObscuredString
	{
		static string cryptoKey = "4441";
		readonly string key;
		readonly char[] hidden;
		ObscuredString(string v)
		{
			key = cryptoKey;
			hidden = v == null ? null : Xor(v.ToCharArray(), key);
		}
		static char[] Xor(char[] c, string k)
		{
			for (int i = 0; i < c.Length && k.Length > 0; i++)
				c[i] = (char)(c[i] ^ k[i % k.Length]);
			return c;
		}
		public static void SetNewCryptoKey(string newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredString(string v) => new ObscuredString(v);
		public static implicit operator string(ObscuredString o) => o.hidden == null ? null : new string(Xor((char[])o.hidden.Clone(), o.key));
		public override string ToString() => this;
	}

	public struct ObscuredVector2
	{
		static int cryptoKey = 120206;
		readonly int key, x, y;
		ObscuredVector2(Vector2 v) { key = cryptoKey; x = Bits.Hide(v.x, key); y = Bits.Hide(v.y, key); }
		public static void SetNewCryptoKey(int newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredVector2(Vector2 v) => new ObscuredVector2(v);
		public static implicit operator Vector2(ObscuredVector2 o) => new Vector2(Bits.Show(o.x, o.key), Bits.Show(o.y, o.key));
		public override string ToString() => ((Vector2)this).ToString();
	}

	public struct ObscuredVector3
	{
		static int cryptoKey = 120207;
		readonly int key, x, y, z;
		ObscuredVector3(Vector3 v) { key = cryptoKey; x = Bits.Hide(v.x, key); y = Bits.Hide(v.y, key); z = Bits.Hide(v.z, key); }
		public static void SetNewCryptoKey(int newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredVector3(Vector3 v) => new ObscuredVector3(v);
		public static implicit operator Vector3(ObscuredVector3 o) => new Vector3(Bits.Show(o.x, o.key), Bits.Show(o.y, o.key), Bits.Show(o.z, o.key));
		public override string ToString() => ((Vector3)this).ToString();
	}

	public struct ObscuredQuaternion
	{
		static int cryptoKey = 120205;
		readonly int key, x, y, z, w;
		ObscuredQuaternion(Quaternion v) { key = cryptoKey; x = Bits.Hide(v.x, key); y = Bits.Hide(v.y, key); z = Bits.Hide(v.z, key); w = Bits.Hide(v.w, key); }
		public static void SetNewCryptoKey(int newKey) => cryptoKey = newKey;
		public static implicit operator ObscuredQuaternion(Quaternion v) => new ObscuredQuaternion(v);
		public static implicit operator Quaternion(ObscuredQuaternion o) => new Quaternion(Bits.Show(o.x, o.key), Bits.Show(o.y, o.key), Bits.Show(o.z, o.key), Bits.Show(o.w, o.key));
		public override string ToString() => ((Quaternion)this).ToString();
	}
}
