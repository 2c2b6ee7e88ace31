// Stand-in for the engine's runtime services (UnityEngine): time, input, the camera, the
// application, logging, JsonUtility (handed on to Newtonsoft.Json) and the attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>A fixed frame of 1/60 s.</summary>
    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 in this stub, while Unity reports the real length of each frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Reset() { time = 0; frameCount = 0; }
        internal static void Advance()
        {
            if (frameCount > 0) time += deltaTime;
            frameCount++;
        }
    }

    public enum KeyCode
    {
        None, Space, Escape, Return,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    /// <summary>Buttons and keys as the host holds them; down and up are read against the last frame.</summary>
    public static class Input
    {
        internal static bool[] held = new bool[3], was = new bool[3], now = new bool[3];
        internal static HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysWere = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; }

        internal static void Reset()
        {
            held = new bool[3]; was = new bool[3]; now = new bool[3];
            keysHeld = new HashSet<KeyCode>(); keysWere = new HashSet<KeyCode>(); keysNow = new HashSet<KeyCode>();
            mousePosition = Vector3.zero;
        }

        internal static void Advance()
        {
            was = now; now = (bool[])held.Clone();
            keysWere = keysNow; keysNow = new HashSet<KeyCode>(keysHeld);
        }

        public static bool GetMouseButton(int button) => now[button];
        public static bool GetMouseButtonDown(int button) => now[button] && !was[button];
        public static bool GetMouseButtonUp(int button) => !now[button] && was[button];
        public static bool GetKeyDown(KeyCode key) => keysNow.Contains(key) && !keysWere.Contains(key);
        public static bool anyKey => keysNow.Count > 0 || now.Any(b => b);
    }

    /// <summary>An orthographic camera looking down z.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 20;
        public int pixelWidth = 1920, pixelHeight = 1080;
        public Color backgroundColor;
        /// <summary>
        /// This returns the first active Camera found, unlike Unity, which looks for the camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();

        float halfHeight => orthographicSize;
        float halfWidth => orthographicSize * pixelWidth / pixelHeight;

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var p = transform.position;
            return new Vector3(p.x + (v.x * 2 - 1) * halfWidth, p.y + (v.y * 2 - 1) * halfHeight, p.z + v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var p = transform.position;
            // z is always 0 here, while Unity gives the depth from the camera.
            return new Vector3(((w.x - p.x) / halfWidth + 1) / 2 * pixelWidth, ((w.y - p.y) / halfHeight + 1) / 2 * pixelHeight, 0);
        }
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = "";
        public static string streamingAssetsPath { get; set; } = "";
        /// <summary>
        /// Only logs the address instead of opening it, which lets tests assert on the log.
        /// </summary>
        public static void OpenURL(string url) => Engine.Output.WriteLine("OpenURL: " + url);
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Output.WriteLine(message);
    }

    public static class JsonUtility
    {
        /// <summary>Public and [SerializeField] fields only; objects are made without a constructor unless they have one without arguments.</summary>
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type) =>
                type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)))).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type type)
            {
                var c = base.CreateObjectContract(type);
                if (type.GetConstructor(Type.EmptyTypes) == null)
                {
                    c.OverrideCreator = null;
                    c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(type);
                }
                return c;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
        public static T FromJson<T>(string json)
        {
            var obj = JsonConvert.DeserializeObject<T>(json, settings);
            if (obj != null) Serializer.FillEmpty(obj);
            return obj;
        }
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// The type is ignored, while Unity adds the required component on AddComponent.
    /// </summary>
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }
}
