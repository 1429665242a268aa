// Stand-in for UnityEngine (Unity engine): Debug (lines kept for the host), Screen, Handheld,
// Camera, Renderer/MeshRenderer/SkinnedMeshRenderer, Mesh, Collider2D, Rigidbody, the attributes
// and enums the game's scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Every logged line, in order; the host drains it.</summary>
        public static readonly List<string> Lines = new List<string>();

        /// <summary>
        /// Unlike Unity, which writes to its console, this stub only appends the text to Lines.
        /// Warnings and errors are marked by a text prefix rather than a log type.
        /// </summary>
        public static void Log(object message) { Lines.Add(Text(message)); }
        public static void LogWarning(object message) { Lines.Add("Warning: " + Text(message)); }
        public static void LogError(object message) { Lines.Add("Error: " + Text(message)); }
        public static void LogException(Exception exception) { Lines.Add("Error: " + Text(exception)); }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }

    public static class Screen
    {
        /// <summary>Screen size in pixels; the host may change it (default 480 x 800).</summary>
        public static int width { get; set; } = 480;
        public static int height { get; set; } = 800;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        internal static void Reset()
        {
            width = 480;
            height = 800;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Handheld
    {
        /// <summary>How many times the game asked to clear the shader cache.</summary>
        public static int ShaderCacheClears;

        public static void ClearShaderCache() { ShaderCacheClears++; }
    }

    /// <summary>An orthographic view: world units per pixel = 2 * orthographicSize / Screen.height,
    /// centred on the camera's position.</summary>
    public sealed class Camera : Behaviour
    {
        [SerializeField] bool ortho = true;
        [SerializeField] float orthoSize = 1f;

        public bool orthographic { get { return ortho; } set { ortho = value; } }
        public float orthographicSize { get { return orthoSize; } set { orthoSize = value; } }

        /// <summary>
        /// Both conversions use this orthographic scale even when orthographic is false, and they
        /// ignore rotation. Unity projects in perspective for a non-orthographic camera and applies
        /// the camera's rotation.
        /// </summary>
        float UnitsPerPixel { get { return 2f * orthoSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            var p = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(p.x + (screen.x - Screen.width / 2f) * k,
                               p.y + (screen.y - Screen.height / 2f) * k,
                               screen.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var p = transform.position;
            float k = UnitsPerPixel;
            return new Vector3((world.x - p.x) / k + Screen.width / 2f,
                               (world.y - p.y) / k + Screen.height / 2f,
                               world.z - p.z);
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool rendererEnabled = true;

        public bool enabled { get { return rendererEnabled; } set { rendererEnabled = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh mesh;

        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    public sealed class Mesh : Object
    {
        Vector3[] meshVertices = new Vector3[0];
        int[] meshTriangles = new int[0];

        /// <summary>A copy of the vertices, like Unity; assign to change them.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])meshVertices.Clone(); }
            set { meshVertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        /// <summary>A copy of the triangle indices (three per triangle); assign to change them.</summary>
        public int[] triangles
        {
            get { return (int[])meshTriangles.Clone(); }
            // Indices are not checked against the vertex count here, unlike Unity, which refuses
            // triangles that point past the last vertex.
            set { meshTriangles = value == null ? new int[0] : (int[])value.Clone(); }
        }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D { }

    public class Rigidbody : Component
    {
        [SerializeField] bool kinematic;

        public bool isKinematic { get { return kinematic; } set { kinematic = value; } }
    }

    // ---- Attributes ------------------------------------------------------------------------

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public readonly string componentMenu;
        public AddComponentMenu(string menuName) { componentMenu = menuName; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }

    // ---- Enums -----------------------------------------------------------------------------

    [Flags]
    public enum HideFlags
    {
        HideInHierarchy = 1,
    }

    public enum TextAnchor { MiddleLeft, MiddleCenter, MiddleRight, LowerLeft }
}
