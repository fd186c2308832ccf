using Nacktmull.Core.Components;
using System.Collections.Generic;
using System.Linq;

namespace Nacktmull.Core
{
    /// <summary>
    /// A named node of the scene holding components; it joins the running game's scene when it is
    /// made.
    /// </summary>
    public class GameObject
    {
        public string Name;
        public bool IsEnabled = true;
        public Transform Transform { get; private set; }

        internal GameBase Game;
        internal bool IsDisposed;

        private List<Component> components = new List<Component>();

        public IEnumerable<Component> Components { get { return components; } }

        /// <summary>
        /// The object's first renderer; a Camera is one too.
        /// </summary>
        public Renderer Renderer { get { return GetComponent<Renderer>(); } }

        public GameObject()
            : this("GameObject")
        {
        }

        public GameObject(string name)
        {
            Name = name;
            Transform = new Transform { GameObject = this };
            Game = GameBase.Current;
            Game.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            AddComponent(component);
            return component;
        }

        /// <summary>
        /// The component gets Create and Initialize from the game's next update, so the caller can
        /// set its fields first.
        /// </summary>
        public void AddComponent(Component component)
        {
            component.GameObject = this;
            components.Add(component);
            Game.Add(component);
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Disposes the object and its components; the game drops it from the scene at the end of
        /// the frame. A second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            foreach (var component in components.Where(c => c.IsCreated))
            {
                component.Dispose();
            }
        }
    }
}
