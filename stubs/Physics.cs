// Stand-in for Unity's physics: bodies, joints and colliders hold their values and nothing is
// simulated; collisions and triggers reach scripts only through the host.
namespace UnityEngine
{
    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public float mass = 1;

        /// <summary>An impulse changes the velocity by force / mass.</summary>
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force;
    }

    public struct JointSpring
    {
        public float spring, damper, targetPosition;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public float breakForce = float.PositiveInfinity;
    }

    public class HingeJoint : Joint
    {
        public JointSpring spring;
        public bool useSpring;
    }

    public class SpringJoint : Joint
    {
        public float spring, maxDistance;
    }

    public class Collider : Component { }

    public class PolygonCollider2D : Collider
    {
        public Vector2[] points = new Vector2[0];
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        /// <summary>Takes the MeshFilter's mesh when added, as Unity does.</summary>
        internal override void Added() => sharedMesh = GetComponent<MeshFilter>()?.sharedMesh;
    }

    public class Collision
    {
        public GameObject gameObject { get; }
        public Rigidbody rigidbody => gameObject.GetComponent<Rigidbody>();
        public Collision(GameObject other) => gameObject = other;
    }
}
