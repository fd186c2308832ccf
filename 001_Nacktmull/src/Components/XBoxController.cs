/*
 * Turns gamepad input into the direction and action events of the Controller base class. The pad
 * stays idle until Start is pressed. Pressing Start disables any KeyboardController on the same
 * game object and marks the pad active. From then on, each frame reports the left stick as a
 * direction and the A, B and X buttons as actions 0, 1 and 2.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nacktmull.Core;
using Nacktmull.Core.Components;
using Nacktmull;

namespace Nacktmull.Components
{
    public class XBoxController : Controller
    {
        public PlayerIndex PlayerIndex = PlayerIndex.One;
        /// <summary>
        /// Set when Start is pressed and never cleared here, so the pad stays active afterwards.
        /// </summary>
        public bool isActive;

        public override void Update(GameTime gameTime)
        {
            if (!IsEnabled)
            {
                return;
            }

			var state = GamePad.GetState (PlayerIndex);
			if (state.Buttons.Start == ButtonState.Pressed) {
				var keyboard = GameObject.GetComponent<KeyboardController> ();
				if (keyboard != null) {
					keyboard.IsEnabled = false;
				}
				isActive = true;
			}

			if (!isActive) {
				return;
			}

            const float threshold = 0.1f;

            Vector2 direction = GamePad.GetState(PlayerIndex).ThumbSticks.Left;
            // The stick's Y axis is flipped, so pushing the stick up yields a negative Y.
            direction.Y *= -1;
            // The threshold is compared with the squared length, so the stick is zeroed when
            // deflected less than about 0.316 (√0.1).
            if (direction.LengthSquared() < threshold)
            {
                direction = Vector2.Zero;
            }

            this.FireDirectionEvent(direction, gameTime);

            // activatedActions keeps starts and ends paired: a start fires only while the action
            // isn't already active, and an end fires only when the button is released after a
            // start.
            if (GamePad.GetState(PlayerIndex).Buttons.A == ButtonState.Pressed && !this.activatedActions.Contains(0))
            {
                this.FireActionStartedEvent(0, gameTime);
            }
            else if (GamePad.GetState(PlayerIndex).Buttons.A == ButtonState.Released && this.activatedActions.Contains(0))
            {
                this.FireActionEndedEvent(0, gameTime);
            }

            if (GamePad.GetState(PlayerIndex).Buttons.B == ButtonState.Pressed && !this.activatedActions.Contains(1))
            {
                this.FireActionStartedEvent(1, gameTime);
            }
            else if (GamePad.GetState(PlayerIndex).Buttons.B == ButtonState.Released && this.activatedActions.Contains(1))
            {
                this.FireActionEndedEvent(1, gameTime);
            }

            if (GamePad.GetState(PlayerIndex).Buttons.X == ButtonState.Pressed && !this.activatedActions.Contains(2))
            {
                this.FireActionStartedEvent(2, gameTime);
            }
            else if (GamePad.GetState(PlayerIndex).Buttons.X == ButtonState.Released && this.activatedActions.Contains(2))
            {
                this.FireActionEndedEvent(2, gameTime);
            }

            base.Update(gameTime);
        }
    }
}
