/*
 * Serves ware icon materials, indexed by eWare value, from a singleton kept across scene loads. If
 * none exists, it instantiates the _PARAMETERS/WareIcons resource on first use.
 */
using UnityEngine;

public class WareIcons : MonoBehaviour {

	public Material[] icons;

	public bool copy;


	static WareIcons instance;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public static Material GetIcon(eWare w)
	{
		if (instance == null)
		{
			Init();
		}

		return instance.icons[(int)w];
	}


    private static void Init()
    {
		Instantiate(Resources.Load("_PARAMETERS/WareIcons"));
    }
}
