/*
 * Lets a hand grab layer 10 surfaces through a SpringJoint and release them after a countdown,
 * showing the remaining hold time on the player's left or right meter. OnCollisionEnter starts a
 * grab, Update drains the timer, and Drop, a joint break or a timeout ends it; SetHandsRating sets
 * the hold time.
 */
using UnityEngine;

public class HandCollision : MonoBehaviour
{
    public bool isLeft;
    public bool taked;
    public bool isActive;
    public bool cracked;
    public PlayerController player;
    SpringJoint joint = new SpringJoint();
    float timetodropMax = 3;
    float timetodrop = 3;

    private void Update()
    {
        if (taked)
        {
            timetodrop -= Time.deltaTime;
            if (isLeft)
            {
                // The fill falls from 1 to 0 while holding; with a maximum of 3 s, 1.5 s into the
                // hold gives 0.5.
                player.lhandMeter.fillAmount = timetodrop / timetodropMax;
            }
            else
            {
                player.rhandMeter.fillAmount = timetodrop / timetodropMax;
            }
            if (timetodrop <= 0)
            {
                Drop();
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // A grab needs an active, uncracked hand, a player who is not falling, and no hold already
        // in place, so a hand keeps at most one joint.
        if ((isActive) && (!player.isFalling) && (!cracked))
            if ((collision.gameObject.layer == 10)&&(!taked))
            {

                taked = true;
                joint = gameObject.AddComponent<SpringJoint>();
                joint.connectedBody = collision.rigidbody;
                joint.maxDistance = 0.02f;
                joint.spring = 12000;
                // Above this force Unity breaks the joint and calls OnJointBreak, which clears the
                // hold.
                joint.breakForce = 700f;

                player.FootstepSound();
                player.ParticleChance(transform);
                timetodrop = timetodropMax;
                if (isLeft)
                {
                    player.lhandMeter.fillAmount = 1;
                }
                else
                {
                    player.rhandMeter.fillAmount = 1;
                }
            }
    }

    public void Drop()
    {
        // Clearing isActive blocks new grabs until other code sets it again.
        isActive = false;
        if (taked)
        {
            DestroyImmediate(joint);
            taked = false;
        }
        ClearIndicator();
    }

    void OnJointBreak(float breakForce)
    {
        taked = false;
        ClearIndicator();
    }

    void ClearIndicator()
    {
        // A cracked hand keeps its meter as it is, but the timer is reset in every case.
        if (!cracked)
        {
            if (isLeft)
            {
                player.lhandMeter.fillAmount = 0;
            }
            else
            {
                player.rhandMeter.fillAmount = 0;
            }
        }
        timetodrop = timetodropMax;
    }

    public void SetHandsRating(float newRating)
    {
        timetodrop = newRating;
        timetodropMax = newRating;
    }

}
