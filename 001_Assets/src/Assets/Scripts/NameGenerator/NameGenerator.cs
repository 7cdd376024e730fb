/*
 * Builds random names from a text resource: the first Get loads and parses it, then each call
 * picks a random structure whose index entries choose name lists, joining one pick from each list
 * with spaces.
 */
using UnityEngine;

public class NameGenerator : MonoBehaviour {

	static NamesList[] names;
	static NameStructure[] data;
	static bool initialized = false;

	
	public static string Get()
	{
		if (initialized == false)
			Init();
		
		int id = Random.Range(0, data.Length);
		string s = "";
		NameStructure ns = data[id];
		for (int i = 0; i < ns.index.Length; i++)
		{
			s += names[ns.index[i]].Get();
			
			if (i < ns.index.Length - 1)
				s += " ";
			
		
		}
		
		return s;
	}
	
	
	public static void Init()
	{
		if (initialized == true)
			return;
		// Set before loading, so a failed load is not retried.
		initialized = true;
		
		
		string fileName = ("Localization/ShipNames");
		TextAsset resource = (TextAsset) Resources.Load(fileName, typeof(TextAsset));
		if (resource == null)
		{
			Debug.Log("Error cant load file :" + fileName);
			return;
		}
		
		SetNamesFromText(resource.text);
	}
	
	public static void SetNamesFromText(string text)
	{
		string[] file = text.Split('@');
		
		// Text before the first '@' is skipped; each later chunk fills one list, so "x@A@B" gives
		// two lists.
		names = new NamesList[file.Length - 1];
		
		for (int i = 0; i < names.Length; i++)
		{
			names[i] = new NamesList();
			names[i].Init(file[i + 1]);
		}
		
		int maxDataStructures = 0;
		NameStructure[] ns = new NameStructure[512];
		
		// Structures come from the first line of chunks 1 to Length-2; each space-separated token
		// after the first becomes one.
		for (int i = 1; i < file.Length - 1; i++)
		{
			string[] lines = file[i].Split('\n');
			char[] chars = {' ', '\r'};
			
			lines[0] = lines[0].TrimEnd(chars);
			string[] set = lines[0].Split(' ');
			
			
			if (set.Length > 1)
			{
				for (int j = 1; j < set.Length; j++)
				{
					ns[maxDataStructures] = new NameStructure();
					ns[maxDataStructures].Init(set[j]);
					maxDataStructures++;
				}
			}
		}
		
		data = new NameStructure[maxDataStructures];
		
		for (int i = 0; i < maxDataStructures; i++)
		{
			data[i] = ns[i];
		}
	}
}
