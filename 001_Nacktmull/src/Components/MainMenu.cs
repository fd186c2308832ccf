/*
 * Draws a four-entry vertical menu, moves a highlight through it with the Up and Down keys, and
 * acts on Enter. Update turns each key into a one-shot action: a press only raises a flag, and the
 * index changes when the key is let go, so holding a key moves the highlight once. The index wraps
 * within 0 to 3. Enter on 3 exits the game, and any other index is passed to the game's SetScene.
 * Render reads the same index to draw the selected entry white and the rest black.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Nacktmull.Components;
using Nacktmull.Core.Components;
using Renderer = Nacktmull.Core.Components.Renderer;

namespace Nacktmull.Components
{
    public class MainMenu : Renderer
    {
        /// <summary>
        /// Index of the highlighted entry, from 0 for Start Game to 3 for Exit. Both the Enter
        /// handling and Render read it.
        /// </summary>
        int selectedMenuItemIndex = 0;
        SpriteFont spriteFont;
        /// <summary>
        /// Each flag is set while its key is held and cleared once the key is released. The flags
        /// carry a press across frames so that each press acts only once.
        /// </summary>
        bool isKeyDown = false;
        bool isKeyUp = false;
        bool isKeyEnter = false;

        public override void Create()
        {
            // The font must be loaded here, before the first Render, because Render measures and
            // draws every entry with it.
            spriteFont = ContentManager.Load<SpriteFont>("Segoe");
            base.Create();
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState stateDown = Keyboard.GetState();
            if (stateDown.IsKeyDown(Keys.Down))
            {
                isKeyDown = true;
            }

            KeyboardState stateUp = Keyboard.GetState();
            if (stateUp.IsKeyDown(Keys.Up))
            {
                isKeyUp = true;
            }

            KeyboardState stateEnter = Keyboard.GetState();
            if (stateEnter.IsKeyDown(Keys.Enter))
            {
                isKeyEnter = true;
            }

            // The step happens on release rather than on press. While Down stays held nothing
            // changes, so one press of any length moves exactly one entry.
            if (isKeyDown)
            {
                KeyboardState state = Keyboard.GetState();
                if (state.IsKeyUp(Keys.Down))
                {
                    selectedMenuItemIndex++;
                    isKeyDown = false;
                }
            }

            if (isKeyUp)
            {
                KeyboardState state = Keyboard.GetState();
                if (state.IsKeyUp(Keys.Up))
                {
                    selectedMenuItemIndex--;
                    isKeyUp = false;
                }
            }

            // Wrap-around keeps the index in 0..3. Stepping down from Exit goes to Start Game, and
            // stepping up from Start Game goes to Exit.
            if (selectedMenuItemIndex > 3)
            {
                selectedMenuItemIndex = 0;
            }

            if (selectedMenuItemIndex < 0)
            {
                selectedMenuItemIndex = 3;
            }

            if (isKeyEnter)
            {
                // The action fires only after Enter is released, so a press that began on this
                // menu will not also reach whatever scene is selected.
                KeyboardState state = Keyboard.GetState();
                if (state.IsKeyUp(Keys.Enter))
                {
                    isKeyEnter = false;

                    // Exit Game on Exit-Button
                    if (selectedMenuItemIndex == 3)
                    {
                        Game.Exit();
                    }
                    else
                    {
                        // Cast necessary, as Game was def as Component
                        (Game as NacktmullGame).SetScene(selectedMenuItemIndex);
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void Render(SpriteBatch batch, Matrix viewMatrix)
        {
            batch.Begin(sortMode: SpriteSortMode.BackToFront, blendState: BlendState.AlphaBlend);

            // Entries are centred horizontally and spaced a tenth of the screen height apart. With
            // a 1280x720 back buffer, centerX is 640 and lineSpacing is 72, so Start Game is
            // centred at y 250 + 72 = 322 and Exit at 250 + 288 = 538.
            int centerX = GraphicsDevice.PresentationParameters.BackBufferWidth / 2;
            int lineSpacing = GraphicsDevice.PresentationParameters.BackBufferHeight / 10;
            // How far down the entries start, so that everything fits.
            int top = 250;

            Vector2 startGameSize = spriteFont.MeasureString("Start Game");
            // Subtracting half the measured size centres each string on its anchor point rather
            // than placing its top-left corner there.
            batch.DrawString(spriteFont, "Start Game", new Vector2((centerX - startGameSize.X / 2), top + lineSpacing * 1 - startGameSize.Y / 2), selectedMenuItemIndex == 0 ? Color.White : Color.Black);

            Vector2 storySize = spriteFont.MeasureString("Story");
            batch.DrawString(spriteFont, "Story", new Vector2((centerX - storySize.X / 2), top + lineSpacing * 2 - storySize.Y / 2), selectedMenuItemIndex == 1 ? Color.White : Color.Black);

            Vector2 creditsSize = spriteFont.MeasureString("Credits");
            batch.DrawString(spriteFont, "Credits", new Vector2((centerX - creditsSize.X / 2), top + lineSpacing * 3 - creditsSize.Y / 2), selectedMenuItemIndex == 2 ? Color.White : Color.Black);

            Vector2 exitSize = spriteFont.MeasureString("Exit");
            batch.DrawString(spriteFont, "Exit", new Vector2((centerX - exitSize.X / 2), top + lineSpacing * 4 - exitSize.Y / 2), selectedMenuItemIndex == 3 ? Color.White : Color.Black);
            batch.End();
        }
    }
}
