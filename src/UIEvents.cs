/*
 * Three public methods, each playing its own clip once on the shared AudioSource; PlayOneShot lets
 * the clips overlap instead of cutting each other off.
 */
using UnityEngine;

public class UIEvents:MonoBehaviour{
	public AudioSource sound;
	public AudioClip swipe;
	public AudioClip bing;
	public AudioClip finish;

	public void SwipeSound()
	{
		sound.PlayOneShot(swipe);
	}

	public void BingSound()
	{
		sound.PlayOneShot(bing);
	}

	public void FinishSound()
	{
		sound.PlayOneShot(finish);
	}

}
