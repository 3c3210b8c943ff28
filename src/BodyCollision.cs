/*
 * Forwards collisions of one body part to its PlayerController, tagging each hit with the part it
 * came from.
 */
using UnityEngine;

public class BodyCollision : MonoBehaviour
{
    public PlayerController player;
    public BodyPart bodyPart = BodyPart.Pelvis;

    public enum BodyPart
    {
        Pelvis,
        Spine,
        LUpperArm,
        LForeArm,
        LHand,
        RUpperArm,
        RForeArm,
        RHand,
        Head,
        LThing,
        LCalf,
        LFoot,
        RThing,
        RCalf,
        RFoot,
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Hits count only while the player is falling and only against objects on layer 10.
        if (player.isFalling && collision.gameObject.layer == 10)
        {
            player.TakeHit(bodyPart);
        }

    }
}
