/*
 * Two seconds after start, fades in battle music if any enemy is still alive, otherwise ambient
 * music.
 */
using UnityEngine;
using System.Collections;

public class MusicMixer : MonoBehaviour
{
    IEnumerator Start()
    {
        yield return new WaitForSeconds(2.0f);

        if (Mission.IsAnyEnemyAlive())
            MusicManager2.PlayFade(eMusic.battle);
        else
            MusicManager2.PlayFade(eMusic.ambient);    
    }
}
