/*
 * Scrolls textures over time, either by moving a material's texture offset or by shifting a mesh's
 * UV0 or UV2 coordinates, as listed in _Shifts. Start resolves each entry's material from the
 * renderer, shared or as a per-object copy, or takes the mesh from the MeshFilter. Update applies
 * _ShiftSpeed per second to every entry, and OnDestroy frees the copied materials and the mesh.
 */
using UnityEngine;

[System.Serializable]
public class ShiftData
{
    public ZALNORIA_Enums.EShiftChannels _Shift = ZALNORIA_Enums.EShiftChannels.MATERIAL;
    public Vector2 _ShiftSpeed = Vector2.zero;
    /// <summary>
    /// Texture property name passed to GetTextureOffset and SetTextureOffset; used only for
    /// material shifts.
    /// </summary>
    public string _TextureChannel = "_MainTex";
    public int _MaterialIndex = 0;
    public ZALNORIA_Enums.EMaterialInstance _MaterialType = ZALNORIA_Enums.EMaterialInstance.SHARED;
	public ZALNORIA_Enums.EUVChannel _UVChannel = ZALNORIA_Enums.EUVChannel.UV0;
	
	[HideInInspector]
	public Material m_Material;
}

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class ZALNORIA_UniversalShifter : MonoBehaviour
{
	public ShiftData[] _Shifts;
	
	Renderer m_CoRenderer;
	MeshFilter m_CoMeshFilter;
	Mesh m_Mesh;
	
	void Start () 
	{
		m_CoRenderer = renderer;
        m_CoMeshFilter = GetComponent<MeshFilter>();

		if(m_CoRenderer)
		{			
			foreach(ShiftData shiftData in _Shifts)
			{
				if(shiftData._Shift == ZALNORIA_Enums.EShiftChannels.MATERIAL)
				{					
					if(shiftData._MaterialType == ZALNORIA_Enums.EMaterialInstance.SHARED) 
					{
						// A shared material is used by every renderer that references it, so the
						// scroll shows wherever that material appears.
						shiftData.m_Material = m_CoRenderer.sharedMaterials[shiftData._MaterialIndex];
					}
					else 
					{
						// renderer.materials gives this renderer its own copies, which OnDestroy
						// later removes.
						shiftData.m_Material = m_CoRenderer.materials[shiftData._MaterialIndex];
					}		
				}
                else if ( m_CoMeshFilter )
                {
                    // MeshFilter.mesh gives this object its own mesh instance, so UV edits leave
                    // the asset untouched; all mesh entries share this one mesh.
                    m_Mesh = m_CoMeshFilter.mesh;
                }
			}
		}
	}

	void Update () 
	{
		foreach(ShiftData shiftData in _Shifts)
		{
            //We could also save the variable
            //If it was at the same material this could change nothing
            if (shiftData._Shift == ZALNORIA_Enums.EShiftChannels.MATERIAL)
            {
                Vector2 offset = shiftData.m_Material.GetTextureOffset(shiftData._TextureChannel);
                offset += shiftData._ShiftSpeed * Time.deltaTime;

                // Wraps only once a component leaves the range -1 to 1, and keeps its sign, e.g.
                // 1.25 becomes 0.25 and -1.5 becomes -0.5.
                if (offset.x > 1.0f || offset.x < -1.0f ||
                    offset.y > 1.0f || offset.y < -1.0f)
                {
                    offset.x %= 1.0f;
                    offset.y %= 1.0f;
                }

                shiftData.m_Material.SetTextureOffset(shiftData._TextureChannel, offset);
            }
            else
            {
                //Copy the vertices and change the UVs over time
                if( shiftData._UVChannel == ZALNORIA_Enums.EUVChannel.UV0 )
                {
                    // Mesh.uv returns a copy, so the array is shifted and then assigned back for
                    // the change to take effect.
                    Vector2[] uvs = m_Mesh.uv;
                    
                    for( int i = 0; i < uvs.Length; i++)
                    {
                        uvs[i] += shiftData._ShiftSpeed * Time.deltaTime;
                    }
                    
                    m_Mesh.uv = uvs;
                    m_CoMeshFilter.mesh = m_Mesh;
                }
                else
                {
                    // Any channel other than UV0 shifts the second UV set.
                    Vector2[] uvs = m_Mesh.uv2;
                    
                    for( int i = 0; i < uvs.Length; i++)
                    {
                        uvs[i] += shiftData._ShiftSpeed * Time.deltaTime;
                    }
                    
                    m_Mesh.uv2 = uvs;
                    m_CoMeshFilter.mesh = m_Mesh;
                }
            }
		}
	}

    void OnDestroy()
    {
        if (m_CoRenderer)
        {
            //instanced copies belong to this object, so they go with it; shared ones stay for the other renderers
            foreach (ShiftData shiftData in _Shifts)
            {
                if (shiftData._Shift == ZALNORIA_Enums.EShiftChannels.MATERIAL && shiftData._MaterialType == ZALNORIA_Enums.EMaterialInstance.INSTANCE)
                {
                    DestroyImmediate(shiftData.m_Material);
                }
            }
            // Destroyed only inside the renderer check, which matches Start, where the mesh is
            // fetched only when a renderer exists.
            if (m_Mesh)
                DestroyImmediate(m_Mesh);
        }
    }
}
