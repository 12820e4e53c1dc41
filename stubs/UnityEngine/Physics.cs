// Stands in for Unity's physics: Rigidbody, box colliders, triggers, collision messages, with a plain integrator.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        internal Vector3 force;

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            force += f;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        // World axis-aligned box; rotation is ignored.
        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale, c = transform.position;
            Vector3 h = Vector3.Scale(size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))) / 2;
            min = c - h;
            max = c + h;
        }
    }

    public class Collision
    {
        /// <summary>
        /// Carries no contact data in this stub, unlike Unity's Collision, which gives the
        /// contacts, the other collider and the relative velocity.
        /// </summary>
        internal Collision() { }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        const float Depth = 0.1f;
        static HashSet<(Rigidbody, BoxCollider)> contacts = new HashSet<(Rigidbody, BoxCollider)>(), triggers = new HashSet<(Rigidbody, BoxCollider)>();

        internal static void Reset() { contacts.Clear(); triggers.Clear(); }

        static bool Live(Component c) => !c.destroyed && !c.gameObject.destroyed && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset;

        static void Tell(GameObject g, string msg, object arg)
        {
            foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour) Engine.Send(c, msg, arg);
        }

        internal static void Step(float dt)
        {
            var bodies = new List<Rigidbody>();
            var boxes = new List<BoxCollider>();
            foreach (var g in Engine.SceneObjects)
                foreach (var c in g.comps)
                    if (c is Rigidbody rb && Live(rb)) bodies.Add(rb);
                    else if (c is BoxCollider bc && Live(bc)) boxes.Add(bc);

            var touching = new HashSet<(Rigidbody, BoxCollider)>();
            foreach (var rb in bodies)
            {
                var own = rb.GetComponent<BoxCollider>();
                if (rb.isKinematic) { rb.force = Vector3.zero; continue; }
                float before = own is null ? 0 : Bottom(own);
                Vector3 acc = rb.force / rb.mass + (rb.useGravity ? gravity : Vector3.zero);
                rb.force = Vector3.zero;
                rb.velocity += acc * dt;
                rb.transform.position += rb.velocity * dt;
                if (own is null) continue;
                foreach (var box in boxes)
                {
                    if (box.isTrigger || box.GetComponent<Rigidbody>() != null) continue;   // no body-body contact
                    box.Bounds(out var min, out var max);
                    Vector3 p = rb.transform.position;
                    if (p.x < min.x || p.x > max.x || p.z < min.z || p.z > max.z) continue;
                    float bottom = Bottom(own);
                    if (bottom >= max.y + 1e-4f || (before < max.y - Depth && bottom < min.y)) continue;
                    // Contact is resolved only by lifting a body onto a static box's top, with no
                    // sideways push, and only OnCollisionEnter is sent, whereas Unity also sends
                    // OnCollisionStay and OnCollisionExit.
                    rb.transform.position = p + new Vector3(0, max.y - bottom, 0);
                    var v = rb.velocity;
                    if (v.y < 0) { v.y = 0; rb.velocity = v; }
                    touching.Add((rb, box));
                    if (!contacts.Contains((rb, box)))
                    {
                        Tell(rb.gameObject, "OnCollisionEnter", new Collision());
                        Tell(box.gameObject, "OnCollisionEnter", new Collision());
                    }
                }
            }
            contacts = touching;

            var now = new HashSet<(Rigidbody, BoxCollider)>();
            foreach (var rb in bodies)
            {
                var col = rb.GetComponent<Collider>();
                if (col is null || !Live(rb)) continue;
                foreach (var box in boxes)
                {
                    if (!box.isTrigger || box.gameObject == rb.gameObject || !Live(box)) continue;
                    box.Bounds(out var min, out var max);
                    Vector3 p = rb.transform.position;
                    // A trigger counts as entered when the body's position point lies inside the
                    // box, not when its collider overlaps the box as in Unity.
                    if (p.x < min.x || p.y < min.y || p.z < min.z || p.x > max.x || p.y > max.y || p.z > max.z) continue;
                    now.Add((rb, box));
                    string msg = triggers.Contains((rb, box)) ? "OnTriggerStay" : "OnTriggerEnter";
                    Tell(box.gameObject, msg, col);
                    Tell(rb.gameObject, msg, box);
                }
            }
            foreach (var (rb, box) in triggers)
            {
                if (now.Contains((rb, box)) || !Live(rb) || !Live(box)) continue;
                var col = rb.GetComponent<Collider>();
                if (col is null) continue;
                Tell(box.gameObject, "OnTriggerExit", col);
                Tell(rb.gameObject, "OnTriggerExit", box);
            }
            triggers = now;
        }

        static float Bottom(BoxCollider b)
        {
            b.Bounds(out var min, out _);
            return min.y;
        }
    }
}
