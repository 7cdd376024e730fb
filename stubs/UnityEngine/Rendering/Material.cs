// Stand-in for UnityEngine (Unity engine): Material and Shader, keeping the property values the game sets so it can read them back.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

		public static int PropertyToID(string name)
		{
			lock (ids)
			{
				if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
				return id;
			}
		}

		public static void SetGlobalFloat(string name, float value) => globals[PropertyToID(name)] = value;
		public static void SetGlobalFloat(int nameID, float value) => globals[nameID] = value;
		public static void SetGlobalColor(string name, Color value) => globals[PropertyToID(name)] = value;
		public static void SetGlobalColor(int nameID, Color value) => globals[nameID] = value;
		public static void SetGlobalVector(string name, Vector4 value) => globals[PropertyToID(name)] = value;
		public static void SetGlobalVector(int nameID, Vector4 value) => globals[nameID] = value;
		public static void SetGlobalMatrix(string name, Matrix4x4 value) => globals[PropertyToID(name)] = value;
		public static void SetGlobalMatrix(int nameID, Matrix4x4 value) => globals[nameID] = value;
		public static void SetGlobalTexture(string name, Texture value) => globals[PropertyToID(name)] = value;
		public static void SetGlobalTexture(int nameID, Texture value) => globals[nameID] = value;

		public static float GetGlobalFloat(string name) => Global<float>(name);
		public static Color GetGlobalColor(string name) => Global<Color>(name);
		public static Vector4 GetGlobalVector(string name) => Global<Vector4>(name);
		public static Matrix4x4 GetGlobalMatrix(string name) => Global<Matrix4x4>(name);
		public static Texture GetGlobalTexture(string name) => Global<Texture>(name);

		static T Global<T>(string name) => globals.TryGetValue(PropertyToID(name), out object v) && v is T t ? t : default;
	}

	public class Material : Object
	{
		const string MainTex = "_MainTex";
		readonly Dictionary<int, object> props = new Dictionary<int, object>();
		int queue = -1;
		internal Object owner; // the renderer that made this instance (Renderer.material)

		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }
		// -1 means "the shader's queue"; shaders here are all in the default Geometry queue.
		public int renderQueue { get => queue >= 0 ? queue : 2000; set => queue = value; }

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture(MainTex); set => SetTexture(MainTex, value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset(MainTex); set => SetTextureOffset(MainTex, value); }
		public Vector2 mainTextureScale { get => GetTextureScale(MainTex); set => SetTextureScale(MainTex, value); }

		T Get<T>(int id, T fallback) => props.TryGetValue(id, out object v) && v is T t ? t : fallback;
		// Texture tiling and offset are kept as Unity's _ST vector: scale in xy, offset in zw.
		Vector4 ST(int id) => Get(id, new Vector4(1f, 1f, 0f, 0f));
		static int ST_ID(string name) => Shader.PropertyToID(name + "_ST");

		/// <summary>
		/// True only for properties set on this material or copied into it; Unity instead asks
		/// whether the shader declares the property, set or not.
		/// </summary>
		public bool HasProperty(string name) => props.ContainsKey(Shader.PropertyToID(name));
		public bool HasProperty(int nameID) => props.ContainsKey(nameID);

		public void SetColor(string name, Color value) => props[Shader.PropertyToID(name)] = value;
		public void SetColor(int nameID, Color value) => props[nameID] = value;
		public Color GetColor(string name) => Get(Shader.PropertyToID(name), default(Color));
		public Color GetColor(int nameID) => Get(nameID, default(Color));
		public void SetFloat(string name, float value) => props[Shader.PropertyToID(name)] = value;
		public void SetFloat(int nameID, float value) => props[nameID] = value;
		public float GetFloat(string name) => Get(Shader.PropertyToID(name), 0f);
		public float GetFloat(int nameID) => Get(nameID, 0f);
		public void SetVector(string name, Vector4 value) => props[Shader.PropertyToID(name)] = value;
		public void SetVector(int nameID, Vector4 value) => props[nameID] = value;
		public Vector4 GetVector(string name) => Get(Shader.PropertyToID(name), default(Vector4));
		public Vector4 GetVector(int nameID) => Get(nameID, default(Vector4));
		public void SetTexture(string name, Texture value) => props[Shader.PropertyToID(name)] = value;
		public void SetTexture(int nameID, Texture value) => props[nameID] = value;
		public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name), null);
		public Texture GetTexture(int nameID) => Get<Texture>(nameID, null);

		public void SetTextureOffset(string name, Vector2 value)
		{
			Vector4 st = ST(ST_ID(name));
			props[ST_ID(name)] = new Vector4(st.x, st.y, value.x, value.y);
		}
		public Vector2 GetTextureOffset(string name) { Vector4 st = ST(ST_ID(name)); return new Vector2(st.z, st.w); }
		public void SetTextureScale(string name, Vector2 value)
		{
			Vector4 st = ST(ST_ID(name));
			props[ST_ID(name)] = new Vector4(value.x, value.y, st.z, st.w);
		}
		public Vector2 GetTextureScale(string name) { Vector4 st = ST(ST_ID(name)); return new Vector2(st.x, st.y); }

		public void CopyPropertiesFromMaterial(Material source)
		{
			foreach (var p in source.props) props[p.Key] = p.Value;
			queue = source.queue;
		}
	}
}
