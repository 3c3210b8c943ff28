/*
 * Slides the object left from its starting local position at scrollSpeed, with Mathf.Repeat
 * wrapping the offset back to zero every tileSizeZ units.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {
	public float scrollSpeed;
	public float tileSizeZ;

	private Vector3 startPosition;
	private Transform myTransform;

	void Start () {
		myTransform = transform;
		startPosition = myTransform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		float newPosition = Mathf.Repeat(Time.time * scrollSpeed, tileSizeZ);
		myTransform.localPosition = startPosition + Vector3.left * newPosition;
	}
}
