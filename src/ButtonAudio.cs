/*
 * Plays a click sound through EventAudioListener in place of NGUI's UIPlaySound, reusing that
 * component's clip name and disabling it.
 */
using UnityEngine;
using System;

public class ButtonAudio : MonoBehaviour
{
	string name =  "ui_button1";
	void Start ()
	{
		UIPlaySound uiPlaySound = GetComponent<UIPlaySound> ();
		if (uiPlaySound != null && uiPlaySound.audioClip != null) {
			name = uiPlaySound.audioClip.name;
			uiPlaySound.enabled = false;
		}
	}
	
	void Update ()
	{
		
	}
	
	void OnClick ()
	{
		try {
			BoxCollider box = GetComponent<BoxCollider> ();
			// No sound plays when the BoxCollider is missing or disabled, and exceptions from
			// playback are swallowed.
			if (box != null && box.enabled) {
				EventAudioListener.Instance.PlayOneShot (name);
			}
		} catch (Exception) {

		}
	}
}
