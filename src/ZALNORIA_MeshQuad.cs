/*
 * Builds one four-vertex quad mesh facing along a chosen world axis and assigns it to the
 * MeshFilter. The quad is sized by _QuadSize, offset by the anchor, mapped to a UV rectangle, and
 * can be tinted with a single vertex colour. GenerateQuad runs in Start and from the Generate Quad
 * context menu. It reuses the same Mesh on each call, and OnDestroy destroys that mesh.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]

public class ZALNORIA_MeshQuad : MonoBehaviour {
	
	/*
	===============================
	Inspector fields
	===============================
	*/
	
	public ZALNORIA_Enums.EWorldAxes  _Axis;
	public ZALNORIA_Enums.EMeshAnchor _Anchor = ZALNORIA_Enums.EMeshAnchor.CENTER;
	
	public Vector2 _QuadSize = new Vector2(1f, 1f);
	public Rect    _UVs = new Rect(0, 0, 1, 1);
	
	public bool  _AssignVertexColors = false;
	public Color _VertexColor = Color.white;
	
	/*
	===============================
	Functionality
	===============================
	*/
	
	// The direction of the horizontal edges
	Vector3 m_vHorizontal;
	// The direction of the vertical edges
	Vector3 m_vVertical;
	// The origin offset scaled by the size
	Vector2 m_vAnchorOffset;
	
	Mesh m_Mesh;
	
	void Start()
	{		
		GenerateQuad();
	}

	[ ContextMenu( "Generate Quad" ) ]
	public void GenerateQuad(){
	
		// Set the axes on which the quad stands
		switch( _Axis ){	
			
			// Each axis picks the in-plane edge directions. With the winding below, the computed
			// normal points along that axis; for example, X_PLUS uses forward and up and faces +x.
			case ZALNORIA_Enums.EWorldAxes.X_PLUS:  { m_vHorizontal = Vector3.forward;  m_vVertical = Vector3.up; }    break;
			case ZALNORIA_Enums.EWorldAxes.X_MINUS: { m_vHorizontal = Vector3.back;     m_vVertical = Vector3.up; }    break;
			case ZALNORIA_Enums.EWorldAxes.Y_PLUS:  { m_vHorizontal = Vector3.right;    m_vVertical = Vector3.forward; }   break;
			case ZALNORIA_Enums.EWorldAxes.Y_MINUS: { m_vHorizontal = Vector3.right;    m_vVertical = Vector3.back; }      break;
			case ZALNORIA_Enums.EWorldAxes.Z_PLUS:  { m_vHorizontal = Vector3.left;     m_vVertical = Vector3.up; }    break;
			case ZALNORIA_Enums.EWorldAxes.Z_MINUS: { m_vHorizontal = Vector3.right;    m_vVertical = Vector3.up; }    break;
				
			// An unknown axis value leaves the existing mesh unchanged.
			default: return;
		}
		
		// Apply the anchor rules
		{	
			// Get the origin anchor offsets scaled by the quad size
			m_vAnchorOffset = Vector2.zero;
			
			// Offsets move the named edge or corner to the origin. For example, BOTTOM_LEFT with
			// size 2x1 gives an offset of (1, 0.5), so the quad spans 0 to 2 horizontally and 0 to
			// 1 vertically. A middle anchor keeps 0 on that axis.
			if( 
				_Anchor == ZALNORIA_Enums.EMeshAnchor.BOTTOM_LEFT || 
				_Anchor == ZALNORIA_Enums.EMeshAnchor.BOTTOM_MIDDLE || 
				_Anchor == ZALNORIA_Enums.EMeshAnchor.BOTTOM_RIGHT
			) m_vAnchorOffset.y = _QuadSize.y * 0.5f;
			
			if( 
				_Anchor == ZALNORIA_Enums.EMeshAnchor.TOP_LEFT || 
				_Anchor == ZALNORIA_Enums.EMeshAnchor.TOP_MIDDLE || 
				_Anchor == ZALNORIA_Enums.EMeshAnchor.TOP_RIGHT
			) m_vAnchorOffset.y = -_QuadSize.y * 0.5f;
			
			if( 
				_Anchor == ZALNORIA_Enums.EMeshAnchor.TOP_LEFT || 
				_Anchor == ZALNORIA_Enums.EMeshAnchor.MIDDLE_LEFT || 
				_Anchor == ZALNORIA_Enums.EMeshAnchor.BOTTOM_LEFT
			) m_vAnchorOffset.x = _QuadSize.x * 0.5f;
			
			if( 
				_Anchor == ZALNORIA_Enums.EMeshAnchor.TOP_RIGHT || 
				_Anchor == ZALNORIA_Enums.EMeshAnchor.MIDDLE_RIGHT || 
				_Anchor == ZALNORIA_Enums.EMeshAnchor.BOTTOM_RIGHT
			) m_vAnchorOffset.x = -_QuadSize.x * 0.5f;	
		}
	
		// Generate the mesh
		Vector3[] 	m_Vertices = new Vector3[ 4 ];
		Vector2[] 	m_TextureCoords = new Vector2[ 4 ];
		// The vertices are ordered top-left, top-right, bottom-left, bottom-right. Triangles 0-1-2
		// and 1-3-2 share the 1-2 diagonal.
		int[] 		m_Triangles = new int[ 6 ]{ 0, 1, 2, 1, 3, 2 };
		
		// Calculate vertex positions in local space
		m_Vertices[ 0 ]  = m_vHorizontal * ( -_QuadSize.x * 0.5f + m_vAnchorOffset.x )	+ m_vVertical * (  _QuadSize.y * 0.5f + m_vAnchorOffset.y ); 
		m_Vertices[ 1 ]  = m_vHorizontal * (  _QuadSize.x * 0.5f + m_vAnchorOffset.x ) 	+ m_vVertical * (  _QuadSize.y * 0.5f + m_vAnchorOffset.y );
		m_Vertices[ 2 ]  = m_vHorizontal * ( -_QuadSize.x * 0.5f + m_vAnchorOffset.x )	+ m_vVertical * ( -_QuadSize.y * 0.5f + m_vAnchorOffset.y );
		m_Vertices[ 3 ]  = m_vHorizontal * (  _QuadSize.x * 0.5f + m_vAnchorOffset.x )	+ m_vVertical * ( -_QuadSize.y * 0.5f + m_vAnchorOffset.y );
		
		// Assign UV map
		m_TextureCoords[ 0 ] = new Vector2( _UVs.x , 				 _UVs.y + _UVs.height );
		// UVs follow the same corner order, so the rectangle's y + height lands on the top edge.
		m_TextureCoords[ 1 ] = new Vector2( _UVs.x + _UVs.width ,  _UVs.y + _UVs.height );	
		m_TextureCoords[ 2 ] = new Vector2( _UVs.x , 				 _UVs.y);
		m_TextureCoords[ 3 ] = new Vector2( _UVs.x + _UVs.width , 	 _UVs.y );
	
		// Reuse an existing mesh if it was created
		if( !m_Mesh ) m_Mesh = new Mesh();
		
		// Update the mesh
		m_Mesh.vertices = m_Vertices;
		
		// Assign vertex colors
		if(_AssignVertexColors){
			
			// Colours are assigned only while the option is on; a reused mesh keeps any colours
			// set earlier.
			Color[] colors = new Color[m_Vertices.Length];
			for( int i = 0; i < colors.Length; ++i) colors[i] = _VertexColor;
			
			m_Mesh.colors = colors;
		}
		
		m_Mesh.uv = m_TextureCoords;
		m_Mesh.triangles = m_Triangles;
		m_Mesh.RecalculateNormals();
		m_Mesh.RecalculateBounds();
		m_Mesh.name = "ZALNORIA_QuadMesh";
	
		// Apply to the mesh filter
		GetComponent<MeshFilter>().mesh = m_Mesh;
	}
	
	void OnDestroy(){
	
		// Frees the generated mesh together with the component.
		Destroy( m_Mesh );
	}	
}
