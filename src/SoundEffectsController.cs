/*
 * Plays pooled sound effects through a lazily created singleton component that survives scene
 * loads. The Instance getter loads the sound configuration, builds a container object, parents it
 * under "Controllers" if one exists, and caps how many sources some effects may have at once.
 * PlayEffect reuses an idle AudioSource for the effect, or creates one while under the cap, then
 * applies the player's sound settings before playing it. Clips are looked up in Config by effect
 * type, or by name for music.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundEffectsController : MonoBehaviour {
	private static SoundEffectsController instance;
	/// <summary>
	/// Caps the number of pooled sources per effect; any effect without an entry is limited to one.
	/// </summary>
	private  Dictionary<soundEffectsTypes, int> effectsMaxCount = new Dictionary<soundEffectsTypes, int>();
	/// <summary>
	/// Volume given to a source when it is created; PlayEffect overwrites it with the player's
	/// volume each time the source plays.
	/// </summary>
	private Dictionary<soundEffectsTypes, float> effectsVolume = new Dictionary<soundEffectsTypes, float>();
	
	
	
	/// <summary>
	/// Pooled sources per effect; indices returned by CreateNewAudioSourceEffect are positions in
	/// these lists.
	/// </summary>
	private Dictionary<soundEffectsTypes, ArrayList> effectsInstantiated = new Dictionary<soundEffectsTypes,ArrayList>();
	private Dictionary<string, AudioSource> musicInstantiated = new Dictionary<string,AudioSource>();
 
	private SoundEffectsController() {}
	public static SoundEffectsController Instance {
		get { 
			// Setup runs on first access only, and Config.LoadSoundEffects must run before any
			// clip lookup.
			if (instance == null) {
				Config.LoadSoundEffects();
				
				GameObject container = new GameObject();
				instance = container.AddComponent("SoundEffectsController") as SoundEffectsController;
				instance.name = "SoundEffectsContainer";
				GameObject controllersHolder = GameObject.Find("Controllers");
				if (controllersHolder != null) {
					 container.transform.parent = controllersHolder.transform;
				}
				 
				
				// just lines where we don't want to define different count of same generated assets at the same time
				// usually that is too frequently called sounds
				 instance.effectsMaxCount[soundEffectsTypes.game_break_ice] = 3;
				 instance.effectsMaxCount[soundEffectsTypes.game_lock] = 3;
				 instance.effectsMaxCount[soundEffectsTypes.game_create_bomb] = 3;
				 instance.effectsMaxCount[soundEffectsTypes.game_create_hypercube] = 3;
				 instance.effectsMaxCount[soundEffectsTypes.game_create_star_bomb] = 3;
				 instance.effectsMaxCount[soundEffectsTypes.game_hummer_booster_bomb] = 3;
				 instance.effectsMaxCount[soundEffectsTypes.game_hyper_cube_lightning] = 3;
				 instance.effectsMaxCount[soundEffectsTypes.game_unlock] = 3;
				
				instance.effectsMaxCount[soundEffectsTypes.game_use_bomb] = 2;
				instance.effectsMaxCount[soundEffectsTypes.game_use_dynamite] = 2;
				instance.effectsMaxCount[soundEffectsTypes.game_use_hand] = 2;
				instance.effectsMaxCount[soundEffectsTypes.game_use_hypercube] = 2;
				instance.effectsMaxCount[soundEffectsTypes.game_use_star_bomb] = 2;
				
		
 			}
			return instance; 
		}
	}

	void Awake() {
		// Keeps the container and its pooled sources alive across scene changes.
		DontDestroyOnLoad(gameObject);
	}
	
	void OnEnable() {

	}
	
	/// <summary>
	/// Runs the delay as a coroutine on this component, then plays the effect without looping.
	/// </summary>
	public void PlayEffectDelay(soundEffectsTypes effect, float time) {
		StartCoroutine(WaitForEffect(effect, time));
	}
	
	IEnumerator WaitForEffect(soundEffectsTypes effect, float time) {
		yield return new WaitForSeconds(time);
		PlayEffect(effect, false);
		
	}
	public void PlayEffect(soundEffectsTypes effect) {
		PlayEffect(effect, false);
	}
	
	public void PlayEffect(soundEffectsTypes effect, bool loop) {
		if (!effectsInstantiated.ContainsKey(effect)) {
			effectsInstantiated[effect] = new ArrayList();
		}
		
		// Finds the first pooled source that is not playing; null entries are skipped.
		int foundIndex = -1;
		for (int i = 0; i < effectsInstantiated[effect].Count; i++) {
			if (effectsInstantiated[effect][i] != null) {
				AudioSource source = (AudioSource) effectsInstantiated[effect][i];
				if (!source.isPlaying) {
					foundIndex = i;
					break;
				}
		 
			}
		}
		int maxCount = 1;
		if (effectsMaxCount.ContainsKey(effect)) {
			maxCount = effectsMaxCount[effect];
		}
		// A new source is made only when all existing ones are busy and the cap allows it:
		// game_use_bomb has a cap of 2, so with two sources both playing the request is dropped
		// without sound.
		if (foundIndex == -1 && effectsInstantiated[effect].Count < maxCount) {
			foundIndex = CreateNewAudioSourceEffect(effect);
		}
		
		if (foundIndex != -1) {
			AudioSource source = (AudioSource) effectsInstantiated[effect][foundIndex];
			bool playSound = true;
 
			
			// A stored "sound" value of 0 mutes effects; the source is still chosen but never
			// started.
			if (PlayerPrefs.HasKey("sound") && PlayerPrefs.GetInt("sound") == 0) {
				playSound = false;
			}
			
			if (playSound) {
				source.loop = loop;
				
				float currentVolume = 1f;
				// The "soundVol" value is read only when a "sound" key exists; otherwise volume
				// stays at 1.
				if (PlayerPrefs.HasKey("sound")) {
					currentVolume = PlayerPrefs.GetFloat("soundVol");
				} 
				
				source.volume = currentVolume;
				source.Play();
			}
		}
		
	}
		
	public void StopEffect(soundEffectsTypes effect) {
		// Only the first pooled source for the effect is checked and stopped; any other source for
		// that effect keeps playing.
		if (effectsInstantiated.ContainsKey(effect) && effectsInstantiated[effect][0] != null) {
			AudioSource source = (AudioSource) effectsInstantiated[effect][0];
			if (source.isPlaying) {
				source.Stop();
			} else {
			}
		} else {
		}
	}
			
	/// <summary>
	/// Checks the cap again and returns -1 when it is full; the caller must already have created
	/// the effect's list, since Add at the end indexes it directly.
	/// </summary>
	private int CreateNewAudioSourceEffect(soundEffectsTypes effect) {
		int maxCount = 1;
		if (effectsMaxCount.ContainsKey(effect)) {
			maxCount = effectsMaxCount[effect];
		}
		if (effectsInstantiated.ContainsKey(effect) && effectsInstantiated[effect].Count >= maxCount) {
			return -1;
		} else {
			GameObject sourceObject = new GameObject();
			
			sourceObject.name = effect.ToString();
			
			sourceObject.transform.parent = transform;
			AudioSource source = (AudioSource)sourceObject.AddComponent("AudioSource");
			source.clip = GetAudioClip(effect);
			if (effectsVolume.ContainsKey(effect)) {
				source.volume = effectsVolume[effect];
			}
			
			
			effectsInstantiated[effect].Add(source);
			return effectsInstantiated[effect].Count - 1;
		}
	}
	
	private AudioClip GetAudioClip(soundEffectsTypes effect) {
		return Config.allAudioClips[effect];
	}
	
	/// <summary>
	/// Creates a music source under this object and stores it by name, replacing any earlier entry;
	/// the clip is not played here.
	/// </summary>
	private void CreateNewAudioSourceMusic(string name) {
		
		GameObject sourceObject = new GameObject();
			
		sourceObject.name = name;
		
		sourceObject.transform.parent = transform;
		AudioSource source = (AudioSource)sourceObject.AddComponent("AudioSource");
		source.clip = Config.audioClips[name];
		
		
		musicInstantiated[name] = source;
		 
		
	}
}
