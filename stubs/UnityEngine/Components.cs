// Stand-in for Unity's built-in components and assets (not Unity): renderers, camera, audio and a
// small 2D physics step, with only the members that the game's scripts, the example and the tests use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Art is a blank placeholder named after its path.</summary>
    public class Sprite : Object { }
    public class Texture : Object { }
    public class AudioClip : Object { }
    public class PhysicsMaterial2D : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        internal Material Copy() => (Material)MemberwiseClone();
    }

    public class Renderer : Component
    {
        Material instance;
        public bool enabled = true;
        /// <summary>Each renderer has its own material, as Unity's renderer.material gives.</summary>
        public Material material { get => instance ??= new Material { name = name }; set => instance = value; }
        internal override Component CloneComponent()
        {
            var c = (Renderer)base.CloneComponent();
            c.instance = instance?.Copy();
            return c;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public readonly Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor, endColor;
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class Animator : Behaviour { }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        /// <summary>Enabled cameras on active objects.</summary>
        public static Camera[] allCameras => Engine.ActiveObjects().SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).ToArray();
        public static Camera main => allCameras.FirstOrDefault(c => c.tag == "MainCamera");
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying;
        /// <summary>The last one-shot sound, and how many were played.</summary>
        public AudioClip lastOneShot;
        public int oneShots;
        /// <summary>
        /// Playing makes no sound here, and isPlaying stays true until Stop even for a clip that
        /// does not loop; Unity clears it when such a clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip sound)
        {
            lastOneShot = sound;
            oneShots++;
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        RigidbodyType2D type;
        public Vector2 velocity;
        public float angularVelocity;
        public bool freezeRotation;
        public RigidbodyType2D bodyType
        {
            get => type;
            set
            {
                type = value;
                if (value == RigidbodyType2D.Static) { velocity = Vector2.zero; angularVelocity = 0; }
            }
        }
    }

    /// <summary>A box of the given size (scaled with the object) around its position.</summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 size = new Vector2(1, 1);
        /// <summary>
        /// Only the collider's own object and its direct parent are searched for a body here;
        /// Unity's attached body can be on any ancestor.
        /// </summary>
        internal Rigidbody2D body => GetComponent<Rigidbody2D>() ?? transform.parent?.GetComponent<Rigidbody2D>();
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Rigidbody2D rigidbody;
    }

    public class Joint2D : Behaviour
    {
        Rigidbody2D body;
        internal float attachDistance;
        public Rigidbody2D connectedBody
        {
            get => body;
            set
            {
                body = value;
                if (value != null) attachDistance = (value.transform.position - transform.position).magnitude;
            }
        }
        internal virtual float ropeLength => attachDistance;
    }

    public class AnchoredJoint2D : Joint2D { }

    public class SpringJoint2D : AnchoredJoint2D
    {
        public float distance;
        internal override float ropeLength => distance > 0 ? distance : attachDistance;
    }

    /// <summary>
    /// One physics step: gravity and velocity move Dynamic bodies, a connected body hangs from its
    /// joint at the rope length, and overlaps that begin send trigger or collision messages.
    /// </summary>
    public static class Physics2D
    {
        static readonly Vector2 gravity = new Vector2(0, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var objects = Engine.ActiveObjects();
            foreach (var rb in objects.SelectMany(g => g.GetComponents<Rigidbody2D>()).Where(b => b.bodyType != RigidbodyType2D.Static))
            {
                if (rb.bodyType == RigidbodyType2D.Dynamic) rb.velocity += gravity * dt;
                rb.transform.position += (Vector3)(rb.velocity * dt);
                if (!rb.freezeRotation && rb.angularVelocity != 0)
                    rb.transform.rotation = Quaternion.Euler(0, 0, rb.transform.eulerAngles.z + rb.angularVelocity * dt);
            }
            foreach (var joint in objects.SelectMany(g => g.GetComponents<Joint2D>()).Where(j => j.enabled && j.connectedBody != null))
            {
                var rb = joint.connectedBody;
                if (rb.bodyType != RigidbodyType2D.Dynamic) continue;
                Vector3 anchor = joint.transform.position, d = rb.transform.position - anchor;
                d.z = 0;
                float length = joint.ropeLength;
                // A body nearer than the rope length moves freely here, while Unity's spring joint
                // also pushes it back out to its distance.
                if (d.magnitude <= length || d.magnitude == 0) continue;
                Vector3 radial = d.normalized;
                rb.transform.position = new Vector3(anchor.x + radial.x * length, anchor.y + radial.y * length, rb.transform.position.z);
                float outward = Vector3.Dot(rb.velocity, radial);
                if (outward > 0) rb.velocity -= (Vector2)(radial * outward);
            }
            var colliders = objects.SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled).ToList();
            // A pair that stops touching is dropped without a message in this stub; Unity sends
            // OnTriggerExit2D or OnCollisionExit2D.
            touching.RemoveWhere(p => !colliders.Contains(p.Item1) || !colliders.Contains(p.Item2) || !Overlap(p.Item1, p.Item2));
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ba = a.body, bb = b.body;
                    bool moving = ba != null && ba.bodyType != RigidbodyType2D.Static || bb != null && bb.bodyType != RigidbodyType2D.Static;
                    if (!moving || ba == bb || touching.Contains((a, b)) || !Overlap(a, b)) continue;
                    touching.Add((a, b));
                    if (a.isTrigger || b.isTrigger)
                    {
                        Engine.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                        Engine.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        // Solid colliders only get the message here; unlike Unity, nothing pushes
                        // them apart or stops their motion.
                        Engine.SendToObject(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject, rigidbody = bb });
                        Engine.SendToObject(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject, rigidbody = ba });
                    }
                }
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector3 pa = a.transform.position, pb = b.transform.position, sa = a.transform.lossyScale, sb = b.transform.lossyScale;
            float w = (Math.Abs(a.size.x * sa.x) + Math.Abs(b.size.x * sb.x)) / 2, h = (Math.Abs(a.size.y * sa.y) + Math.Abs(b.size.y * sb.y)) / 2;
            // Rotation is ignored in this overlap test, unlike Unity's rotated colliders.
            return w > 0 && h > 0 && Math.Abs(pa.x - pb.x) <= w && Math.Abs(pa.y - pb.y) <= h;
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        /// <summary>A blank placeholder sprite named after the asked name.</summary>
        public Sprite GetSprite(string name)
        {
            // Any name gives a sprite here, and the same one on each call; Unity gives null for a
            // name that is not in the atlas.
            if (!sprites.TryGetValue(name, out var s)) sprites[name] = s = new Sprite { name = name };
            return s;
        }
    }
}
