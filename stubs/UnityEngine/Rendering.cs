// Stand-in for the engine's rendering types (UnityEngine): renderers, materials, meshes and textures only store what they are given (mesh normals are dropped); lights and particles are bare types; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Renderer and MeshFilter copy their shared materials or mesh on the first read of materials
    /// or mesh and mark the owner in a weak table, so later reads use that same copy. Textures
    /// track only a size, which LoadImage reads from a file header and EncodeToPNG writes into a
    /// blank image.
    /// </summary>
    public enum TextureFormat { ARGB32 = 5 }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials = new Material[0];

        // Renderers whose materials are already their own copies (kept outside the fields, so a copy made by Instantiate makes its own).
        static readonly ConditionalWeakTable<Renderer, object> s_own = new ConditionalWeakTable<Renderer, object>();
        static readonly object s_mark = new object();

        // This renderer's own copies of its materials, made on first access.
        public Material[] materials
        {
            get
            {
                object o;
                if (!s_own.TryGetValue(this, out o))
                {
                    if (sharedMaterials.Length == 0) sharedMaterials = new Material[] { new Material("Default") };
                    Material[] m = new Material[sharedMaterials.Length];
                    for (int i = 0; i < m.Length; i++)
                    {
                        m[i] = sharedMaterials[i] != null ? new Material(sharedMaterials[i]) : new Material("Default");
                        m[i].name = (sharedMaterials[i] != null ? sharedMaterials[i].name : "Default") + " (Instance)";
                    }
                    sharedMaterials = m;
                    s_own.AddOrUpdate(this, s_mark);
                }
                return (Material[])sharedMaterials.Clone();
            }
        }

        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
        }

        // From the mesh of a MeshFilter on the object if any, else a unit box at the transform; scaled and rotated with it.
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                if (f != null && f.sharedMesh != null) { Bounds b = f.sharedMesh.bounds; return Physics.WorldBox(transform, b.center, b.size); }
                return Physics.WorldBox(transform, Vector3.zero, Vector3.one);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public Color startColor = Color.white, endColor = Color.white;

        public void SetPosition(int index, Vector3 position)
        {
            // An index past the end grows the array here, whereas Unity reports an error for an
            // index beyond its position count.
            if (index >= positions.Length) Array.Resize(ref positions, index + 1);
            positions[index] = position;
        }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class Material : Object
    {
        Dictionary<string, Texture> m_tex = new Dictionary<string, Texture>();
        Dictionary<string, Color> m_col = new Dictionary<string, Color>();
        Dictionary<string, Vector2> m_offset = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_scale = new Dictionary<string, Vector2>();

        public Material(string name) { this.name = name; }
        public Material(Material source)
        {
            name = source.name;
            m_tex = new Dictionary<string, Texture>(source.m_tex);
            m_col = new Dictionary<string, Color>(source.m_col);
            m_offset = new Dictionary<string, Vector2>(source.m_offset);
            m_scale = new Dictionary<string, Vector2>(source.m_scale);
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public Texture GetTexture(string propertyName) { Texture t; return m_tex.TryGetValue(propertyName, out t) ? t : null; }
        public void SetTexture(string propertyName, Texture texture) { m_tex[propertyName] = texture; }
        public Color GetColor(string propertyName) { Color c; return m_col.TryGetValue(propertyName, out c) ? c : Color.white; }
        public void SetColor(string propertyName, Color color) { m_col[propertyName] = color; }
        public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_offset.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_offset[propertyName] = offset; }
        public Vector2 GetTextureScale(string propertyName) { Vector2 v; return m_scale.TryGetValue(propertyName, out v) ? v : Vector2.one; }
        public void SetTextureScale(string propertyName, Vector2 scale) { m_scale[propertyName] = scale; }
    }

    public class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        Vector2[] m_uv = new Vector2[0], m_uv2 = new Vector2[0];
        Color[] m_colors = new Color[0];
        int[][] m_sub = new int[][] { new int[0] };
        public Bounds bounds;

        public Mesh() { }
        internal Mesh(Mesh m)
        {
            name = m.name; bounds = m.bounds;
            m_vertices = m.vertices; m_uv = m.uv; m_uv2 = m.uv2; m_colors = m.colors;
            m_sub = new int[m.m_sub.Length][];
            for (int i = 0; i < m_sub.Length; i++) m_sub[i] = (int[])m.m_sub[i].Clone();
        }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        // Setting the vertices recalculates the bounds, as in the engine; the arrays are copied both ways.
        public Vector3[] vertices { get { return Copy(m_vertices); } set { m_vertices = Copy(value); RecalculateBounds(); } }
        public Vector2[] uv { get { return Copy(m_uv); } set { m_uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_uv2); } set { m_uv2 = Copy(value); } }
        public Color[] colors { get { return Copy(m_colors); } set { m_colors = Copy(value); } }

        public int subMeshCount
        {
            get { return m_sub.Length; }
            set { int[][] s = new int[Math.Max(1, value)][]; for (int i = 0; i < s.Length; i++) s[i] = i < m_sub.Length ? m_sub[i] : new int[0]; m_sub = s; }
        }

        public int[] triangles
        {
            get { List<int> all = new List<int>(); foreach (int[] t in m_sub) all.AddRange(t); return all.ToArray(); }
            set { m_sub = new int[][] { Copy(value) }; }
        }
        public void SetTriangles(int[] triangles, int submesh)
        {
            // A submesh index past the last one adds submeshes here, whereas Unity reports the
            // index as out of bounds.
            if (submesh >= m_sub.Length) subMeshCount = submesh + 1;
            m_sub[submesh] = Copy(triangles);
        }

        public void Clear()
        {
            m_vertices = new Vector3[0]; m_uv = new Vector2[0]; m_uv2 = new Vector2[0];
            m_colors = new Color[0]; m_sub = new int[][] { new int[0] }; bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 lo = m_vertices[0], hi = m_vertices[0];
            foreach (Vector3 v in m_vertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
            Bounds b = new Bounds(); b.SetMinMax(lo, hi); bounds = b;
        }

        /// <summary>
        /// Both do nothing here, whereas Unity computes vertex normals from the triangles and
        /// reorders mesh data.
        /// </summary>
        public void RecalculateNormals() { }
        public void Optimize() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        static readonly ConditionalWeakTable<MeshFilter, object> s_own = new ConditionalWeakTable<MeshFilter, object>();
        static readonly object s_mark = new object();

        // This filter's own copy of its mesh, made on first access.
        public Mesh mesh
        {
            get
            {
                object o;
                if (!s_own.TryGetValue(this, out o))
                {
                    sharedMesh = sharedMesh != null ? new Mesh(sharedMesh) : new Mesh();
                    s_own.AddOrUpdate(this, s_mark);
                }
                return sharedMesh;
            }
            set { sharedMesh = value; s_own.AddOrUpdate(this, s_mark); }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class GUITexture : Behaviour
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }

    public class Texture : Object
    {
        internal int m_width, m_height;
        public virtual int width { get { return m_width; } }
        public virtual int height { get { return m_height; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_width = width; m_height = height; }
        /// <summary>
        /// The format and mipmap arguments are ignored here, whereas Unity uses them for the
        /// texture's storage.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { m_width = width; m_height = height; }

        // Takes the size from a PNG's IHDR chunk or a JPEG's frame header; the pixels are not kept.
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G'
                && data[12] == 'I' && data[13] == 'H' && data[14] == 'D' && data[15] == 'R')
            {
                m_width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                m_height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    int marker = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        m_height = (data[i + 5] << 8) | data[i + 6];
                        m_width = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }

        // A valid PNG of this size with every pixel transparent black.
        public byte[] EncodeToPNG()
        {
            int w = Math.Max(1, m_width), h = Math.Max(1, m_height);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            Be(ihdr, 0, w); Be(ihdr, 4, h);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + w * 4];
                for (int y = 0; y < h; y++) zs.Write(row, 0, row.Length);
            }
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Be(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            Be(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
            foreach (byte b in data) crc = Crc(crc, b);
            byte[] tail = new byte[4];
            Be(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            return crc;
        }

        /// <summary>
        /// Does nothing here, whereas Unity copies pixels from the active render target into the
        /// texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        RenderTexture(int width, int height) { m_width = width; m_height = height; }

        /// <summary>
        /// Each call makes a new texture and ignores depthBuffer, and ReleaseTemporary does
        /// nothing, whereas Unity reuses textures from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Light : Behaviour { }

    public class ParticleEmitter : Component { }

    public static class Gizmos
    {
        public static Color color = Color.white;
        /// <summary>
        /// Both draw nothing here, whereas Unity draws them in the scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
