// Stand-in for UnityEngine's 2D bodies, colliders, materials, joints and contact records (moved by Physics2D.Step).
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public enum RigidbodyInterpolation2D { Interpolate = 1 }

    public enum CollisionDetectionMode2D { Continuous = 1 }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public float gravityScale = 1;
        public bool freezeRotation;
        public RigidbodyInterpolation2D interpolation;
        public CollisionDetectionMode2D collisionDetectionMode;
        internal Vector2 v, force;
        internal bool asleep;

        static Rigidbody2D() { Physics2D.Hook(); }

        public Vector2 velocity { get { return v; } set { v = value; asleep = false; } }

        public bool isKinematic { set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }

        public Vector2 position { get { return transform.position; } }

        public void AddForce(Vector2 force)
        {
            // Force is added to velocity as an acceleration, because no mass is kept here; this
            // matches Unity only at its default mass of 1.
            this.force += force;
            asleep = false;
        }

        public void Sleep() { asleep = true; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;
        // host: centre of the shape in the object's local space
        public Vector2 offset;
        internal Rigidbody2D body;

        internal Vector2 Center
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return transform.position + transform.rotation * new Vector3(offset.x * s.x, offset.y * s.y);
            }
        }

        // half size in world units (x is the radius of a circle)
        internal virtual Vector2 Half { get { return Vector2.zero; } }
    }

    public class CircleCollider2D : Collider2D
    {
        // host: radius in local units
        public float radius = 0.5f;

        internal override Vector2 Half
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Abs(s.y));
                return new Vector2(r, r);
            }
        }
    }

    // host: an axis-aligned box, for walls and borders
    public class BoxCollider2D : Collider2D
    {
        // host: size in local units
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2 Half
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(System.Math.Abs(size.x * s.x) / 2, System.Math.Abs(size.y * s.y) / 2);
            }
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness;
        public float friction = 0.4f;
    }

    public class Joint2D : Behaviour
    {
    }

    public class AnchoredJoint2D : Joint2D
    {
    }

    /// <summary>
    /// Nothing here joins or pulls two bodies, unlike Unity's SpringJoint2D, which applies a spring
    /// force between them.
    /// </summary>
    public class SpringJoint2D : AnchoredJoint2D
    {
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other) { collider = other; }

        public Collider2D collider { get; }

        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public float fraction { get; internal set; }

        public Vector2 point { get; internal set; }
    }
}
