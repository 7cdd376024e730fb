/// <summary>
/// Serializable plain data holder with one flag and five string fields, each string starting empty.
/// </summary>
[System.Serializable]
public class LocalizationInfo
{
	public bool availableSoon;
	public string fileName = "";
	public string languageCode = "";
	public string version = "";
	public string name = "";
	public string changeLanguageQuestion = "";
}
