using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
#if UNITY_ANDROID
using UnityEngine.Android;
#endif

public class Trl : MonoBehaviour {

	public static string defaultLang = "EN";
	public static bool changed = false;
	static Dictionary<string,string> extraData = new Dictionary<string, string>(); //container for additional language dictionaries

	static Dictionary<string,string> data;
	static bool initialized = false;
	static string current = "";

	public static bool updatedCHangedSystemLanguageID = false;

	public static string credits_letter {
		get { return Get("t_credits_letter"); }
	}

	public static string credits_letter2 {
		get { return Get("t_credits_letter"); }
	}

	public static void InitCalendars()
	{	//initialize only once at start for Android, default calendar for Gregorian should be preinitialized during Unity initialization
		// otherwise is is initialized later for some cultures e.g. Thai year is one oof those cases
		// so initialize alternative calendars for selected languages
		try {
			switch(Application.systemLanguage) {
			case SystemLanguage.Thai:
				System.Globalization.ThaiBuddhistCalendar tbc = new ThaiBuddhistCalendar();
				break;
			case SystemLanguage.Arabic:
				System.Globalization.UmAlQuraCalendar uac = new UmAlQuraCalendar();
				break;
			default:
				break;
			}
		} catch(Exception e) {
			Debug.LogError("InitCalendars exception "+e);
		}
	}

	public static string GetSystemLanguageID()
	{
		string lan;
		switch(Application.systemLanguage) {
		case SystemLanguage.Afrikaans: lan = "AF"; break;
		case SystemLanguage.Arabic: lan = "AR"; break;
		case SystemLanguage.Bosnian: lan = "BS"; break;
		case SystemLanguage.Belarusian: lan = "BL"; break;
		case SystemLanguage.Bulgarian: lan = "BG"; break;
		case SystemLanguage.Catalan: lan = "CL"; break;
		case SystemLanguage.Chinese: lan = "ZH"; break;
		case SystemLanguage.ChineseSimplified: lan = "ZH"; break;
		case SystemLanguage.ChineseTraditional: lan = "ZH"; break;
		case SystemLanguage.Czech: lan = "CZ"; break;
		case SystemLanguage.Danish: lan = "DN"; break;
		case SystemLanguage.Dutch: lan = "NL"; break;
		case SystemLanguage.English: lan = "EN"; break;
		case SystemLanguage.Estonian: lan = "ET"; break;
		case SystemLanguage.Persian: lan = "FA"; break;
		case SystemLanguage.Finnish: lan = "FI"; break;
		case SystemLanguage.French: lan = "FR"; break;
		case SystemLanguage.German: lan = "DE"; break;
		case SystemLanguage.Greek: lan = "GR"; break;
		case SystemLanguage.Hebrew: lan = "IL"; break;
		case SystemLanguage.Hungarian: lan = "HU"; break;
		case SystemLanguage.Icelandic: lan = "IC"; break;
		case SystemLanguage.Indonesian: lan = "ID"; break;
		case SystemLanguage.Italian: lan = "IT"; break;
		case SystemLanguage.Japanese: lan = "JP"; break;
		case SystemLanguage.Korean: lan = "KO"; break;
		case SystemLanguage.Latvian: lan = "LV"; break;
		case SystemLanguage.Lithuanian: lan = "LT"; break;
		case SystemLanguage.Norwegian: lan = "NO"; break;
		case SystemLanguage.Polish: lan = "PL"; break;
		case SystemLanguage.Portuguese: lan = "PT"; break;
		case SystemLanguage.Romanian: lan = "RO"; break;
		case SystemLanguage.Russian: lan = "RU"; break;
		case SystemLanguage.SerboCroatian: lan = "SC"; break;
		case SystemLanguage.Slovak: lan = "SK"; break;
		case SystemLanguage.Slovenian: lan = "SL"; break;
		case SystemLanguage.Spanish: lan = "ES"; break;
		case SystemLanguage.Swedish: lan = "SE"; break;
		case SystemLanguage.Thai: lan = "MS"; break;
		case SystemLanguage.Turkish: lan = "TR"; break;
		case SystemLanguage.Ukrainian: lan = "UK"; break;
		case SystemLanguage.Vietnamese: lan = "VT"; break;
		default: lan = Trl.defaultLang; break; // do as Unity returns Unknown on some devices
		}
		return lan;
	}

	//! UpdateChangedSystemLanguageID checks if system language was different previously and removes prefs
	public static void UpdateChangedSystemLanguageID()
	{
		if(updatedCHangedSystemLanguageID)
			return; // only once
		updatedCHangedSystemLanguageID = true;
		string SLID = GetSystemLanguageID();
		if (PlayerPrefs.HasKey ("LastSystemLanguageID")) {
			string lastSLID = PlayerPrefs.GetString ("LastSystemLanguageID");
			if (lastSLID != SLID) {
				PlayerPrefs.DeleteKey(GameConfig.languagePlayerProfileKey);
				PlayerPrefs.DeleteKey(GameConfig.languageFilePrefix+lastSLID+"_syschecked");
				PlayerPrefs.DeleteKey(GameConfig.languageFilePrefix+SLID+"_syschecked");
			}

		}
		PlayerPrefs.SetString("LastSystemLanguageID",SLID);
	}

	// utility functions used for checking of missing texts in localization file

	public static void Test(string lan)
	{
		SetLanguage (Trl.defaultLang, true, false);
		Dictionary<string,string> dataEN = Trl.data;
		data = null;
		initialized = false;
		current = "";

		SetLanguage (lan, true, false);
		int keyCount = 0;
		string extraKeys = "";
		foreach(var pair in Trl.data) {
			if( !dataEN.ContainsKey( pair.Key ) ) {
				extraKeys += pair.Key+"\n";
				keyCount++;
			}
		}
		if( keyCount>0 ) {
			Debug.Log("----------- loc"+lan+" - "+keyCount+" extra keys:\n"+extraKeys);
		}

		extraKeys = "";
		keyCount = 0;
		string fullData = "";
		foreach(var pair in dataEN) {
			if( !Trl.data.ContainsKey( pair.Key ) ) {
				extraKeys += pair.Key+"\n";
				fullData += pair.Key+"="+pair.Value.Replace("\n","\n ")+"\n";
				keyCount++;
			}
		}
		if( keyCount>0 ) {
			Debug.Log("----------- loc "+lan+" - "+keyCount+" missing keys:\n"+extraKeys+"\n\n----------- Full\n"+fullData);
		}

		data = null;
		initialized = false;
		current = "";
	}

	public static bool LoadTestedLocalization()
	{
		if( Platform.testVersionWithoutSaves == false)
			return false;
		string DataPathWithoutGame = Application.dataPath;
		int ind = DataPathWithoutGame.LastIndexOf('/');
		if( ind < 0 )
			ind = DataPathWithoutGame.LastIndexOf('\\');
		if( ind >= 0 )
			DataPathWithoutGame = DataPathWithoutGame.Substring(0,ind);
		DirectoryInfo dir = new DirectoryInfo(DataPathWithoutGame);
		FileInfo[] info = dir.GetFiles("loc*.txt");
		foreach (FileInfo f in info) { 
			Debug.Log("loc="+f);
			string txt = System.IO.File.ReadAllText(f.FullName);
			if( txt.Length > 0 ) {
				Debug.Log("loading "+f);
				current = "TEST";
				SetLanguageFromText(f.Name.Substring(3,f.Name.IndexOf('.')-3),txt,false);
				return true;
			}
		}
		return false;
	}

	public static void Init()
	{
		if( LoadTestedLocalization() ) {
			initialized = true;
			return;
		}
		/// security for OS upgrades or changed some via custom settings with app running
		UpdateChangedSystemLanguageID();

		//set language from prefs
		string lan = Trl.GetCurrentLanguageCode();

		//load default language to have non-txioned texts
		Trl.SetLanguage(Trl.defaultLang, true, false);
		if (lan != Trl.defaultLang) {
			Trl.SetLanguage(lan,false,false);
		}

		PlayerPrefs.SetString(GameConfig.languagePlayerProfileKey,lan);
		PlayerPrefs.Save ();
	}

	public static string GetCurrentLanguageCode()
	{
		if (current.Length > 0)
			return current;
		string lan = null;
		if (PlayerPrefs.HasKey (GameConfig.languagePlayerProfileKey)) {
			lan = PlayerPrefs.GetString (GameConfig.languagePlayerProfileKey);
		} else {
			lan = GetSystemLanguageID();
		}
		if( !GameConfig.HaveLanguageData(lan) ) {
			lan = Trl.defaultLang;
		}
		return lan;
	}

	public static void Reload()
	{
		Debug.Log("Trl.Reload()");
		initialized = false;
		data = null;
		translatedTexts = null;
		SetLanguage(Trl.GetLanguage(),true);
	}

	public static string GetLanguage()
	{
		if (!initialized)
			Init ();
		return current;
	}
	
	public static void SetLanguage(string lan, bool changeInPrefs = true)
	{
		if( changeInPrefs ) {
			PlayerPrefs.SetString(GameConfig.languagePlayerProfileKey,lan);
			PlayerPrefs.Save ();
		}
		SetLanguage(lan,false,false);
	}


	public static void SetDownloadedLanguage(string lan, bool setInPrefs)
	{
		if( !initialized )
			Trl.SetLanguage (Trl.defaultLang,true,false); // load english
		if( setInPrefs ) {
			PlayerPrefs.SetString(GameConfig.languagePlayerProfileKey,lan);
			PlayerPrefs.Save ();
		}
		SetLanguage (lan,false,true);

		Trl.UpdateUIAfterChangedLanguage ();

		if (lan == "RU")
			Radio.UpdateRadioDir (true);
	}

	// UpdateUIAfterChangedLanguage updates text after language change
	public static void UpdateUIAfterChangedLanguage()
	{
		//update ALL objects with Translate component
		foreach (var who in Resources.FindObjectsOfTypeAll(typeof(Translate))) {
			((Translate)who).TranslateText ();
			MUI_CreateTextShadow cts = ((Translate)who).gameObject.GetComponent<MUI_CreateTextShadow>();
			if( cts!=null ) cts.TextChanged();
			MUI_setup_TextArea sta = ((Translate)who).gameObject.GetComponent<MUI_setup_TextArea>();
			if( sta!=null ) sta.TextChanged();
		}

		//updates all ResourcesOfTypeAll
		foreach (var who in Resources.FindObjectsOfTypeAll(typeof(CampaignName))) {
			((CampaignName)who).UpdateText();
		}
	}

    /*Load all language specific texts */
	static void SetLanguage(string lan, bool reportDuplicates, bool setIfIsCurrent)
	{
		if( initialized && lan==Trl.current && !setIfIsCurrent )
			return;
		
		Trl.changed = true; // changed language - some listeners can reload texts since they can be changed
		initialized = true;

		//load from game.ase instead file
		string txt = GameConfig.GetLanguageData(lan);
		if( txt.Length==0 ) {
			Debug.Log("Trl.SetLanguage "+lan+" no langauge data -> not changing");
			return;
		}
		Trl.current = lan;

		if( Trl.current=="ZH" || Trl.current=="KO" ) {
			MUI_data.lineBreakCH = true;
			MUI_setup_LineBreak.dontRemoveLineBreaks = true;
		} else {
			MUI_data.lineBreakCH = false;
			MUI_setup_LineBreak.dontRemoveLineBreaks = false;
		}

		SetLanguageFromText(lan,txt,reportDuplicates);
	}
		
	public static void SetLanguageFromText(string lan, string _text, bool reportDuplicates)
	{
		string text = _text;
		if (text.Length > 0 && text [0] == '\ufeff') {
			text = text.Substring (1);
		}

		if (text.IndexOf (Platform.str0xA0) >= 0) {
			text = text.Replace (Platform.str0xA0, " ");
		}

		//divide into sentences (lines)
		string[] sentences = text.Split ('\n');
		if( data==null )
			data = new Dictionary<string, string> ();
		translatedTexts = null;
		if( ! String.Equals(lan , Trl.defaultLang, StringComparison.OrdinalIgnoreCase )) {
			translatedTexts = new Dictionary<string, bool> ();
		}

		char[] carretTrimChars = {' ',(char)13};
		//parse all sentences
		string key = "";
		string value = "";
		for (int i = 0; i < sentences.Length; i++) {
			if (sentences [i].Length == 0)
				continue;
			if (sentences [i].Length >= 2 && sentences[i][0]=='/' && sentences[i][1]=='/')
				continue;
			if (sentences [i].Length == 1 && (sentences[i][0]=='\r' || sentences[i][0]=='\n' ))
				continue;
			if (sentences [i].Length == 2 && sentences[i][0]=='\r' && sentences[i][1]=='\n' )
				continue;
			if (sentences [i] [0] == 't') {
				int end = sentences [i].IndexOf ('=');
				if( end >= 0 ) {
					key = sentences [i].Substring (0,end);
					value = sentences [i].Substring (end+1);
					if( key.StartsWith("\n") )
						key = key.Substring(1); //workaround for bug (i.e. when change position of line of text in txt file)
					while( key[key.Length-1]==' ' ) {
						key = key.TrimEnd(carretTrimChars);	//removing spaces from beggining and end of key
					}
					if( value.StartsWith(" ") )
						value = value.Substring(1);	//remove only one initial space
					if( value.Length>0 && value[value.Length-1]=='\r' ) {
						value = value.TrimEnd(carretTrimChars);
					}
					if( value.Length<1 || value[0]=='\n' ) {
						Debug.LogError("######################## Error in  entry: "+key+" empty string");
					}
					if( data.ContainsKey( key ) ) {
						data.Remove(key); //remove old to be replaced with new one - continue
						if( reportDuplicates )
							Debug.LogError("Trl ERROR: Duplicate Entry: " +key);
					}
					data.Add( key , value );
					if( translatedTexts != null && !translatedTexts.ContainsKey( key )) {
						translatedTexts.Add( key , true );
					}
				} else {
					Debug.LogError("######################## Error in  entry: "+key+ " line: "+i+" text:"+sentences [i]);
				}
			}
			else if( sentences [i] [0] != '[' || sentences [i].Trim()[sentences [i].Trim().Length-1] != ']' ) { //dialog text continuing - adding lines to text (category lines in [] are skipped)
				value += "\n";
				if( sentences [i].Length > 1 ) {
					if( sentences [i][0] != ' ' )
						Debug.LogError("######################## Error in  entry: "+key+ " line: "+i+" text:"+sentences [i]+" "+(int)sentences [i][0]);
					value += sentences [i].Substring(1);
				}
				data[key]=value;
			}
		}
	}

	// RemoveKey removes  extra language data based on additional language dictionary
	public static void RemoveKey(string key)
	{
		extraData.Remove(key);
	}

	// RemoveKeys removes extra language data based on additional language dictionary
	public static void RemoveKeys(Dictionary<string,string> langDict)
	{
		foreach (var i in langDict) { //dialogs
			extraData.Remove(i.Key);
		}
	}

	// AddKey adds extra language data based on additional language dictionary
	public static void AddKey(string key, string value)
	{
		if( extraData.ContainsKey(key) )
			return;
		extraData.Add(key, value);
	}

	public static void AddKeys(Dictionary<string,string> langDict)
	{
		foreach (var i in langDict) { //dialogs
			if( extraData.ContainsKey(i.Key) )  //do not repleceement when extra data has already available the same lang row
				continue;
			extraData.Add(i.Key, i.Value);
		}
	}

	public static Dictionary<string,string> GetDictionary()
	{
		if (!initialized)
			Init ();
		return data;
	}

	static Dictionary<string,bool> translatedTexts = null;

	public static bool Has(string key)
	{
		if( !initialized ) Init();
		return data.ContainsKey( key ) || extraData.ContainsKey( key );
	}

	public static string Get(string key)
	{
		if( !initialized ) Init();
		if (data.ContainsKey( key ))
			return data[key];
		if( extraData.ContainsKey( key ) )
			return extraData[ key ];
		return key; //not translated yet
	}

	public static bool HasTranslated(string key)
	{
		if( !initialized ) Init();
		if( translatedTexts == null ) { //we don't have data -> key is in translation
			return Has( key );
		}
		return translatedTexts.ContainsKey( key );
	}

	public static string GetNoBreaks(string key)
	{
		return Get (key).Replace ("\n", " ");
	}

	public static bool CheckValidTranslationTags(string id, string textOrg, string textTrl, out string errors)
	{	errors = "";
		if( textTrl.Length==0 )
			return true;
		bool allTagsValid = true;
		List<string> tagsOrg = Trl.GetSpecialTags(id, textOrg);
		List<string> tagsTrl = Trl.GetSpecialTags(id, textTrl);
		Trl.AddNumbersToSpecialHashTags (tagsOrg, tagsTrl);
		for (int i = 0; i < tagsOrg.Count; i++) {
			int j = 0;
			for (; j < tagsTrl.Count && tagsTrl[j]!=tagsOrg[i] ; j++) {
			}
			if( j >= tagsTrl.Count ) {
				if( errors.Length > 0 ) errors += "\n";
				errors += id+"- missing "+tagsOrg[i]+" tag in translation";
				allTagsValid = false;
			}
		}
		for (int i = 0; i < tagsTrl.Count; i++) {
			int j = 0;
			for (; j < tagsOrg.Count && tagsOrg[j]!=tagsTrl[i] ; j++) {
			}
			if( j >= tagsOrg.Count ) {
				if( errors.Length > 0 ) errors += "\n";
				errors += id+"- redundant "+tagsTrl[i]+" tag in translation";
				allTagsValid = false;
			} else if(tagsTrl[i][0]=='#' && j!=i ) {
				if( errors.Length > 0 ) errors += "\n";
				errors += id+"- tag "+tagsOrg[j]+" - wrong order in translation";
				return false;
			}
		}
		return allTagsValid;
	}

	public static List<string> GetSpecialTags(string id, string text)
	{	List<string> tags = new List<string>();
		int p,q,r;

		//find hashtags in curly brackets {}
		int pos = 0;
		while( (p = text.IndexOf('{',pos))>=0 ) {
			q = text.IndexOf('}',p);
			if( q<0 ) break;
			tags.Add(text.Substring(p,q-p+1));
			pos = q+1;
		}

		//find hashtags in <#...>
		pos = 0;
		while( (p = text.IndexOf('#',pos))>=0 ) {
			q = text.IndexOf('\n',p);
			if( q<0 ) q = text.Length;
			r = text.IndexOf('>',p);
			if( r>=0 && r<q)
				q = r;
			tags.Add(text.Substring(p,q-p));
			pos = Math.Min(q+1, text.Length);
		}
		return tags;
	}

	public static void AddNumbersToSpecialHashTags( List<string> tags1, List<string> tags2 )
	{	int[] indices1 = new int[tags1.Count];
		for (int i = 0; i < indices1.Length; i++)
			indices1[i] = -1;
		int[] indices2 = new int[tags2.Count];
		for (int i = 0; i < indices2.Length; i++)
			indices2[i] = -1;

		// find same tags in "tags1"
		for (int i = 0; i < tags1.Count; i++) {
			string tag1 = tags1[i];
			if( tag1[0] != '#' ) continue;
			int j;

			//obtain number of same tags in "tags2"
			int tagsInTags2 = 0;
			for(j=0; j<tags2.Count; j++) {
				if( tags2[j] == tag1 )
					tagsInTags2++;
			}

			//find first occurrence of a tag and count tags before in index
			int prevTagsInTags1 = 0;
			int firstTag1 = -1;
			for(j = 0 ; j<i ; j++) {
				if( tags1[j] == tag1 ) {
					if( firstTag1 < 0 ) firstTag1=j;
					prevTagsInTags1++;
				}
			}

			if( prevTagsInTags1>0 || tagsInTags2>1) {
				if( firstTag1 >= 0 && indices1[firstTag1]<0 ) indices1[firstTag1] = 1;
				indices1[i] = prevTagsInTags1+1;
			}
		}

		// find same tags in "tags2"
		for (int i = 0; i < tags2.Count; i++) {
			string tag2 = tags2[i];
			if( tag2[0] != '#' ) continue;
			int j;

			//obtain number of same tags in "tags1"
			int tagsInTags1 = 0;
			for(j=0; j<tags1.Count; j++) {
				if( tags1[j] == tag2 )
					tagsInTags1++;
			}

			//find first occurrence of a tag and count tags before in index
			int prevTagsInTags2 = 0;
			int firstTag2 = -1;
			for(j = 0 ; j<i ; j++) {
				if( tags2[j] == tag2 ) {
					if( firstTag2 < 0 ) firstTag2=j;
					prevTagsInTags2++;
				}
			}

			if( prevTagsInTags2>0 || tagsInTags1>1) {
				if( firstTag2 >= 0 && indices2[firstTag2]<0 ) indices2[firstTag2] = 1;
				indices2[i] = prevTagsInTags2+1;
			}
		}

		//assign numbers to hashes
		for (int i = 0; i < indices1.Length; i++) {
			if( indices1[i]>0 ) 
				tags1[i]+=" ("+indices1[i]+")";
		}
		for (int i = 0; i < indices2.Length; i++) {
			if( indices2[i]>0 ) 
				tags2[i]+=" ("+indices2[i]+")";
		}
	}

	public static string RemoveFormatTags(string text)
	{
		string result = "";
		int p,q;
		for (q = 0; q >= 0 && q < text.Length; q++) {
			p = text.IndexOf ('{',q);
			if( p<0 ) {
				result += text.Substring (q);
				break;
			}
			result += text.Substring (q, p - q);
			q = text.IndexOf ('}',p);
			if (q < 0) {
				result += text.Substring (p);
				break;
			}
		}
		return result;
	}

	public static string GetFormat(string key, string param1)
	{	string text = Get (key);
		if (param1.Length > 0 && param1 [0] == 't')
			param1 = Get (param1);
		try {
			text = String.Format(text, param1);
		} catch(Exception e) {	//in case of illegal string
			Debug.LogError("Trl.GetFormat exception "+e+" text="+text);
			text = RemoveFormatTags (text);
		}
		return text;
	}

	public static string GetFormat(string key, string param1, string param2)
	{
		string text = Get (key);
		if (param1.Length > 0 && param1 [0] == 't')
			param1 = Get (param1);
		if (param2.Length > 0 && param2 [0] == 't')
			param2 = Get (param2);
		try {
			text = String.Format(text, param1, param2 );
		} catch(Exception e) {	//in case of illegal string
			Debug.LogError("Trl.GetFormat exception "+e+" text="+text);
			text = RemoveFormatTags (text);
		}
		return text;
	}

	public static string GetFormat(string key, string param1, string param2,string param3)
	{	string text = Get (key);
		if (param1.Length > 0 && param1 [0] == 't')
			param1 = Get (param1);
		if (param2.Length > 0 && param2 [0] == 't')
			param2 = Get (param2);
		if (param3.Length > 0 && param3 [0] == 't')
			param3 = Get (param3);
		try {
			text = String.Format(text, param1, param2, param3);
		} catch(Exception e) {	//in case of illegal string
			Debug.LogError("Trl.GetFormat exception "+e+" text="+text);
			text = RemoveFormatTags (text);
		}
		return text;
	}

	public static string GetFormat(string key, string param1, string param2,string param3,string param4)
	{	string text = Get (key);
		if (param1.Length > 0 && param1 [0] == 't')
			param1 = Get (param1);
		if (param2.Length > 0 && param2 [0] == 't')
			param2 = Get (param2);
		if (param3.Length > 0 && param3 [0] == 't')
			param3 = Get (param3);
		if (param4.Length > 0 && param4 [0] == 't')
			param4 = Get (param4);
		try {
			text = String.Format(text, param1, param2, param3, param4);
		} catch(Exception e) {	//in case of illegal string
			Debug.LogError("Trl.GetFormat exception "+e+" text="+text);
			text = RemoveFormatTags (text);
		}
		return text;
	}

	public static string GetFormat(string key, string param1, string param2,string param3,string param4,string param5)
	{	string text = Get (key);
		if (param1.Length > 0 && param1 [0] == 't')
			param1 = Get (param1);
		if (param2.Length > 0 && param2 [0] == 't')
			param2 = Get (param2);
		if (param3.Length > 0 && param3 [0] == 't')
			param3 = Get (param3);
		if (param4.Length > 0 && param4 [0] == 't')
			param4 = Get (param4);
		if (param5.Length > 0 && param5 [0] == 't')
			param5 = Get (param5);
		try {
			text = String.Format(text, param1, param2, param3, param4, param5);
		} catch(Exception e) {	//in case of illegal string
			Debug.LogError("Trl.GetFormat exception "+e+" text="+text);
			text = RemoveFormatTags (text);
		}
		return text;
	}

	public static string GetFormat(string key, string param1, string param2,string param3,string param4,string param5, string param6)
	{	string text = Get (key);
		if (param1.Length > 0 && param1 [0] == 't')
			param1 = Get (param1);
		if (param2.Length > 0 && param2 [0] == 't')
			param2 = Get (param2);
		if (param3.Length > 0 && param3 [0] == 't')
			param3 = Get (param3);
		if (param4.Length > 0 && param4 [0] == 't')
			param4 = Get (param4);
		if (param5.Length > 0 && param5 [0] == 't')
			param5 = Get (param5);
		if (param6.Length > 0 && param6 [0] == 't')
			param6 = Get (param6);
		try {
			text = String.Format(text, param1, param2, param3, param4, param5, param6 );
		} catch(Exception e) {	//in case of illegal string
			Debug.LogError("Trl.GetFormat exception "+e+" text="+text);
			text = RemoveFormatTags (text);
		}
		return text;
	}

	public static string GetFormat(string key, string param1, string param2,string param3,string param4,string param5, string param6, string param7)
	{	string text = Get (key);
		if (param1.Length > 0 && param1 [0] == 't')
			param1 = Get (param1);
		if (param2.Length > 0 && param2 [0] == 't')
			param2 = Get (param2);
		if (param3.Length > 0 && param3 [0] == 't')
			param3 = Get (param3);
		if (param4.Length > 0 && param4 [0] == 't')
			param4 = Get (param4);
		if (param5.Length > 0 && param5 [0] == 't')
			param5 = Get (param5);
		if (param6.Length > 0 && param6 [0] == 't')
			param5 = Get (param5);
		if (param6.Length > 0 && param6 [0] == 't')
			param6 = Get (param6);
		if (param7.Length > 0 && param7 [0] == 't')
			param7 = Get (param7);
		try {
			text = String.Format(text, param1, param2, param3, param4, param5, param6, param7);
		} catch(Exception e) {	//in case of illegal string
			Debug.LogError("Trl.GetFormat exception "+e+" text="+text);
			text = RemoveFormatTags (text);
		}
		return text;
	}

	public static string GetFormat(string key, string param1, string param2,string param3,string param4,string param5, string param6, string param7, string param8)
	{	string text = Get (key);
		if (param1.Length > 0 && param1 [0] == 't')
			param1 = Get (param1);
		if (param2.Length > 0 && param2 [0] == 't')
			param2 = Get (param2);
		if (param3.Length > 0 && param3 [0] == 't')
			param3 = Get (param3);
		if (param4.Length > 0 && param4 [0] == 't')
			param4 = Get (param4);
		if (param5.Length > 0 && param5 [0] == 't')
			param5 = Get (param5);
		if (param6.Length > 0 && param6 [0] == 't')
			param5 = Get (param5);
		if (param6.Length > 0 && param6 [0] == 't')
			param6 = Get (param6);
		if (param7.Length > 0 && param7 [0] == 't')
			param7 = Get (param7);
		if (param8.Length > 0 && param8 [0] == 't')
			param8 = Get (param8);
		try {
			text = String.Format(text, param1, param2, param3, param4, param5, param6, param7, param8);
		} catch(Exception e) {	//in case of illegal string
			Debug.LogError("Trl.GetFormat exception "+e+" text="+text);
			text = RemoveFormatTags (text);
		}
		return text;
	}

	public static string GetFormat(string key, string param1, string param2,string param3,string param4,string param5, string param6, string param7, string param8, string param9)
	{	string text = Get (key);
		if (param1.Length > 0 && param1 [0] == 't')
			param1 = Get (param1);
		if (param2.Length > 0 && param2 [0] == 't')
			param2 = Get (param2);
		if (param3.Length > 0 && param3 [0] == 't')
			param3 = Get (param3);
		if (param4.Length > 0 && param4 [0] == 't')
			param4 = Get (param4);
		if (param5.Length > 0 && param5 [0] == 't')
			param5 = Get (param5);
		if (param6.Length > 0 && param6 [0] == 't')
			param5 = Get (param5);
		if (param6.Length > 0 && param6 [0] == 't')
			param6 = Get (param6);
		if (param7.Length > 0 && param7 [0] == 't')
			param7 = Get (param7);
		if (param8.Length > 0 && param8 [0] == 't')
			param8 = Get (param8);
		if (param9.Length > 0 && param9 [0] == 't')
			param9 = Get (param9);
		try {
			text = String.Format(text, param1, param2, param3, param4, param5, param6, param7, param8, param9);
		} catch(Exception e) {	//in case of illegal string
			Debug.LogError("Trl.GetFormat exception "+e+" text="+text);
			text = RemoveFormatTags (text);
		}

		return text;
	}
}
