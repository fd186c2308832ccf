/*
 * Base for collectable pickups. Initialize builds a minimap cross sprite, a rigidbody without
 * gravity and a trigger circle collider, then places the item at a random point in SpawnArea. When
 * a Nacktmull touches the trigger, the subclass's OnCollect runs and the item hides; Update then
 * counts seconds until RespawnTime and places it anew. Each frame the world position goes to the
 * Minimap so the cross follows the item, which needs an object named "MiniMap" to exist before
 * Initialize.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Nacktmull.Core;
using Nacktmull.Core.Components;

namespace Nacktmull.Components
{
	public abstract class Item : Component
	{
		private static Random random = new Random();
		public float RespawnTime = 10;
		private bool needRespawn = true;
		public Nacktmull Owner;
		public bool IsFullOfPoop;
		public Rectangle SpawnArea;
		private float elapsedTime;
		private System.Collections.Generic.IEnumerable<DynamicTextureRenderer> diggableGrounds;

		private Minimap miniMap;
		private GameObject crossOnMap;
		public bool UseBlackCross;

		protected abstract void OnCollect(Nacktmull collector);

		public override void Initialize()
		{
			GameObject miniMapObject = Game.FindGameObject("MiniMap");
			miniMap = miniMapObject.GetComponent<Minimap>();
			crossOnMap = new GameObject("Cross");
			crossOnMap.Transform.LocalScale = 0.1f;
			var crossRenderer = crossOnMap.AddComponent<SpriteRenderer>();
			// UseBlackCross is read only here, so a subclass has to set it before base.Initialize
			// runs.
			crossRenderer.TextureName = UseBlackCross ? "XBlack" : "X";
			crossRenderer.RenderLayerFlags = DefaultLayers.MiniMap;

			GameObject.AddComponent<Rigidbody>();
			Rigidbody.UseGravity = false;

			var collider = GameObject.AddComponent<CircleCollider>();
			collider.Radius = 20f;
			collider.CollidesWithMask = Collider.Layers.Default;
			collider.IsTrigger = true;
			collider.OnTrigger += OnTrigger;
			collider.Bouncyness = 0f;

			var levelForegroundObjects = Game.FindGameObjectsStartingWith("Foreground");
			diggableGrounds = (from foreground in levelForegroundObjects
							   select foreground.GetComponent<DynamicTextureRenderer>()).ToArray();
			
			base.Initialize();
			Respawn();
		}

		private void OnTrigger(CollisionInfo info)
		{
			if (!Renderer.IsEnabled)
				return; // Is already disabled and waiting for respawn -> can't collect it again.
			var collector = info.Collider.GameObject.GetComponent<Nacktmull>();
			// Only a Nacktmull can collect; other colliders in the Default mask do nothing.
			if (collector == null)
				return;
			OnCollect(collector);
			Despawn(hide: true);	
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			miniMap.ReportCrossPosition(crossOnMap.Transform, Transform);

			float deltaTime = (float) gameTime.ElapsedGameTime.TotalSeconds;
			if (needRespawn)
			{
				elapsedTime += deltaTime;
				// With RespawnTime 10 and 60 frames a second, this is reached after 600 frames.
				if (elapsedTime >= RespawnTime)
				{
					Respawn();
				}
			}
		}

		private void Respawn()
		{
			needRespawn = false;
			Renderer.IsEnabled = true;
			Collider.IsEnabled = true;
			crossOnMap.IsEnabled = true;

			// Next(n) returns 0 to n-1, so an area at (100, 200) sized 50×30 yields X 100–149 and
			// Y 200–229.
			var position = new Vector2(
				random.Next(SpawnArea.Width) + SpawnArea.Left,
				random.Next(SpawnArea.Height) + SpawnArea.Top
			);
			Transform.Position = position;
		}

		private void Despawn(bool hide)
		{
			needRespawn = true;
			Collider.IsEnabled = false;
			if (hide)
			{
				elapsedTime = 0;
				crossOnMap.IsEnabled = false;
				Renderer.IsEnabled = false;
			}
			else
			{
				// Starting the count at -RespawnTime doubles the wait, e.g. 20 s for 10, while the
				// item stays visible but cannot be collected.
				elapsedTime = -RespawnTime;
			}
		}
	}
}
