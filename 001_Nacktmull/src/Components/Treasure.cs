/*
 * A pickup that plays a sound and adds 100 to the collector's Treasure score when collected.
 * Create loads the sound that OnCollect plays, Initialize attaches a single-frame sprite on the
 * game layers, and Clone carries over the inherited RespawnTime and SpawnArea.
 */
using Nacktmull.Core.Components;
using Nacktmull.Core;
using Microsoft.Xna.Framework.Audio;
using Nacktmull;

namespace Nacktmull.Components
{
	public class Treasure : Item
	{
		private SoundEffect collectSound;

		public override void Create()
		{
			collectSound = ContentManager.Load<SoundEffect>("Sounds/Zauberstab");
			base.Create();
		}


		public override void Initialize()
		{
			var renderer = GameObject.AddComponent<SpriteRenderer>();
			renderer.TextureName = "Muenze";
			renderer.FrameCount = 1;
			renderer.RenderLayerFlags = DefaultLayers.Game;
			base.Initialize();
		}

		protected override void OnCollect(Nacktmull collector)
		{
			collectSound.Play();
			collector.Treasure += 100;
		}

		public override object Clone()
		{
			return new Treasure
			{
				RespawnTime = this.RespawnTime,
				SpawnArea = this.SpawnArea
			};
		}
	}
}
