/*
 * Drives the visible shield bubble. Each hit passes its damage to the generator and flashes the
 * shield at full strength toward the hit point; the flash then fades over half a second.
 * Deactivate plays a collapse effect by growing the holes value and fading strength, then disables
 * the object; OnEnable resets it. SetGenerator must be called before Hit.
 */
using UnityEngine;

public class EnergyShield : MonoBehaviour
{
    private EnergyShieldGenerator generator;

    private Material mat;

    private Renderer _renderer;

    private Color color;

    private int shStrength;

    private int shHoles;

    private int shHitDir;

    private bool deactivate;

    private float holes;

    private Collider colider;

    private float power = 1f;

    private void Awake()
    {
        _renderer = GetComponent<Renderer>();
        color = _renderer.material.GetColor("_Color");
        _renderer.enabled = false;
        // Negative power means the fade has finished, so Update idles until OnEnable or a hit sets
        // power again.
        power = -1f;
        shStrength = Shader.PropertyToID("_strength");
        shHoles = Shader.PropertyToID("_holes");
        shHitDir = Shader.PropertyToID("_HitDir");
        colider = GetComponent<Collider>();
        gameObject.layer = 17;
    }

    private void OnEnable()
    {
        deactivate = false;
        _renderer.material.SetFloat(shHoles, 0f);
        power = 1f;
        _renderer.enabled = true;
        colider.enabled = true;
    }

    private void Update()
    {
        if (deactivate)
        {
            holes += Time.deltaTime;
            // The strength factor stays 1 until holes reaches 0.7, then drops linearly to 0 at
            // 1.1. For example, holes of 0.9 gives t = 0.5.
            float t = 1f - Mathf.InverseLerp(0.7f, 1.1f, Mathf.Clamp(holes, 0.7f, 1.1f));
            _renderer.material.SetFloat(shHoles, holes);
            _renderer.material.SetFloat(shStrength, power * t);
            if (holes > 1.1f)
            {
                base.gameObject.SetActive(value: false);
            }
        }
        else if (!(power < 0f))
        {
            // Power falls by 2 per second, so a hit flash at 1 fades out in 0.5 s.
            power -= Time.deltaTime * 2f;
            if (power < 0f)
            {
                _renderer.enabled = false;
                return;
            }
            color.a = power;
            _renderer.material.SetFloat(shStrength, power);
        }
    }

    public void Deactivate()
    {
        colider.enabled = false;
        holes = 0f;
        deactivate = true;
        power = 1.5f;
        _renderer.material.SetFloat(shStrength, power);
        _renderer.enabled = true;
    }

    public void Hit(int damage, Vector3 point)
    {
        // Testing settings: with immortal on, friendly shields ignore hits; with superStrong on,
        // each hit on an enemy shield deals at least 200.
        if (generator.GetHull() != null && generator.GetHull().party == eParty.friend && TestingHelper.instance != null && TestingHelper.instance.immortal)
        {
            return;
        }
        if (generator.GetHull() != null && generator.GetHull().party == eParty.enemy && TestingHelper.instance != null && TestingHelper.instance.superStrong)
        {
            damage = Mathf.Max(damage, 200);
        }
        // Hits that land during the collapse are ignored.
        if (!deactivate)
        {
            generator.Hit(damage);
            power = 1f;
            _renderer.enabled = true;
            Vector3 vector = (point - base.transform.position).normalized;
            _renderer.material.SetVector(shHitDir, vector);
        }
    }

    public void SetGenerator(EnergyShieldGenerator g)
    {
        generator = g;
    }
}
