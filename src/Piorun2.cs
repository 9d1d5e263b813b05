/*
 * Rebuilds a tube mesh every frame along a spline that follows a set of control transforms. Update
 * takes each ExternalCtrls position relative to this object, AnimateAndDraw moves the matching
 * Spine node and rebuilds the spline, and GenerateSections samples SectionsNumber points from 0 to
 * 1 along it. Each sample becomes a ring of Resolution+1 vertices whose radius is the Radius curve
 * times Grubosc. Triangle indices are built once in Awake, and UVs and triangles are uploaded only
 * on the first build; after that only vertex positions and normals change.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Piorun2 : MonoBehaviour {
	private int					vertices_needed;
	/// <summary>
	/// Write cursor into vertices and UVs, reset at the start of GenerateSections.
	/// </summary>
	private int					vertices_no;
	private int					triangles_no;
	private int					active_sections_no;
	
	private Vector3[]			vertices;
	private Vector3[]			normals;
	private Vector2[]			UVs;
	private int[]				triangles;
	
	private Mesh				mesh;
	private MeshFilter			mesh_filter_component;
	
	public int 					SectionsNumber = 10;
	/// <summary>
	/// Sides per ring; each ring has one extra vertex repeating the first position at u = 1, so the
	/// texture wraps around the tube.
	/// </summary>
	private int					Resolution = 4;
	private float 				spine_step;
	public float 				Grubosc = 1;
	public AnimationCurve		Radius;

	private bool				updateUV = true;
	private bool				updateTriangles = true;
	
	//	about spine
	public RNS					Spine;
	public Transform[] ExternalCtrls;
	private Vector3[]				Ctrls;
	private int						IloscZgiec;
    private Vector3[]               random_axis;
    private float[]                 random_angle;

	// Use this for initialization
	void Awake () {
		
		IloscZgiec = ExternalCtrls.Length;
		Ctrls = new Vector3[IloscZgiec];

		// Buffers are sized once, so SectionsNumber and Resolution must not change after Awake.
		vertices_needed = (SectionsNumber+1) * (Resolution+1);
		vertices = new Vector3[ vertices_needed ];
		UVs = new Vector2[ vertices_needed ];
		// Resolution quads between each pair of adjacent rings, two triangles each; the defaults
		// 10 and 4 give 9*4*6 = 216 indices.
		triangles = new int[ (SectionsNumber-1)*Resolution * 2 * 3 ];
		mesh = new Mesh();
		
		buildTriangles();
	}
	
	// Use this for initialization
	void Start () {
		mesh_filter_component = (MeshFilter) GetComponent(typeof(MeshFilter));
		mesh_filter_component.mesh = mesh;
		
		//ANIMACJA
		Spine.Init( IloscZgiec );

	}
	
	// Update is called once per frame
	void Update () {
        // Plain world-space differences, so this object's rotation and scale are not applied to
        // the offsets.
        for (int i = 0; i != ExternalCtrls.Length; ++i)
            Ctrls[i] = ExternalCtrls[i].position - transform.position;
		
		AnimateAndDraw();
	}

	void AnimateAndDraw()
	{
		for( int i=0; i != IloscZgiec; ++i )
			Spine.moveNode( i, Ctrls[i] );
		
		Spine.BuildSpline();
		BuildBranch( new Vector3( 0f, 1f, 0f) );
	}

	public void BuildBranch( Vector3 dir ) 
	{		
		GenerateSections();
		// Normals are recomputed from the new positions every frame.
		mesh.vertices = vertices;
		mesh.RecalculateNormals();
		
		if( updateUV )
		{
			updateUV = false;
			mesh.uv = UVs;
		}
		
		if( updateTriangles )
		{
			updateTriangles = false;
			mesh.SetTriangles( triangles, 0 );
		}
		
	}
	
	public float GetRadiusAtPoint( float unit_pos )
	{
		return Radius.Evaluate(unit_pos);
	}
	
	/// <summary>
	/// Takes the tangent from two spline points 0.05 apart, turns it 30 to 60 degrees about Z, then
	/// twists it around the tangent by (unit_pos*5 ± 0.4)*450 degrees; the random terms make each
	/// call differ for the same input.
	/// </summary>
	public Vector3 GetDirAtPoint( float unit_pos )
	{
		Vector3	pos1 = Spine.GetPosition( unit_pos );
		Vector3 pos2 = Spine.GetPosition( unit_pos + 0.05f );
		
		Vector3	obrot = (pos2 - pos1).normalized;
		Vector3	obrot2 = obrot;
		
		obrot2 = Quaternion.AngleAxis( 50f + Random.Range(-20f,10f), Vector3.forward ) * obrot2;
		
		obrot2 = Quaternion.AngleAxis( ( unit_pos*5f + Random.Range(-0.4f,0.4f) )*450f, obrot ) * obrot2;
		
		return obrot2;
	}

	void GenerateSections()
	{
		vertices_no = 0;
		triangles_no = 0;
		
		// Places SectionsNumber samples from 0 to 1 inclusive; with 10 the step is 1/9.
		spine_step = 1f / (SectionsNumber-1);
		
		float unitpos  = 0f;
		Vector3 osiorod1 = Spine.GetPosition( unitpos );
		Vector3 osiorod2 = Spine.GetPosition( unitpos + spine_step);
		float radius = Radius.Evaluate(unitpos);

		Vector3	bokorot;

		// The first ring's slope points to the next sample with z removed; later rings use the
		// direction from the previous sample with z kept.
		bokorot = osiorod2 - osiorod1;
		bokorot.z = 0f;
		bokorot.Normalize();
		addSection( osiorod1, bokorot, radius, unitpos );

		for(int i=0; i != SectionsNumber-1; ++i)
		{
			unitpos += spine_step;
	
			osiorod2 = Spine.GetPosition( unitpos );
			radius = Radius.Evaluate(unitpos);

			bokorot = osiorod2 - osiorod1;
			bokorot.Normalize();
			addSection( osiorod2, bokorot, radius, unitpos );

			osiorod1 = osiorod2;
		}
	}
	
	void addSection( Vector3 position, Vector3 slope, float radius, float unit_pos )
	{
		Vector3			v = new Vector3(0f, 0f, 0f);
		Vector2			uv = new Vector2();
		Quaternion		quat = new Quaternion();

		quat.SetFromToRotation( Vector3.up, slope );
		
		for(int i=0; i != Resolution+1; ++i)
		{
			float ang = i;
			ang /= Resolution;
			// Builds the ring in the XZ plane around position; with Resolution 4 the vertices sit
			// at 0, 90, 180, 270 and 360 degrees, the last matching the first.
			v.x = Mathf.Cos( ang * Mathf.PI * 2f) * radius * Grubosc;
			v.y = 0f;
			v.z = Mathf.Sin( ang * Mathf.PI * 2f) * radius * Grubosc;

			v += position;
			
			vertices[ vertices_no ] = v;
			
			// u runs 0..1 around the ring and v along the spine; written only while updateUV is
			// still true, on the first build.
			if( updateUV )
			{
				uv.x = ang * 1f;
				uv.y = unit_pos;
				UVs[vertices_no] = uv;
			}
			
			vertices_no++;
		}
	}

	void buildTriangles()
	{
		int offset = 0;
		int first, second, third;
		
		for(int i=0; i != SectionsNumber-1; ++i)
		{
			for(int x=0; x != Resolution; ++x)
			{
				first = x;
				// The modulo never wraps because x < Resolution; x+Resolution+1 is the same slot
				// on the next ring. With Resolution 4, offset 0 and x 0 the triangles are (0,1,5)
				// and (6,5,1).
				second = (x+1) % (Resolution+1);
				third = second + Resolution;
				
				triangles[triangles_no++] = offset + first;
				triangles[triangles_no++] = offset + second;
				triangles[triangles_no++] = offset + third;
				
				first = (x+1) % (Resolution+1);
				second = first + Resolution;
				third = second + 1;
				
				triangles[triangles_no++] = offset + third;
				triangles[triangles_no++] = offset + second;
				triangles[triangles_no++] = offset + first;
			}
			
			offset += Resolution+1;
		}
	}
}
