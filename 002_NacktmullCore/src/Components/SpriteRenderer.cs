/*
 * Draws an animated sprite at its GameObject's position. Create loads the frames into an
 * AnimatedTexture and starts playback, and Update advances it by the elapsed seconds. Render
 * copies effects, depth, rotation and scale into it, then draws it in world space with the
 * camera's view matrix.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nacktmull.Core.Components
{
    public class SpriteRenderer : Renderer
    {
        public string TextureName;
        public int FrameCount = 1;
        public int FramesPerSecond = 1;
        public float BaseRotation;
        /// <summary>
        /// When set, this replaces the transform's rotation; BaseRotation is added in both cases.
        /// </summary>
        public float? OverriddenRotation;
        public SpriteEffects SpriteEffects;

        protected AnimatedTexture spriteTexture;

        /// <summary>
        /// Access to the actual texture object
        /// </summary>
        public AnimatedTexture Texture { get { return spriteTexture; } }

        public override void Create()
        {
            spriteTexture = new AnimatedTexture(Vector2.Zero, 0.0f, 0, 0);
            spriteTexture.Load(ContentManager, TextureName, FrameCount, FramesPerSecond);
            // Set after Load, which supplies Width and Height, so the origin lands at the
            // texture's centre.
            spriteTexture.Origin = new Vector2((float)spriteTexture.Width / 2, (float)spriteTexture.Height / 2);
            spriteTexture.Play();

            base.Create();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            spriteTexture.UpdateFrame(elapsedTime);
        }

        public override void Render(SpriteBatch batch, Matrix viewMatrix)
        {
            spriteTexture.SpriteEffects = SpriteEffects;
            // ZIndex goes straight into the depth used by the BackToFront sort, though this batch
            // holds only this one sprite.
            spriteTexture.Depth = ZIndex;
            if (OverriddenRotation != null)
            {
                spriteTexture.Rotation = OverriddenRotation.Value + BaseRotation;
            }
            else
            {
                spriteTexture.Rotation = GameObject.Transform.Rotation + BaseRotation;
            }
            spriteTexture.Scale = GameObject.Transform.Scale;

            // Begun per sprite with the view matrix, so the position is in world units.
            batch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, viewMatrix);
            spriteTexture.DrawFrame(batch, GameObject.Transform.Position);
            batch.End();
        }

        public override object Clone()
        {
            return new SpriteRenderer
            {
                TextureName = TextureName,
                FrameCount = FrameCount,
                FramesPerSecond = FramesPerSecond,
                BaseRotation = BaseRotation,
                ZIndex = ZIndex,
                RenderLayerFlags = RenderLayerFlags,
                OverriddenRotation = OverriddenRotation,
            };
        }
    }
}
