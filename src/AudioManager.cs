/*
 * Spawns a temporary GameObject that plays one clip loaded from Resources and destroys itself once
 * the clip has played. Every shorter Play overload forwards to the five-argument version. They
 * pass -1 for volume and negative infinity for pitch, meaning "keep what the spawned AudioSource
 * already has". The returned AudioSource is already playing, and its object is already scheduled
 * for destruction.
 */
using UnityEngine;

[AddComponentMenu ("DorreFen Toolkit/App/AudioManager")]
public class AudioManager : MonoBehaviour {
	
	public GameObject	defaultPrefab;
	public string		prefabPath = "prefabs/audioSources/";
	public string		audioPath = "audio/";
	
	public AudioManager() {
	
	}
	
	public AudioSource Play(string argName, Vector3 argPosition) {
		return Play(argName, null, argPosition, -1.0f, float.NegativeInfinity);
	}
	
	public AudioSource Play(string argName, Vector3 argPosition, float argVolume) {
		return Play(argName, null, argPosition, argVolume, float.NegativeInfinity);
	}
	public AudioSource Play(
		string argName, 
		Vector3 argPosition, 
		float argVolume,
		float argPitch) 
	{
		return Play(argName, null, argPosition, argVolume, argPitch);
	}
	
	public AudioSource Play(string argName, Transform argEmitter) {
		return Play(argName, argEmitter, Vector3.zero, -1.0f, float.NegativeInfinity);
	}
	
	public AudioSource Play(
		string argName, 
		Transform argEmitter, 
		float argVolume) 
	{
		return Play(argName, argEmitter, Vector3.zero, argVolume, float.NegativeInfinity);
	}
	
	public AudioSource Play(
		string argName, 
		Transform argEmitter, 
		float argVolume, 
		float argPitch) 
	{
		return Play(argName, argEmitter, Vector3.zero, argVolume, argPitch);
	}
	
	public AudioSource Play(
		string argName, 
		Transform argEmitter, 
		Vector3 argLocalPosition) 
	{
		return Play(argName, argEmitter, argLocalPosition, -1.0f, float.NegativeInfinity);
	}
	
	public AudioSource Play(
		string argName, 
		Transform argEmitter, 
		Vector3 argLocalPosition, 
		float argVolume) 
	{
		return Play(argName, argEmitter, argLocalPosition, argVolume, float.NegativeInfinity);
	}
	
	public AudioSource Play(
		string argName, 
		Transform argEmitter, 
		Vector3 argLocalPosition,
		float argVolume,
		float argPitch) 
	{
		// When Split reports false, the whole argName is used as the clip name.
		string prefabName, clipName;
		if (!bbStringUtility.Split(out prefabName, out clipName, argName, ':')) {
			clipName = argName;
		}
		
		GameObject emitter = null;
		AudioSource source = null;
		// An empty or unknown prefab part falls back to defaultPrefab and then to a bare object
		// holding an AudioSource.
		Object prefab = prefabName.Length>0 ? Resources.Load(prefabPath + prefabName) : null;
		if (prefab!=null) {
			emitter = (GameObject)Instantiate(prefab);	
		}
		if (emitter==null) {
			// spawn a temp using a defaultPrefab (if provided)
			if (defaultPrefab!=null) {
				emitter = (GameObject)Instantiate(defaultPrefab);
			}
			if (emitter==null) {
				// spawn an anonymous prefab
				emitter = new GameObject(string.Empty, new System.Type[1]{typeof(AudioSource)});
			}
			if (emitter==null) {
				return null;
			}
		}
		
		source = emitter.GetComponent<AudioSource>();
		// With an empty clip part, the spawned source plays whatever clip its prefab already
		// carries.
		if (clipName.Length>0) {
			AudioClip clip = (AudioClip)Resources.Load(audioPath + clipName, typeof(AudioClip));
			if (clip!=null) {
				source.clip = clip;
			}		
		}
		
		// If neither the prefab nor Resources supplied a clip, there is nothing to play, so the
		// spawned object is removed at once and null is returned.
		if (source.clip==null) {
			DestroyImmediate(emitter);
			return null;
		}
		emitter.name = "wav_" + clipName;
		// A null emitter leaves the object unparented, so argLocalPosition becomes its world
		// position.
		emitter.transform.parent = argEmitter;
		emitter.transform.localPosition = argLocalPosition;
		
		// A negative volume, as passed by the shorter overloads, keeps the source's own volume. A
		// volume of 0 is applied and mutes the sound.
		if (argVolume>=0.0f) {
			source.volume = argVolume;
		}
		if (argPitch!=float.NegativeInfinity){
			source.pitch = argPitch;
		}
		
		source.Play();
		// Lifetime is the clip length at the source's pitch, so a lowered pitch plays to the end.
		Destroy(emitter, source.clip.length / Mathf.Abs(source.pitch));
		return source;
	}
}
