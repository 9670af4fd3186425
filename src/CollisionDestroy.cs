/*
 * Reports the car's collisions with objects tagged StreetLight, FireHydrant or TrashBox to the
 * scene's GamePlay, then destroys that object; other collisions are ignored.
 */
using UnityEngine;

public class CollisionDestroy : MonoBehaviour
{
    GamePlay gamePlay;

    void Start()
    {
        gamePlay = FindObjectOfType(typeof(GamePlay)) as GamePlay;
    }

    void OnCollisionEnter(Collision collision)
    {
        string tag = collision.gameObject.tag;
        if (tag == "StreetLight" || tag == "FireHydrant" || tag == "TrashBox")
        {
            gamePlay.GetValueOnCollision(tag);
            // Destroyed, so that each object counts once.
            Destroy(collision.gameObject);
        }
    }
}
