/*
 * Drives a bar drawn by its renderer's material through two shader floats, _Progress and
 * _Progress2, which are either set at once or animated toward a new value. SetValue with animate
 * true records the target and the distance to cover. Update then eases leftProgress from 0 toward
 * 1 each frame, running two phases whose order depends on direction. PositiveUpdate and
 * NegativeUpdate turn leftProgress into the two floats and finish by storing the target in
 * progress.
 */
using UnityEngine;

public class Progressbar : MonoBehaviour
{
    private void Awake()
    {
        // Other code may already have called Init before Awake, so it is not repeated.
        if (this.mat == null)
        {
            this.Init();
        }
    }

    private void Update()
    {
        if (!this.animate)
        {
            return;
        }
        // Each frame closes a fraction deltaTime*7 of the remaining gap, so a phase ends once
        // leftProgress passes 0.995 rather than reaching 1.
        this.leftProgress = Mathf.Lerp(this.leftProgress, 1f, Time.deltaTime * 7f);
        if (this.animPositive)
        {
            this.PositiveUpdate();
            return;
        }
        this.NegativeUpdate();
    }

    private void PositiveUpdate()
    {
        // An increase first grows _Progress2 from 0 to animDist while _Progress holds. It then
        // moves _Progress up by animDist as _Progress2 shrinks back to 0, so going from 0.2 to 0.5
        // ends with _Progress at 0.5.
        if (this.leftProgress > 0.995f)
        {
            if (this.animSecondary)
            {
                this.leftProgress = 0f;
                this.animSecondary = false;
            }
            else
            {
                this.leftProgress = 0f;
                this.animDist = 0f;
                this.progress = this.animProgressTotal;
                this.animate = false;
            }
        }
        if (this.animSecondary)
        {
            this.mat.SetFloat("_Progress2", this.leftProgress * this.animDist);
            return;
        }
        this.mat.SetFloat("_Progress", this.progress + this.leftProgress * this.animDist);
        this.mat.SetFloat("_Progress2", this.animDist * (1f - this.leftProgress));
    }

    private void NegativeUpdate()
    {
        // A decrease runs the phases the other way round: _Progress drops by animDist while
        // _Progress2 grows, then _Progress2 shrinks to 0 before the animation stops.
        if (this.leftProgress > 0.995f)
        {
            if (this.animSecondary)
            {
                this.leftProgress = 0f;
                this.animDist = 0f;
                this.progress = this.animProgressTotal;
                this.animate = false;
            }
            else
            {
                this.leftProgress = 0f;
                this.animSecondary = true;
            }
        }
        if (this.animSecondary)
        {
            this.mat.SetFloat("_Progress2", (1f - this.leftProgress) * this.animDist);
            return;
        }
        this.mat.SetFloat("_Progress", this.progress - this.leftProgress * this.animDist);
        this.mat.SetFloat("_Progress2", this.animDist * this.leftProgress);
    }

    public void Init()
    {
        // Reading Renderer.material gives this renderer its own material instance, so later
        // changes don't touch other renderers sharing the asset.
        mat = GetComponent<Renderer>().material;
        SetValue(0f);
    }

    public void SetValue(float val)
    {
        this.progress = val;
        this.mat.SetFloat("_Progress", val);
        this.mat.SetFloat("_Progress2", 0f);
        this.animate = false;
    }

    public void SetValue(float val, float val2)
    {
        // A negative second value is shown as a loss below the reduced value. For example, (0.5,
        // -0.2) sets _Progress to 0.3 and _Progress2 to 0.2, and the lower value is floored at 0.
        if ((double) val2 < 0.0)
        {
            val2 *= -1f;
            val -= val2;
            val = Mathf.Max(val, 0f);
        }
        this.progress = val;
        this.mat.SetFloat("_Progress", val);
        this.mat.SetFloat("_Progress2", val2);
        this.animate = false;
    }

    public void SetValue(float val, bool animate)
    {
        if (!animate)
        {
            SetValue(val);
            return;
        }
        // A new target during a running animation starts from the old target, not from where the
        // bar is currently drawn.
        if (this.animate)
	{
            this.progress = this.animProgressTotal;
	}
        this.animProgressTotal = val;
        this.animDist = val - this.progress;
        // animDist is kept positive while the direction lives in animPositive; animSecondary picks
        // which phase runs first.
        if (animDist < 0.0)
        {
            this.animPositive = false;
            this.animSecondary = false;
            this.animDist *= -1f;
        }
        else
        {
            this.animPositive = true;
            this.animSecondary = true;
        }
        this.mat.SetFloat("_Progress", this.progress);
        this.mat.SetFloat("_Progress2", 0f);
        this.animate = true;
        this.leftProgress = 0f;
    }

    public void SetPrimaryColor(Color color)
    {
        this.mat.SetColor("_Color", color);
        // The background is the same color with every channel, alpha included, divided by four.
        this.mat.SetColor("_ColorBkg", color / 4f);
    }

    public void SetSecondaryColor(Color color)
    {
        // Pure black, whatever its alpha, leaves the current secondary color unchanged.
        if (color.r == 0f && color.g == 0f && color.b == 0f)
	{
            return;
	}
        this.mat.SetColor("_Color2", color);
    }

    private Material mat;

    private bool animate;

    private const float animSpeed = 7f;

    private float progress;

    private float leftProgress;

    private float animDist;

    private float animProgressTotal;

    private bool animSecondary;

    private bool animPositive;
}
