/*
 * Plays one-shot player sound effects through the AudioSource on this object, which Start fetches.
 * Each play first stops that source, so a new clip cuts off whatever it was playing. The array
 * variant picks one clip at random.
 */
using Ceto;

using Prinelix;
using UnityEngine;

public class PlayerAudioManager : Singleton<PlayerAudioManager> {
	public AudioSource sourceDrowning;
	public AudioSource sourceRunning;
	public AudioSource sourceHeartBeat;
	public AudioClip[] jump;
	public AudioClip[] land;
	public AudioClip[] coughingClip;
	public AudioClip brokenWrist;
	public AudioClip[] vomit;
	public AudioClip[] AirGasp_Quick;
	public AudioClip[] AirGasp_Light;
	public AudioClip[] AirGasp_Med;
	public AudioClip[] AirGasp_Heavy;
	public AudioClip[] takeDamage;
	public AudioClip[] takeDamageUnderwater;
	public AudioClip Eat;
	public AudioClip Drink;
	public AudioClip sharkAttack;
	public AudioClip[] Loot_Reward;
	
	private PlayerStatistics _playerstats;
	private PlayerMovement _playermovement;
	private AudioSource _audioSrc;
	
	private void Start() {
		_playerstats = PlayerStatistics.Instance;
		_playermovement = PlayerMovement.Instance;
		_audioSrc = GetComponent<AudioSource> ();
	}
	
	public void PlaySound(AudioClip sound){
		// A null clip is skipped without stopping the current audio.
		if (sound == null) {
			return;
		}
		StopAudio ();
		_audioSrc.PlayOneShot(sound);
	}
	
	public void PlaySoundRange(AudioClip[] sounds){
		// The array must not be null. An empty array is skipped without stopping the current
		// audio.
		if (sounds.Length == 0) {
			return;
		}
		StopAudio ();
		// Integer Random.Range excludes its upper bound, so the index runs from 0 to Length - 1.
		AudioClip sound = sounds [Random.Range(0,sounds.Length)];
		_audioSrc.PlayOneShot(sound);
	}
	
	public void StopAudio(){
		_audioSrc.Stop ();
	}
}
