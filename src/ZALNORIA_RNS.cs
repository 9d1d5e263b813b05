/*
 * Builds a cubic Hermite spline through the world positions of this object's children, in child
 * order. Other components can sample it by normalized distance, or turn it into a flat strip mesh.
 * Init collects the nodes and segment lengths, BuildSpline sets a tangent for each node, and
 * CalcMatrixNode bakes each segment's coefficients, which GetPosition then evaluates. Init must
 * run before any sampling. Awake, OnDrawGizmos and Generate each call it, so moved child nodes
 * take effect at the next of those calls.
 */
using UnityEngine;

//This class allows the user to define a spline path inside his game/app
//This class generates a RNS path using HERMITE curves
//Allows another component/class to query about positions
//Supports drawing the resultant path


public class ZALNORIA_RNS : MonoBehaviour 
{
    #region Public Vars

    /// <summary>
    /// Number of Smooth passes run after the first tangents are set.
    /// </summary>
    [Range (0,5)]
    public int _SmoothIterations = 0;

    public bool _GenerateMeshOnStart = false;
    public bool _DrawPath = true;
    public bool _DrawNodes = true;
    public Color m_drawColor = Color.green;

    public ZALNORIA_Enums.ERNSMapping _TextureMapping = ZALNORIA_Enums.ERNSMapping.CONTINUOUS;
    public Rect _Section1UV;
    public Rect _Section2UV;
    /// <summary>
    /// Every this many mesh segments, the second UV rectangle is used instead of the first; 0 means
    /// it is never used.
    /// </summary>
    public int _Section2Interval = 0;

    /// <summary>
    /// Width of the strip across the path.
    /// </summary>
    public float _MeshWidth = 0.1f;
    /// <summary>
    /// Chord length of path covered by each mesh segment.
    /// </summary>
    public float _MeshStep = 0.1f;

    #endregion

    #region Private Vars

    float m_fTestPosition;

    /// <summary>
    /// One entry per child, each holding a position, a tangent, the distance to the next node and a
    /// baked matrix. The last node's distance is never set, because no node follows it.
    /// </summary>
    ZALNORIA_RNSData[] m_Nodes = new ZALNORIA_RNSData[0];
    /// <summary>
    /// Sum of the straight-line distances between consecutive nodes, not the arc length of the
    /// curves.
    /// </summary>
    float maxDistance;
    int nodeCount;
    Matrix4x4 hermite;
    /// <summary>
    /// Mesh that my spline supports.
    /// </summary>
    Mesh m_Mesh;

    #endregion

    #region Properties

    public float MaxDistance
    {
        get
        {
            return maxDistance;
        }
    }

    #endregion

    #region Engine Methods

    void Awake()
    {
        Init ();
        if( _GenerateMeshOnStart ) GenerateMesh();
    }

    #endregion

    #region Math Methods

    /// <summary>Used only by Static Spline</summary>
    /// <param name="startPos">Start position.</param>
    /// <param name="startVel">Start velocity.</param>
    /// <param name="endPos">End position.</param>
    /// <param name="endVel">End velocity.</param>
    /// <param name="time">Time.</param>
    Vector3 GetPositionOnCubic(Vector3 startPos, Vector3 startVel, Vector3 endPos, Vector3 endVel, float time)
	{
		Matrix4x4 locMatrix = new Matrix4x4();
		locMatrix.SetRow(0, startPos);
		locMatrix.SetRow(1, endPos);
		locMatrix.SetRow(2, startVel);
		locMatrix.SetRow(3, endVel);
		// Multiplying by the Hermite basis turns rows of endpoints and tangents into cubic
		// coefficients; after transposing, the product with (t^3, t^2, t, 1) gives the point.
		locMatrix = hermite * locMatrix;
		
		Vector4 locPositionMatrix = new Vector4(time*time*time, time*time, time, 1);
		return (locMatrix.transpose * locPositionMatrix);
	}

    /// <summary>
    /// Evaluates a baked segment: t = 0 gives this node's position and t = 1 gives the next node's.
    /// </summary>
    Vector3 GetPositionOnCubic(ZALNORIA_RNSData node, float time)
    {
        Vector4 locPositionMatrix = new Vector4(time * time * time, time * time, time, 1);
        return (node.matrix * locPositionMatrix);
    }
	
	void CalcMatrixNode(ZALNORIA_RNSData currNode, ZALNORIA_RNSData nextNode)
	{
		// Both tangents are scaled by this segment's length, so the curve's speed fits a parameter
		// that runs from 0 to 1 across the segment.
		Vector3 locAdjustedCurrVelocity = currNode.velocity * currNode.distance;
		Vector3 locAdjustedNextVelocity = nextNode.velocity * currNode.distance;
        currNode.matrix = new Matrix4x4();
        currNode.matrix.SetRow(0, currNode.position);
        currNode.matrix.SetRow(1, nextNode.position);
        currNode.matrix.SetRow(2, locAdjustedCurrVelocity);
        currNode.matrix.SetRow(3, locAdjustedNextVelocity);
        // Stored transposed, so GetPositionOnCubic can multiply it directly by the power vector.
        currNode.matrix =  (hermite * currNode.matrix).transpose;
	}

    #endregion

    #region Main Methods

    public void Init()
    {
        //This is a fixed matrix.
        //What should be asked is 2 positions, 2 velocities
        hermite.SetRow(0, new Vector4(2,-2,1,1));
        hermite.SetRow(1, new Vector4(-3,3,-2,-1));
        hermite.SetRow(2, new Vector4(0,0,1,0));
        hermite.SetRow(3, new Vector4(1,0,0,0));

        // Sized from childCount and refilled from scratch on every call, so nodes from any earlier
        // call are dropped.
        m_Nodes = new ZALNORIA_RNSData[ transform.childCount ];
        nodeCount = 0;
        for( int i = 0; i < transform.GetChildCount(); i++)
        {
            Transform child = transform.GetChild( i );
            AddNode( child.position );
        }

        // With fewer than two children there are no segments, so no tangents or matrices are
        // built.
        if ( nodeCount > 1 )
        {
            BuildSpline();

            // The last node starts no segment, so it gets no matrix.
            for( int j = 0; j < m_Nodes.Length - 1; j++)
            {
                CalcMatrixNode( m_Nodes[j], m_Nodes[j+1] );
            }
        }
    }

    void AddNode(Vector3 pos)
	{
		ZALNORIA_RNSData node = new ZALNORIA_RNSData();
		// The first node resets the running total. Each later node fills in the previous node's
		// distance and adds it to the total.
		if(nodeCount==0)
		{
			maxDistance=0;
		}
		else
		{
			m_Nodes[nodeCount-1].distance = (m_Nodes[nodeCount-1].position-pos).magnitude;
			maxDistance+= m_Nodes[nodeCount-1].distance;
        }
		node.position=pos;
		m_Nodes[nodeCount]= node;
		nodeCount++;
	}

    void BuildSpline()
	{
        {
            Vector3 nextDir, prevDir;
            // Each interior tangent is the normalized difference of the unit directions to its two
            // neighbours. Example: with the previous node straight to the left and the next
            // straight to the right, (1,0,0) - (-1,0,0) normalizes to (1,0,0).
            for (int i = 1; i < nodeCount-1; i++)
            {
                nextDir = m_Nodes[i + 1].position - m_Nodes[i].position;
                prevDir = m_Nodes[i - 1].position - m_Nodes[i].position;

                nextDir.Normalize();
                prevDir.Normalize();

                m_Nodes[i].velocity = nextDir - prevDir;
                m_Nodes[i].velocity.Normalize();
            }
        }
		// End tangents read the tangent of the node next to them, so they must be set after the
		// interior loop above.
		m_Nodes[0].velocity = GetStartVelocity(0);
		m_Nodes[nodeCount-1].velocity = GetEndVelocity(nodeCount-1);

		for (int i = 0; i < _SmoothIterations; i++)
		{
			Smooth();
		}
	}
	
	void Smooth()
	{
        Vector3 weightedVel;
		// Each interior tangent is replaced by a distance-weighted mix of the tangents implied
		// from either side. Writes lag one node behind, so each step still reads the old tangent
		// of the node before it.
		Vector3 prevVelocity = GetStartVelocity(0);

        for (int i = 1; i < nodeCount-1; i++)
        {
            weightedVel = GetEndVelocity(i) * m_Nodes[i].distance + GetStartVelocity(i) * m_Nodes[i - 1].distance;
            weightedVel /= (m_Nodes[i - 1].distance + m_Nodes[i].distance);

            m_Nodes[i - 1].velocity = prevVelocity;

            prevVelocity = weightedVel;
        }

        // End tangents are recomputed from the smoothed neighbours; node 0 received the start
        // tangent through prevVelocity.
        m_Nodes[nodeCount - 1].velocity = GetEndVelocity(nodeCount - 1);;
        m_Nodes[nodeCount - 2].velocity = prevVelocity;
	}

    /// <summary>
    /// Returns the position.
    /// </summary>
    /// <returns>The interpolated.</returns>
    /// <param name="time">Normalized (0,1) time.</param>
    public Vector3 GetPosition(float time)
	{
		// Time is a fraction of maxDistance, so equal steps in time cover equal chord length
		// rather than equal curve length. Values outside 0 to 1 clamp to the end nodes.
		if (time >= 1.0f) 
			return m_Nodes[m_Nodes.Length - 1].position;
		else if (time <= 0.0f) 
			return m_Nodes[0].position;
		
		float realTime = time * maxDistance;		

		float distanceSoFar = 0f;
		int nodeIndex = 0;
		// Walks the segments until it reaches the one holding the target distance. Example:
		// lengths 2 and 3 (total 5) and time 0.6 give 3; segment 0 ends at 2, so the result is
		// index 1 with local t = (3 - 2) / 3, about 0.33.
		while(distanceSoFar + m_Nodes[nodeIndex].distance < realTime && nodeIndex < m_Nodes.Length)
		{
			distanceSoFar += m_Nodes[nodeIndex].distance;
			nodeIndex++;
		}
		
		// Clamps to the last segment, since the final node has no matrix.
		if(nodeIndex >= m_Nodes.Length - 1) nodeIndex = m_Nodes.Length-2;
		float normalizedTime = realTime - distanceSoFar;
		normalizedTime /= m_Nodes[nodeIndex].distance;
		return GetPositionOnCubic( m_Nodes[nodeIndex], normalizedTime );
	}

    Vector3 GetStartVelocity(int index)
    {
        // Tangent for the first node of a segment, implied by the next node's tangent. Example:
        // nodes 2 apart along x, with the next node's tangent (1,0,0), give (3 * 2 / 2 - 1) * 0.5
        // = 1 along x.
        Vector3 vel = (3 * (m_Nodes[index + 1].position - m_Nodes[index].position)) / m_Nodes[index].distance;
        vel -= m_Nodes[index + 1].velocity;
        return vel * .5f;
    }

    Vector3 GetEndVelocity(int index)
    {
        // Mirror of GetStartVelocity for the node that ends a segment, reading the previous node's
        // tangent.
        Vector3 vel = (3 * (m_Nodes[index].position - m_Nodes[index - 1].position)) / m_Nodes[index - 1].distance;
        vel -= m_Nodes[index - 1].velocity;
        return vel * 0.5f;
    }

    #endregion 

    #region Mesh

    /// <summary>
    /// Works in the same way the hermite spline works.
    /// Responsible to draw lines between the discrete points.
    /// </summary>
    void OnDrawGizmos()
    {
        // Rebuilds the spline on every gizmo draw, so moved child nodes show at once in the
        // editor.
        Init();

        Gizmos.color = m_drawColor;
        if (_DrawPath)
        {
            //Draw the first path
            Vector3 startPoint, endPoint;
            float fTime = 0.0f;
            if (nodeCount > 1)
            {
                startPoint = GetPosition(fTime);
                // After a tiny first step, steps of 0.01 draw about 100 lines, and a last line
                // reaches the exact end.
                fTime += .0001f;

                while (fTime < 1f)
                {
                    endPoint = GetPosition(fTime);
                    Gizmos.DrawLine(startPoint, endPoint);
                    fTime += .01f;
                    startPoint = endPoint;
                }

                endPoint = GetPosition(1f);
                Gizmos.DrawLine(startPoint, endPoint);
            }
        }

        if (_DrawNodes)
        {
            //Remember that this function is only called when the editor is open
            //as it is a gismo function
            if (nodeCount > 1)
            {
                // Draws a sphere of radius 0.25 at every child, in the gizmo color.
                Transform child = transform.GetChild(0);
                for (int i = 0; i < transform.childCount; i++)
                {
                    child = transform.GetChild(i);
                    Gizmos.DrawSphere(child.position, .25f);
                }
            }
        }
    }

    /// <summary>
    /// Builds a strip of quads along the path, each covering fLenght of chord distance. For each
    /// segment it adds a new pair of side vertices, fills in the UVs and adds two triangles.
    /// </summary>
    public Mesh Generate(float fWidth, float fLenght, int nDotsAfter, Rect rLineUV, Rect rDotUV)
    {
        Init();

        if (m_Nodes.Length < 2) return null;

        //Calculate the number of segments Lenght wise and Width wise
        int totalLenght = (int)(maxDistance / fLenght);

        //For each Width Seg, need two vertices
        int totalVertices = totalLenght * 2 * 2;
        // Each segment writes its own four vertices, the first two copied from the previous
        // segment's end. Example: maxDistance 10 with fLenght 0.5 gives 20 segments and 80
        // vertices.
        int totalTriangles = totalVertices * 6;

        Vector3[] vertices = new Vector3[totalVertices]; //Array with the appropriate size of vertices
        Vector2[] uv = new Vector2[totalVertices];
        int[] triangles = new int[totalTriangles];

        Vector3[] offset = new Vector3[2];
        offset[0] = new Vector3(-fWidth / 2, 0, 0);
        offset[1] = new Vector3(fWidth / 2, 0, 0);

        //Now assign to the array the respective vertices:
        //For each vertice, need to apply a bezier
        Vector3 lastPos, newPos, distPos, dir;
        Quaternion rotation;
        float t = 0.0f;
        float iStep = 1.0f / totalLenght;
        int currVertIdx = 0;
        int currTriIdx = 0;

        // Positions are taken relative to this object's position, so the mesh lines up under its
        // own transform.
        lastPos = GetPosition(0) - transform.position;
        t += iStep;

        for (int j = 0; j < totalLenght; j++)
        {
            //Cutting edge case start
            if (t > 1.0f)
                t = 1.0f;

            //Position in the middle of the circuit
            newPos = GetPosition(t) - transform.position;

            //Next position direction
            distPos = newPos;
            distPos -= lastPos;

            //Pseudo lookat
            //http://answers.unity3d.com/questions/294421/what-is-the-use-of-quaternionfromtorotation.html
            if (Vector3.Cross(distPos, Vector3.forward).y > 0)
            {
                // A rotation about the y axis only, turning forward (+z) toward the segment
                // direction. The sign comes from the cross product because Vector3.Angle is never
                // negative, so the strip's width always stays horizontal.
                rotation = Quaternion.AngleAxis(-Vector3.Angle(distPos, Vector3.forward), Vector3.up);
            }
            else
            {
                rotation = Quaternion.AngleAxis(Vector3.Angle(distPos, Vector3.forward), Vector3.up);
            }

            //Edge case for start vertices at right position
            if (j == 0)
            {
                vertices[0] = rotation * offset[0] + lastPos;
                vertices[1] = rotation * offset[1] + lastPos;
            }
            else
            {
                // Later segments copy the previous segment's end vertices as their start pair
                // instead of sharing indices, so each quad gets its own UVs.
                vertices[currVertIdx] = vertices[currVertIdx - 2];
                vertices[currVertIdx + 1] = vertices[currVertIdx - 1];
            }

            currVertIdx += 2;
            //Calculate only two new vertices
            for (int i = 0; i < offset.Length; i++)
            {
                // The offsets lie along local x, so after rotation they sit to the left and right
                // of the path.
                vertices[currVertIdx] = rotation * offset[i] + newPos;
                currVertIdx ++;
            }

            switch (_TextureMapping)
            {
                case ZALNORIA_Enums.ERNSMapping.CONTINUOUS:

                    // Continuous mapping stretches V from 0 to 1 over the whole strip, e.g. with
                    // 20 segments, segment 3 spans 0.15 to 0.2.
                    float minUV = 1.0f / totalLenght * j;
                    float maxUV = 1.0f / totalLenght * (j + 1);
                    //SetLastUVs
                    uv[currVertIdx-4] = new Vector2(0, minUV);
                    uv[currVertIdx-3] = new Vector2(1, minUV);
                    uv[currVertIdx-2] = new Vector2(0, maxUV);
                    uv[currVertIdx-1] = new Vector2(1, maxUV);
                    break;

                case ZALNORIA_Enums.ERNSMapping.SECTIONS:
                    //Comecar com o rLineUV assegurando que triangle esta certo
                    Vector2[] line = new Vector2[4];
                    line[0].x = rLineUV.xMin; line[0].y = rLineUV.yMin;
                    line[1].x = rLineUV.xMax; line[1].y = rLineUV.yMin;
                    line[2].x = rLineUV.xMin; line[2].y = rLineUV.yMax;
                    line[3].x = rLineUV.xMax; line[3].y = rLineUV.yMax;

                    Vector2[] dot = new Vector2[4];
                    dot[0].x = rDotUV.xMin; dot[0].y = rDotUV.yMin;
                    dot[1].x = rDotUV.xMax; dot[1].y = rDotUV.yMin;
                    dot[2].x = rDotUV.xMin; dot[2].y = rDotUV.yMax;
                    dot[3].x = rDotUV.xMax; dot[3].y = rDotUV.yMax;

                    // With nDotsAfter 3, segments 0, 3, 6 and so on use rDotUV and the rest use
                    // rLineUV; 0 uses rLineUV throughout.
                    Vector2[] sectionUV = (nDotsAfter != 0 && j % nDotsAfter == 0) ? dot : line;
                    for (int i = 0; i < 4; i++)
                    {
                        uv[currVertIdx - 4 + i] = sectionUV[i];
                    }

                    break;
                default:
                    break;
            }

            //Set the triangle right
            /*
            *  3---1
            *  |  /|
            *  | / |
            *  2---0
           */
            //First triangle
            triangles[currTriIdx++] = currVertIdx - 4;
            triangles[currTriIdx++] = currVertIdx - 1;
            triangles[currTriIdx++] = currVertIdx - 3;

            //Second Triangle
            triangles[currTriIdx++] = currVertIdx - 2;
            triangles[currTriIdx++] = currVertIdx - 1;
            triangles[currTriIdx++] = currVertIdx - 4;

            // The end of this segment becomes the start point for the next segment's direction.
            lastPos = newPos;

            //Keep values Ascending
            t += iStep;
        }

        //Need to create a mesh here
        if (!m_Mesh)
        {
            m_Mesh = new Mesh();
        }

        // The same Mesh object is reused and cleared on each call, so any reference returned by an
        // earlier call now shows the new data.
        m_Mesh.Clear();
        m_Mesh.vertices = vertices;
        m_Mesh.uv = uv;
        m_Mesh.subMeshCount = 1;
        m_Mesh.SetTriangles(triangles, 0);
        m_Mesh.Optimize();
        m_Mesh.name = "RNS Mesh";

        return m_Mesh;
    }

    /// <summary>
    /// Calls a function that generates a Mesh into a gameobject.
    /// </summary>
    [ContextMenu("Generate Mesh")]
    public void GenerateMesh()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        // Feeds the inspector settings to Generate: _Section1UV for ordinary segments, and
        // _Section2UV every _Section2Interval segments.
        if (meshFilter) meshFilter.mesh = Generate(_MeshWidth, _MeshStep, _Section2Interval, _Section1UV, _Section2UV);
        else Debug.LogWarning("Add MeshFilter component");
    }

    void OnDestroy() 
    {
        // The mesh was created by Generate, so it is destroyed along with this component.
        Destroy(m_Mesh);
    }

    #endregion
}
