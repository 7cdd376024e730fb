/*
 * Destroys this object at start whenever the player is not in base.
 */
using UnityEngine;

public class DeleteOnMission : MonoBehaviour
{
    void Start()
    {
        if(!Player.IsInBase())
            Destroy(gameObject);
    }
}
