// Stands in for Unity's Transform (hierarchy and local/world placement) and Camera (perspective projection).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentT;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root => parentT is null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];

        /// <summary>
        /// Multiplies scales axis by axis and ignores rotation, whereas Unity's lossyScale accounts
        /// for rotated parents.
        /// </summary>
        public Vector3 lossyScale => parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 position
        {
            get => parentT is null ? localPosition : parentT.position + parentT.rotation * Vector3.Scale(parentT.lossyScale, localPosition);
            set
            {
                if (parentT is null) { localPosition = value; return; }
                Vector3 l = Quaternion.Inverse(parentT.rotation) * (value - parentT.position), s = parentT.lossyScale;
                localPosition = new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
            }
        }
        public Quaternion rotation
        {
            get => parentT is null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 forward => rotation * Vector3.forward;

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p is null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.RefreshTree(gameObject);
        }

        // A direct child by name; "a/b" walks down.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                Transform hit = null;
                foreach (var c in t.children) if (c.name == part) { hit = c; break; }
                if (hit is null) return null;
                t = hit;
            }
            return t;
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.World) rotation = q * rotation;
            else localRotation = localRotation * q;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Fixed at Unity's default of 60 degrees here and cannot be changed, unlike Unity's
        /// settable fieldOfView.
        /// </summary>
        const float FieldOfView = 60;

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var g in Engine.SceneObjects)
                {
                    if (!g.activeInHierarchy) continue;
                    var c = g.GetComponent<Camera>();
                    if (c is null || !c.enabled) continue;
                    if (g.tag == "MainCamera") return c;
                    // With no enabled camera tagged MainCamera this stub returns the first enabled
                    // camera, whereas Unity returns null.
                    first ??= c;
                }
                return first;
            }
        }

        float TanHalf => Mathf.Sin(FieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(FieldOfView * Mathf.Deg2Rad / 2);
        float Aspect => (float)Screen.width / Screen.height;

        // Screen pixels from the bottom left; the ray starts at the camera.
        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = p.x / Screen.width * 2 - 1, ny = p.y / Screen.height * 2 - 1;
            var local = new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1);
            return new Ray(transform.position, transform.rotation * local);
        }

        // z is the depth along the view direction.
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float d = l.z == 0 ? 1e-6f : l.z;
            return new Vector3((l.x / (d * TanHalf * Aspect) + 1) / 2 * Screen.width, (l.y / (d * TanHalf) + 1) / 2 * Screen.height, l.z);
        }
    }
}
