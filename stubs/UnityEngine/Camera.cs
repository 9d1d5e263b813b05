// Stand-in for the engine's cameras (UnityEngine): projection maths from fieldOfView and Screen, visibility messages; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
        public RenderTexture targetTexture;

        // The first enabled camera on a live object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in Runtime.Live<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get { return Runtime.Live<Camera>().FindAll(c => c.enabled).ToArray(); }
        }

        float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * TargetWidth, rect.y * TargetHeight, rect.width * TargetWidth, rect.height * TargetHeight); }
        }

        public float aspect
        {
            get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
        }
        /// <summary>
        /// Does nothing, since aspect here is always worked out from pixelRect; in Unity this
        /// undoes an aspect set by hand.
        /// </summary>
        public void ResetAspect() { }

        public void Render() { }

        // Half sizes of the view at distance 1 (perspective) or at any distance (orthographic).
        float HalfH(float z) { return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0); }

        Vector3 ToView(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        Vector3 FromView(Vector3 local) { return transform.position + transform.rotation * local; }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = ToView(position);
            float hh = HalfH(v.z), hw = hh * aspect;
            return new Vector3(hw != 0f ? v.x / hw * 0.5f + 0.5f : 0.5f, hh != 0f ? v.y / hh * 0.5f + 0.5f : 0.5f, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfH(position.z), hw = hh * aspect;
            return FromView(new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
        }

        // A ray from the near plane through the point: from the camera's position (perspective) or along its forward axis (orthographic).
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 o = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(o, orthographic ? transform.rotation * Vector3.forward : o - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        // True unless the box lies wholly outside one of the view's planes.
        internal bool Sees(Bounds b)
        {
            Vector3 c = b.center, e = b.extents;
            Vector3[] p = new Vector3[8];
            for (int i = 0; i < 8; i++)
                p[i] = ToView(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z));
            float t = orthographic ? 0f : (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0), a = aspect;
            for (int plane = 0; plane < 6; plane++)
            {
                bool allOut = true;
                for (int i = 0; i < 8 && allOut; i++)
                {
                    Vector3 v = p[i];
                    float hh = orthographic ? orthographicSize : v.z * t, hw = hh * a;
                    bool inside;
                    switch (plane)
                    {
                        case 0: inside = v.z >= nearClipPlane; break;
                        case 1: inside = v.z <= farClipPlane; break;
                        case 2: inside = v.x >= -hw; break;
                        case 3: inside = v.x <= hw; break;
                        case 4: inside = v.y >= -hh; break;
                        default: inside = v.y <= hh; break;
                    }
                    if (inside) allOut = false;
                }
                if (allOut) return false;
            }
            return true;
        }

        static readonly ConditionalWeakTable<Renderer, object> s_seen = new ConditionalWeakTable<Renderer, object>();
        static readonly object s_mark = new object();

        internal static bool WasSeen(Renderer r) { object o; return s_seen.TryGetValue(r, out o); }

        // Renderers entering the main camera's view get OnBecameVisible, those leaving it OnBecameInvisible.
        internal static void CheckVisibility()
        {
            // Only the main camera counts here; Unity sends these messages when any camera starts
            // or stops seeing the renderer.
            Camera cam = main;
            if (cam == null) return;
            foreach (Renderer r in Runtime.Live<Renderer>())
            {
                if (r == null || !r.gameObject.activeInHierarchy) continue;
                bool was = WasSeen(r);
                bool now = r.enabled && cam.Sees(r.bounds);
                if (was == now) continue;
                if (now) s_seen.AddOrUpdate(r, s_mark); else s_seen.Remove(r);
                r.gameObject.SendMessage(now ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
