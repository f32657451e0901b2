/*
 * Persistent singleton that plays background music from a rotating clip list and one-shot sound
 * effects from a pooled AudioSource prefab. It honours the music and sound switches stored in
 * GameSave's save data. Effect clips are loaded from the Resources "Sound" folder at Start and
 * looked up by clip name.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
 
public class SoundManager : MonoBehaviour {
	public static SoundManager instance = null;
	public AudioSource music;
	public AudioClip[] musicArray; 
	public SpawnPool soundPool;
	private Dictionary<string, AudioClip> audioDic = new Dictionary<string, AudioClip>();
	/// <summary>
	/// Starts at 1, so the first StartMusic call plays musicArray[1]; the index wraps to 0 once it
	/// reaches the array length.
	/// </summary>
	private int musicIndex = 1;
	void Awake()
	{
		// A later instance, for example from reloading the scene that holds it, destroys itself so
		// only the first one survives across scene loads.
		if(instance == null){
			instance = this;
		}else if(instance != this){
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad (gameObject);
	}
	
	void Start () 
	{
		LoadAllEffects();
	}
 
	void LoadAllEffects()
	{
		AudioClip[] effectClips = Resources.LoadAll<AudioClip> ("Sound");
		for(int i = 0 ; i < effectClips.Length ; i++){
			// A clip whose name matches an earlier clip overwrites that entry.
			audioDic[effectClips[i].name] = effectClips[i];
		}
	}
 
	public void PlayMusic(){
		if(GameSave.Instance().saveData.Music){
			music.Play();
		}
	}
	
	public void StartMusic(){
		// With clips A, B and C, successive calls play B, then C, then A.
		if(musicIndex >= musicArray.Length){
		   musicIndex = 0;
		}
		music.clip = musicArray[musicIndex];
		musicIndex ++;
		music.Play ();
		GameSave.Instance ().saveData.Music = true;
	}
	
	public void StopMusic(){
		music.Stop();
		GameSave.Instance().saveData.Music = false;
	}
	
	public void PlaySound(string name){
		if(!GameSave.Instance ().saveData.Sound){
			return;
		}
		Transform tran = soundPool.Spawn("Sound");
		AudioSource audio = tran.GetComponent<AudioSource>();
		// An unknown name throws KeyNotFoundException from the dictionary.
		audio.clip = audioDic[name];
		audio.Play();
		// The pooled instance is returned after the clip's length, so each call gets its own
		// source and overlapping effects do not cut each other off.
		soundPool.Despawn(tran, audio.clip.length);
	}
					
	public void SoundToggle(bool value){
		GameSave.Instance().saveData.Sound = value;
	}
}
