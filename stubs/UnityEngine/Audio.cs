// Stand-in for the engine's audio (UnityEngine): sources keep their settings and playing state by the clock; no sound is made.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool loop;
        public int priority = 128;
        public int playCount;
        bool m_playing, m_paused;
        float m_start, m_pausedAt;

        float Now { get { return Time.realtimeSinceStartup; } }

        // Playing ends when a clip of known length has run out (not looped), in real time scaled by the pitch.
        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_paused) return false;
                if (loop || clip == null || clip.length <= 0f || pitch == 0f) return true;
                return time < clip.length;
            }
        }

        public float time
        {
            get
            {
                if (!m_playing) return 0f;
                float t = ((m_paused ? m_pausedAt : Now) - m_start) * System.Math.Abs(pitch);
                if (loop && clip != null && clip.length > 0f) t %= clip.length;
                return t;
            }
            set { m_start = (m_paused ? m_pausedAt : Now) - value / (pitch != 0f ? System.Math.Abs(pitch) : 1f); }
        }

        public void Play() { m_playing = true; m_paused = false; m_start = Now; playCount++; }
        public void Stop() { m_playing = false; m_paused = false; }
        public void Pause() { if (m_playing && !m_paused) { m_paused = true; m_pausedAt = Now; } }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }
}
