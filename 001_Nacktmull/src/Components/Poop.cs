/*
 * A projectile pellet fired by a Nacktmull. Initialize picks one of seven sprites and adds a
 * damped, spinning rigidbody with gravity. With Owner set, it places the pellet on a SpawnRadius
 * circle around the owner's position plus SpawnOffset and launches it opposite the owner's facing,
 * turned by a random angle within Spread. Its collider layer follows the owner's PlayerIndex. The
 * pellet disposes of itself on hitting a Nacktmull or once LifeTime runs out.
 */
using System;
using Microsoft.Xna.Framework;
using Nacktmull.Core;
using Nacktmull.Core.Components;

namespace Nacktmull.Components
{
	public class Poop : Component
	{	
		public Nacktmull Owner { get; set; }

		public float Spread = 1f;
		public float MinSpeed = 700;
		public float MaxSpeed = 1000;
		public float SpawnRadius;
		public Vector2 SpawnOffset;

		private float LifeTime = 5f;

		static Random random = new Random();

		public override void Initialize()
		{
			var renderer = GameObject.AddComponent<SpriteRenderer>();
			string[] variants = {
							 "poop (1)",
							 "poop (2)",
							 "poop (3)",
							 "poop (4)",
							 "poop (5)",
							 "poop (6)",
							 "poop (7)",
							};
			renderer.TextureName = variants[random.Next(variants.Length)];
			renderer.FrameCount = 1;
			renderer.RenderLayerFlags = DefaultLayers.Game;
			
			var body = GameObject.AddComponent<Rigidbody>();
			body.Dampening = 0.8f;
			body.AngularVelocity = (float)random.NextDouble() * 10f;
			body.AngularDampening = 0.1f;
			body.UseGravity = true;

			if (Owner != null)
			{
				double angle = random.NextDouble() * 2 * Math.PI;
				Transform.Position = Owner.Transform.Position + this.SpawnOffset + new Vector2((float)Math.Sin(angle), (float)Math.Cos(angle)) * SpawnRadius;
				// Uniform in [-Spread/2, Spread/2): with Spread 1 that is up to half a radian
				// either way.
				angle = random.NextDouble() * this.Spread - Spread / 2f;
				Transform.LocalRotation = Owner.Transform.LocalRotation + (float)angle;
				// Speed lies between MinSpeed and MaxSpeed.
				body.Velocity = -Transform.Direction * ((float)random.NextDouble() * (MaxSpeed - MinSpeed) + MinSpeed);
			}
			
			var collider = GameObject.AddComponent<CircleCollider>();
			collider.Radius = 10f;
			if (Owner.PlayerIndex == PlayerIndex.One)
			{
				collider.CollisionClass = Collider.Layers.Poop1;
				// XOR takes the shooter's player layer and its own pellet layer out of All, so a
				// pellet passes through its shooter and its sibling pellets.
				collider.CollidesWithMask = Collider.Layers.All ^ Collider.Layers.Player1 ^ Collider.Layers.Poop1;
			}
			else if (Owner.PlayerIndex == PlayerIndex.Two)
			{
				collider.CollisionClass = Collider.Layers.Poop2;
				collider.CollidesWithMask = Collider.Layers.All ^ Collider.Layers.Player2 ^ Collider.Layers.Poop2;
			}
			collider.OnCollide += OnCollide;
			collider.Bouncyness = .8f;

			base.Initialize();
		}

		public void OnCollide(CollisionInfo info)
		{
			Rigidbody.AngularVelocity *= -1;
			
			var collisionWith = info.Collider.GameObject.GetComponent<Nacktmull>();
			if (collisionWith != null)
			{
				// Other contacts only bounce, with Bouncyness 0.8, and reverse the spin.
				GameObject.Dispose();
			}
		}

		public override void Update(GameTime gameTime)
		{
			float deltaTime = (float) gameTime.ElapsedGameTime.TotalSeconds;
			LifeTime -= deltaTime;
			if (LifeTime <= 0)
			{
				GameObject.Dispose();
			}
		}

		public override object Clone()
		{
			// LifeTime is not copied, so a clone starts with the full 5 s.
			return new Poop
			{
				Owner = Owner,
				Spread = Spread,
				MinSpeed = MinSpeed,
				MaxSpeed = MaxSpeed,
				SpawnRadius = SpawnRadius,
				SpawnOffset = SpawnOffset,
			};
		}
	}
}
