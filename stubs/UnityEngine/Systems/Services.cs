// Stand-in for UnityEngine (Unity engine): the small namespaces the game names. EventSystems, Profiling and Android are only
// imported by the game (nothing in them is called), so each holds just the type it is known by; Analytics answers that its
// service cannot be reached.
using System;

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour { }
}

namespace UnityEngine.Profiling
{
	public static class Profiler { }
}

namespace UnityEngine.Android
{
	public static class Permission { }
}

namespace UnityEngine.Analytics
{
	public static class DataPrivacy
	{
		public static void FetchPrivacyUrl(Action<string> success, Action<string> failure = null)
		{
			failure?.Invoke("Unity Analytics privacy service is not available on this platform");
		}
	}
}
