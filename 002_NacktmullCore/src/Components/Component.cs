using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Nacktmull.Core.Components
{
    /// <summary>
    /// A piece of behaviour on a GameObject. The game calls Create and then Initialize once after
    /// the component was added, then PreUpdate, Update and PostUpdate every frame while it and its
    /// object are enabled.
    /// </summary>
    public abstract class Component
    {
        /// <summary>
        /// Points back at the owning object, so it is left out of prefab files.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public GameObject GameObject { get; internal set; }

        public bool IsEnabled { get; set; } = true;

        internal bool IsCreated;

        public Transform Transform { get { return GameObject.Transform; } }

        // Looked up on every read, since a component may add these to its object and read them
        // at once.
        public Renderer Renderer { get { return GameObject.Renderer; } }
        public Rigidbody Rigidbody { get { return GameObject.GetComponent<Rigidbody>(); } }
        public Collider Collider { get { return GameObject.GetComponent<Collider>(); } }

        public GameBase Game { get { return GameObject.Game; } }
        public ContentManager ContentManager { get { return Game.Content; } }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

        public virtual void Create()
        {
        }

        public virtual void Initialize()
        {
        }

        public virtual void PreUpdate(GameTime gameTime)
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void PostUpdate(GameTime gameTime)
        {
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Used by Prefab.Instantiate; components that can be built from a prefab return a copy of
        /// their settings.
        /// </summary>
        public virtual object Clone()
        {
            throw new NotSupportedException();
        }
    }
}
