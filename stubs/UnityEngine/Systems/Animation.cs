// Stand-in for UnityEngine (Unity engine): the legacy Animation component. Nothing moves; a clip plays for its length, by scaled time.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
	}

	public class Animation : Behaviour
	{
		// The default clip, and the clips known by name (the default one is known by its own name).
		public AnimationClip clip;
		public List<AnimationClip> clips = new List<AnimationClip>();

		AnimationClip current;
		float startedAt;

		AnimationClip Find(string name)
		{
			if (clip != null && clip.name == name) return clip;
			return clips.Find(c => c != null && c.name == name);
		}

		public bool isPlaying => current != null && Time.time - startedAt < current.length;

		// Plays the named clip from its start; false (nothing played) when there is no clip of that name, as in Unity.
		public bool Play(string animation)
		{
			AnimationClip c = Find(animation);
			if (c == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			current = c;
			startedAt = Time.time;
			return true;
		}
	}
}
