/*
 * Shows a fixed credits text centred on screen and sends the game back to the menu scene when
 * Enter is released. Create loads the font that Render measures and draws with, so Create must run
 * before the first Render. Update treats Enter as a press followed by a release, so one keystroke
 * makes one scene request.
 */
using System;
using Nacktmull.Core.Components;
using Nacktmull.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Nacktmull;

namespace Nacktmull.Components
{
	public class CreditsScreen : Renderer
	{
		string text = 
			"Idee:\nPat\n\n" +
			"Programmierer:\nChris\nJordan\n\n" +
			"Grafik:\nMorgan"
		;

		SpriteFont spriteFont;

		public override void Create()
		{
			spriteFont = ContentManager.Load<SpriteFont> ("Segoe");
			base.Create();
		}


		public override object Clone()
		{
			throw new NotImplementedException();
		}

		private bool isKeyEnter;

		public override void Update(GameTime gameTime)
		{
			KeyboardState state = Keyboard.GetState();
			if (state.IsKeyDown(Keys.Enter))
			{
				isKeyEnter = true;
			}
			// The request fires only once the key is back up, and the flag is cleared first, so a
			// held key produces a single request rather than one per frame.
			if (isKeyEnter)
			{
				if (Keyboard.GetState().IsKeyUp(Keys.Enter))
				{
					isKeyEnter = false;
					(Game as NacktmullGame).SetScene(-1);
				}
			}
			base.Update(gameTime);
		}

		public override void Render(SpriteBatch batch, Matrix viewMatrix)
		{
			batch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
			// Halving the back-buffer size and subtracting half the measured text size puts the
			// text's centre at the screen's centre; an 800-wide buffer and 200-wide text give X =
			// 400 - 100 = 300.
			var centerX = GraphicsDevice.PresentationParameters.BackBufferWidth / 2;
			var centerY = GraphicsDevice.PresentationParameters.BackBufferHeight / 2;
			Vector2 size = spriteFont.MeasureString(text);

			batch.DrawString(spriteFont, text, new Vector2(centerX - size.X / 2, centerY - size.Y / 2), Color.Black);
			batch.End();
		}
	}
}
