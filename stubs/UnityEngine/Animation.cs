// Stand-in for the game engine's API: only what this project calls, headless. Animation states
// advance with time and send their clips' events as messages; nothing is posed.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2 }

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode = WrapMode.Once;
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

		// Stand-in only: the host makes empty clips with a name and a length.
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }

		public void AddEvent(AnimationEvent evt) { events.Add(evt); }
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float time;
		public float speed = 1f;
		public float weight;
		public bool enabled;
		public int layer;
		public WrapMode wrapMode;

		public float length { get { return clip.length; } }

		public float normalizedTime
		{
			get { return clip.length > 0f ? time / clip.length : 0f; }
			set { time = value * clip.length; }
		}
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public AnimationClip[] clips = new AnimationClip[0];
		List<AnimationState> states;

		List<AnimationState> States
		{
			get
			{
				if (states == null)
				{
					states = new List<AnimationState>();
					foreach (AnimationClip c in clips) states.Add(new AnimationState { clip = c, name = c.name, wrapMode = c.wrapMode });
				}
				return states;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			clip.name = newName;
			clips = Append(clips, clip);
			if (this.clip == null) this.clip = clip;
			states = null;
		}

		static AnimationClip[] Append(AnimationClip[] a, AnimationClip c)
		{
			AnimationClip[] r = new AnimationClip[a.Length + 1];
			a.CopyTo(r, 0);
			r[a.Length] = c;
			return r;
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in States) if (s.name == name) return s;
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States) if (s.enabled) return true;
				return false;
			}
		}

		public bool Play() { return clip != null && Play(clip.name); }

		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			foreach (AnimationState o in States) if (o != s && o.layer == s.layer) { o.enabled = false; o.weight = 0f; }
			s.enabled = true;
			s.weight = 1f;
			return true;
		}

		/// <summary>
		/// fadeLength is ignored and the switch happens at once; Unity fades the other animations
		/// out over that time.
		/// </summary>
		public void CrossFade(string name, float fadeLength) { Play(name); }

		public void Blend(string name, float targetWeight, float fadeLength)
		{
			AnimationState s = this[name];
			if (s == null) return;
			// The weight jumps straight to the target; Unity moves it there over fadeLength.
			s.weight = targetWeight;
			s.enabled = targetWeight > 0f;
		}

		public void Stop()
		{
			foreach (AnimationState s in States) { s.enabled = false; s.time = 0f; }
		}

		/// <summary>
		/// Does nothing in this stub; Unity poses the object from its current animation states.
		/// </summary>
		public void Sample() { }

		internal void Advance(float deltaTime)
		{
			foreach (AnimationState s in States.ToArray())
			{
				if (!s.enabled) continue;
				float before = s.time;
				s.time += deltaTime * s.speed;
				foreach (AnimationEvent e in s.clip.events)
					if (e.time > before && e.time <= s.time || (before == 0f && e.time == 0f))
						gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
				if (s.time >= s.length)
				{
					if (s.wrapMode == WrapMode.Loop) s.time = s.length > 0f ? s.time % s.length : 0f;
					else { s.enabled = false; s.time = 0f; }
				}
			}
		}

		internal override void OnCloned() { base.OnCloned(); states = null; }
	}
}
