/*
 * A rum bottle pickup built on Item. Create loads the burp sound and selects the black minimap
 * cross before Item.Initialize reads that flag, and Initialize adds the sprite ahead of the base
 * setup.
 */
using Microsoft.Xna.Framework.Audio;
using Nacktmull.Core;
using Nacktmull.Core.Components;

namespace Nacktmull.Components
{
	public class Rum : Item
	{
		private SoundEffect burpSound;

		public override void Create()
		{
			UseBlackCross = true;
			this.burpSound = ContentManager.Load<SoundEffect>("Sounds/Ruelpser");
			base.Create();
		}

		public override void Initialize()
		{
			var renderer = GameObject.AddComponent<SpriteRenderer>();
			renderer.TextureName = "Rum";
			renderer.FrameCount = 1;
			renderer.RenderLayerFlags = DefaultLayers.Game;

			base.Initialize();
		}

        
		protected override void OnCollect(Nacktmull collector)
		{			
			burpSound.Play();
			// Adds 2, capped at 10: 9 becomes 11, then 10.
			collector.Rum += 2;
            if (collector.Rum > 10)
            {
                collector.Rum = 10;
            }
		}

		public override object Clone()
		{
			return new Rum()
			{
				RespawnTime = RespawnTime,
				SpawnArea = SpawnArea,
			};
		}
	}
}
