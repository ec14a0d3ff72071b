/*
 * Tells the scene's ArenaManager, if there is one, that this powerup object has been removed
 * whenever it is destroyed.
 */
using UnityEngine;

public class PowerupEvent : MonoBehaviour
{

    void OnDestroy()
    {
        ArenaManager arenaMan = FindObjectOfType(typeof(ArenaManager)) as ArenaManager;
        if (arenaMan != null)
        {
            arenaMan.PowerupRemoved(gameObject);
        }
    }
}
