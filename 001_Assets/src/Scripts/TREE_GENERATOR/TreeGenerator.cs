/*
 * Builds a leaf-cloud mesh for a tree. Init fills a fixed array with randomly placed leaves and
 * must run first, because Sort and GenerateMesh read leaves and leavesCount. Sort orders the
 * leaves by distance from a fixed camera point, and GenerateMesh writes four identical vertices
 * per leaf. The leaf data for the shader goes into UVs (sprite column) and vertex colors
 * (per-corner values, scale and shade), so a shader has to spread each quad out. The shape curve
 * limits how wide the tree is at each height, and the fullLight and fullShadow curves set the
 * shading.
 */
using UnityEngine;

/// <summary>
/// pos is the leaf position in tree space. ISL packs the sprite index (x), the scale (y) and the
/// shade (z) that GenerateMesh reads. Sort fills dist.
/// </summary>
[System.Serializable]
public class TreeLeaf {
	public Vector3 pos;
	public Vector3 ISL;
	public float dist;
}

public class TreeGenerator : MonoBehaviour {

	public Vector3 cameraPosRelatedToTree = new Vector3(100,100,100);

	public int height = 15;
	public int radius = 6;
	public int maxLeaves = 300;
	public int sprites = 3;
	public float spriteAspectRatio = 2f;
	public float minLeavesDistance = 1f;
	public Vector2 leafScale = new Vector2(2f,3f);
	public float shadowValue = 0.5f;
	public AnimationCurve shape;
	public AnimationCurve fullLight;
	public AnimationCurve fullShadow;

	public string saveName = "TREE_GENERATOR/Tree_1";

	//TREE DATA

	TreeLeaf[] leaves;

	int leavesCount;
	Mesh mesh;

	//BUILD TREE
	public void Init () {

		leaves = new TreeLeaf[maxLeaves];
		leavesCount = 0;
		// CreateLeaf rejects some candidates, so Init makes up to maxLeaves*5 attempts. With
		// maxLeaves 300 that is at most 1500 tries, and fewer than 300 leaves can result.
		for(int i=0;i<maxLeaves*5;i++) {
			if(leavesCount>=maxLeaves) break;
			CreateLeaf();
		}

		Debug.Log("Leaves generated: "+leavesCount);

		Sort();
		GenerateMesh();
	}
	void CreateLeaf () {
	
		Vector3 pos = Random.insideUnitSphere;

		//CHECK SHAPE
		pos.y = 0;
		// m is the distance from the vertical axis in unit-sphere terms (0..1). It is taken before
		// y is replaced by a random height fraction.
		float m = pos.magnitude;
		pos.y = Random.Range(0f,1f);
		// Shape test: a candidate at height 0.5 with m 0.6 is kept only if shape.Evaluate(0.5) is
		// at least 0.6.
		if(shape.Evaluate(pos.y)<m) return;
		float perc = pos.y;

		//APPLY DISTRIBUTION
		pos.x *= radius;
		pos.y *= height;
		pos.z *= radius;

		//CHECK LIGHTING
		float fL = fullLight.Evaluate(perc);
		float fS = fullShadow.Evaluate(perc);
		
		//CHECK DISTANCE TO OTHER LEAVES
		for(int i=0;i<leavesCount;i++) {
			// Squared distances avoid a square root. The scan is linear, so generating all the
			// leaves costs quadratic time.
			if((leaves[i].pos - pos).sqrMagnitude < minLeavesDistance*minLeavesDistance) return;
		}

		//INIT NEW LEAF
		TreeLeaf leaf = new TreeLeaf();
		leaf.pos = pos;
		leaf.ISL = Vector3.zero;
		// The integer Random.Range excludes its upper bound, so the index runs from 0 to
		// sprites-1.
		leaf.ISL.x = Random.Range(0,sprites);
		leaf.ISL.y = Random.Range(leafScale.x,leafScale.y)*0.1f;
		// Shade rises from shadowValue to 1 as m moves from the fullShadow value to the fullLight
		// value, and Lerp clamps t. For example, fS 0.2, fL 0.8 and m 0.5 give t 0.5, which lands
		// halfway.
		leaf.ISL.z = Mathf.Lerp(shadowValue,1f,(m-fS)/(fL-fS));

		//ADD LEAF
		leaves[leavesCount++] = leaf;
		
	}
	void Sort () {

		Vector3 camPos = cameraPosRelatedToTree;
		foreach(TreeLeaf leaf in leaves) {
			if(leaf == null) continue;
			leaf.dist = Vector3.SqrMagnitude(leaf.pos - camPos) / 1000f;
		}

		// This sorts in descending dist, so the farthest leaves come first in the triangle list.
		for(int i=0;i<leavesCount-1;i++) {

			TreeLeaf a = leaves[i];
			for(int j=i+1;j<leavesCount;j++) {

				TreeLeaf b = leaves[j];
				if(a.dist < b.dist) {
					Swap(j,i);
					// a is reloaded because the swap moved the larger leaf to i, and later
					// comparisons must use it.
					a = leaves[i];
				}

			}

		}

	}
	void Swap (int a, int b) {
		TreeLeaf temp = leaves[a];
		leaves[a] = leaves[b];
		leaves[b] = temp;
	}

	//INSTANCE MESH -----------------------
	void GenerateMesh () {

		Vector3[] verts = new Vector3[leavesCount*4];
		int[] tris = new int[leavesCount*6];
		Vector2[] uvs = new Vector2[leavesCount*4];
		Color[] colors = new Color[leavesCount*4];

		// Each sprite takes an equal horizontal strip of the texture. With 3 sprites, sprite 2
		// uses u from 0.667 to 1.
		float leafLength = 1f/sprites;

		for(int i=0;i<leavesCount;i++) {

			Vector3 v = leaves[i].pos;
			int id = i*4;
			verts[id] = v;
			verts[id+1] = v;
			verts[id+2] = v;
			verts[id+3] = v;

			float uv0x = leaves[i].ISL.x*leafLength;
			float uv3x = uv0x+leafLength;
			// Odd and even leaves get mirrored u coordinates, so neighbouring leaves show the
			// sprite flipped.
			if(i%2 == 1) {
				uvs[id] = new Vector2(uv0x,0);
				uvs[id+1] = new Vector2(uv0x,1);
				uvs[id+2] = new Vector2(uv3x,1);
				uvs[id+3] = new Vector2(uv3x,0);
			}
			else {
				uvs[id+3] = new Vector2(uv0x,0);
				uvs[id+2] = new Vector2(uv0x,1);
				uvs[id+1] = new Vector2(uv3x,1);
				uvs[id] = new Vector2(uv3x,0);
			}

			float l = leaves[i].ISL.y;
			float sh = leaves[i].ISL.z;
			// Red and green tell the corners apart (0 or 1, and 0 or 1/spriteAspectRatio, e.g. 0.5
			// for ratio 2). Blue holds the leaf scale and alpha holds the shade.
			colors[id] = new Color(0,0,l,sh);
			colors[id+1] = new Color(0,1f/spriteAspectRatio,l,sh);
			colors[id+2] = new Color(1,1f/spriteAspectRatio,l,sh);
			colors[id+3] = new Color(1,0,l,sh);

			// Each leaf gets two triangles, corners (0,1,2) and (0,2,3).
			int idTri = i*6;
			tris[idTri] = 	id;
			tris[idTri+1] = id+1;
			tris[idTri+2] = id+2;
			tris[idTri+3] = id;
			tris[idTri+4] = id+2;
			tris[idTri+5] = id+3;

		}

		mesh = GetComponent<MeshFilter>().mesh;
		if(mesh == null) {
			mesh = new Mesh();	
		}

		GetComponent<MeshFilter>().mesh = null;
		mesh.Clear();

		mesh.vertices = verts;
		mesh.triangles = tris;
		mesh.uv = uvs;
		mesh.colors = colors;

		// Bounds come from the coincident vertices, so they cover only the leaf positions and not
		// the expanded quads.
		mesh.RecalculateBounds();
		GetComponent<MeshFilter>().mesh = mesh;
	}
}
