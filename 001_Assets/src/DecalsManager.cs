/*
 * Keeps one persistent instance holding decal textures, which the static accessors load from
 * Resources on first use. GetTexture wraps the index, e.g. 5 with 3 textures gives index 2.
 */
using UnityEngine;

public class DecalsManager : MonoBehaviour 
{
	public Texture2D[] tex;
	static DecalsManager instance;

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	static void Init()
	{
		if (instance == null)
			Instantiate(Resources.Load("_PARAMETERS/DecalsManager"));
	}

	public static Texture2D GetTexture(int i)
	{
		Init();
		return instance.tex[i % instance.tex.Length];
	}

	public static int GetCount()
	{
		Init();
		return instance.tex.Length;
	}
}
