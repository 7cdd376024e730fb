using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// Procedural generation: stations, capital ships, terrain, town, forest, asteroid fields, names.
	public class GenerationTests
	{
		// a quad mesh, the plainest real model part
		static Mesh Quad(float size)
		{
			Mesh m = new Mesh();
			m.vertices = new[] { new Vector3(-size, 0, -size), new Vector3(size, 0, -size), new Vector3(-size, 0, size), new Vector3(size, 0, size) };
			m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
			m.triangles = new[] { 0, 2, 1, 1, 2, 3 };
			m.RecalculateNormals();
			m.RecalculateBounds();
			return m;
		}

		static GameObject Model(string name, Transform parent = null)
		{
			GameObject g = new GameObject(name);
			g.AddComponent<MeshFilter>().sharedMesh = Quad(5);
			g.AddComponent<MeshRenderer>();
			if (parent != null) g.transform.parent = parent;
			return g;
		}

		static void PlayerFleet(string id)
		{
			MapWorld.Build();
			MapWorld.Fleet(id, "P3_o", eNation.union, eShip.station_A_capital);
			Player.AddShip(eShip.P_transporter_A);
			Player.DockToFleetID(id);
		}

		// sectors of a ring station call StationBuilder_A.AddSector from Start; the builder comes from the ship list,
		// lays the sectors out on a disk between separators, adds modules on its slots and merges the meshes.
		[Fact]
		public void RingStationLaysSectorsOnADiskAndMergesThem()
		{
			TestWorld.Fresh();
			GameObject[] sectors = Enumerable.Range(0, 3).Select(i => { GameObject g = Model("sector" + i); g.AddComponent<StationSector>(); return g; }).ToArray();
			EngineHost.RunFrames(2);

			Transform builder = sectors[0].transform.parent;
			Assert.NotNull(builder.GetComponent<StationBuilder_A>());
			Assert.Equal(new[] { 135f, 180f, 225f }, sectors.Select(s => Mathf.Round(s.transform.localEulerAngles.y)).ToArray());
			Assert.Equal(4, builder.Cast<Transform>().Count(t => t.name.StartsWith("separator")));
			StationSlot[] modules = builder.GetComponentsInChildren<StationSlot>();
			Assert.Equal(2, modules.Count(s => s.name.StartsWith("tank_")));   // modules on the two inner separators' slots
			Assert.Equal(modules.Count(s => s.name.StartsWith("tank_A")), modules.Count(s => s.name.StartsWith("antena_A"))); // and on tank A's own slot
			Assert.False(builder.GetComponent<StationBuilder_A>().toHide.activeSelf);
			Assert.Equal(12, builder.GetComponent<MeshFilter>().sharedMesh.vertexCount); // the three sectors' quads in one mesh
			Assert.False(sectors[1].GetComponent<MeshRenderer>().enabled);
		}

		// a slot station starts from a start section; each sector takes the next free "_Slot" and adds its own; free slots get ends.
		[Fact]
		public void SlotStationChainsSectorsAndClosesFreeSlots()
		{
			TestWorld.Fresh();
			GameObject[] sectors = Enumerable.Range(0, 2).Select(i => { GameObject g = Model("bsector" + i); Slot("_Slot", g.transform, 40); g.AddComponent<Station_B_Sector>(); return g; }).ToArray();
			EngineHost.RunFrames(2);

			Transform builder = sectors[0].transform.parent;
			Assert.NotNull(builder.GetComponent<StationBuilder_B>());
			Assert.Equal(2, builder.Cast<Transform>().Count(t => t.name.StartsWith("end")));
			Assert.Equal(new[] { 60f, -60f }, sectors.Select(s => Mathf.Round(builder.InverseTransformPoint(s.transform.position).z)).ToArray());
			Assert.Equal(2, builder.GetComponentsInChildren<StationSlot>().Count(s => s.name.StartsWith("antena_A"))); // one module on each end
		}

		// a ground station puts one hub up to 6 sectors, two up to 9, three beyond; a station docking sector comes first;
		// with no terrain it stands on the asteroid base. Seeded by the player fleet's id: the same fleet gives the same station.
		[Fact]
		public void GroundStationHubsFollowSectorCountAndFleetSeed()
		{
			string Layout(int count)
			{
				TestWorld.Fresh();
				PlayerFleet("GS1");
				for (int i = 0; i < count; i++) Model("gsector" + i).AddComponent<Station_G_Sector>();
				EngineHost.RunFrames(2);
				StationBuilder_G b = Object.FindObjectOfType<StationBuilder_G>();
				Assert.NotNull(StationBuilder_G.asteroid);
				return string.Join(",", b.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name != "Roll")
					.Select(t => t.name.Replace("(Clone)", "") + (t.GetComponentsInChildren<StationSlot>().Length > 0 ? "+" : "")));
			}
			string one = Layout(3), two = Layout(8), three = Layout(11);
			Assert.StartsWith("hub_single", one);
			Assert.Equal(new[] { "hub_first", "hub_last" }, two.Split(',').Where(n => n.StartsWith("hub")).Select(n => n.TrimEnd('+')).ToArray());
			Assert.Equal(new[] { "hub_first", "hub_mid", "hub_last" }, three.Split(',').Where(n => n.StartsWith("hub")).Select(n => n.TrimEnd('+')).ToArray());
			Assert.Equal(8, two.Split(',').Count(n => n.StartsWith("gsector")));
			Assert.Equal(11, three.Split(',').Count(n => n.StartsWith("gsector")));
			Assert.Equal(two, Layout(8));
		}

		static Transform Slot(string name, Transform parent, float z, float x = 0)
		{
			Transform t = new GameObject(name).transform;
			t.parent = parent;
			t.localPosition = new Vector3(x, 0, z);
			return t;
		}

		// a capital ship's CreateBigShip.Awake builds its hull from the builder's sections, seeded by the ship model:
		// back, mid sections joined slot to slot, front, side add-ons mirrored, the hull centred on the ship.
		[Fact]
		public void CapitalShipHullJoinsSectionsSlotToSlot()
		{
			TestWorld.Fresh();
			GameObject creator = new GameObject("BigShipBuilder");
			creator.AddComponent<BigShipBuilder>();
			Transform back = Model("back", new GameObject("_Back").transform).transform, mid = Model("mid", new GameObject("_Mid").transform).transform;
			Transform front = Model("front", new GameObject("_Front").transform).transform, side = Model("gun", new GameObject("_Side_A").transform).transform;
			foreach (Transform t in new[] { back.parent, mid.parent, front.parent, side.parent }) t.parent = creator.transform;
			Slot("_Slot_Front", back, 20);
			Slot("_Slot_Back", mid, -10);
			Slot("_Slot_Front", mid, 10);
			Slot("_Slot_Side_A", mid, 0, 6);
			Slot("_Slot_Back", front, -5);

			GameObject ship = new GameObject("Carrier");
			ship.SetActive(false);
			ship.transform.position = new Vector3(100, 0, 0);
			CreateBigShip c = ship.AddComponent<CreateBigShip>();
			c.creator = creator;
			c.lengthMax = 2;
			ship.SetActive(true);

			Transform hull = ship.transform.Find("_ShipHull");
			Assert.Equal(new[] { "back", "mid", "mid", "front" }, hull.Cast<Transform>().Select(t => t.name.Replace("(Clone)", "")).ToArray());
			Assert.Equal(new[] { -30f, 0f, 20f, 35f }, hull.Cast<Transform>().Select(t => Mathf.Round(t.localPosition.z)).ToArray());
			Transform[] guns = hull.GetChild(1).Cast<Transform>().Where(t => t.name.StartsWith("gun")).ToArray();
			Assert.Equal(new[] { 6f, -6f }, guns.Select(g => Mathf.Round(g.localPosition.x)).ToArray());
			Assert.Equal(-1f, guns[1].localScale.x);
			Assert.Null(creator.GetComponent<BigShipBuilder>().body);
		}

		// a heightmap: sea on the west, a hill in the east
		static Texture2D HeightMap()
		{
			Texture2D t = new Texture2D(16, 16);
			for (int x = 0; x < 16; x++)
				for (int y = 0; y < 16; y++)
					t.SetPixel(x, y, new Color(x < 5 ? 0f : 0.2f + 0.05f * Mathf.Min(x - 5, 6), 0, y > 8 ? 0.6f : 0f, 1));
			return t;
		}

		// TerrainGen4.Start builds an adaptive mesh from a heightmap: land, shore and water sub-meshes, vertex colours,
		// tangents (Tangent through "CreateTangent"), the collider's mesh and, with no forest, a clear "_Shadows" map.
		[Fact]
		public void TerrainMeshSplitsLandShoreAndWater()
		{
			TestWorld.Fresh();
			GameObject g = new GameObject("Terrain");
			g.AddComponent<MeshFilter>();
			g.AddComponent<MeshRenderer>();
			MeshCollider mc = g.AddComponent<MeshCollider>();
			g.AddComponent<Tangent>();
			TerrainGen4 tg = g.AddComponent<TerrainGen4>();
			tg.hmaps = new Texture2D[0];
			tg.hmap = HeightMap();
			tg.scale = new Vector3(500, 0, 0);
			EngineHost.RunFrames(3);

			Mesh m = tg.mesh;
			Assert.Same(m, mc.sharedMesh);
			Assert.Equal(3, m.subMeshCount);
			Assert.All(new[] { 0, 1, 2 }, i => Assert.NotEmpty(m.GetTriangles(i)));
			Assert.True(m.vertexCount > 100 && tg.trianglesCount > 2 * 81, m.vertexCount + " vertices");
			Vector3[] v = m.vertices;
			Assert.All(m.GetTriangles(2), i => Assert.Equal(0f, v[i].y));
			Assert.True(m.GetTriangles(0).Max(i => v[i].y) > 150);
			Assert.True(TerrainGen4.maxH > 100);
			Assert.Equal(m.vertexCount, m.tangents.Length);
			Assert.Equal(m.vertexCount, m.colors.Length);
			Assert.Equal(Color.white, ((Texture2D)Shader.GetGlobalTexture("_Shadows")).GetPixel(512, 512));
		}

		// TownGenerator.Start lays out a grid of blocks: sides facing out, inner blocks, no corners; turned after two frames, then merged.
		[Fact]
		public void TownLaysOutBlocksOnAGrid()
		{
			TestWorld.Fresh();
			GameObject side = Model("side"), lo = Model("lo"), hi = Model("hi");
			foreach (GameObject p in new[] { side, lo, hi }) p.SetActive(false);
			GameObject town = new GameObject("Town");
			town.transform.position = new Vector3(1000, 20, 0);
			TownGenerator tg = town.AddComponent<TownGenerator>();
			town.AddComponent<MergeMesh>().mergeOnStart = false;
			tg.prefabSide = new[] { side };
			tg.prefabLo = new[] { lo };
			tg.prefabHi = new[] { hi };
			tg.size = new Vector2(3, 3);
			tg.generateOnStart = true;
			EngineHost.RunFrames(9);

			string Block(Transform t) => t.name.Replace("(Clone)", "") + "@" + Mathf.Round(t.position.x) + "," + Mathf.Round(t.position.z) + "/" + Mathf.Round(t.eulerAngles.y);
			Assert.Equal(new[] { "side@700,0/180", "side@1000,-300/90", "lo@1000,0/" + Mathf.Round(town.transform.GetChild(2).eulerAngles.y), "side@1000,300/270", "side@1300,0/0" },
				town.transform.Cast<Transform>().Select(Block).ToArray());
			Assert.Equal(0, Mathf.Round(town.transform.GetChild(2).eulerAngles.y) % 90);
			Assert.Equal(20, town.GetComponent<MeshFilter>().sharedMesh.vertexCount);
			Assert.True(TownGenerator.InsideTown(new Vector3(50, 0, 0)));
			Assert.Equal(33f, TownGenerator.GetH(new Vector3(500, 0, 0), 33f));
		}

		// a house gets a random size and wall/roof textures and builds its mesh along its points, then drops its shadow.
		[Fact]
		public void HouseBuildsItsMeshAndShadow()
		{
			TestWorld.Fresh();
			GameObject g = new GameObject("House");
			g.AddComponent<MeshFilter>();
			g.AddComponent<MeshRenderer>();
			HouseGen h = g.AddComponent<HouseGen>();
			h.points = new[] { Slot("p0", g.transform, 0), Slot("p1", g.transform, 40), Slot("p2", g.transform, 40, 30) };
			EngineHost.RunFrames(6);

			Assert.InRange(h.H, 8, 17);
			Assert.Equal(3, h.wallTex.Length);
			Mesh m = g.GetComponent<MeshFilter>().sharedMesh;
			Assert.True(m.vertexCount > 0 && m.triangles.Length > 0);
			Assert.Equal(m.vertexCount, m.colors.Length);
			Assert.NotEqual(Color.white, Lightmap.rt.GetPixel((int)(3000 * 1024 / 6000f), (int)(3020 * 1024 / 6000f)));
		}

		// trees added on a line go to forest chunks; at the end of the frame each chunk drops them on the ground and builds
		// its billboard meshes, one per viewing quarter (sorted back to front); TreeCollision answers hits near a tree.
		[Fact]
		public void ForestPlantsBillboardTreesOnTheGround()
		{
			TestWorld.Fresh();
			new GameObject("Masks").AddComponent<Masks>();
			GameObject ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("Ground") };
			BoxCollider box = ground.AddComponent<BoxCollider>();
			box.size = new Vector3(6000, 10, 6000);
			box.center = new Vector3(0, 15, 0);
			GameObject chunk = Model("chunk");
			chunk.AddComponent<ForestChunk>();
			ForestGenerator fg = new GameObject("Forest").AddComponent<ForestGenerator>();
			fg.chunkPrefab = chunk.GetComponent<ForestChunk>();

			ForestGenerator.AddTreesOnLine(new Vector3(100, 0, 100), new Vector3(100, 0, 300));
			ForestGenerator.AddTreeTown(new Vector3(-1500, 0, -1500));
			EngineHost.RunFrames(1);

			ForestChunk[] chunks = fg.GetComponentsInChildren<ForestChunk>();
			Assert.Equal(2, chunks.Length);
			ForestChunk line = chunks.First(c => c.treesCount > 1);
			Assert.Equal(11, line.treesCount); // every 20 m along the 200 m line
			Assert.Equal(4, line.meshes.Length);
			Assert.All(line.meshes, m => Assert.Equal(line.treesCount * 4, m.vertexCount));
			Assert.Equal(line.palmPos.Max(p => p.z), line.meshes[0].vertices[0].z);
			Assert.Equal(line.palmPos.Min(p => p.z), line.meshes[2].vertices[0].z);
			Assert.True(TreeCollision.Check(new Vector3(100, 25, 200)));	// on the ground at 20 m
			Assert.False(TreeCollision.Check(new Vector3(130, 25, 200)));
			Assert.False(TreeCollision.Check(new Vector3(100, 50, 200)));
		}

		// an asteroid field rings its location with big rotating and small static asteroids; the far field merges 3000 into
		// one mesh, kept for the next field of the same size; the micro field shares one mesh over its chunks.
		[Fact]
		public void AsteroidFieldsRingTheLocationAndShareMeshes()
		{
			TestWorld.Fresh();
			GameObject rock = Model("rock");
			AsteroidField af = new GameObject("Field").AddComponent<AsteroidField>();
			af.prefabBig = af.prefabSmall = new[] { rock };
			EngineHost.RunFrames(1);
			Assert.Equal(220, af.transform.childCount);
			Assert.Equal(20, af.GetComponentsInChildren<AsteroidRotator>().Length);
			Assert.All(af.transform.Cast<Transform>(), t => Assert.InRange(t.localPosition.magnitude, 650, 3100));

			Mesh Far()
			{
				GameObject g = new GameObject("Far");
				g.SetActive(false);
				AsteroidFieldFar f = g.AddComponent<AsteroidFieldFar>();
				f.prefabBig = new GameObject[16];
				f.prefabBig[0] = Model("farRock");
				g.SetActive(true);
				return g.GetComponent<MeshFilter>().sharedMesh;
			}
			Mesh far = Far();
			EngineHost.RunFrames(1);
			Assert.Equal(3016 * 4, far.vertexCount);
			Assert.Equal(far.vertexCount, far.tangents.Length);
			Assert.Same(far, Far());

			GameObject micro = new GameObject("Micro");
			micro.SetActive(false);
			AsteroidFieldMicro am = micro.AddComponent<AsteroidFieldMicro>();
			am.prefabBig = new GameObject[16];
			am.prefabBig[0] = Model("microRock");
			micro.SetActive(true);
			Assert.Equal(4, am.chunk.Length);
			Assert.All(am.chunk, c => Assert.Same(am.chunk[0].GetComponent<MeshFilter>().sharedMesh, c.GetComponent<MeshFilter>().sharedMesh));
			Assert.Equal(35 * 4, am.chunk[0].GetComponent<MeshFilter>().sharedMesh.vertexCount);
		}

		// ship names from the shipped name lists (sections joined by the structures of the headers); fixed lists by index.
		[Fact]
		public void NamesComeFromTheShippedListsAndFixedLists()
		{
			TestWorld.Fresh();
			string[] adjectives = { "Silent", "Crimson", "Iron", "Distant" }, nouns = { "Falcon", "Comet", "Dawn", "Voyager" }, numbers = { "Prime", "Seven", "Zero" };
			for (int i = 0; i < 20; i++)
			{
				string[] w = NameGenerator.Get().Split(' ');
				Assert.Equal(2, w.Length);
				Assert.True(adjectives.Contains(w[0]) && (nouns.Contains(w[1]) || numbers.Contains(w[1])) || nouns.Contains(w[0]) && numbers.Contains(w[1]), string.Join(" ", w));
			}
			Assert.Equal("Stella Prime", RandomNames.GetShipName(0));
			Assert.Equal("Anubis IV", RandomNames.GetShipName(10 * 61 + 1));
			Assert.Equal("Beta IX", RandomNames.GetStationName(7 * 78 + 1));
			Assert.Equal("Alfa colony", RandomNames.GetOutpostName(13 * 78));
			Assert.Equal("Gamma base", RandomNames.GetDepotName(15 * 78 + 2));
			Assert.Equal("Alfa Q", RandomNames.GetStationName(16 * 78)); // the index wraps round the lists
			Random.InitState(5);
			string random = RandomNames.GetShipName();
			Random.InitState(5);
			Assert.Equal(random, RandomNames.GetShipName(RandomNames.GetRandomShipIndex()));
		}
	}
}
