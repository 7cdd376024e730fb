/*
 * Moves a wreck piece by hand. Setup adds a kinematic rigidbody with no gravity, a random spin and
 * a velocity 10 units faster for front pieces or slower for others. Update then applies the drift
 * and spin, plus a fall that speeds up until it reaches 20 units per second downward.
 */
using UnityEngine;

public class BigShipWreck : MonoBehaviour
{
    Vector3 speed;
    Vector3 rotate;

    float R(float a)
    {
        return Random.Range(-a, a);
    }
    
    public void Setup(Vector3 speed, bool front)
    {
        Rigidbody rigidbody = gameObject.AddComponent<Rigidbody>();
        rigidbody.isKinematic = true;
        rigidbody.useGravity = false;
        rotate = new Vector3(R(5), R(3), R(15));

        Vector3 s90 = speed.normalized * 10;
        if (front)
        {
            this.speed = speed + s90;
            rotate.x = Mathf.Abs(rotate.x);
        }
        else
        {
            this.speed = speed - s90;
        }
    }

    public void OutpostRotation()
    {
        rotate = new Vector3(R(3), R(5), R(3));
    }

    void Update()
    {
        transform.position += speed * Time.deltaTime;
        transform.Rotate(rotate * Time.deltaTime);
        if (speed.y > -20)
            speed.y -= Time.deltaTime;
    }
}
