/*
 * Draws one background texture stretched over a 2048 by 512 rectangle that spans y from -512 to 0,
 * directly above the world origin. Because the batch uses the view matrix, the image is placed in
 * world space and moves with the camera.
 */
using System;
using Nacktmull.Core.Components;
using Nacktmull.Core;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Nacktmull;

namespace Nacktmull.Components
{
	public class UpperBackground : Renderer
	{
		private Texture2D texture;

		public override void Create()
		{
			texture = ContentManager.Load<Texture2D>("background");
			base.Create();
		}

		public override void Render (SpriteBatch batch, Matrix viewMatrix)
		{
			batch.Begin (SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, viewMatrix);
			const float height = 512;
			batch.Draw (texture, new Rectangle (0, -(int)height, 2048, (int)height), Color.White);
			batch.End ();
		}

		public override object Clone()
		{
			throw new NotImplementedException ();
		}
	}
}
