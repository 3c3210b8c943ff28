/*
 * Tracks whether this foot touches a layer 10 surface: touching one sets grounded and makes the
 * player play a footstep and maybe spawn particles at the foot, and leaving it clears grounded.
 */
using UnityEngine;

public class FootCollision : MonoBehaviour
{
    public Rigidbody spineRB;
    public bool grounded;
    public bool cracked;
    public PlayerController player;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == 10)
        {
            grounded = true;
            player.FootstepSound();
            player.ParticleChance(transform);
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        // Не цепляемся за "что-попало"
        if (collision.gameObject.layer == 10)
        {
            grounded = false;
        }
    }
}
