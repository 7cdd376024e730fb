/*
 * Animates a decoy missile along this object's local z axis toward its parent. On enable it starts
 * speed × delay ahead and shows the missile; each frame it moves back by speed × deltaTime on a
 * parabolic y arc and faces the parent. After delay seconds it hides the missile.
 */
using UnityEngine;

public class FakeMissile : MonoBehaviour {
    public float speed = 700;
    public float delay = 0.2f;
    public GameObject missile;

    float fly;

    public void Awake() {

    }

    public void OnEnable() {
        transform.localPosition = new Vector3(0, 0, speed * delay);
        missile.SetActive(true);
        fly = delay;
    }

    public void Update() {
        if (fly < 0f) {
            return;
        }

        fly -= Time.deltaTime;

        var pos = transform.localPosition;
        float t = (fly / delay);
        // t falls from 1 to 0, so t − t² peaks at 0.25 halfway, giving a height of 12.5.
        float y = t - (t * t);
        pos.z -= speed * Time.deltaTime;
        pos.y = y * 50f;
        missile.transform.LookAt(transform.parent);
        transform.localPosition = pos;

        if (fly < 0f) {
            missile.SetActive(false);
        }
    }
}
