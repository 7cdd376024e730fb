/*
 * Configures the CodeStage anti-cheat library once per run and shuts down its runtime detectors
 * when multiplayer ends. Initialize sets up ObscuredPrefs storage, seeds Unity's random generator
 * from the clock, and gives each obscured value type a fresh crypto key. Because the static
 * initialized flag is set first, repeat calls return without doing anything. OnEndMultiplayer
 * stops and then disposes the speed-hack detector and the obscured-value cheating detector.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;

//---------------------------------------------------------------------------------------

public class AntiCheat : MonoBehaviour
{//=======================================
	

	//---------------------------------------------------------------------------------------
	protected static bool initialized = false;
	public static void Initialize()
	{//..........................................
		if(initialized)
			return;
		
		// The flag is set before any setup runs, so a later call returns early even if this first
		// call throws partway through.
		initialized = true;
		
		ObscuredPrefs.preservePlayerPrefs = false;
		// No device lock level is applied. ForceLockToDeviceInit then runs the lock setup
		// explicitly, after the level has been chosen.
		ObscuredPrefs.lockToDevice = ObscuredPrefs.DeviceLockLevel.None;
		ObscuredPrefs.ForceLockToDeviceInit();


		ObscuredPrefs.SetNewCryptoKey("YOUR_PREFS_CRYPTO_KEY");
		// The seed is the number of milliseconds elapsed within the current hour, from 0 to
		// 3,599,999. At minute 34, second 56.789 it is 789 + 56,000 + 2,040,000 = 2,096,789. Runs
		// started at different moments therefore draw different keys below.
		Random.InitState(System.DateTime.Now.Millisecond + System.DateTime.Now.Second * 1000 + System.DateTime.Now.Minute * 1000 * 60);
		// Each key comes from Random.Range(1000, 100000), whose int upper bound is excluded. Since
		// the keys are drawn in this fixed order from the seed above, the same seed always yields
		// the same set of keys.
		ObscuredBool.SetNewCryptoKey((byte)Random.Range(1000, 100000));
		ObscuredByte.SetNewCryptoKey((byte)Random.Range(1000, 100000));
		ObscuredChar.SetNewCryptoKey((char)Random.Range(1000, 100000));
		ObscuredDecimal.SetNewCryptoKey(Random.Range(1000, 100000));
		ObscuredDouble.SetNewCryptoKey(Random.Range(1000, 100000));
		ObscuredFloat.SetNewCryptoKey(Random.Range(1000, 100000));
		ObscuredInt.SetNewCryptoKey(Random.Range(1000, 100000));
		ObscuredLong.SetNewCryptoKey(Random.Range(1000, 100000));
		ObscuredQuaternion.SetNewCryptoKey(Random.Range(1000, 100000));
		ObscuredSByte.SetNewCryptoKey((sbyte)Random.Range(1000, 100000));
		ObscuredShort.SetNewCryptoKey((short)Random.Range(1000, 100000));
		// The string type gets a 10-character key from CloudSave_Utils.GenRandomString instead of
		// a number.
		ObscuredString.SetNewCryptoKey(CloudSave_Utils.GenRandomString(10));
		ObscuredUInt.SetNewCryptoKey((uint)Random.Range(1000, 100000));
		ObscuredULong.SetNewCryptoKey((ulong)Random.Range(1000, 100000));
		ObscuredUShort.SetNewCryptoKey((ushort)Random.Range(1000, 100000));
		ObscuredVector2.SetNewCryptoKey(Random.Range(1000, 100000));
		ObscuredVector3.SetNewCryptoKey(Random.Range(1000, 100000));

	}//.........................................


	public static void OnStartMultiplayer()
	{//..........................................

	}//.........................................


	public static void OnEndMultiplayer()
	{//..........................................
		// Each detector is stopped before it is disposed.
		SpeedHackDetector.StopDetection();
    	SpeedHackDetector.Dispose();

		ObscuredCheatingDetector.StopDetection();
    	ObscuredCheatingDetector.Dispose();

	}//.........................................




}



//---------------------------------------------------------------------------------------
