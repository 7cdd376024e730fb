/// <summary>
/// Errors a cloud-save or server request can report.
/// </summary>
public enum ServerWWWErrorCode
{
	CloudSaveNotInitialized,
	CloudSaveNotLoggedIn,
	ErrorConnectingServer,
	ErrorAuthorNotFound
}
