// Stand-in for Unity's physics queries (colliders as world boxes, raycasts, trigger enter/exit,
// CharacterController.Move), Rigidbody, Input fed by the host, and the Animator's parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.one;
        /// <summary>
        /// Scales by lossyScale but ignores rotation, so a rotated collider keeps the box it would
        /// have unrotated, unlike Unity, whose bounds enclose the rotated shape.
        /// </summary>
        public virtual Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var size = Vector3.Scale(LocalSize, new Vector3(MathF.Abs(s.x), MathF.Abs(s.y), MathF.Abs(s.z)));
                return new Bounds(transform.position + Vector3.Scale(LocalCenter, s), size);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2);
    }

    /// <summary>A thin box on the terrain's ground plane, as wide and deep as its TerrainData.</summary>
    public class TerrainCollider : Collider
    {
        public override Bounds bounds
        {
            get
            {
                var size = GetComponent<Terrain>()?.terrainData?.size ?? Vector3.one;
                var p = transform.position;
                return new Bounds(new Vector3(p.x + size.x / 2, p.y - 0.005f, p.z + size.z / 2), new Vector3(size.x, 0.01f, size.z));
            }
        }
    }

    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public float mass = 1f;
        public Vector3 velocity;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>An impulse: the velocity changes by force / mass at once.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic) velocity += force / mass;
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
        public Vector3 moveDirection { get; internal set; }
    }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public float stepOffset = 0.3f;
        public bool isGrounded { get; private set; }
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2);

        /// <summary>
        /// Moves the horizontal part, then the vertical part; a part that would overlap a solid collider
        /// (not this object's own or its children's) is not applied, except that a horizontal part climbs
        /// a ledge no higher than stepOffset when there is room above it.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            var flags = CollisionFlags.None;
            if (!enabled) return flags;
            isGrounded = false;
            Collider Blocker(Bounds box) => Physics.Colliders().FirstOrDefault(c => !c.isTrigger && !c.transform.IsChildOf(transform) && c.bounds.Intersects(box));
            // A blocked part is dropped whole in this stub, while Unity's controller slides along
            // the obstacle and moves as far as it can.
            foreach (var part in new[] { new Vector3(motion.x, 0, motion.z), new Vector3(0, motion.y, 0) })
            {
                if (part.sqrMagnitude == 0) continue;
                var moved = bounds;
                moved.center += part;
                var blocker = Blocker(moved);
                if (blocker != null && part.y == 0)
                {
                    var rise = blocker.bounds.max.y - moved.min.y + 1e-4f; // to a hair above the ledge
                    moved.center += Vector3.up * rise;
                    if (rise <= stepOffset && Blocker(moved) == null) { transform.position += part + Vector3.up * rise; continue; }
                }
                if (blocker == null) { transform.position += part; continue; }
                flags |= part.y < 0 ? CollisionFlags.Below : part.y > 0 ? CollisionFlags.Above : CollisionFlags.Sides;
                if (part.y < 0) isGrounded = true;
                var hit = new ControllerColliderHit { collider = blocker, moveDirection = part.normalized };
                foreach (var mb in GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnControllerColliderHit", hit);
            }
            return flags;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider == null ? null : (collider.attachedRigidbody?.transform ?? collider.transform);
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(builtIn, layerName);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static IEnumerable<Collider> Colliders() =>
            Engine.Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<Collider>().Where(c => c.enabled && c);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            var dir = direction.normalized;
            float best = maxDistance;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // Each collider is tested as its world bounds box, so a capsule's corners are hit
                // here, unlike Unity, which tests the collider's own shape.
                if (Enter(origin, dir, c.bounds) is float t && t <= best)
                {
                    best = t;
                    hitInfo = new RaycastHit { collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>Where a ray from outside enters a box (slab test); null if it misses or starts inside.</summary>
        static float? Enter(Vector3 o, Vector3 d, Bounds b)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float lo = b.min[i], hi = b.max[i];
                if (MathF.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo || o[i] > hi) return null;
                    continue;
                }
                float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            return tmax >= tmin && tmin >= 0 ? tmin : null;
        }

        internal static void UpdateTriggers()
        {
            var list = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < list.Count; i++)
                for (int j = i + 1; j < list.Count; j++)
                {
                    Collider a = list[i], b = list[j];
                    // Any overlapping pair with a trigger counts here, even between two static
                    // colliders (no Rigidbody or CharacterController on either), which Unity does
                    // not report.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.bounds.Intersects(b.bounds))
                        now.Add(a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a));
                }
            var before = touching;
            touching = now;
            foreach (var (a, b) in now.Where(p => !before.Contains(p))) Notify("OnTriggerEnter", a, b);
            var live = list.ToHashSet();
            foreach (var (a, b) in before.Where(p => !now.Contains(p) && live.Contains(p.Item1) && live.Contains(p.Item2))) Notify("OnTriggerExit", a, b);
        }

        static void Notify(string message, Collider a, Collider b)
        {
            foreach (var mb in a.GetComponents<MonoBehaviour>()) Engine.Send(mb, message, b);
            foreach (var mb in b.GetComponents<MonoBehaviour>()) Engine.Send(mb, message, a);
        }

        internal static void Reset() => touching = new HashSet<(Collider, Collider)>();
    }

    public enum KeyCode
    {
        None, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5,
        A = 97, C = 99, D = 100, L = 108, M = 109, N = 110, S = 115, T = 116, W = 119,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Home = 278, Mouse0 = 323,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<(KeyCode key, bool press)> queued = new List<(KeyCode, bool)>();
        internal static Vector2 mouseDelta, frameMouse;

        internal static void Press(KeyCode k) => queued.Add((k, true));
        internal static void Release(KeyCode k) => queued.Add((k, false));

        internal static void BeginFrame()
        {
            foreach (var (key, press) in queued)
            {
                if (press && held.Add(key)) down.Add(key);
                if (!press && held.Remove(key)) up.Add(key);
            }
            queued.Clear();
            frameMouse = mouseDelta;
            mouseDelta = Vector2.zero;
            InputSystem.InputAction.Dispatch(down);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); queued.Clear();
            mouseDelta = frameMouse = Vector2.zero;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        /// <summary>
        /// Horizontal and Vertical jump straight to -1, 0 or 1 from W, A, S and D only, whereas
        /// Unity smooths these axes and also reads the arrow keys; an unknown name gives 0 here,
        /// where Unity throws an ArgumentException.
        /// </summary>
        public static float GetAxis(string axisName) => axisName switch
        {
            "Mouse X" => frameMouse.x,
            "Mouse Y" => frameMouse.y,
            "Horizontal" => (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0),
            "Vertical" => (GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.S) ? 1 : 0),
            _ => 0,
        };
    }

    /// <summary>Holds parameters only; no state machine runs.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        T Get<T>(string name) => parameters.TryGetValue(name, out var v) && v is T t ? t : default;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => Get<bool>(name);
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => Get<int>(name);
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        /// <summary>
        /// The trigger stays true until set again, because no transition consumes it as Unity's
        /// state machine does.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
    }
}
