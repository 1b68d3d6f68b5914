// Stand-in for the Unity engine: built-in components (camera, renderers, colliders, physics, animation,
// audio source, legacy particles, navigation). They keep their state; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float depth { get; set; }

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                return Engine.SceneObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                return Engine.SceneObjects().Where(g => g.activeInHierarchy)
                    .Select(g => g.GetComponent<Camera>()).Where(c => c != null && c.enabled).ToArray();
            }
        }

        public static int allCamerasCount { get { return allCameras.Length; } }

        private float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            if (Mathf.Abs(halfHeight) < 1E-06f) halfHeight = 1E-06f;
            float sx = (local.x / (halfHeight * Aspect) + 1f) * 0.5f * Screen.width;
            float sy = (local.y / halfHeight + 1f) * 0.5f * Screen.height;
            return new Vector3(sx, sy, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float nx = position.x / Screen.width * 2f - 1f, ny = position.y / Screen.height * 2f - 1f;
            float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
            Vector3 local = new Vector3(nx * halfHeight * Aspect, ny * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
                return new Ray(origin, transform.forward);
            }
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
            // Unity starts this ray on the camera's near clip plane; this stub starts it at the
            // camera's own position.
            return new Ray(transform.position, far - transform.position);
        }


    }

    public class Renderer : Component
    {
        private Material _material;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        public Material material
        {
            get { return _material ?? (_material = new Material()); }
            set { _material = value; }
        }


        /// <summary>
        /// Unity returns every material of the renderer; this stub gives a one-element array, and
        /// its setter keeps only the first.
        /// </summary>
        public Material[] materials { get { return new[] { material }; } set { material = value.FirstOrDefault(); } }

        /// <summary>
        /// Unity bounds enclose the drawn mesh; this stub centres a box of lossy-scale size on the
        /// position, ignoring mesh and rotation.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; } = new Mesh();
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public Font font { get; set; }
        public FontStyle fontStyle { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

        /// <summary>
        /// Unity tests the collider's own shape; this stub tests only its axis-aligned bounds box.
        /// </summary>
        internal bool Raycast(Ray ray, out float distance)
        {
            return bounds.IntersectRay(ray, out distance);
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            // Unity's bounds enclose the rotated box; here rotation is ignored.
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size)); }
        }
    }

    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        public override Bounds bounds
        {
            // Unity lays the capsule along the axis chosen by direction; this stub always puts
            // height on Y.
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, new Vector3(radius * 2f, height, radius * 2f))); }
        }
    }

    public sealed class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public struct LayerMask
    {
        private static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>Layers are numbered by name as the game asks for them.</summary>
        public static int NameToLayer(string layerName)
        {
            lock (layers)
            {
                // Unity returns -1 for an undefined name; this stub adds the name and returns its
                // new number.
                int i = layers.IndexOf(layerName);
                if (i >= 0) return i;
                layers.Add(layerName);
                return layers.Count - 1;
            }
        }
    }

    /// <summary>Ray casts against the colliders' bounds.</summary>
    public static class Physics
    {
        /// <summary>
        /// Unity's default mask leaves out the Ignore Raycast layer; these overloads pass -1, so
        /// every layer is hit.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, -1); }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, -1); }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) { return RaycastAll(new Ray(origin, direction)); }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                    if (c.enabled && c.Raycast(ray, out float d) && d <= maxDistance)
                        hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
            }
            // Unity returns RaycastAll hits in no set order; this stub sorts them nearest first.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, -1); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, -1); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed { get; set; } = 1f;

    }

    /// <summary>Plays its clip on the game object; there is no sound device, so playing does nothing.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }

        public void Play() { }

        public void Pause() { }

        public void UnPause() { }
    }

    /// <summary>Legacy particle emitter (Unity 4).</summary>
    public sealed class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
        public bool enabled { get; set; } = true;
        public float minSize { get; set; }
        public float maxSize { get; set; }
        public float minEnergy { get; set; }
        public float maxEnergy { get; set; }
        public float minEmission { get; set; }
        public float maxEmission { get; set; }
        public Vector3 worldVelocity { get; set; }
        public Vector3 localVelocity { get; set; }

    }

    /// <summary>Legacy particle animator (Unity 4).</summary>
    public sealed class ParticleAnimator : Component
    {
        public bool autodestruct { get; set; }
    }

    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    /// <summary>Navigation agent (Unity 4, namespace UnityEngine): walks straight to its destination.</summary>
    public sealed class NavMeshAgent : Behaviour
    {
        private Vector3 _destination;
        public float speed { get; set; } = 3.5f;
        public float radius { get; set; } = 0.5f;
        public float acceleration { get; set; } = 8f;
        public bool updateRotation { get; set; } = true;
        /// <summary>
        /// Unity reports partial or invalid paths; this stub always reports a complete one.
        /// </summary>
        public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
        private bool hasPath;
        public Vector3 velocity { get; private set; }
        public NavMeshPath path { get; } = new NavMeshPath();

        public Vector3 destination
        {
            get { return _destination; }
            set { SetDestination(value); }
        }

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            path.corners = new[] { transform.position, target };
            hasPath = true;
            return true;
        }

        internal void Tick()
        {
            Vector3 before = transform.position;
            if (enabled && hasPath)
            {
                // Unity's agent speeds up by acceleration and avoids others by radius; this stub
                // moves at full speed straight to the destination.
                transform.position = Vector3.MoveTowards(before, _destination, speed * Time.deltaTime);
                if (transform.position == _destination) hasPath = false;
            }
            velocity = Time.deltaTime > 0f ? (transform.position - before) / Time.deltaTime : Vector3.zero;
        }
    }

    /// <summary>Navigation obstacle (Unity 4, namespace UnityEngine).</summary>
    public sealed class NavMeshObstacle : Behaviour
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text) { }
    }
}
