// Stand-in for the engine's audio (UnityEngine): sources keep their settings and count their plays; no sound is made.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name, float length) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public int priority = 128;
        public int playCount;

        public void Play() { playCount++; }
        public void Stop() { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }
}
