/*
 * Turns keyboard state into controller events for one of two players. Update chooses a key set by
 * PlayerIndex, and Control fires a direction event every frame plus start and end events for three
 * action slots, 0 to 2. A start fires only while the slot is absent from activatedActions and an
 * end only while it is present; a PlayerIndex other than One or Two fires nothing.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nacktmull.Core.Components;

namespace Nacktmull.Components
{
	public class KeyboardController : Controller
	{
		public PlayerIndex PlayerIndex;

		private void Control(GameTime gameTime, Keys upKey, Keys downKey, Keys leftKey, Keys rightKey, Keys action1Key, Keys action2Key, Keys action3Key)
		{
			// Later checks overwrite earlier ones, so holding both opposite keys gives down or
			// right.
			var direction = new Vector2(0, 0);
			if (Keyboard.GetState().IsKeyDown(upKey))
				direction.Y = -1;
			if (Keyboard.GetState().IsKeyDown(downKey))
				direction.Y = 1;
			if (Keyboard.GetState().IsKeyDown(leftKey))
				direction.X = -1;
			if (Keyboard.GetState().IsKeyDown(rightKey))
				direction.X = 1;

			// We omit calling normalize on a zero-length vector.
			if (direction.LengthSquared() > 0)
				direction.Normalize();

			// The direction sent is length 1 or zero; a diagonal (1, -1) arrives as about (0.707,
			// -0.707).
			FireDirectionEvent(direction, gameTime);

			if (Keyboard.GetState().IsKeyDown(action1Key) && !activatedActions.Contains(0))
				FireActionStartedEvent(0, gameTime);
			else if (Keyboard.GetState().IsKeyUp(action1Key) && activatedActions.Contains(0))
				FireActionEndedEvent(0, gameTime);

			if (Keyboard.GetState().IsKeyDown(action2Key) && !activatedActions.Contains(1))
				FireActionStartedEvent(1, gameTime);
			else if (Keyboard.GetState().IsKeyUp(action2Key) && activatedActions.Contains(1))
				FireActionEndedEvent(1, gameTime);

			if (Keyboard.GetState().IsKeyDown(action3Key) && !activatedActions.Contains(2))
				FireActionStartedEvent(2, gameTime);
			else if (Keyboard.GetState().IsKeyUp(action3Key) && activatedActions.Contains(2))
				FireActionEndedEvent(2, gameTime);
		}

		public override void Update(GameTime gameTime)
		{
			if (!IsEnabled)
				return;

			if (PlayerIndex == PlayerIndex.One)
			{
				Control(gameTime, Keys.W, Keys.S, Keys.A, Keys.D, Keys.Q, Keys.E, Keys.Space);
			}
			else if (PlayerIndex == PlayerIndex.Two)
			{
				Control(gameTime, Keys.Up, Keys.Down, Keys.Left, Keys.Right, Keys.Enter, Keys.RightShift, Keys.Back);
			}
			

			base.Update(gameTime);
		}
	}
}
