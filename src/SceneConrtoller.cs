using UnityEngine;

// The game menu's controller; the bike only looks it up.
public class SceneConrtoller : MonoBehaviour
{
}
