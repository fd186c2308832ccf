using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nacktmull.Core.Components;
using System.Collections.Generic;
using System.Linq;

namespace Nacktmull.Core
{
    /// <summary>
    /// The game that runs a scene of GameObjects: it creates and initializes new components,
    /// updates the enabled ones, detects collisions and has every camera draw the scene.
    /// </summary>
    public class GameBase : Game
    {
        /// <summary>
        /// The running game, which new GameObjects join.
        /// </summary>
        internal static GameBase Current;

        protected GraphicsDeviceManager graphics;
        protected SpriteBatch spriteBatch;

        private List<GameObject> gameObjects = new List<GameObject>();
        private List<Component> newComponents = new List<Component>();

        public GameBase()
        {
            Current = this;
            graphics = new GraphicsDeviceManager(this);
            // Large enough for the menu's picture at (650, 550) and the 1024 x 512 round-end images.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
        }

        internal void Add(GameObject gameObject)
        {
            gameObjects.Add(gameObject);
        }

        internal void Add(Component component)
        {
            newComponents.Add(component);
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            base.LoadContent();
        }

        protected override void Initialize()
        {
            base.Initialize();
            LoadScene();
        }

        /// <summary>
        /// Builds the scene's objects; the components get Create and Initialize in the next update.
        /// </summary>
        public virtual void LoadScene()
        {
        }

        public void ClearScene()
        {
            foreach (var gameObject in gameObjects.ToArray())
            {
                gameObject.Dispose();
            }
            gameObjects.Clear();
            newComponents.Clear();
        }

        public GameObject FindGameObject(string name)
        {
            return gameObjects.FirstOrDefault(g => g.Name == name);
        }

        public IEnumerable<GameObject> FindGameObjectsStartingWith(string prefix)
        {
            return gameObjects.Where(g => g.Name != null && g.Name.StartsWith(prefix)).ToArray();
        }

        /// <summary>
        /// Creates all new components before initializing them, and does so again for the
        /// components that those add.
        /// </summary>
        private void CreateNewComponents()
        {
            while (newComponents.Count > 0)
            {
                var batch = newComponents.ToArray();
                newComponents.Clear();
                foreach (var component in batch)
                {
                    component.Create();
                    component.IsCreated = true;
                }
                foreach (var component in batch)
                {
                    component.Initialize();
                }
            }
        }

        private Component[] ActiveComponents()
        {
            return gameObjects.Where(g => g.IsEnabled && !g.IsDisposed)
                .SelectMany(g => g.Components)
                .Where(c => c.IsEnabled && c.IsCreated)
                .ToArray();
        }

        protected override void Update(GameTime gameTime)
        {
            CreateNewComponents();

            foreach (var component in ActiveComponents())
            {
                component.PreUpdate(gameTime);
            }
            foreach (var component in ActiveComponents())
            {
                component.Update(gameTime);
            }

            Collider.DetectCollisions(ActiveComponents().OfType<Collider>().ToList());

            foreach (var component in ActiveComponents())
            {
                component.PostUpdate(gameTime);
            }

            // What the updates added is ready before it is drawn.
            CreateNewComponents();
            gameObjects.RemoveAll(g => g.IsDisposed);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            var cameras = gameObjects.Where(g => g.IsEnabled && !g.IsDisposed)
                .SelectMany(g => g.Components.OfType<Camera>())
                .Where(c => c.IsEnabled && c.IsCreated)
                .ToArray();
            var drawable = gameObjects.Where(g => !g.IsDisposed && (g.Renderer == null || g.Renderer.IsCreated)).ToArray();
            foreach (var camera in cameras)
            {
                camera.Render(drawable, spriteBatch);
            }

            base.Draw(gameTime);
        }
    }
}
