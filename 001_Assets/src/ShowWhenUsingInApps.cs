using UnityEngine;

// Will disable or destroy the script's gameObject if in-app purchases are not used.
public class ShowWhenUsingInApps : MonoBehaviour
{
    public bool destroyIfNotShow = false;
    
    void Awake()
    {
        if(Platform.useIAP == false)
        {   
            // Destroying removes the object for good; deactivating keeps it so it can be activated
            // again.
            if(destroyIfNotShow == true)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
