// Stand-in for Steamworks.NET (namespace Steamworks): there is no Steam client on this machine, so the overlay is never enabled or shown.
namespace Steamworks
{
	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t(uint value) { m_AppId = value; }
	}

	public enum EOverlayToStoreFlag
	{
		k_EOverlayToStoreFlag_None = 0,
		k_EOverlayToStoreFlag_AddToCart = 1,
		k_EOverlayToStoreFlag_AddToCartAndShow = 2,
	}

	public static class SteamUtils
	{
		// The overlay belongs to the Steam client, which does not run here.
		public static bool IsOverlayEnabled() => false;
	}

	public static class SteamFriends
	{
		// Asks the Steam client to show the store page in its overlay; with no client running, nothing opens.
		public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
		{
		}
	}
}
