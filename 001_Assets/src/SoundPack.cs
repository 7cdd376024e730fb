/*
 * Describes one effect type for SoundManager: volume multiplier, audible distance, pitch spread
 * and clips. GetClip picks one clip at random, or returns null if there are none.
 */
using UnityEngine;

public class SoundPack : MonoBehaviour
{
    public eSoundFX type;
public float volumeMul = 1.0f;
    public float maxDist = 700.0f;
public int pitchVariationInPercent = 0;
public AudioClip[] clip;
    
    public AudioClip GetClip()
    {
        if(clip == null || clip.Length < 1)
        {
            return null;
        }
        
        return clip[Random.Range(0, clip.Length)];
    } 

    public void UpdateName()
    {
        gameObject.name = "SP_" + type.ToString();
    }
}
