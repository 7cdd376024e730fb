using UnityEngine;

public class DisplayAcceleration : MonoBehaviour
{
    TextMesh tm;

    // Start is called before the first frame update
    void Start()
    {
        tm = GetComponent<TextMesh>();
    }

    // Update is called once per frame
    void Update()
    {
        // Raw device acceleration x, y and z, one per line, rewritten every frame.
        tm.text = Input.acceleration.x + "\n" + Input.acceleration.y + "\n" + Input.acceleration.z;
    }
}
