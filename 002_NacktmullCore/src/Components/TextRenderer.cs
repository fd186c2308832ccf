/*
 * Draws a string with a loaded SpriteFont at its GameObject's position, taken as screen pixels
 * because the batch gets no view matrix.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nacktmull.Core.Components
{
    public class TextRenderer : Renderer
    {
        public string FontName = "Segoe";
        public string Text = "";
        public Color Color = Color.Black;

        protected SpriteFont spriteFont;

        public override void Create()
        {
            // Create overwrites any configured or cloned ZIndex with the maximum, so Camera draws
            // text after the other renderers.
            ZIndex = Int32.MaxValue;

            spriteFont = ContentManager.Load<SpriteFont>(FontName);

            base.Create();
        }

        public override void Render(SpriteBatch batch, Matrix viewMatrix)
        {
            batch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
            batch.DrawString(spriteFont, Text, GameObject.Transform.Position, Color);
            batch.End();
        }

        public override object Clone()
        {
            return new TextRenderer
            {
                FontName = FontName,
                Text = Text,
                Color = Color,
                ZIndex = ZIndex,
                RenderLayerFlags = RenderLayerFlags
            };
        }
    }
}
