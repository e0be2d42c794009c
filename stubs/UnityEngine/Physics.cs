// Stand-in for the game engine's 2D physics (UnityEngine): colliders as boxes at their transform's
// position and scale, bodies moved by velocity and gravity and stopped by colliders, overlap
// queries by layer. Not the engine's physics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only the value and the int conversions are present; Unity's LayerMask also offers GetMask,
    /// NameToLayer and LayerToName.
    /// </summary>
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class Collider2D : Component
    {
        internal float Left => transform.position.x - Math.Abs(transform.localScale.x) / 2;
        internal float Right => transform.position.x + Math.Abs(transform.localScale.x) / 2;
        internal float Bottom => transform.position.y - Math.Abs(transform.localScale.y) / 2;
        internal float Top => transform.position.y + Math.Abs(transform.localScale.y) / 2;

        internal bool Touches(Collider2D other, float margin)
        {
            return Left < other.Right + margin && other.Left < Right + margin && Bottom < other.Top + margin && other.Bottom < Top + margin;
        }
    }

    /// <summary>
    /// Holds only the other game object, whereas Unity's Collision2D also carries collider,
    /// rigidbody, contacts and relativeVelocity.
    /// </summary>
    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    /// <summary>
    /// A body of mass 1: a force changes velocity over the frame's time, an impulse at once.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        internal HashSet<Collider2D> contacts = new HashSet<Collider2D>();

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
        }

        /// <summary>
        /// Falls, moves by its velocity, stops on the colliders it runs into, and sends
        /// OnCollisionEnter2D to both sides of each new contact.
        /// </summary>
        internal void Simulate(float deltaTime, IEnumerable<Collider2D> colliders)
        {
            var own = GetComponent<Collider2D>();
            velocity += Physics2D.gravity * deltaTime;
            var before = own == null ? default : (own.Bottom, own.Top);
            transform.position += (Vector3)(velocity * deltaTime);
            if (own == null)
                return;
            var others = colliders.Where(c => c.gameObject != gameObject).ToList();
            foreach (var other in others.Where(o => own.Touches(o, 0)))
            {
                if (before.Bottom >= other.Top - 0.001f)
                    Push(0, other.Top - own.Bottom, velocity.y < 0);
                else if (before.Top <= other.Bottom + 0.001f)
                    Push(0, other.Bottom - own.Top, velocity.y > 0);
                else if (transform.position.x < other.transform.position.x)
                    Push(other.Left - own.Right, 0, velocity.x > 0);
                else
                    Push(other.Right - own.Left, 0, velocity.x < 0);
            }
            var touching = new HashSet<Collider2D>(others.Where(o => own.Touches(o, 0.01f)));
            foreach (var other in touching.Where(o => !contacts.Contains(o)))
            {
                EngineLoop.Send(gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = other.gameObject });
                EngineLoop.Send(other.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = gameObject });
            }
            contacts = touching;
        }

        private void Push(float x, float y, bool stop)
        {
            transform.position += new Vector3(x, y, 0);
            if (stop && y != 0)
                velocity.y = 0;
            if (stop && x != 0)
                velocity.x = 0;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        private static IEnumerable<Collider2D> OnLayers(int layerMask)
        {
            return EngineLoop.Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask)
        {
            var found = OnLayers(layerMask).Where(c => point.x >= c.Left && point.x <= c.Right && point.y >= c.Bottom && point.y <= c.Top).Take(results.Length).ToArray();
            found.CopyTo(results, 0);
            return found.Length;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            return OnLayers(layerMask).FirstOrDefault(c =>
            {
                var dx = point.x - Math.Clamp(point.x, c.Left, c.Right);
                var dy = point.y - Math.Clamp(point.y, c.Bottom, c.Top);
                return dx * dx + dy * dy <= radius * radius;
            });
        }
    }
}
