/*
 * Swings a float on the target renderer's material between minVal and maxVal at speed units per
 * second, reversing at each bound. It restarts from minVal going up whenever the component is
 * enabled.
 */
using UnityEngine;

public class PulseShaderParam : MonoBehaviour
{
    private void OnEnable()
    {
        this.currDir = 1;
        this.currVal = this.minVal;
    }

    private void Update()
    {
        // Any overshoot is clamped to the bound before the direction flips.
        this.currVal += currDir * Time.deltaTime * this.speed;
        if (currVal > (double) this.maxVal)
        {
            this.currVal = this.maxVal;
            this.currDir *= -1;
        }
        if (currVal < (double) this.minVal)
        {
            this.currVal = this.minVal;
            this.currDir *= -1;
        }
        this.target.material.SetFloat(this.paramName, this.currVal);
    }

    public Renderer target;

    public string paramName;

    public float minVal;

    public float maxVal;

    public float speed;

    private int currDir;

    private float currVal;
}
