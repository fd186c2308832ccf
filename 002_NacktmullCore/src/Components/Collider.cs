using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Nacktmull.Core.Components
{
    /// <summary>
    /// A shape that meets other colliders. Two colliders meet when either one's CollidesWithMask
    /// holds the other's CollisionClass; a trigger only reports the contact, other bodies are put
    /// back out of it and bounce.
    /// </summary>
    public abstract class Collider : Component
    {
        [Flags]
        public enum Layers : uint
        {
            Default = 1,
            Layer2 = 2,
            Player1 = 4,
            Player2 = 8,
            Poop1 = 16,
            Poop2 = 32,
            Player1Poop = Poop1,
            Player2Poop = Poop2,
            All = uint.MaxValue,
        }

        public bool IsStatic;
        public bool IsTrigger;
        public Layers CollisionClass = Layers.Default;
        public Layers CollidesWithMask = Layers.All;
        public float Bouncyness = 1f;

        public event Action<CollisionInfo> OnCollide;
        public event Action<CollisionInfo> OnTrigger;

        /// <summary>
        /// Tells whether this collider overlaps the other one, with the normal pointing from the
        /// other towards this one. Shapes that cannot test the other return false.
        /// </summary>
        protected internal virtual bool Overlaps(Collider other, out Vector2 normal)
        {
            normal = Vector2.Zero;
            return false;
        }

        /// <summary>
        /// Tests every pair of the given colliders once and reports each contact to both.
        /// </summary>
        internal static void DetectCollisions(IList<Collider> colliders)
        {
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    if ((a.IsStatic && b.IsStatic) || a.GameObject == b.GameObject)
                    {
                        continue;
                    }
                    if ((a.CollidesWithMask & b.CollisionClass) == 0 && (b.CollidesWithMask & a.CollisionClass) == 0)
                    {
                        continue;
                    }

                    Vector2 normal;
                    if (!a.Overlaps(b, out normal))
                    {
                        if (!b.Overlaps(a, out normal))
                        {
                            continue;
                        }
                        normal = -normal;
                    }

                    if (a.IsTrigger || b.IsTrigger)
                    {
                        a.OnTrigger?.Invoke(new CollisionInfo { Collider = b });
                        b.OnTrigger?.Invoke(new CollisionInfo { Collider = a });
                    }
                    else
                    {
                        a.Resolve(normal);
                        b.Resolve(-normal);
                        a.OnCollide?.Invoke(new CollisionInfo { Collider = b });
                        b.OnCollide?.Invoke(new CollisionInfo { Collider = a });
                    }
                }
            }
        }

        /// <summary>
        /// A moving body that heads into the contact goes back to where it was before this frame's
        /// move, and its velocity is reflected and scaled by Bouncyness.
        /// </summary>
        private void Resolve(Vector2 normal)
        {
            Rigidbody body = Rigidbody;
            if (IsStatic || body == null || normal == Vector2.Zero || Vector2.Dot(body.Velocity, normal) >= 0)
            {
                return;
            }
            normal.Normalize();
            Transform.Position = body.LastPosition;
            body.Velocity = Vector2.Reflect(body.Velocity, normal) * Bouncyness;
        }
    }
}
