/*
 * Hides its own object once the inbox holds nothing but offer-wall items, checking about once per
 * second.
 */
using UnityEngine;

public class NewInboxMessage : MonoBehaviour
{
    float time;

    void Start()
    {
        time = Time.time + 1.0f;
    }

	void Update () 
    {
        if (time < Time.time) 
        {
            time = Time.time + 1.0f;
            
            if (Inbox.IsEmptyExceptOfferWall())
                gameObject.SetActive(false);
        }
	}
}
