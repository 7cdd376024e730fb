/*
 * Global static state for the signed-in account and its server session, plus helpers that turn an
 * account ID into a seven-letter code and back. The login and encryption checks only test whether
 * fields are empty. clearUser forgets the account and cached cloud saves. clearUserAndSession also
 * drops the session ID and keys, so a request such as the password change opens a new session
 * first.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

public static class CloudSave_UserSession {
	//basic field for a logged user
	public static string logged_email = "";
	public static string logged_password = "";
	public static uint logged_account_id = 0;
	public static string logged_player_name = "";
	public static uint logged_clan_id = 0;
	public static string logged_clan_tag = "";
	public static bool newsletter_agree = false;
	public static string logged_ban_info = "";

	//active skus to buy
	public static string add_sku_items = "";
	//gifts to send to all players
	public static string add_player_gifts = "";

	public static string active_tournament_info = "";
	public static string active_tournament_info_saved = "";
	public static string active_challangesOfTheDay_info = "";

	public static bool cloudSaveReceived = false;
	public static CloudSave_Saves cloudSaves = new CloudSave_Saves();

	public static int minimumDelayBetweenSavesInMinutes = 1;
	public static bool everyCloudEnterLoginsToServer = false;

	//fields of the user session
	public static string session_id = "";

	public static string publicModulus = "";
	public static string publicExponent = "";

	public static string AES_Key = "";
	public static string AES_IV = "";

	public static bool IsEncryptionEstablished() {
		// With encryption disabled in the config, the session counts as ready even with no keys.
		if (!CloudSave_Config.useEncryption) {
			return true;
		}
		if (publicModulus.Equals("")
		    || publicExponent.Equals("")
		    || AES_Key.Equals("")
		    || AES_IV.Equals(""))
			return false;
		else 
			return true;
	}

	public static bool IsLoggedIn() {
		if (logged_email.Equals("")
		    || logged_password.Equals("")
		    )
			return false;
		else 
			return true;
	}

	public static void clearUser() {
		logged_email = "";
		logged_password = "";
		logged_account_id = 0;
		logged_player_name = "";
		logged_clan_id = 0;
		logged_clan_tag = "";
		newsletter_agree = false;
		logged_ban_info = "";
		add_sku_items = "";
		add_player_gifts = "";
		active_tournament_info = "";
		active_tournament_info_saved = "";
		active_challangesOfTheDay_info = "";
		
		cloudSaveReceived = false;
		cloudSaves.Clear();
	}

	public static void clearUserAndSession() {
		clearUser();
		session_id = "";
		publicModulus = "";
		publicExponent = "";
		AES_Key = "";
		AES_IV = "";
	}

	public static string uidAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
	public static int uidLength = 7;
	//server-side method
    public static uint GetAccountIDChecksum(uint id) {
		//we need only 28 bits for account id. We also want to store a simple checksum (4 bits)
		if (id > 268435455) {
			Debug.LogError("Account ID too big");
			return 0;
		}
		
		//checksum is a sum of digits modulo 15 xored with 8 (2^3)
		uint check = id;
		uint crc = 0;
		// Example: id 123 sums its digits 3+2+1 = 6, and 6 ^ 8 = 14 is the 4-bit checksum.
		// Subtracting 15 keeps the running sum at most 15 after each digit.
		while (check > 0) {
			crc += check % 10;
			if (crc > 15) {
				crc -= 15;
			}
			check /= 10;
		}
		crc = ((crc ^ 8) & 15);

		return crc;
	}
    public static uint GetUIDFromAccountID(uint id) {
		uint crc = GetAccountIDChecksum(id);
		//everything ok, do xor-ing with masking to keep uint value
		uint uidXor = (((id & 268435455) | (crc << 28)) ^ 439795794);
		return uidXor;
	}

    public static string GetStringUIDFromAccountID(uint id) {
		uint uidInt = GetUIDFromAccountID(id);
		string uidStr = "";
		// Writes the value in base 26 with A as 0, most significant letter first. 26^7 is about
		// 8.03 billion, above the uint maximum, so seven letters always suffice, and shorter
		// results are padded with A.
		while (uidInt > 0) {
			char c = uidAlphabet[(int)(uidInt % uidAlphabet.Length)];
			uidStr = c.ToString() + uidStr;
			uidInt /= (uint)uidAlphabet.Length;
		}
		while (uidStr.Length < uidLength) {
			uidStr = uidAlphabet[0].ToString() + uidStr;
		}
		if (uidStr.Length != 7) {
			Debug.LogError("suid - invalid length");
		}
		return uidStr;
	}



	public static bool GetAccountIDFromStringUID(string suid, out uint id) {
		id = 0;
		if (suid.Length != 7) {
			return false;
		}

		// Upper-casing makes the code case-insensitive; any character outside A to Z rejects it.
		suid = suid.ToUpper();
		uint uidInt = 0;
		for (int i = 0; i < 7; i++) {
			char c = suid[i];
			int valInAlpha = 0;
			for(; valInAlpha < uidAlphabet.Length; valInAlpha++) {
				if (uidAlphabet[valInAlpha] == c)
					break;
			}
			if (valInAlpha == uidAlphabet.Length) {
				return false;
			}

			uidInt = (uidInt * (uint)uidAlphabet.Length) + (uint)valInAlpha;
		}
		uidInt ^= 439795794;
		uint modId = (uidInt & 268435455);
		uint modCrc = ((uidInt >> 28) & 15);

		uint crc = GetAccountIDChecksum(modId);
		// The top four bits must equal the checksum recomputed from the lower 28 bits; otherwise
		// the code is rejected and id stays 0.
		if (modCrc != crc) {
			return false;
		}
		id = modId;

		return true;
	}
}
