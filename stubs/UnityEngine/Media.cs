// Stands in for the Unity engine: textures, materials, audio, animation, trails, video, UI text, Social and the Android bridge; they hold their values and log what they would do.

namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture
    {
        internal static readonly byte[] BlankPng = { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0, 31, 21, 196, 137, 0, 0, 0, 11, 73, 68, 65, 84, 120, 156, 99, 96, 0, 2, 0, 0, 5, 0, 1, 122, 94, 171, 63, 0, 0, 0, 0, 73, 69, 78, 68, 174, 66, 96, 130 };
    }

    public class Shader : Object
    {
        Shader() { }
        /// <summary>
        /// Any name yields a new shader here. Unity's Shader.Find returns null when no shader has
        /// that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public void Play() { Debug.Log("AudioSource.Play " + (clip ? clip.name : "none") + " volume " + volume); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1) =>
            Debug.Log("PlayClipAtPoint " + (clip ? clip.name : "none") + " at " + position + " volume " + volume);
    }

    public class AnimationClip : Object
    {
        public float length = 1;
        public AnimationClip() { }
        public AnimationClip(string name) { this.name = name; }
    }

    // Plays for its clip's length in scaled time.
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        long end;
        public bool isPlaying => Time.micro < end;
        public bool Play()
        {
            Debug.Log("Animation.Play " + (clip ? clip.name : "none") + " on " + name);
            end = Time.micro + Time.Micro(clip ? clip.length : 0);
            return clip;
        }
        public void Stop() => end = 0;
    }

    public class Renderer : Component { }

    public class TrailRenderer : Renderer
    {
        public float time = 5;
    }

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }
        /// <summary>
        /// No Java is reached here: every static field read and static call gives the type's
        /// default value, whereas Unity's versions call into the Android runtime.
        /// </summary>
        public T GetStatic<T>(string fieldName) => default;
        public T CallStatic<T>(string methodName, params object[] args) => default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    // The platform's game service: its UIs are logged.
    public static class Social
    {
        public static void ShowLeaderboardUI() => Debug.Log("Social.ShowLeaderboardUI");
        public static void ShowAchievementsUI() => Debug.Log("Social.ShowAchievementsUI");
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public string url;
        public bool isLooping;
        public void Play() => Debug.Log("VideoPlayer.Play " + url + (isLooping ? " (loop)" : ""));
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}
