// Stand-in for UnityEngine: Rigidbody2D integrated by Physics2D's fixed step (gravity, forces, velocity; no collision response).
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity, gravityScale = 1f, mass = 1f;
        public bool simulated = true, freezeRotation;
        public RigidbodyType2D bodyType;
        Vector2 force; float torque;
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0, 0, value); }
        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
        }
        public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic || freezeRotation) return;
            // Torque is divided by mass here and in Step, while Unity divides it by the body's
            // rotational inertia, so turn rates differ from Unity's.
            if (mode == ForceMode2D.Impulse) angularVelocity += t / mass * Mathf.Rad2Deg; else torque += t;
        }

        internal void Step(float dt)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
                if (!freezeRotation) angularVelocity += torque / mass * Mathf.Rad2Deg * dt;
            }
            if (bodyType != RigidbodyType2D.Static)
            {
                position += velocity * dt;
                if (!freezeRotation && angularVelocity != 0) rotation += angularVelocity * dt;
            }
            force = Vector2.zero; torque = 0;
        }
    }
}
