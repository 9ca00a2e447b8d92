/*
 * Plays the button and success clips as one-shots on one AudioSource. Sound on or off is applied
 * as volume 1 or 0, the setting is saved, and the game panel's mute marker is updated to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour {

	public AudioSource audioSource;
	public AudioClip successAudio;
	public AudioClip buttonAudio;


	private void Start() {

	}

	private void Update() {

	}

	/// <summary>
	/// 刷新声效按钮
	/// </summary>
	/// <param name="isOpenSound"></param>
	public void RefreshSoundButton(bool isOpenSound) {
		GameManager.gameManagerInsta.gamePanel.closeSoundFlg.SetActive(!isOpenSound);
		CommonDefine.SaveSound(isOpenSound);
		if (isOpenSound) {
			audioSource.volume = 1;
		} else {
			audioSource.volume = 0;
		}
	}

	public void PlaySuccessAudio() {
		audioSource.PlayOneShot(successAudio);
	}
	public void PlayButtonAudio() {
		audioSource.PlayOneShot(buttonAudio);
	}
}
