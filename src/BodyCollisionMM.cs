/*
 * Reports collisions to MainMenu.TakeHit, passing false for layer 10 and true for layer 9; other
 * layers are ignored.
 */
using UnityEngine;

public class BodyCollisionMM : MonoBehaviour
{
    public MainMenu mm;

    private void OnCollisionEnter(Collision collision)
    {
        
        if (collision.gameObject.layer == 10)
        {
            mm.TakeHit(false);
        }
        else if (collision.gameObject.layer == 9)
        {
            mm.TakeHit(true);
        }

    }

}
