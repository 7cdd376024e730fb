//verbose logging of server replies
public static class CloudSave_Debug {
	public static bool debugLog = false;
}
