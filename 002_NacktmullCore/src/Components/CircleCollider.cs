/*
 * Tests this circle against another circle by the distance between their centres, and against a
 * DynamicTextureCollider by scanning the texels under the circle's bounding box. A circle gets a
 * normal from the other centre to this one. Ground gets a normal from the mean position of the
 * opaque texels inside the circle. Both are left unnormalized. Any other collider type gives no
 * contact.
 */
using Microsoft.Xna.Framework;
using System;

namespace Nacktmull.Core.Components
{
    /// <summary>
    /// A circle of Radius around the object's position. It meets other circles and the opaque
    /// texels of a DynamicTextureCollider.
    /// </summary>
    public class CircleCollider : Collider
    {
        /// <summary>
        /// Radius in world units.
        /// </summary>
        public float Radius = 1f;

        protected internal override bool Overlaps(Collider other, out Vector2 normal)
        {
            Vector2 center = Transform.Position;
            normal = Vector2.Zero;

            var circle = other as CircleCollider;
            if (circle != null)
            {
                // Compares squared lengths, so no square root is taken. Centres that are exactly
                // radii apart do not count. Two radius-10 circles 5 apart give 25 < 400.
                float radii = Radius + circle.Radius;
                normal = center - circle.Transform.Position;
                return normal.LengthSquared() < radii * radii;
            }

            var ground = other as DynamicTextureCollider;
            // No texture means no ground to meet.
            if (ground == null || ground.DynamicTexture == null)
            {
                return false;
            }
            DynamicTextureRenderer texture = ground.DynamicTexture;
            Color[] texels = texture.DynamicContent;
            // The circle's bounding box in texel coordinates; the loops below truncate it to whole
            // texels.
            Vector2 min = texture.ToDynamicTextureSpace(center - new Vector2(Radius));
            Vector2 max = texture.ToDynamicTextureSpace(center + new Vector2(Radius));
            Vector2 sum = Vector2.Zero;
            int count = 0;

            // Clamped to the texture so that a circle partly off the ground reads only existing
            // texels.
            for (int y = Math.Max(0, (int)min.Y); y <= Math.Min(texture.DynamicTextureHeight - 1, (int)max.Y); y++)
            {
                for (int x = Math.Max(0, (int)min.X); x <= Math.Min(texture.DynamicTextureWidth - 1, (int)max.X); x++)
                {
                    // Fully transparent texels are holes and never count as ground.
                    if (texels[x + y * texture.DynamicTextureWidth].A == 0)
                    {
                        continue;
                    }
                    // Box corners are not in the circle, so each texel is checked in world space
                    // against the radius.
                    Vector2 texel = texture.FromDynamicTextureSpace(new Vector2(x, y));
                    if (Vector2.DistanceSquared(texel, center) < Radius * Radius)
                    {
                        sum += texel;
                        count++;
                    }
                }
            }

            // Opaque texels may lie in the box but none inside the circle; then there is no
            // contact and the normal stays zero.
            if (count == 0)
            {
                return false;
            }
            // Away from the middle of the sand that the circle touches.
            normal = center - sum / count;
            return true;
        }
    }
}
