// Stand-in for Steamworks.NET's SteamManager component: the Steam API cannot start without a Steam client, so it stays uninitialized.
using System;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	// SteamAPI.Init fails without a running Steam client.
	public static bool Initialized => false;

	// Raised by Steam's GameOverlayActivated callback, which never comes without a client.
	public static event Action<bool> overlayActivated;
}
