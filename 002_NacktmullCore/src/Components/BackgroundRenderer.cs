/*
 * Draws one texture as a screen-filling, endlessly repeating background that scrolls with the
 * camera at a reduced rate. Create loads the texture by TextureName. Render reads the static
 * Camera.CurrentRenderingCamera, so it only works while a Camera is rendering. It tiles the
 * texture as a 3×3 grid of back-buffer-sized copies around a wrapped offset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nacktmull.Core.Components
{
    public class BackgroundRenderer : Renderer
    {
        public string TextureName;

        /// <summary>
        /// Added to the camera position before the parallax factor is applied, so it shifts where
        /// the tiling starts.
        /// </summary>
        public Vector2 Offset = Vector2.One;
        /// <summary>
        /// Scales camera movement: 0.5 scrolls the background half as far as the camera moves, and
        /// 1 moves it as far as the camera.
        /// </summary>
        public float ParallaxFactor = 0.5f;

        Texture2D texture;

        public BackgroundRenderer()
        {
            // Lowest possible ZIndex, so Camera's ascending sort draws it before the other
            // renderers.
            ZIndex = Int32.MinValue;
        }

        public override void Create()
        {
            base.Create();

            texture = ContentManager.Load<Texture2D>(TextureName);
        }

        public override void Render(SpriteBatch batch, Matrix viewMatrix)
        {
            int width = GraphicsDevice.PresentationParameters.BackBufferWidth;
            int height = GraphicsDevice.PresentationParameters.BackBufferHeight;

            // C# remainder keeps the sign of the dividend, so x lies between -width and width.
            // Camera X 1000, Offset 1, factor 0.5 and width 800 give -500 % 800 = -500, so the
            // tile columns start at -1300, -500 and 300 and cover the screen.
            int x = -(int)((Camera.CurrentRenderingCamera.Transform.Position.X + Offset.X) * ParallaxFactor) % width;
            int y = -(int)((Camera.CurrentRenderingCamera.Transform.Position.Y + Offset.Y) * ParallaxFactor) % height;

            // Begun without the view matrix, so the rectangles are in screen pixels of the back
            // buffer.
            batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            batch.Draw(texture, new Rectangle(x - width, y - height, width, height), null, Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);
            batch.Draw(texture, new Rectangle(x - width, y, width, height), null, Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);
            batch.Draw(texture, new Rectangle(x - width, y + height, width, height), null, Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);
            batch.Draw(texture, new Rectangle(x, y - height, width, height), null, Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);
            batch.Draw(texture, new Rectangle(x, y, width, height), null, Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);
            batch.Draw(texture, new Rectangle(x, y + height, width, height), null, Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);
            batch.Draw(texture, new Rectangle(x + width, y - height, width, height), null, Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);
            batch.Draw(texture, new Rectangle(x + width, y, width, height), null, Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);
            batch.Draw(texture, new Rectangle(x + width, y + height, width, height), null, Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);
            
            batch.End();
        }

        public override object Clone()
        {
            return new BackgroundRenderer()
            {
                TextureName = TextureName,
                Offset = Offset,
                ParallaxFactor = ParallaxFactor,
                ZIndex = ZIndex,
                RenderLayerFlags = RenderLayerFlags
            };
        }
    }
}
