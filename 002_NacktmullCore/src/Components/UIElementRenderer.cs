using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Nacktmull.Core.Components
{
    /// <summary>
    /// Draws a texture in screen space, using a copy whose pixels can be edited through
    /// DynamicContent.
    /// </summary>
    public class UIElementRenderer : Renderer
    {
        private bool isInvalid;
        private Texture2D texture;
        public string TextureName;

        /// <summary>
        /// left border, in percent (of the screen: 0 is left, 1 is right)
        /// </summary>
        public float Left = 0.0f;
        /// <summary>
        /// top border, in percent (of the screen: 0 is top, 1 is bottom)
        /// </summary>
        public float Top = 0.0f;
        /// <summary>
        /// right border, in percent (of the screen: 0 is left, 1 is right)
        /// </summary>
        public float Right = 1.0f;
        /// <summary>
        /// bottom border, in percent (of the screen: 0 is top, 1 is bottom)
        /// </summary>
        public float Bottom = 1.0f;

        public bool RenderWithTextureSize;

        /// <summary>
        /// Access to the actual texture object
        /// </summary>
        public Texture2D Texture { get { return texture; } }

        /// <summary>
        /// Pixel buffer for the texture in rows, Width times Height; after changing it, call
        /// Invalidate so the texture is updated.
        /// </summary>
        public Color[] DynamicContent { get; set; }
        public void Invalidate()
        {
            this.isInvalid = true;
        }

        public UIElementRenderer()
            : base()
        {
            ZIndex = Int32.MaxValue;
        }

        public override void Create()
        {
            Texture2D source = ContentManager.Load<Texture2D>(TextureName);
            // The texture is copied so that edits do not change the shared texture loaded through
            // the content manager.
            texture = new Texture2D(GraphicsDevice, source.Width, source.Height);
            DynamicContent = new Color[texture.Width * texture.Height];
            source.GetData<Color>(DynamicContent);
            texture.SetData<Color>(DynamicContent);
            base.Create();
        }

        public override void Render(SpriteBatch batch, Matrix viewMatrix)
        {
            // The pixels are sent to the GPU only when invalid, not every frame.
            if (isInvalid)
            {
                texture.SetData<Color>(DynamicContent);
            }
            isInvalid = false;

            batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            if (RenderWithTextureSize)
            {
                batch.Draw(texture, GameObject.Transform.Position, Color.White);
            }
            else
            {
                var viewport = GraphicsDevice.Viewport;
                // Left, Top, Right and Bottom are fractions of the current viewport, which is the
                // camera's area while a camera renders.
                var view = new Rectangle((int)(viewport.Width * Left), (int)(viewport.Height * Top), (int)(viewport.Width * (Right - Left)), (int)(viewport.Height * (Bottom - Top)));

                batch.Draw(texture, view, null, Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);
            }
            batch.End();
        }

        public override object Clone()
        {
            return new UIElementRenderer
            {
                TextureName = TextureName,
                Left = Left,
                Right = Right,
                Top = Top,
                Bottom = Bottom,
                RenderWithTextureSize = RenderWithTextureSize,
                ZIndex = ZIndex,
                RenderLayerFlags = RenderLayerFlags,
            };
        }

        public override void Dispose()
        {
            texture.Dispose();
            base.Dispose();
        }
    }
}
