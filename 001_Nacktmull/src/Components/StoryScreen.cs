/*
 * Draws the intro story as one block of black text centred on the back buffer, using the "Segoe"
 * font loaded in Create. Update waits for Enter to be pressed and then released before calling
 * SetScene(-1) on the NacktmullGame, so one keystroke changes scene once, on release.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Nacktmull.Core.Components;

namespace Nacktmull.Components
{
	public class StoryScreen : Renderer
	{
		SpriteFont spriteFont;
		/// <summary>
		/// Line breaks are written into the text as \r\n, since SpriteBatch.DrawString does not
		/// wrap; MeasureString then sizes the whole block.
		/// </summary>
		string text = "Es waren einmal zwei Nacktmulle, die waren Piraten." +
					  "Ganz schlimme Piraten, \r\nmit grossen Hueten mit grossen Federn dran und Holzbeinen. " +
					  "\r\nUnd diese beiden Piraten landeten einst auf einer einsamen Insel. \r\nSie lagen zusammen am Strand und tranken Rum, aber wirklich leiden, \r\ndas konnten die beiden Piraten sich noch nie." +
					  "\r\n\r\nNach einiger Zeit entdeckten sie eine alte Piratenfestung. " + 
					  "\r\nNur noch ein Turm war uebrig von der alten Burg. " + 
					  "\r\nUnd in diesem Turm fand sich eine alte Legende. Diese \r\nLegende besagte, dass nur derjenige, der sich als wuerdig \r\nerwiese, die groessten Reichtuemer anzusammeln, den \r\ngroessten verschollenen Schatz der Piratenzeit finden \r\nwuerde. Jeder andere, der es versuchen moege, wuerde bis \r\nauf alle Ewigkeit von dem Geist von Davy Jones, einem der \r\nschlimmsten und gemeinsten Piraten verfolgt. " +
					  "\r\n\r\nBeide Nacktmullpiraten wussten, was zu tun war: Sie \r\nmussten als erster grossen Reichtum anhaeufen \r\nund dann den anderen vernichten. Mit der einzigen Waffe, \r\ndie ihnen dank dem Rum noch geblieben war: Spritzpups. ";

		/// <summary>
		/// Set while Enter has been seen down and not yet released.
		/// </summary>
		bool isKeyEnter = false;

		public override void Create()
		{
			this.spriteFont = ContentManager.Load<SpriteFont>("Segoe");
			base.Create();
		}

		public override object Clone()
		{
			return new StoryScreen();
		}

		public override void Update(GameTime gameTime)
		{
			var keybState = Keyboard.GetState();
			if (keybState.IsKeyDown(Keys.Enter))
			{
				isKeyEnter = true;
			}

			if (isKeyEnter)
			{
				// Once Enter is up with the flag set, the flag is cleared before the scene switch
				// so the same press cannot switch twice.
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
			int centerX = this.GraphicsDevice.PresentationParameters.BackBufferWidth / 2;
			int centerY = this.GraphicsDevice.PresentationParameters.BackBufferHeight / 2;
			// Centring: a 600×400 block on a 1280×720 back buffer is drawn at (340, 160); a block
			// larger than the screen gets negative offsets.
			Vector2 stringDimension = spriteFont.MeasureString(this.text);

			batch.DrawString(this.spriteFont, this.text, new Vector2(centerX - stringDimension.X / 2, centerY - stringDimension.Y / 2), Color.Black);
			batch.End();
		}
	}
}
