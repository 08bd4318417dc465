// Stand-in for the game engine's API: only what this project calls, headless. Nothing is heard:
// a source that starts playing prints its clip's name.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;

		// Stand-in only: the host makes silent clips with a name and a length.
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		float started = -1f;

		public bool isPlaying
		{
			get
			{
				if (started < 0f || clip == null) return false;
				return loop || Time.realtimeSinceStartup - started < clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
			}
		}

		public void Play()
		{
			if (clip == null) return;
			started = Time.realtimeSinceStartup;
			Player.Print("sound: " + clip.name);
		}

		public void Stop() { started = -1f; }

		internal override void OnCloned() { base.OnCloned(); started = -1f; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class AudioReverbFilter : Behaviour
	{
		public float decayTime = 1f;
	}
}
