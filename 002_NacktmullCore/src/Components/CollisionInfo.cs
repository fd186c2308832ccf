namespace Nacktmull.Core.Components
{
    /// <summary>
    /// What a collider is told of a contact: the other collider.
    /// </summary>
    public class CollisionInfo
    {
        public Collider Collider;
    }
}
