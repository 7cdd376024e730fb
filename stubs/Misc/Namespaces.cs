// Stand-in for UnityStandardAssets image effects, DarkTonic Master Audio and Rewired's demos: the game only imports their namespaces and uses none of their
// types, so each holds one marker type for the import to resolve.
namespace UnityStandardAssets.ImageEffects
{
	public static class NoImageEffects
	{
	}
}

namespace DarkTonic.MasterAudio
{
	public static class NoMasterAudio
	{
	}
}

namespace Rewired.Demos
{
	public static class NoDemos
	{
	}
}
