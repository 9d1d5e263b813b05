/*
 * Builds a cubic Hermite curve through a fixed number of nodes and returns points on it from a 0
 * to 1 fraction of the summed straight lengths between nodes. Init creates the nodes and runs
 * BuildSpline, which derives each node's segment length, tangent and segment coefficient matrix.
 * moveNode only stores a position, so BuildSpline must run again before GetPosition reflects the
 * move.
 */
using UnityEngine;

public class RNS : MonoBehaviour {

	private float m_fTestPosition;

	
	private int nodeCount;
	private float maxDistance;
	
	private RNSData[] m_Nodes;
	private Matrix4x4 hermite;
	
	public System.Single MaxDistance
	{
		get{return maxDistance;}
	}
	
	
	void Awake()
	{
		// These rows are the Hermite basis, and BuildSpline multiplies by it, so Awake must run
		// before Init.
		hermite.SetRow(0, new Vector4(2,-2,1,1));
		hermite.SetRow(1, new Vector4(-3,3,-2,-1));
		hermite.SetRow(2, new Vector4(0,0,1,0));
		hermite.SetRow(3, new Vector4(1,0,0,0));
	}
	
	
	public void Init(int nodes_no) 
	{
		nodeCount = 0;
		m_Nodes = new RNSData[nodes_no];
		for(int i=0; i!=nodes_no; i++)
		{
			m_Nodes[nodeCount] = new RNSData();
			nodeCount ++;
		}
		
		BuildSpline();
	}
	
	void OnDrawGizmos()
	{
		if(nodeCount > 0)
		{
			for(int i=0; i!=nodeCount; i++)
			{
			}
		}
	}

	public void moveNode(int node_id, Vector3 new_pos)
	{
		m_Nodes[node_id].position = new_pos;
	}
	
	public void BuildSpline()
	{
		maxDistance = 0;
		// calculate distances
		for(int i=1; i<m_Nodes.Length; i++)
		{
			// Each length is stored on the earlier node of its pair, so the last node's distance
			// is never set here.
			float l_distance = (m_Nodes[i-1].position - m_Nodes[i].position).magnitude;
			maxDistance += l_distance;
			m_Nodes[i-1].distance = l_distance;
		}
		
		// calculate middle velocities
		Vector3 prev; 
		Vector3 next;
		
		for(int i=1; i<m_Nodes.Length-1; i++)
		{
			next = (m_Nodes[i+1].position - m_Nodes[i].position);
			prev = (m_Nodes[i-1].position - m_Nodes[i].position);
			
			next.Normalize();
			prev.Normalize();
			
			// An interior tangent is the normalized difference of the unit directions to both
			// neighbours.
			m_Nodes[i].velocity = (next-prev);
			m_Nodes[i].velocity.Normalize();
		}
		
		// first and last are special
		m_Nodes[0].velocity = GetStartVelocity(0);
		// The end tangents are set after the interior loop because they read the neighbouring
		// node's tangent.
		m_Nodes[nodeCount-1].velocity = GetEndVelocity(nodeCount-1);
		
		// calculate pn matrices
		for(int i=0; i!=m_Nodes.Length-1; i++)
		{
			// fit hermite to range 0-1 no matter what
			Vector3 l_Velo0 = m_Nodes[i].velocity * m_Nodes[i].distance;
			// Both tangents are scaled by segment i's length so that pt from 0 to 1 spans the
			// whole segment.
			Vector3 l_Velo1 = m_Nodes[i+1].velocity * m_Nodes[i].distance;
			
			Matrix4x4 pm;
			pm = new Matrix4x4();
			
			// The single index is column-major, so the rows hold P0, P1, V0 and V1 and the columns
			// hold x, y and z.
			pm[0] = m_Nodes[i].position.x;
			pm[4] = m_Nodes[i].position.y;
			pm[8] = m_Nodes[i].position.z;
			
			pm[1] = m_Nodes[i+1].position.x;
			pm[5] = m_Nodes[i+1].position.y;
			pm[9] = m_Nodes[i+1].position.z;
			
			pm[2] = l_Velo0.x;
			pm[6] = l_Velo0.y;
			pm[10]= l_Velo0.z;
			
			pm[3] = l_Velo1.x;
			pm[7] = l_Velo1.y;
			pm[11]= l_Velo1.z;
			
			pm = hermite * pm;
			
			// The matrix is transposed so that multiplying it by (t³, t², t, 1) sums the
			// coefficient rows.
			m_Nodes[i].m = pm.transpose;

		}
	}
	
	
	
	public Vector3 GetPosition(float time)
	{
		if(time >= 1)
			return m_Nodes[m_Nodes.Length-1].position; 
		else if(time <= 0)
			return m_Nodes[0].position; 
		
		float dist = time * maxDistance;
		
		float curDist = 0;
		int i=0;
		
		// For example, with lengths 2 and 3, time 0.6 gives dist 3, the loop stops at i 1 with
		// curDist 2, and pt becomes 1/3.
		for(i=0; curDist+m_Nodes[i].distance<dist && i<m_Nodes.Length;i++)
			curDist += m_Nodes[i].distance;
		
		if(i>=(m_Nodes.Length-1))
			i = m_Nodes.Length-2;
		
		float pt = dist-curDist;
		
		pt /= m_Nodes[i].distance;
		
		Vector4 t =new Vector4(pt*pt*pt, pt*pt, pt, 1);
		return (Vector3)(m_Nodes[i].m * t);
	}
	
	
	Vector3 GetStartVelocity(int index)
	{
		Vector3 start = 3*(m_Nodes[index+1].position- m_Nodes[index].position)/m_Nodes[index].distance;
		return (start-m_Nodes[index+1].velocity) * 0.5f;
	}
	
	Vector3 GetEndVelocity(int index)
	{
		Vector3 end = 3*(m_Nodes[index].position- m_Nodes[index-1].position)/m_Nodes[index-1].distance;
		return (end-m_Nodes[index-1].velocity) * 0.5f;
	}
	
	

}
