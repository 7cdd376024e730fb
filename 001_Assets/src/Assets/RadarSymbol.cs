/*
 * Draws a billboard icon for a hull on a shared quad mesh. Radar.Add creates the icon and
 * configures it through SetColor and SetType. On each LateUpdate it decides visibility and scales
 * with distance and field of view. It switches between near and far texture rows, offers
 * off-centre enemies to RadarArrows, and refreshes its HP and shield bars every third frame. It
 * destroys itself when it loses its parent or its hull dies.
 */
using UnityEngine;

public class RadarSymbol : MonoBehaviour
{
	public static Mesh mesh;

	/// <summary>
	/// The icon is drawn only between 50 and 5000 units from the camera.
	/// </summary>
	private Vector2 limit = new Vector2(50f, 5000f);

	private int close;

	private float iconScale = 0.13f;

	private Hull hull;

	private EnergyShieldGenerator esg;

	private int type;

	private bool far;

	private Vector3[] vertices = new Vector3[4]
	{
		new Vector3(-0.5f, -0.5f, 0f),
		new Vector3(-0.5f, 0.5f, 0f),
		new Vector3(0.5f, 0.5f, 0f),
		new Vector3(0.5f, -0.5f, 0f)
	};

	private Vector2[] uv = new Vector2[4]
	{
		new Vector2(0f, 0f),
		new Vector2(0f, 1f),
		new Vector2(1f, 1f),
		new Vector2(1f, 0f)
	};

	private int[] triangles = new int[6] { 0, 1, 2, 0, 2, 3 };

	private Renderer r;

	public void SetColor(Color c)
	{
		r.material.SetColor("_Color", c);
	}

	public void SetType(eRadarType typei)
	{
		// The texture atlas has 4 columns, each 0.25 wide; row y 0.5 is the near icon and row 0
		// the far icon. For example, eRadarType value 2 gives type 1 and offset (0.25, 0.5).
		type = Mathf.Min(3, (int)(typei - 1));
		r.material.mainTextureOffset = new Vector2(0.25f * type, 0.5f);
		hull = Hull.Get(base.transform);
		if ((bool)hull)
		{
			// Raises the icon by half of the hull's centerUpOffset.
			base.transform.position += hull.transform.up * hull.centerUpOffset * 0.5f;
		}
		if ((bool)hull)
		{
			esg = hull.GetComponent<EnergyShieldGenerator>();
		}
		if (esg == null)
		{
			// Without a shield generator the shield bar is zeroed once and never updated.
			r.material.SetFloat("_SH", 0f);
		}
		if (type + 1 == 5)
		{
			r.material.mainTextureOffset = new Vector2(0.25f, 0f);
		}
	}

	public void Awake()
	{
		r = GetComponent<Renderer>();
	}

	public void Start()
	{
		if (base.transform.parent == null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		// The static mesh is created by the first symbol and shared by all of them.
		if (mesh == null)
		{
			CreateMesh();
		}
		UpdateMesh();
	}

	public void LateUpdate()
	{
		if (base.transform.parent == null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		if (PlaneCamera.t == null)
		{
			return;
		}
		if ((bool)TestingHelper.instance && TestingHelper.instance.AreObjectsIconsHidden())
		{
			r.enabled = false;
		}
		else if (hull.party == eParty.friend && !MUI_data.Get(eCheck.relativeIcons))
		{
			r.enabled = false;
		}
		else if (hull == PlayerSquadron.GetPlaneBody())
		{
			r.enabled = false;
		}
		else if (AimComputer.GetAimTarget() != null)
		{
			r.enabled = false;
		}
		else
		{
			r.enabled = true;
			Vector3 fromCamera = base.transform.position - PlaneCamera.t.position;
			// System ships are hidden when the icon is above the camera along the hull's up axis.
			if (hull.type == eHull.ship_system && Vector3.Dot(fromCamera, hull.transform.up) > 0f)
			{
				r.enabled = false;
			}
			else if (Vector3.Dot(PlaneCamera.t.forward, fromCamera) < 0f)
			{
				if (hull.party != eParty.friend)
				{
					RadarArrows.AddNearest(base.transform);
				}
				close = 2;
			}
			else
			{
				base.transform.rotation = PlaneCamera.t.rotation;
				float magnitude = fromCamera.magnitude;
				if (hull.type == eHull.ship_system && magnitude > 800f)
				{
					r.enabled = false;
				}
				else if (type + 1 == 5 && magnitude < 1100f)
				{
					r.enabled = false;
				}
				else
				{
					// An enemy more than about 31.8° off the view axis (acos 0.85) is offered to
					// the arrow; an enemy inside that cone hides the arrow for this frame.
					if (hull.party != eParty.friend && Vector3.Dot(PlaneCamera.t.forward, fromCamera / magnitude) < 0.85)
					{
						RadarArrows.AddNearest(base.transform);
					}
					else if (hull.party != eParty.friend)
					{
						RadarArrows.Hide();
					}
					if (limit.x > magnitude || magnitude > limit.y)
					{
						r.enabled = false;
					}
					else
					{
						if (!r.enabled)
						{
							r.enabled = true;
						}
						if (magnitude > 650f)
						{
							// Scaling by distance × FOV/60 keeps the on-screen size constant, and
							// dividing by the parent's x scale cancels the hull's scale. At 1000
							// units, FOV 60 and parent scale 1, the size is 0.5 × 0.13 × 1000 = 65
							// before MUI_data.scale.
							base.transform.localScale = 0.5f * iconScale * (new Vector3(1f, 1f, 1f) * magnitude * PlaneCamera.currentFOV / 60f) / base.transform.parent.localScale.x;
							if (!far)
							{
								r.material.mainTextureOffset = new Vector2(0.25f * type, 0f);
							}
							far = AimComputer.GetAimTarget() != hull;
						}
						else
						{
							base.transform.localScale = iconScale * (new Vector3(1f, 1f, 1f) * magnitude * PlaneCamera.currentFOV / 60f) / base.transform.parent.localScale.x;
							if (far)
							{
								r.material.mainTextureOffset = new Vector2(0.25f * type, 0.5f);
							}
							far = false;
						}
						base.transform.localScale *= MUI_data.scale;
						// close counts frames down: after a refresh it is 3, so the bars update on
						// every third frame within 650 units, and beyond 650 it is reset so the
						// first near frame refreshes straight away.
						if (close > 0)
						{
							close--;
						}
						if (close > 0 && magnitude > 650f)
						{
							close = 0;
						}
						else if (close < 1 && magnitude < 650f)
						{
							if (AimComputer.GetAimTarget() == hull)
							{
								r.material.SetFloat("_HP", 0f);
								if (esg != null)
								{
									r.material.SetFloat("_SH", 0f);
								}
							}
							else
							{
								float hPForRadar = hull.GetHPForRadar();
								r.material.SetFloat("_HP", hPForRadar);
								if (esg != null)
								{
									float shieldForRadar = esg.GetShieldForRadar();
									r.material.SetFloat("_SH", shieldForRadar);
								}
							}
							close = 3;
						}
						// The icon is destroyed as soon as its hull is no longer alive.
						if (!hull.IsAlive())
						{
							UnityEngine.Object.Destroy(base.gameObject);
						}
					}
				}
			}
		}
	}

	public void CreateMesh()
	{
		mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}

	public void UpdateMesh()
	{
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null)
		{
			Debug.LogError("MeshFilter not found!");
		}
		else
		{
			meshFilter.mesh = mesh;
		}
	}
}
