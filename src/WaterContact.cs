/*
 * Reacts only to a body part named "Bip01 Pelvis" on layer 8 crossing this trigger. Entering plays
 * the in-sound and sets player.force.force to 120 upward; leaving sets it to 50 and plays the
 * out-sound. Both move the splash particles to the pelvis's x before playing them.
 */
using UnityEngine;

public class WaterContact : MonoBehaviour{
	public PlayerController player;
	public AudioSource sound;
	public AudioClip waterIn;
	public AudioClip waterOut;
	public ParticleSystem splash;

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer==8 & other.name=="Bip01 Pelvis")
		{
			sound.PlayOneShot(waterIn);
			Vector3 pos=splash.transform.position;
			pos.x=other.transform.position.x;
			splash.transform.position=pos;
			splash.Play();
			player.force.force=new Vector3(0,120,0);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(other.gameObject.layer==8 & other.name=="Bip01 Pelvis")
		{
			player.force.force=new Vector3(0,50,0);
			sound.PlayOneShot(waterOut);
			Vector3 pos=splash.transform.position;
			pos.x=other.transform.position.x;
			splash.transform.position=pos;
			splash.Play();
		}
	}

}
