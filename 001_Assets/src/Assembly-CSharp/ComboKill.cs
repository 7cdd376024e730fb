/*
 * Tracks kill combos for score. Kill is static; it ignores a repeat of the last hull and awards
 * experience. When an instance is registered, which happens only in campaigns with a leaderboard,
 * Kill either starts a new combo window or extends the running one, adding score and playing a
 * sound. Update hides the combo text after one second and drains the progress bar, playing a break
 * sound when the bar runs out. Combo state is static, so it carries across scenes.
 */
using System.Collections;
using UnityEngine;

public class ComboKill : MonoBehaviour
{
	public TextMesh text;

	public Renderer progress;

	public Renderer progress2;

	public AudioSource audioSource;

	private static ComboKill instance;

	private static Hull lastHull = null;

	public AudioClip comboBreak;

	public AudioClip[] combos;

	private static float time = 0f;

	private static float timeSpan = 15f;

	private static readonly float initialTimeSpan = 12f;

	private static int combo = 2;

	private float lastComboTime;

	private void Awake()
	{
		// Kill skips the scoring until Start registers this instance.
		instance = null;
	}

	private IEnumerator Start()
	{
		// Waits two frames before hiding the UI and registering.
		yield return null;
		yield return null;
		text.gameObject.SetActive(value: false);
		progress.enabled = false;
		progress2.enabled = false;
		progress2.material = progress.material;
		if (!Campaign.HasLeaderboard())
		{
			yield break;
		}
		instance = this;
	}

	public static void Kill(Hull hull, bool doesCriticalStrike)
	{
		if (hull == null)
		{
			return;
		}
		// The hull is killed outright only when the caller allows it, the skill roll succeeds, and
		// the hull's damage is above 0.5.
		if (doesCriticalStrike && Skills.DoesCriticalStrike() && hull.GetDamage() > 0.5f)
		{
			hull.Kill();
			Debug.LogWarning("ComboKill Critical Strike!!!!");
		}
		if (!hull.IsAlive() && !(hull == lastHull))
		{
			lastHull = hull;
			Skills.AddExperience(1);
			if ((bool)instance)
			{
				// When the window has run out, this kill starts a chain: it scores 1, resets combo
				// to 2 and the window to 12 seconds. Within the window, a kill scores the current
				// combo (the second kill scores 2, the third 3), and each one shortens the window
				// by a second: 12, 11, 10...
				if (time + timeSpan < Time.time)
				{
					timeSpan = initialTimeSpan;
					time = Time.time;
					combo = 2;
					instance.progress.enabled = true;
					instance.progress2.enabled = true;
					Player.AddScore(1);
					Mission.UpdateQuestLog();
				}
				else
				{
					instance.text.text = Trl.GetFormat("tComboKillFormat", combo.ToString());
					instance.text.gameObject.SetActive(value: true);
					instance.progress.enabled = true;
					instance.progress2.enabled = true;
					Player.AddScore(combo);
					instance.PlayComboSound();
					combo++;
					time = Time.time;
					timeSpan -= 1f;
					Mission.UpdateQuestLog();
				}
			}
		}
	}

	private void PlayComboSound()
	{
		if (!(lastComboTime > Time.time))
		{
			// Uses combo before it is increased: combo 2 plays clip 0. Past 14, a random clip from
			// 10 to 14 plays, since the upper bound of Random.Range for ints is excluded, so
			// combos needs 15 clips. The 0.4 second gap stops sounds from overlapping.
			int clipIndex = combo - 2;
			if (clipIndex > 14)
			{
				clipIndex = Random.Range(10, 15);
			}
			audioSource.clip = instance.combos[clipIndex];
			audioSource.volume = MUI_data.GetFloat(eSlider.soundFX);
			audioSource.Play();
			lastComboTime = Time.time + 0.4f;
		}
	}

	private void Update()
	{
		if ((bool)instance)
		{
			if (text.gameObject.activeSelf && Time.time > time + 1f)
			{
				instance.text.gameObject.SetActive(value: false);
			}
			if (progress.enabled)
			{
				// For example, a 10 second window with 5 seconds gone since the last kill gives
				// 0.5.
				float progressLeft = 1f - (Time.time - time) / timeSpan;
				progress.material.SetFloat("_progress", progressLeft);
				if (progressLeft < 0f)
				{
					instance.audioSource.volume = MUI_data.GetFloat(eSlider.RADIO);
					instance.audioSource.clip = comboBreak;
					instance.audioSource.Play();
					progress.enabled = false;
				}
			}
		}
	}
}
