/*
 * Keeps this AudioSource's volume equal to the sound-volume setting, rechecking every 1.11 seconds
 * in an endless coroutine started in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EngineSound : MonoBehaviour
{
    AudioSource audioSource;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        StartCoroutine(Check());
    }

    IEnumerator Check()
    {
        while(true)
        {
            if (audioSource.volume != MUI_data.GetFloat(eSlider.SoundVolume))
                audioSource.volume = MUI_data.GetFloat(eSlider.SoundVolume);

            yield return new WaitForSeconds(1.11f);
        }
    }
}
