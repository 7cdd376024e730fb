// Stand-in for UnityEngine (Unity engine): Rect (position and size in 2D).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		float m_XMin;
		float m_YMin;
		float m_Width;
		float m_Height;

		public Rect(float x, float y, float width, float height)
		{
			m_XMin = x;
			m_YMin = y;
			m_Width = width;
			m_Height = height;
		}

		public float x { get => m_XMin; set => m_XMin = value; }
		public float y { get => m_YMin; set => m_YMin = value; }
		public float width { get => m_Width; set => m_Width = value; }
		public float height { get => m_Height; set => m_Height = value; }
		public float xMin { get => m_XMin; set { float old = xMax; m_XMin = value; m_Width = old - m_XMin; } }
		public float yMin { get => m_YMin; set { float old = yMax; m_YMin = value; m_Height = old - m_YMin; } }
		public float xMax { get => m_Width + m_XMin; set => m_Width = value - m_XMin; }
		public float yMax { get => m_Height + m_YMin; set => m_Height = value - m_YMin; }
		/// <summary>
		/// Read-only in this stub, unlike Unity, where position and size can also be set to move or
		/// resize the rect.
		/// </summary>
		public Vector2 position => new Vector2(m_XMin, m_YMin);
		public Vector2 size => new Vector2(m_Width, m_Height);

		public static bool operator ==(Rect a, Rect b) => a.Equals(b);
		public static bool operator !=(Rect a, Rect b) => !a.Equals(b);

		public bool Equals(Rect o) => m_XMin.Equals(o.m_XMin) && m_YMin.Equals(o.m_YMin) && m_Width.Equals(o.m_Width) && m_Height.Equals(o.m_Height);
		public override bool Equals(object other) => other is Rect r && Equals(r);
		public override int GetHashCode() => HashCode.Combine(m_XMin, m_YMin, m_Width, m_Height);
		public override string ToString() => $"(x:{Fmt.F(x)}, y:{Fmt.F(y)}, width:{Fmt.F(width)}, height:{Fmt.F(height)})";
	}
}
