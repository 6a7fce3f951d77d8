using UnityEngine;

// The bike's ground sensor: counts the colliders touching its trigger.
public class CheckForGround : MonoBehaviour
{
    int touching;

    void OnTriggerEnter2D(Collider2D other)
    {
        touching++;
    }

    void OnTriggerExit2D(Collider2D other)
    {
        touching--;
    }

    public bool isOnGroundCheck()
    {
        return touching > 0;
    }
}
