/*
 * Draws a foreground texture through an alpha-mask effect whose mask is a CPU-editable texture.
 * Callers edit DynamicContent, using ToDynamicTextureSpace and FromDynamicTextureSpace to convert
 * between world and pixel positions, then call Invalidate. The next Render uploads the array to
 * the GPU once and binds it as the mask. Create must run first, since it builds both the mask
 * texture and the array.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Nacktmull.Core.Components
{
    public class DynamicTextureRenderer : Renderer
    {
        private Effect alphaMaskEffect;
        private Texture2D foregroundTexture;
        private Texture2D dynamicTexture;

        public string TextureName;
        public int DynamicTextureWidth = 512;
        public int DynamicTextureHeight = 512;
        public int Width = 128;
        public int Height = 128;

        /// <summary>
        /// Set by Invalidate and cleared after the next upload in Render.
        /// </summary>
        private bool isInvalid;

        /// <summary>
        /// Cleared in PreUpdate and set by Invalidate, so other code in the assembly can tell
        /// whether the content changed during the current update.
        /// </summary>
        internal bool hasChangedSinceLastFrame;
        /// <summary>
        /// Row-major pixels at index y * DynamicTextureWidth + x, sized and filled white by Create.
        /// </summary>
        public Color[] DynamicContent { get; set; }
        public void Invalidate()
        {
            hasChangedSinceLastFrame = true;
            this.isInvalid = true;
            // XNA does not allow SetData on a texture that is still set on the device, so slot 1
            // is unbound before the upload in Render.
            GraphicsDevice.Textures[1] = null;
        }

        public override void Create()
        {
            alphaMaskEffect = ContentManager.Load<Effect>("AlphaMask");
            foregroundTexture = ContentManager.Load<Texture2D>(TextureName);

            dynamicTexture = new Texture2D(GraphicsDevice, DynamicTextureWidth, DynamicTextureHeight, false, SurfaceFormat.Color);
            DynamicContent = new Color[DynamicTextureWidth * DynamicTextureHeight];
            for (int i = 0; i < DynamicTextureWidth * DynamicTextureHeight; i++)
            {
                DynamicContent[i] = Color.White;
            }

            // Forces the first Render to upload the white array.
            Invalidate();

            base.Create();
        }

        public override void PreUpdate(GameTime gameTime)
        {
            hasChangedSinceLastFrame = false;
            base.PreUpdate(gameTime);
        }

        public override void Render(SpriteBatch batch, Matrix viewMatrix)
        {
            // The top-left corner sits at the position, and the texture is stretched to Width by
            // Height world units.
            Rectangle position = new Rectangle((int)GameObject.Transform.Position.X, (int)GameObject.Transform.Position.Y, Width, Height);

            if (isInvalid)
            {
                dynamicTexture.SetData<Color>(DynamicContent);
            }
            isInvalid = false;

            GraphicsDevice.Textures[1] = dynamicTexture;
            // Applying the effect's pass binds slot 1 from its Mask parameter, so the mask goes there too.
            alphaMaskEffect.Parameters["Mask"].SetValue(dynamicTexture);

            batch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, alphaMaskEffect, viewMatrix);
            batch.Draw(foregroundTexture, position, null, Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);
            batch.End();
        }

        /// <summary>
        /// Translates 2D world coordinates into the 2D texture space. This texture space is what the DynamicContent Array is created for.
        /// </summary>
        public Vector2 ToDynamicTextureSpace(Vector2 coordinates)
        {
            // Maps a world point inside the Width by Height area to a pixel index: with Width 128
            // and DynamicTextureWidth 512, 10 world units from the left give pixel 40. The 0.5
            // rounds to the nearest pixel after scaling.
            float x = (coordinates.X - GameObject.Transform.Position.X) / this.Width * this.DynamicTextureWidth + 0.5f;
            float y = (coordinates.Y - GameObject.Transform.Position.Y) / this.Height * this.DynamicTextureHeight + 0.5f;

            // The cast truncates without clamping, so points outside the Width by Height area give
            // indices outside 0 to DynamicTextureWidth-1. These must be checked before indexing
            // DynamicContent.
            return new Vector2((int)x, (int)y);
        }

        public Vector2 FromDynamicTextureSpace(Vector2 coordinates)
        {
            // Inverse of ToDynamicTextureSpace, without rounding: pixel 40 with widths 512 and 128
            // gives 10 plus the position's X.
            float x = (coordinates.X) / this.DynamicTextureWidth * this.Width + GameObject.Transform.Position.X;
            float y = (coordinates.Y) / this.DynamicTextureHeight * this.Height + GameObject.Transform.Position.Y;

            return new Vector2(x, y);
        }

        public override void Dispose()
        {
            // Disposes only the mask texture created here; the loaded texture and effect belong to
            // the ContentManager.
            dynamicTexture.Dispose();
        }

        public override object Clone()
        {
            return new DynamicTextureRenderer
            {
                TextureName = TextureName,
                DynamicTextureWidth = DynamicTextureWidth,
                DynamicTextureHeight = DynamicTextureHeight,
                Width = Width,
                Height = Height
            };
        }
    }
}
