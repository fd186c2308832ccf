using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Nacktmull.Core
{
    /// <summary>
    /// Position, rotation and scale of a GameObject, local to its parent. A rotation r points in
    /// the direction (sin r, cos r), so r = Atan2(d.X, d.Y) faces d.
    /// </summary>
    public class Transform
    {
        public Vector2 LocalPosition;
        public float LocalRotation;
        public float LocalScale = 1.0f;

        private Transform parent;

        [XmlIgnore]
        public GameObject GameObject;

        [XmlIgnore]
        public List<Transform> Children = new List<Transform>();

        [XmlIgnore]
        public Transform Parent
        {
            get { return parent; }
            set
            {
                if (parent != null)
                {
                    parent.Children.Remove(this);
                }
                parent = value;
                if (parent != null)
                {
                    parent.Children.Add(this);
                }
            }
        }

        /// <summary>
        /// World position: the local position scaled and turned by the parent, from the parent's
        /// position.
        /// </summary>
        [XmlIgnore]
        public Vector2 Position
        {
            get
            {
                if (parent == null)
                {
                    return LocalPosition;
                }
                return parent.Position + Rotate(LocalPosition * parent.Scale, parent.Rotation);
            }
            set
            {
                if (parent == null)
                {
                    LocalPosition = value;
                    return;
                }
                LocalPosition = Rotate(value - parent.Position, -parent.Rotation) / parent.Scale;
            }
        }

        public float Rotation { get { return parent == null ? LocalRotation : parent.Rotation + LocalRotation; } }

        public float Scale { get { return parent == null ? LocalScale : parent.Scale * LocalScale; } }

        public Vector2 Direction { get { return Rotate(Vector2.UnitY, Rotation); } }

        public Vector2 LocalDirection { get { return Rotate(Vector2.UnitY, LocalRotation); } }

        /// <summary>
        /// Turns a vector by an angle in the same sense as Direction: UnitY by r gives (sin r, cos r).
        /// </summary>
        private static Vector2 Rotate(Vector2 vector, float angle)
        {
            float sin = (float)Math.Sin(angle);
            float cos = (float)Math.Cos(angle);
            return new Vector2(vector.X * cos + vector.Y * sin, vector.Y * cos - vector.X * sin);
        }
    }
}
