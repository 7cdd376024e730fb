using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

/**
 * Some helper static functions to AES / RSA encryption
 **/
public static class CloudSave_Utils {
	//No encryption dll library. Decrypt key in Server-side.

	public static string RSA_encrypt(string toBeEncrypted) {
		return toBeEncrypted;
	}


public static void generateAESkeyAndIV() {
	}
	public static string AES_encrypt(string input) {
		return AES_encrypt(input, false);
	}
	
	public static string AES_encrypt(string input, bool MD5) {
		// Hashing happens before the useEncryption check, so passwords are hashed whether or not
		// encryption is enabled.
		if (MD5) {
			input = MD5_encrypt(input);
		}
		
		if (!CloudSave_Config.useEncryption)
			return input;
		return input;
	}
	
	public static string AES_decrypt(string input) {
		if (!CloudSave_Config.useEncryption)
			return input;
		if (input.Length == 0) {
			Debug.LogError("The string to decrypt in AES is empty");
			return "";
		}
		return input;
	}
	
	private static string GetMd5Hash(MD5 md5Hash, string input) {
		
		// Convert the input string to a byte array and compute the hash.
		byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
		
		// Create a new Stringbuilder to collect the bytes
		// and create a string.
		StringBuilder sBuilder = new StringBuilder();
		
		// Loop through each byte of the hashed data 
		// and format each one as a hexadecimal string.
		for (int i = 0; i < data.Length; i++)
		{
			// "x2" gives two lowercase hex digits per byte, so the MD5 output is always 32
			// characters.
			sBuilder.Append(data[i].ToString("x2"));
		}
		
		// Return the hexadecimal string.
		return sBuilder.ToString();
	}
	
	public static string MD5_encrypt(string input) {
		string output = "";
		using(MD5 md5Hash = MD5.Create()) {
			output = GetMd5Hash(md5Hash, input);
		}
		
		return output;
	}
	
	/// <summary>
	/// The config salt is appended to the input before hashing.
	/// </summary>
	public static string MD5_encryptWithSalt(string input) {		
		return MD5_encrypt(input + CloudSave_Config.md5salt);
	}
	
	public static string convertBytesToString(byte[] bytes) {
		return Encoding.UTF8.GetString(bytes, 0, bytes.Length);		
	}
	
	public static byte[] convertStringToBytes(string s) {
		return Encoding.UTF8.GetBytes(s);
	}

	//returns true if email contains @ ........ . ......
	public static bool TestValidEmailFormat(string email) {
		string[] splitemail = email.Split('@');
		if (splitemail.Length == 2) {
			string[] splitafter = splitemail[1].Split('.');
			
			if (splitafter.Length >= 2) {
				if (splitafter [splitafter.Length - 1].Length == 0) {
					return false;
				} else
					return true;
			} else
				return false;
		} else
			return false;
	}

	/*Get substring between text tags and set it to value. For example
	 * GetValueInsideTag("Text<input>text1</input>", "input", out s);
	 * sets s = text1
	 * @tag - tag without < and >
	 * returns true if value assigned
	 */
	public static bool GetValueInsideTag(string text, string tag, out string value) {
		if (tag.IndexOf("<") >= 0)
		{
			Debug.LogError("GetValueInsideTag - " + tag + " shouldn't contain <>");
		}
		
		value = "";
		string tagStart = "<" + tag + ">";
		string tagEnd = "</" + tag + ">";
		
		// Only the first occurrence is read. "<t></t>" returns true with value "".
		int tagValStart = text.IndexOf(tagStart);
		if (tagValStart < 0)
			return false;
		tagValStart += tagStart.Length;
		
		int tagValEnd = text.IndexOf(tagEnd, tagValStart);
		if (tagValEnd < 0)
			return false;
		
		value = text.Substring(tagValStart, tagValEnd - tagValStart);
		return true;
	}

	/*Get substrings between text tags and set it to value. For example
	 * GetValuesInsideTags("<input>text1</input><input>text2</input>", "input") returns {"text1", "text2"}
	 * @tag - tag without < and >
	 * returns string array (empty if no value has been set)
	 */
	public static string[] GetValuesInsideTags(string text, string tag) {
		if (tag.IndexOf("<") >= 0)
		{
			Debug.LogError("GetValuesInsideTags - " + tag + " shouldn't contain <>");
		}
		
		List<string> tagsStringList = new List<string>();
		string tagStart = "<" + tag + ">";
		string tagEnd = "</" + tag + ">";
		int tagValSearchStart = 0;	
		// Scanning resumes after each closing tag. An opening tag with no closing tag stops the
		// scan, and the values found so far are returned.
		while (tagValSearchStart < text.Length && (tagValSearchStart = text.IndexOf(tagStart, tagValSearchStart)) >= 0)
		{
			tagValSearchStart += tagStart.Length;
			
			int tagValEnd = text.IndexOf(tagEnd, tagValSearchStart);
			if (tagValEnd < 0)
				break; //no end of tag found, break everything

			tagsStringList.Add(text.Substring(tagValSearchStart, tagValEnd - tagValSearchStart));
			tagValSearchStart += tagEnd.Length;
		}

		string[] tagsString = tagsStringList.ToArray();
		return tagsString;
	}

	public static Dictionary<string, string> ParseKeysAssignedValues(string text, char delimeter)
	{
		Dictionary<string, string> assignedValues = new Dictionary<string, string>();

		string[] txtdata = text.Split(delimeter);
		for (int x = 0; x < txtdata.Length; x++)
		{
			string trimLineTxt = txtdata[x].Trim();
			if (trimLineTxt.Length == 0)
				continue;
			
			// Only the first '=' splits the entry, so "a = b=c" gives key "a" and value "b=c". A
			// later duplicate key overwrites an earlier one, and an entry with no '=' maps to "".
			int equalsPos = trimLineTxt.IndexOf('=');
			if (equalsPos < 0)
			{
				assignedValues[trimLineTxt] = "";
			}
			else
			{
				string key = trimLineTxt.Substring(0, equalsPos).Trim();
				string val = trimLineTxt.Substring(equalsPos + 1).Trim();
				assignedValues[key] = val;
			}
		}
		
		return assignedValues;
	}

	//Get value from tag. Example GetValueOfTag("<test>test<myval></test>", "myval=", out s); => s = "test"
	public static bool GetValueOfTag (String text, String valTag, out String outval) {
		outval = "";
		int i = text.IndexOf(valTag);
		if (i >= 0)
		{
			// The value runs up to the next '>' after valTag. In "<R x=5>", the tag "x=" gives
			// "5".
			int tagEnd = text.IndexOf('>', i);

			
			if (tagEnd >= 0)
			{
				String value = text.Substring(i + valTag.Length, tagEnd - (i + valTag.Length));
				outval = value;
				return true;
			}
		}
		return false;
	}

	public static bool GetIntValueOfTag (String text, String valTag, out int outval) {
		
		outval = 0;
		int i = text.IndexOf(valTag);
		if (i >= 0)
		{
			int tagEnd = text.IndexOf('>', i);
			
			
			if (tagEnd >= 0)
			{
				String intstring = text.Substring(i + valTag.Length, tagEnd - (i + valTag.Length));
				// An empty or non-numeric value returns false, with outval left at 0.
				if (intstring.Length > 0 && Int32.TryParse(intstring, out outval))
				{
					return true;
				}
			}
		}
		return false;
	}

	//text == <ERROR=xxx> return errText == translated error from xxx, errExtCode = last string parameter from overwrites
	public static bool ParseErrorCode(string text, out string errorText, out string errorExtCode)
	{
		const string ERROR_TAG = "<ERROR=";
		int dataStart = text.IndexOf(ERROR_TAG);
		if (dataStart < 0) {
			errorText = "";
			errorExtCode = "";
			return false;
		}

		errorText = text;
		errorExtCode = "";

		// Without a closing '>', errorText stays the whole input before the '#' split.
		int errorEnd = errorText.IndexOf('>', dataStart);
		if (errorEnd >= 0)
		{
			errorText = errorText.Substring(dataStart + ERROR_TAG.Length, errorEnd - (dataStart + ERROR_TAG.Length));
		}

		// Splits at the first '#'. "<ERROR=tCode#42>" gives "tCode" and "42".
		int errorExtCodeIdx = errorText.IndexOf('#');
		if (errorExtCodeIdx >= 0)
		{
			errorExtCode = errorText.Substring(errorExtCodeIdx + 1);
			errorText = errorText.Substring(0, errorExtCodeIdx);
		}
		
		return true;
	}

	public static string GetUrlWithSecureProtocol(string url) {
		if (url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
			return url;
		} else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)) {
			return "https://" +  url.Substring(7);
		} else {
			return "https://" +  url;
		}
	}
	public static string GetWebGLUrlProxy(string url) {
		return url;
	}

    //Generate random string with ABC + digits
    public static string GenRandomString(int len){
		string randomfrom = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        string randstr = "";

		for (int i = 0; i < len; i++)
        {
            // Random.Range with int arguments excludes the maximum, so indexes run from 0 to 35. A
            // len of 0 or less gives "".
            randstr += randomfrom[UnityEngine.Random.Range(0, randomfrom.Length)];
        }

        return randstr;
    }

	public static string EncodeBase64(string plain)
	{
    	return Convert.ToBase64String(Encoding.UTF8.GetBytes(plain));
	}

	public static string DecodeBase64(string encoded)
	{
    	// Convert.FromBase64String throws FormatException on input that is not valid Base64.
    	byte[] data = Convert.FromBase64String(encoded);
		return Encoding.UTF8.GetString(data, 0, data.Length);
	}
}
