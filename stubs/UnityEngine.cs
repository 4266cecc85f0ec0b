// Stand-in for the Unity engine: only what the mod calls, a plain physics step and no renderer.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere }
    public enum ForceMode { Acceleration, VelocityChange }
    public enum LightType { Point }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public float magnitude => System.MathF.Sqrt(x * x + y * y + z * z);
        // As in Unity, a zero vector stays zero.
        public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : default;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
        public static Vector3 operator -(Vector3 a) => a * -1f;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color cyan => new Color(0f, 1f, 1f);
        public static Color red => new Color(1f, 0f, 0f);
        public static Color white => new Color(1f, 1f, 1f);
        public override string ToString() => $"({r:F2}, {g:F2}, {b:F2}, {a:F2})";
    }

    public class Object
    {
        private static int lastId;
        private int id = ++lastId;
        internal bool destroyed;
        public string name;

        public int GetInstanceID() => id;

        public static void Destroy(Object obj)
        {
            // Unity defers destruction to the end of the frame and destroys the children too; here
            // the object goes at once and its children stay in the scene.
            obj.destroyed = true;
            if (obj is Component c) c.gameObject.components.Remove(c);
            GameObject.Scene.Remove(obj as GameObject);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Shallow: unlike Unity, a copied GameObject shares its component list and transform
            // and is not added to the scene.
            T copy = (T)original.MemberwiseClone();
            copy.id = ++lastId;
            return copy;
        }

        // As in Unity, a destroyed object, or a component of one, equals null.
        private static Object Alive(Object o) => o is null || o.destroyed || o is Component c && c.gameObject.destroyed ? null : o;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Alive(a), Alive(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
    }

    public class GameObject : Object
    {
        public static readonly List<GameObject> Scene = new List<GameObject>();
        private static Mesh sphereMesh;
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Scene.Add(this);
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            // Blank placeholder art: a closed mesh of four triangles.
            sphereMesh ??= new Mesh { triangles = new[] { 0, 1, 2, 0, 2, 3, 0, 3, 1, 1, 3, 2 } };
            go.AddComponent<MeshFilter>().sharedMesh = sphereMesh;
            go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Universal Render Pipeline/Lit"));
            go.AddComponent<Collider>();
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        public Transform parent;

        public bool IsChildOf(Transform other) => ReferenceEquals(this, other) || parent is not null && parent.IsChildOf(other);
    }

    public class Collider : Component
    {
        public Rigidbody attachedRigidbody => gameObject.GetComponent<Rigidbody>();
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic;
        private Vector3 acceleration, velocityChange, angularAcceleration, angularChange;

        public Vector3 worldCenterOfMass => transform.position;

        public void AddForce(Vector3 force, ForceMode mode) =>
            (mode == ForceMode.Acceleration ? ref acceleration : ref velocityChange) += force;

        public void AddTorque(Vector3 torque, ForceMode mode) =>
            (mode == ForceMode.Acceleration ? ref angularAcceleration : ref angularChange) += torque;

        internal void Step(float step)
        {
            // Only the floor at y = 0 stops a body; there are no collisions or drag, so spin never
            // decays, unlike Unity's default angular drag.
            velocity += velocityChange + (acceleration + Physics.gravity) * step;
            angularVelocity += angularChange + angularAcceleration * step;
            acceleration = velocityChange = angularAcceleration = angularChange = default;
            Vector3 p = transform.position + velocity * step;
            if (p.y < 0f) p.y = velocity.y = 0f;
            transform.position = p;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        private static IEnumerable<T> All<T>() => GameObject.Scene.SelectMany(g => g.components).OfType<T>();

        public static Collider[] OverlapSphere(Vector3 center, float radius) =>
            All<Collider>().Where(c => (c.transform.position - center).magnitude <= radius).ToArray();

        public static void Simulate(float step)
        {
            foreach (Rigidbody rb in All<Rigidbody>())
                if (!rb.isKinematic) rb.Step(step);
        }
    }

    public class Mesh : Object
    {
        private int[] tris;

        public int[] triangles { get => (int[])tris.Clone(); set => tris = (int[])value.Clone(); }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class Shader : Object
    {
        // The game renders with the Universal Render Pipeline.
        public static Shader Find(string name) =>
            name is "Universal Render Pipeline/Lit" or "Universal Render Pipeline/Unlit" ? new Shader { name = name } : null;
    }

    public class Material(Shader shader) : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public readonly Shader shader = shader;

        /// <summary>
        /// Unity maps color to the shader's main colour, _BaseColor for URP Lit; here it is always
        /// _Color, and HasProperty accepts both names for any shader.
        /// </summary>
        public Color color { get => colors.GetValueOrDefault("_Color"); set => colors["_Color"] = value; }
        public bool HasProperty(string name) => name is "_Color" or "_BaseColor";
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Light : Component
    {
        public LightType type;
        public float range, intensity;
        public Color color;
    }

    public static class Random
    {
        private static readonly System.Random rng = new System.Random();

        public static float value => (float)rng.NextDouble();
        public static float Range(float min, float max) => min + value * (max - min);

        // Only points inside the ball are kept, so that every direction is as likely.
        public static Vector3 onUnitSphere => new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)) is var v
            && v.magnitude is > 0.01f and <= 1f ? v.normalized : onUnitSphere;
    }

    public static class Time
    {
        public static float time;
    }
}
