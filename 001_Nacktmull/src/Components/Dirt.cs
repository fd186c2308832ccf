/*
 * Spawns a short-lived particle near an owner and throws it under gravity with a random angle and
 * speed. Initialize adds a sprite renderer and a rigidbody to the game object. When an owner is
 * set, it then places the object on a random point of a circle around the owner and sets its
 * velocity. Update counts down a one-second lifetime and disposes the game object when it runs
 * out. Clone copies the owner and the tuning fields into a fresh instance.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nacktmull.Core;
using Nacktmull.Core.Components;

namespace Nacktmull.Components
{
    public class Dirt : Component
    {
        public Nacktmull Owner;
        public string TextureName; // Texture used for the spit

        /// <summary>
        /// Seconds left before the game object is disposed; decreased by each frame's elapsed time.
        /// </summary>
        private float LifeTime = 1.0f;
        public static Random random = new Random();
        public float MinSpeed;
        /// <summary>
        /// Distance from the owner's position plus SpawnOffset at which the particle appears.
        /// </summary>
        public float SpawnRadius = 15;
        /// <summary>
        /// Total width in radians of the random rotation offset; 0.5 gives an offset between -0.25
        /// and 0.25 around the owner's rotation.
        /// </summary>
        public float Spread = 0.5f;
        public float MaxSpeed = 1000;
        public Vector2 SpawnOffset; // Zum verrschieben der Kotzen nach links und rechts


        public override void Initialize()
        {
            var renderer = GameObject.AddComponent<SpriteRenderer>();
            renderer.TextureName = this.TextureName;
            renderer.FrameCount = 1;
            renderer.RenderLayerFlags = DefaultLayers.Game;
            GameObject.Transform.LocalScale *= 0.5f;

            var rigidbody = GameObject.AddComponent<Rigidbody>();
            rigidbody.Dampening = 0.8f;
            rigidbody.AngularDampening = 0.8f;
            rigidbody.UseGravity = true;


            // Without an owner, position, rotation and velocity keep whatever values they already
            // had.
            if (Owner != null)
            {
                // A random angle in [0, 2π) picks a point on the circle; with SpawnRadius 15 and
                // an angle of π/2, sin gives 1 and cos gives 0, so the offset is (15, 0).
                double rand = (random.NextDouble() * 2.0 * Math.PI); //Kotze kommt im radius herum
                this.Transform.Position =
                    Owner.Transform.Position +
                    this.SpawnOffset +
                    new Vector2((float)Math.Sin(rand), (float)Math.Cos(rand)) * this.SpawnRadius;

                // Maps NextDouble's [0, 1) range onto [-Spread/2, Spread/2), so the particle's
                // heading is centred on the owner's rotation.
                rand = (random.NextDouble() * this.Spread - this.Spread / 2.0f);//Kotze geht evtl. in eine andere Richtung 
                this.Transform.LocalRotation = Owner.Transform.LocalRotation + (float)rand;
                // Negated direction throws the particle backwards relative to the owner's facing;
                // speed ranges from MinSpeed up to MaxSpeed.
                rigidbody.Velocity = -this.Transform.Direction * ((float)random.NextDouble() * (this.MaxSpeed - this.MinSpeed) + this.MinSpeed);
            }

            base.Initialize();


        }

        public void OnCollide(CollisionInfo info)
        {
           
        }

        public override void Update(GameTime gameTime)
        {
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            this.LifeTime -= deltaTime;

            // The countdown only goes down; the first frame that reaches zero or below disposes
            // the whole game object.
            if (this.LifeTime <= 0)
            {
                this.GameObject.Dispose();
            }
        }

        public override object Clone()
        {
            return new Dirt
            {
                Owner = Owner,
                TextureName = TextureName,
                MinSpeed = MinSpeed,
                SpawnRadius = SpawnRadius,
                Spread = Spread,
                MaxSpeed = MaxSpeed,
                SpawnOffset = SpawnOffset,
            };
        }
    }
}
