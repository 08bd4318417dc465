using UnityEngine;

/// <summary>
/// Plays the current season's track on its looping AudioSource.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicManager : MonoBehaviour {

	public static MusicManager Instance;

	/// <summary>
	/// One track per season, in Arena.Season order.
	/// </summary>
	public AudioClip[] tracks;

	public float volume {
		get { return audio.volume; }
		set { audio.volume = value; }
	}

	void Awake() {
		Instance = this;
		audio.loop = true;
	}

	void Start() {
		ReevaluateTracks();
	}

	/// <summary>
	/// A track that is already playing keeps playing, so a new level in the same season does not
	/// restart the music.
	/// </summary>
	public void ReevaluateTracks() {
		Arena.Season season = (Arena.Instance != null) ? Arena.Instance.CurrentSeason : Arena.Season.Spring;
		if (tracks == null || tracks.Length == 0) {
			return;
		}
		AudioClip clip = tracks[Mathf.Clamp((int)season, 0, tracks.Length - 1)];
		if (audio.clip == clip && audio.isPlaying) {
			return;
		}
		audio.clip = clip;
		audio.Play();
	}
}
