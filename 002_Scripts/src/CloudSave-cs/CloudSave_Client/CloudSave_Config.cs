using System;

/**
 * Settings of the cloud-save server.
 * URLtoServer: environment variable SPACECOMMANDER_SERVER_URL, else the game server on this machine.
 **/
public static class CloudSave_Config {
	public const string serverUrlVariable = "SPACECOMMANDER_SERVER_URL";
	public const string defaultServerUrl = "http://127.0.0.1:5080/";

	public static string URLtoServer = string.IsNullOrEmpty(Environment.GetEnvironmentVariable(serverUrlVariable))
		? defaultServerUrl : Environment.GetEnvironmentVariable(serverUrlVariable);

	//sent with every request so the server accepts only this game and version
	public static string gameHashCode = CloudSave_Utils.MD5_encrypt(CloudSave_Game.gameID + "|" + CloudSave_Game.gameVersion);

	//salt of the MD5 checksums of saves and scores
	public static string md5salt = "SpaceCommander_CloudSave";

	public static string cloudSaveSceneName = "CloudSave";

	//CloudSave_Utils has no RSA/AES implementation (keys are never generated), so with encryption on
	//IsEncryptionEstablished never becomes true and every request is skipped: requests go in plain form
	public static bool useEncryption = false;
}
