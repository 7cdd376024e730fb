using UnityEngine;

public class MUI_zoom : MonoBehaviour {
    MUI_Scroll scroll;
	public bool hideOnStart = true;
	public float min = 0.5f;
	public float max = 1.5f;
	public float mid = 1.0f;
	public float speed = 1.0f;
	
	// Use this for initialization
	void Awake ()
    {
		Renderer rend = this.GetComponent<Renderer>();
		if(hideOnStart && rend)
			rend.enabled = false;

        scroll = this.GetComponent<MUI_Scroll>();
	}

    void Start()
    {
        //when we set a middle scale, we have to change also local position before the scaling
        if (mid != 1.0f)
        {
            // Only x is read, because this component always sets a uniform scale.
            float scale  = transform.localScale.x;
            transform.localPosition /= scale;

            // mid is clamped into [min, max] before use.
            float rescale = Mathf.Clamp(mid, min, max);
            transform.localPosition *= rescale;
            transform.localScale = new Vector3(rescale, rescale, rescale);
            if (scroll)
                scroll.UpdateZoom();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
		if(MUI_Input.zoom)
        {
            float scale  = transform.localScale.x;
            transform.localPosition /= scale; //workaround - we have to change localpos to keep screen absolute position with scaling

			// Each frame adds zoomVal*speed*0.1, clamped. Position is divided by the old scale and
			// multiplied by the new one. e.g. zoomVal 1, speed 1 takes scale 1.0 to 1.1 and moves
			// position 2 to 2.2.
			float rescale = Mathf.Clamp(scale + MUI_Input.zoomVal*speed*0.1f, min, max);
            transform.localPosition *= rescale;
            transform.localScale = new Vector3(rescale, rescale, rescale);
            if (scroll)
                scroll.UpdateZoom();
        }
	}
}
