/*
 * Ends the level as a win when an object on layer 8 first enters this trigger, then deactivates
 * the cup.
 */
using UnityEngine;

public class CupController : MonoBehaviour
{
    public UI ui;
    private bool isTaked = false;


    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.layer == 8 && !isTaked)
        {
            isTaked = true;
            ui.OpenEnd("Win");
            gameObject.SetActive(false);
        }
    }
}
