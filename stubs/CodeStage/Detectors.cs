// Stand-in for CodeStage Anti-Cheat Toolkit detectors (CodeStage.AntiCheat.Detectors): scene components that never detect a cheat.
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
	public abstract class ActDetectorBase<T> : MonoBehaviour where T : ActDetectorBase<T>
	{
		public static T Instance { get; private set; }

		protected virtual void Awake()
		{
			if (Instance == null)
				Instance = (T)this;
		}

		protected virtual void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}

		// Stopping turns the detector component off; it has nothing to check either way.
		public static void StopDetection()
		{
			if (Instance != null)
				Instance.enabled = false;
		}

		public static void Dispose()
		{
			if (Instance != null)
				Destroy(Instance);
		}
	}

	public class SpeedHackDetector : ActDetectorBase<SpeedHackDetector> { }

	public class ObscuredCheatingDetector : ActDetectorBase<ObscuredCheatingDetector> { }
}
