/*
 * Shows one fleet as a map icon. SetFleet picks a material by fleet type, tints it by the fleet's
 * relation to the player, places it through Show, and starts a blink for selected or
 * quest-objective fleets. Show registers moving fleets with FleetsPaths, whose Update later calls
 * UpdatePath to redraw the projected route for a new fly time. Click opens the fleet window unless
 * the logic editor is active.
 */
using System.Collections;
using UnityEngine;

public class FleetIcon : MonoBehaviour
{
	public GameObject fleetWindow;
	public GameObject loadButton;
	public GameObject path;
	public Material[] mat;
	public Color enemyColor;
	public Color friendColor;
	public Color objectiveColor;
	public Color playerColor;
	public Fleet fleet;

	private Renderer _renderer;

	private bool blinkFlag;

	public int pointDistance = 20;

	public void SetFleet(Fleet f)
	{
		fleet = f;
		Show();
		int fleetType = (int)fleet.GetFleetType();
		// Fleet types past the end of the material array fall back to material 0 and log an error.
		if (fleetType >= this.mat.Length)
		{
			fleetType = 0;
			Debug.LogError("Wrong fleet type: " + fleet.GetFleetType());
		}
		Material mat = this.mat[fleetType];
		_renderer = gameObject.GetComponent<Renderer>();
		_renderer.material = mat;
		Color color = GetColor();
		// Pings only outside the logic editor, and only for fleets in the map selection or shown
		// in the objective colour.
		if (!LogicEditorManager.IsValid() && (FleetMapSelection.Exist(f.GetID()) || color == objectiveColor))
		{
			Ping(color);
		}
		_renderer.material.SetColor("_Color", color);
	}

	public void Ping()
	{
		Ping(GetColor());
	}

	private void Ping(Color c)
	{
		StartCoroutine(Blink(c, Color.white));
	}

	public Color GetColor()
	{
		if (Quest.IsQuestActive() && Quest.GetCurrentQuest().IsFleetObjective(fleet))
		{
			return objectiveColor;
		}
		if (fleet.IsEnemy())
		{
			return enemyColor;
		}
		if (fleet.GetNation() == eNation.player)
		{
			return playerColor;
		}
		return friendColor;
	}

	public void Show()
	{
		path.SetActive(false);
		transform.localPosition = SpaceMap.Space2Map(fleet.GetPosition());
		if (fleet.IsMoving() && fleet.GetTimeToDestignation() >= 1)
		{
			FleetsPaths.AddIcon(this);
			UpdatePath(1);
		}
	}

	private IEnumerator Blink(Color c1, Color c2)
	{
		// A second Ping on an icon that is already blinking does nothing, so coroutines don't
		// stack.
		if (blinkFlag)
		{
			yield break;
		}
		blinkFlag = true;
		float dt = 0f;
		while (true)
		{
			dt = 0f;
			// Unscaled time keeps the blink running regardless of timeScale; each cycle holds c1
			// for 0.6 s, then c2 at double scale for 0.15 s.
			while (dt < 0.6f)
			{
				dt += Time.unscaledDeltaTime;
				yield return null;
			}
			_renderer.material.SetColor("_Color", c2);
			transform.localScale *= 2f;
			dt = 0f;
			while (dt < 0.15f)
			{
				dt += Time.unscaledDeltaTime;
				yield return null;
			}
			_renderer.material.SetColor("_Color", c1);
			transform.localScale /= 2f;
		}
	}

	public void UpdatePath(int flyTime)
	{
		path.SetActive(false);
		flyTime = Mathf.Min(flyTime, fleet.GetTimeToDestignation());
		if (flyTime >= 2)
		{
			path.SetActive(true);
			// Segments follow the fly time but are capped at 31; e.g. flyTime 10 samples times
			// 0..10 in steps of 1, while flyTime 62 samples every 2.
			int pointCount = Mathf.Clamp(flyTime, 2, 31);
			Vector3[] points = new Vector3[pointCount + 1];
			for (int i = 0; i <= pointCount; i++)
			{
				points[i] = SpaceMap.Space2Map(fleet.GetPositionInTime(i * flyTime / (float)pointCount, 0));
			}
			path.transform.parent = transform.parent;
			path.transform.localScale = new Vector3(1f, 1f, 1f);
			path.transform.localPosition = Vector3.zero;
			path.transform.rotation = Quaternion.identity;
			path.GetComponent<MapPath>().BuildPath(points);
		}
	}

	public void Click()
	{
		if (!LogicEditorManager.IsValid())
		{
			fleetWindow.SetActive(value: true);
			fleetWindow.SendMessage("Setup", fleet);
		}
	}
}
