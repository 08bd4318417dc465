/*
 * Plays registered sounds by name and tracks how many are live in each register. SoundRegistry
 * holds named SoundRegister entries, each with clips, volume and pitch ranges and a concurrency
 * cap. Its static Play methods go through the first enabled instance to SoundAtPoint, which picks
 * a clip, spawns an AudioSource and attaches a RegistrySound. RegistrySound puts its source into a
 * register's sources array and takes it out when destroyed; that array is what the cap counts.
 * RegistrySound also keeps a static list of enabled sounds whose pitch follows Time.timeScale.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Links one AudioSource to a SoundRegister and to the static list of enabled sounds. It needs an
/// AudioSource on the same GameObject, since its members read audio.
/// </summary>
public class RegistrySound : MonoBehaviour {
	
    private SoundRegistry.SoundRegister _register;	
    /// <summary>
    /// Shared by every instance. UpdateTimeScale walks it, and OnEnable and OnDisable add to it and
    /// remove from it.
    /// </summary>
    private static RegistrySound[] registeredSounds;
    /// <summary>
    /// The pitch the source had when enabled, before time scaling. Rescaling always starts from
    /// this value, not from an already scaled pitch.
    /// </summary>
    private float pitch;
    /// <summary>
    /// The time scale last applied by UpdateTimeScale. It starts at 0, so the first call with a
    /// nonzero time scale always rescales.
    /// </summary>
    private static float timeScale;

    /// <summary>
    /// Requires SoundRegistry.Instance to be set, since every new component is put into its global
    /// register.
    /// </summary>
    public static void GatherUnregisteredSounds()
    {
        foreach (AudioSource audioSource in (AudioSource[])FindObjectsOfType(typeof(AudioSource))){
            if (audioSource.GetComponent<RegistrySound>()==null) {
                RegistrySound registrySound = audioSource.gameObject.AddComponent<RegistrySound>();
                registrySound.register = SoundRegistry.Instance.GlobalRegister;
            }
        }
    }
    
    public static void UpdateTimeScale()
    {
        // Returns early unless the time scale changed since the last call. Example: a stored pitch
        // of 1.2 with timeScale 0.5 gives a pitch of 0.6.
        if (timeScale==Time.timeScale || registeredSounds==null) {
            return;
        }
        foreach(RegistrySound sound in registeredSounds){
            sound.audio.pitch = sound.pitch * Time.timeScale;
        }
        timeScale = Time.timeScale;
    }
	
    /// <summary>
    /// Captures the unscaled pitch, applies the current time scale and adds this component to the
    /// static list.
    /// </summary>
    void OnEnable(){
        pitch = audio.pitch;
        audio.pitch = pitch * Time.timeScale;
        registeredSounds = bbArrayUtility<RegistrySound>.AppendedUniqueReference(
            registeredSounds,
            this
            );
    }
    
    /// <summary>
    /// A disabled sound leaves the static list but stays in its register until destroyed, so it
    /// still counts toward maxConcurrent.
    /// </summary>
    void OnDisable() {
        registeredSounds = bbArrayUtility<RegistrySound>.RemovedReferences(
            registeredSounds,
            this
            );
    }
	
	void OnDestroy() {
		RemoveFromRegister();
	}
	
	/// <summary>
	/// Assigning a different register first takes the source out of the old register's sources,
	/// then adds it to the new one. Assigning the same register again does nothing, so the source
	/// is not added twice.
	/// </summary>
	public SoundRegistry.SoundRegister register {
		set {
			if (_register!=value){
				RemoveFromRegister();
				_register = value;
				AddToRegister();
			}	
		}
		get { return _register; }
	}
	
	void AddToRegister() {
		if (register==null){
			return;
		}
		// SoundRegistry reads the length of this array as the count of live sounds when it checks
		// maxConcurrent.
		register.sources = bbArrayUtility<AudioSource>.Appended(
			register.sources, 
			this.audio);
	}
	
	/// <summary>
	/// Ramps the volume linearly to zero over argTime seconds of scaled time, then destroys the
	/// whole GameObject. Example: argTime 2 at a steady 0.02 s per frame adds 0.01 to phase per
	/// frame, so the fade takes about 100 frames.
	/// </summary>
	IEnumerator Fade(float argTime) {
		float initVolume = audio.volume;
		float phase = 0.0f;
		while (phase<1.0f) {
			phase += Time.deltaTime / argTime;
			audio.volume = Mathf.Lerp(initVolume, 0.0f, phase);
			yield return 0;
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// Runs from OnDestroy and from the register setter, so a destroyed or reassigned sound stops
	/// counting toward its old register.
	/// </summary>
	void RemoveFromRegister() {
		if (register==null){
			return;
		}
		register.sources = bbArrayUtility<AudioSource>.RemovedReferences(
			register.sources, 
			this.audio);
	}
}

/// <summary>
/// Registers are looked up by exact name. The first instance enabled backs all the static calls.
/// </summary>
public class SoundRegistry : ScriptableObject {
    
    /// <summary>
    /// Cached. Sounds played through PlayOneShot are parented to this listener's transform, so they
    /// follow it.
    /// </summary>
    private static AudioListener listener;
    private static SoundRegistry _instance;
    
	public SoundRegister[]	registers;
	public AudioSource		defaultSourcePrefab;
	/// <summary>
	/// Created on first read of GlobalRegister. It collects sources spawned from a raw clip and
	/// those found by GatherUnregisteredSounds, and the raw-clip path never checks it against a
	/// cap.
	/// </summary>
	protected SoundRegister globalRegister;
    
    public static SoundRegistry Instance {
        get { return _instance; }
    }

    public SoundRegister GlobalRegister {
        get { 
			if (globalRegister==null) {
				globalRegister = new SoundRegister();
				globalRegister.name = "GlobalRegister";
			}
			return globalRegister;
		}
    }
	
	public static AudioListener Listener {
		get {
			// The search repeats on every read while no AudioListener has been found; once one is
			// found, it is kept.
			if (listener==null) {
				listener = (AudioListener)FindObjectOfType(typeof(AudioListener));
			}
			return listener;
		}
	}
	
	[Serializable]
	public class SoundRegister {

		public string				name;
		public AudioClip[]			clips;
		public GameObject			prefab;
		public AudioSource			prefabSource;
		/// <summary>
		/// These ranges multiply the caller's volume and pitch in SoundAtPoint. Defaults of 1 leave
		/// them unchanged.
		/// </summary>
		public float				volumeMin;
		public float				volumeMax;
		public float				pitchMin;
		public float				pitchMax;
		/// <summary>
		/// A value of 0 or less means no cap on live sources.
		/// </summary>
		public int					maxConcurrent;
		/// <summary>
		/// Index of the last clip given out when useCycle is set. It is not serialized, so it
		/// starts at 0 and the first cycled clip is index 1.
		/// </summary>
		[NonSerialized] public int	cycleIncrement;
		public bool					useCycle;
		[NonSerialized] public bool	open;
		[NonSerialized] public AudioSource[] sources;
	
		public SoundRegister() {
			name = string.Empty;
			volumeMin = 1.0f;
			volumeMax = 1.0f;
			pitchMin = 1.0f;
			pitchMax = 1.0f;
		}
	}

    /// <summary>
    /// Sends Fade to the GameObject of each source in the named register, reaching
    /// RegistrySound.Fade on sounds spawned here. An unknown or empty name does nothing.
    /// </summary>
    public static void Fade(string argString, float argTime) {
        SoundRegister register = _instance.FindRegister(argString);
		if (register!=null && register.sources!=null) {
			foreach(AudioSource source in register.sources){
				source.SendMessage("Fade", argTime);
			}	
		}
    }
	
    public static AudioSource PlayOneShot(AudioClip argClip, float argVolume) {
		// Returns null unless both a registry instance and an AudioListener exist.
		if (_instance!=null && Listener!=null) {
			return _instance.OneShotOnTransform(
				argClip, Listener.transform, argVolume);
		}
		return null;
	}
	
    public static AudioSource PlayOneShot(string argString, float argVolume) {
		if (_instance!=null && Listener!=null) {
			return _instance.OneShotOnTransform(
				argString, Listener.transform, argVolume);
		}
		return null;
	}
    
    public static AudioSource PlayOneShot(string argString, float argVolume, float argPitch) {
		if (_instance!=null && Listener!=null) {
			return _instance.OneShotOnTransform(
				argString, Listener.transform, argVolume, argPitch);
		}
		return null;
	}
	
    public static AudioSource PlayOneShot(AudioClip argClip, float argVolume, float argPitch) {
		if (_instance!=null && Listener!=null) {
			return _instance.OneShotOnTransform(
				argClip, Listener.transform, argVolume, argPitch);
		}
		return null;
	}
	
	/// <summary>
	/// The point variants need no listener, only an instance.
	/// </summary>
	public static AudioSource PlayOneShotAtPoint(string argString, Vector3 argPoint, float argVolume) {
		if (_instance!=null) {
			return _instance.OneShotAtPoint(
				argString, argPoint, argVolume);
		}	
		return null;
	}
	
	public static AudioSource PlayOneShotAtPoint(string argString, Vector3 argPoint, float argVolume, float argPitch) {
		if (_instance!=null) {
			return _instance.OneShotAtPoint(
				argString, argPoint, argVolume, argPitch);
		}
		return null;
	}
	
	public static AudioSource PlayOneShotOnTransform(string argString, Transform argTransform, float argVolume) {
		if (_instance!=null) {
			return _instance.OneShotOnTransform(argString, argTransform, argVolume);
		}
		return null;
	}
	
    public static AudioSource PlayOneShotOnTransform(AudioClip argClip, Transform argTransform, float argVolume) {
		if (_instance!=null) {
			return _instance.OneShotOnTransform(argClip, argTransform, argVolume);
		}
		return null;
	}
    
    public static AudioSource PlayOneShotOnTransform(string argString, Transform argTransform, float argVolume, float argPitch) {
		if (_instance!=null) {
			return _instance.OneShotOnTransform(argString, argTransform, argVolume, argPitch);
		}
		return null;
	}
	
	public static AudioSource PlayLoopAtPoint(string argString, Vector3 argPoint, float argVolume) {
		if (_instance!=null) {
			return _instance.LoopAtPoint(argString, argPoint, argVolume);
		}
		return null;
	}
	
	public static AudioSource PlayLoopAtPoint(string argString, Vector3 argPoint, float argVolume, float argPitch) {
		if (_instance!=null) {
			return _instance.LoopAtPoint(argString, argPoint, argVolume, argPitch);
		}
		return null;
	}
	
	public static AudioSource PlayLoopCountAtPoint(string argString, Vector3 argPoint, float argLoop, float argVolume) {
		if (_instance!=null) {
			return _instance.LoopCountAtPoint(argString, argPoint, argLoop, argVolume);
		}
		return null;
	}
	
	public static AudioSource PlayLoopCountAtPoint(string argString, Vector3 argPoint, float argLoop, float argVolume, float argPitch) {
		if (_instance!=null) {
			return _instance.LoopCountAtPoint(argString, argPoint, argLoop, argVolume, argPitch);
		}
		return null;
	}
	
	public static AudioSource PlayLoopOnTransform(string argString, Transform argTransform, float argVolume) {
		if (_instance!=null) {
			return _instance.LoopOnTransform(argString, argTransform, argVolume);
		}
		return null;
	}
	
	public static AudioSource PlayLoopOnTransform(string argString, Transform argTransform, float argVolume, float argPitch) {
		if (_instance!=null) {
			return _instance.LoopOnTransform(argString, argTransform, argVolume, argPitch);
		}
		return null;
	}
	
	public static AudioClip GetAudioClip(string argString) {
		if (_instance!=null) {
			return _instance.GetClip(argString);
		}
		return null;
	}
	
    private SoundRegister FindRegister(string argString) {
        // An empty name returns null without logging; any other unknown name is logged. When names
        // repeat, the first match wins.
        if (argString!=string.Empty) {
            foreach(SoundRegister register in registers){
                if (register.name==argString) {
                    return register;
                }
            }
            Debug.Log("Sound not found: '" + argString + "'");
        }
        return null;
    }
    
    private AudioClip GetClip(string argString) {
        SoundRegister rec = FindRegister(argString);
        if (rec==null || rec.clips.Length==0) {
            return null;
        }
        if (rec.clips.Length==1) {
            return rec.clips[0];
        } else {
            // Random.Range with int bounds excludes the maximum, so any index from 0 to Length-1
            // can be chosen.
            return rec.clips[UnityEngine.Random.Range(0, rec.clips.Length)];
        }
    }
	
	/// <summary>
	/// Names come back in the same order as registers, so an index into this array also indexes
	/// registers.
	/// </summary>
	public string[] GetClipNames() {
		string[] names = new string[registers.Length];
		for (int i=0; i<registers.Length; i++){
			names[i] = registers[i].name;
		}
		return names;
	}
    
    private AudioClip GetClip(string argString, out SoundRegister argRegister) {
        SoundRegister rec = FindRegister(argString);
        argRegister = rec;
        if (rec==null || rec.clips.Length==0) {
            return null;
        }
        if (rec.clips.Length==1) {
            return rec.clips[0];
        } else if (rec.useCycle) {
            // NOTE: cycle is not thread safe
            rec.cycleIncrement = (rec.cycleIncrement+1) % rec.clips.Length;
            return rec.clips[rec.cycleIncrement];
        } else {
            return rec.clips[UnityEngine.Random.Range(0, rec.clips.Length)];
        }
    }
     
    private AudioClip[] GetClips(string argString) {
        SoundRegister rec = FindRegister(argString);
        if (rec==null) {
            return null;
        }
        return rec.clips;
    }
	
	private AudioSource LoopAtPoint(string argString, Vector3 argPoint, float argVolume, float argPitch) {
        AudioSource source = SoundAtPoint(argString, argPoint, argVolume, argPitch);
        if (source!=null) {
            // Unlike the counted version, no destruction is scheduled here, so the looping object
            // lives until something else destroys it.
            source.gameObject.name = "Loop audio";
            source.loop = true;
        }
        return source;
	}
	
	private AudioSource LoopAtPoint(string argString, Vector3 argPoint, float argVolume) {
		return LoopAtPoint(argString, argPoint, argVolume, 1.0f);
    }
	
	private AudioSource LoopCountAtPoint(string argString, Vector3 argPoint, float argLoops, float argVolume, float argPitch) {
        AudioSource source = SoundAtPoint(argString, argPoint, argVolume, argPitch);
        if (source!=null) {
            source.gameObject.name = "Loop audio (count)";
            source.loop = true;
            // Lifetime is clip length times argLoops, not divided by pitch. Example: a 2 s clip
            // with argLoops 3 is destroyed after 6 s, and a fractional count cuts the last pass
            // short.
            UnityEngine.Object.Destroy(source.gameObject, (source.clip.length * argLoops));
        }
        return source;
	}
	
	private AudioSource LoopCountAtPoint(string argString, Vector3 argPoint, float argLoops, float argVolume) {
		return LoopCountAtPoint(argString, argPoint, argLoops, argVolume, 1.0f);
    }
 
	private AudioSource LoopOnTransform(string argString, Transform argTransform, float argVolume, float argPitch) {
        // Spawns at the transform's current position; parenting then keeps that position and makes
        // the sound follow the transform.
        AudioSource source = SoundAtPoint(argString, argTransform.position, argVolume, argPitch);
        if (source!=null) {
            source.gameObject.name = "Loop audio";
            source.loop = true;
            source.transform.parent = argTransform;
        }
        return source;
	}
	
	private AudioSource LoopOnTransform(string argString, Transform argTransform, float argVolume) {
		return LoopOnTransform(argString, argTransform, argVolume, 1.0f);
    }
	
	private AudioSource OneShotAtPoint(string argString, Vector3 argPoint, float argVolume, float argPitch) {
		AudioSource source = SoundAtPoint(argString, argPoint, argVolume, argPitch); 
		if (source!=null){
            AudioReverbFilter reverb = source.gameObject.GetComponent<AudioReverbFilter>();
            if (reverb!=null) {
                // With a reverb filter, the object lives ten times the pitched clip length times
                // decayTime: a 2 s clip at pitch 1 with decayTime 1.5 lasts 30 s. Without one, it
                // lasts 1.15 times the pitched length: a 2 s clip at pitch 0.5 lasts 4.6 s.
                UnityEngine.Object.Destroy(source.gameObject, ((source.clip.length / source.pitch) * reverb.decayTime) * 10.0f);
            } else {
                UnityEngine.Object.Destroy(source.gameObject, (source.clip.length / source.pitch) * 1.15f);
            }
        }
        return source;
 	}
    
	private AudioSource OneShotAtPoint(string argString, Vector3 argPoint, float argVolume) {
		return OneShotAtPoint(argString, argPoint, argVolume, 1.0f);
	}
    
    private AudioSource OneShotOnTransform(AudioClip argClip, Transform argTransform, float argVolume, float argPitch) {
        AudioSource source = SoundAtPoint(argClip, argTransform.position, argVolume, argPitch);
        if (source!=null){
            // Parenting after the spawn makes the sound move with argTransform. The lifetime
            // follows the same rule as in OneShotAtPoint.
            source.transform.parent = argTransform;
            AudioReverbFilter reverb = source.gameObject.GetComponent<AudioReverbFilter>();
            if (reverb!=null) {
                UnityEngine.Object.Destroy(source.gameObject, ((source.clip.length / source.pitch) * reverb.decayTime) * 10.0f);
            } else {
                UnityEngine.Object.Destroy(source.gameObject, (source.clip.length / source.pitch) * 1.15f);
            }
        }
        return source;
    }
    
    private AudioSource OneShotOnTransform(string argString, Transform argTransform, float argVolume, float argPitch) {
        AudioSource source = SoundAtPoint(argString, argTransform.position, argVolume, argPitch);
        if (source!=null){
            source.transform.parent = argTransform;
            AudioReverbFilter reverb = source.gameObject.GetComponent<AudioReverbFilter>();
            if (reverb!=null) {
                UnityEngine.Object.Destroy(source.gameObject, ((source.clip.length / source.pitch) * reverb.decayTime) * 10.0f);
            } else {
                UnityEngine.Object.Destroy(source.gameObject, (source.clip.length / source.pitch) * 1.15f);
            }
        }
        return source;
    }
    
    private AudioSource OneShotOnTransform(AudioClip argClip, Transform argTransform, float argVolume) {
		return OneShotOnTransform(argClip, argTransform, argVolume, 1.0f);
	}
    
	private AudioSource OneShotOnTransform(string argString, Transform argTransform, float argVolume) {
		return OneShotOnTransform(argString, argTransform, argVolume, 1.0f);
	}
    
    /// <summary>
    /// The raw-clip path skips the register lookup, so there is no concurrency cap and no random
    /// volume or pitch. The source goes into the global register.
    /// </summary>
    private AudioSource SoundAtPoint(AudioClip clip, Vector3 argPoint, float argVolume, float argPitch) {
        GameObject go;
        AudioSource source;
        if (defaultSourcePrefab != null) {
            source = (AudioSource)Instantiate(defaultSourcePrefab);
            go = source.gameObject; // get the game object off the instance
        } else {
            go = new GameObject("One shot audio");
            source = go.AddComponent<AudioSource>();
        }
        go.transform.position = argPoint;
        source.clip = clip;
        source.volume = argVolume;
        source.pitch = argPitch;
        source.loop = false;
        
        RegistrySound registrySound = go.AddComponent<RegistrySound>();
        registrySound.register = GlobalRegister;

        // A pitch of 0 would make the callers' clip.length / pitch lifetime infinite, so the
        // object is removed and null is returned.
        if (source.pitch == 0f)
        {
            source.Stop();
            Destroy(go);
            return null;
        }
        source.Play();
        return source;
    }
            
    private AudioSource SoundAtPoint(string argString, Vector3 argPoint, float argVolume, float argPitch) {
		SoundRegister register;
		// The out register is set even when no clip is returned.
		AudioClip clip = GetClip(argString, out register);
		if (register==null || clip==null){
            return null;
        }
		// Example: maxConcurrent 3 with three registered sources returns null. The count only
		// drops when a registered object is destroyed.
		if (register.maxConcurrent>0 && 
			register.sources!=null && 
			register.maxConcurrent<=register.sources.Length) {
			// we've reached the max concurrent sounds
			return null;	
		}
        GameObject go;
        AudioSource source;
        // The source comes from the register's prefabSource, then from defaultSourcePrefab, then
        // from a bare new object.
        if (register.prefabSource != null) {
            source = (AudioSource)Instantiate(register.prefabSource);
			go = source.gameObject;
        } else 
		if (defaultSourcePrefab != null) {
            source = (AudioSource)Instantiate(defaultSourcePrefab);
            go = source.gameObject; // get the game object off the instance
        } else {
            go = new GameObject("One shot audio");
            source = go.AddComponent<AudioSource>();
        }
        go.transform.position = argPoint;
        source.clip = clip;
        // Example: argVolume 0.8 with a volume range of 0.5 to 1 gives a volume between 0.4 and
        // 0.8.
        source.volume = argVolume * UnityEngine.Random.Range(register.volumeMin, register.volumeMax);
        source.pitch = argPitch * UnityEngine.Random.Range(register.pitchMin, register.pitchMax);
        source.loop = false;
		// The source is registered after its pitch is set, so RegistrySound scales that pitch by
		// the time scale, and before the pitch check, so a dropped sound stays counted until
		// Destroy runs at the end of the frame.
		RegistrySound registrySound = go.AddComponent<RegistrySound>();
	    registrySound.register = register;

        if (source.pitch == 0f)
        {
            source.Stop();
            Destroy(go);
            return null;
        }
        source.Play();

        return source;
    }
	
	/// <summary>
	/// Later instances leave _instance unchanged, and it is never cleared here.
	/// </summary>
	void OnEnable() {
		if (_instance==null) {
			_instance = this;
		}
	}
}
