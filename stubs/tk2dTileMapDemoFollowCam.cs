// Stand-in for 2D Toolkit's follow cam: it moves itself to its target's x and y each Update.
using UnityEngine;

public class tk2dTileMapDemoFollowCam : MonoBehaviour
{
    public Transform target;

    void Update()
    {
        if (target != null)
        {
            transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
        }
    }
}
