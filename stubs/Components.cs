// Stand-in for the engine's components and assets (UnityEngine): renderers, text, collider, audio
// and video. Nothing is drawn; devices write what they were asked to do.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        Material shared;
        public Material material { get => shared ??= new Material(); set => shared = value; }
    }

    /// <summary>The positions it has are kept when positionCount changes; two by default.</summary>
    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public float startWidth = 1, endWidth = 1;
        public Color startColor = Color.white, endColor = Color.white;
        public bool loop;
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < positions.Length) positions[index] = position; }
        public Vector3 GetPosition(int index) => index >= 0 && index < positions.Length ? positions[index] : Vector3.zero;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
        public bool flipX;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Collider2D : Component
    {
        public bool enabled = true;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string property, float value) => values[property] = value;
        public void SetColor(string property, Color value) => values[property] = value;
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    /// <summary>Plays nothing: each clip is written as a line, and no source is ever busy.</summary>
    public class AudioSource : Behaviour
    {
        public bool loop;
        public float volume = 1, pitch = 1;
        public bool isPlaying => false;
        public void PlayOneShot(AudioClip clip) =>
            Engine.Output.WriteLine(FormattableString.Invariant($"sound {(clip is null ? "none" : clip.name)} pitch {pitch:0.###} volume {volume:0.###}"));
    }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane }

    /// <summary>Plays a file that exists at url; nothing is decoded, so it ends on the next frame.</summary>
    public class VideoPlayer : Behaviour
    {
        public string url = "";
        public VideoRenderMode renderMode;
        public float targetCameraAlpha = 1;
        int playedAt = -1;
        public void Play()
        {
            if (playedAt < 0 && File.Exists(url))
            {
                playedAt = Time.frameCount;
                Engine.Output.WriteLine("video " + Path.GetFileName(url));
            }
        }
        public bool isPlaying => playedAt == Time.frameCount;
    }
}
