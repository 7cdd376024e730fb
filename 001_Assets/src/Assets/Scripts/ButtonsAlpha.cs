/*
 * Every 1.213 seconds copies the UI transparency slider value into the global shader float
 * _buttonAlpha.
 */
using System.Collections;
using UnityEngine;
using Unity.Mathematics;

public class ButtonsAlpha : MonoBehaviour
{
    public void Start()
    {
        StartCoroutine(Idle());
    }

    public IEnumerator Idle()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.213f);

            float a = MUI_data.GetFloat(eSlider.UI_TRANSPARENT);
            Shader.SetGlobalFloat("_buttonAlpha", a);
        }
    }
}
