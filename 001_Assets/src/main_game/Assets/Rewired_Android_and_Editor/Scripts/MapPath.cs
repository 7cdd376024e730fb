/*
 * Builds a flat ribbon mesh along a list of points, with two vertices per point pushed sideways by
 * half the width in the XY plane. BuildPath fills the vertex, UV and triangle arrays, then
 * UpdateMesh puts them into a new mesh on the MeshFilter and can ask the object to build tangents.
 */
using UnityEngine;

public class MapPath : MonoBehaviour {
	public float width=1;
    public bool createTangent;
	public int trianglesCount;
    Vector3[] vertices;
    Vector2[] uv;
    Vector3[] norm;
    int[] triangles;
    int vert;
    static Vector3 lastNormal;
    Renderer r;
    public Mesh mesh;
		
	public void Awake()
	{
		r=GetComponent<Renderer>();
	}

	public void BuildPath(Vector3[] point)
	{
		// Fewer than three points build nothing and leave any old mesh in place.
		if(point.Length<3) return;
		vert=point.Length*2; // 2 vertices per point
		vertices=new Vector3[vert];
		norm=new Vector3[vert];
		uv=new Vector2[vert];
		trianglesCount=(vert-2)*6;  // two counter clock wise triangles form a square which has 6 vertices
		triangles=new int[trianglesCount];
		int v=0;
        float w=width/2;
		float backUV=0;
        
        int i=0;
        int j=0;
        Vector3 d;
        float m;
        float s;
		while(i<vert)
		{
            // point position
            Vector3 p=point[j];
            
            // direction:
            if(i==0) d=point[j]-point[j+1];
            else d=point[j-1]-point[j];
            
            j++;
            m=d.magnitude;
            if(m>0) d/=m;
            
            // Turns the unit direction 90 degrees in XY, (x,y) to (y,-x); a zero-length step keeps
            // d at zero, so both vertices coincide.
            s=d.x;
            d.x=d.y;
            d.y=-s;

			// vertices
			vertices[i]=p-d*w;
			vertices[i+1]=p+d*w;
			// uv
			uv[i]=new Vector2(backUV,0);
			uv[i+1]=new Vector2(backUV,1);

			// update
			i+=2;
			// Adds the segment length divided by the full width to the running U coordinate.
			backUV+=m*0.5f/w;
		}
		// triangles with vertices on array
		int[] triangleIndex={0,1,2,2,1,3};
		v=0;
		i=0;
		while(i<vert-2)
		{
			// Each step joins pair i,i+1 to pair i+2,i+3 with two triangles.
			for(int k=0;k<6;k++) triangles[v+k]=i+triangleIndex[k];
			v+=6;
			i+=2;
		}
		UpdateMesh();
	}

	public void UpdateMesh(){
        MeshFilter f=GetComponent<MeshFilter>(); // MeshFilter
        if(f==null) { Debug.LogError("MeshFilter not found!"); return; }
        f.mesh=new Mesh();
        mesh=f.sharedMesh;
        mesh.Clear();
        mesh.vertices=vertices;
        mesh.uv=uv;
        mesh.triangles=triangles;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();

        if (createTangent) gameObject.SendMessage("CreateTangent", mesh);
    }
}
