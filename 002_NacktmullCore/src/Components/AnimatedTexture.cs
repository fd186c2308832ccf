/*
 * Draws one frame at a time from a texture that holds its frames side by side, stepping through
 * them at a fixed rate. Load must run before Width, Height or DrawFrame, since they read the
 * texture and the frame count. Play switches on stepping, which has no off switch here.
 * UpdateFrame adds up elapsed time and advances the frame index, and DrawFrame cuts that frame's
 * rectangle out of the strip.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Nacktmull.Core.Components
{
    /// <summary>
    /// A texture holding a strip of equally wide frames side by side, played at a fixed rate.
    /// </summary>
    public class AnimatedTexture
    {
        /// <summary>
        /// Drawing settings passed unchanged to SpriteBatch.Draw on every DrawFrame.
        /// </summary>
        public Vector2 Origin;
        public float Rotation;
        public float Scale;
        public float Depth;
        public SpriteEffects SpriteEffects;

        private Texture2D texture;
        private int frameCount;
        /// <summary>
        /// Seconds per frame. With framesPerSec 0 this is infinity, so the frame never advances.
        /// </summary>
        private float timePerFrame;
        private int frame;
        /// <summary>
        /// Time left over after the last frame step, carried into the next update.
        /// </summary>
        private float totalElapsed;
        /// <summary>
        /// Stays false until Play, so UpdateFrame keeps frame 0 until then.
        /// </summary>
        private bool isPlaying;

        public AnimatedTexture(Vector2 origin, float rotation, float scale, float depth)
        {
            Origin = origin;
            Rotation = rotation;
            Scale = scale;
            Depth = depth;
        }

        /// <summary>
        /// Width of one frame.
        /// </summary>
        public int Width { get { return texture.Width / frameCount; } }

        public int Height { get { return texture.Height; } }

        /// <summary>
        /// Restarts at frame 0 with no leftover time, also when called again for another asset.
        /// </summary>
        public void Load(ContentManager content, string asset, int frameCount, int framesPerSec)
        {
            this.frameCount = frameCount;
            texture = content.Load<Texture2D>(asset);
            timePerFrame = 1.0f / framesPerSec;
            frame = 0;
            totalElapsed = 0;
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void UpdateFrame(float elapsed)
        {
            if (!isPlaying)
            {
                return;
            }
            totalElapsed += elapsed;
            // Steps as often as whole frame times fit. At 8 frames per second (0.125 s), 0.3 s
            // gives two steps and keeps 0.05 s. Exactly one frame time does not step yet.
            while (totalElapsed > timePerFrame)
            {
                // Wraps after the last frame back to 0.
                frame = (frame + 1) % frameCount;
                totalElapsed -= timePerFrame;
            }
        }

        public void DrawFrame(SpriteBatch batch, Vector2 position)
        {
            // For a 256-wide strip of 4 frames, Width is 64, so frame 2 starts at x 128. Integer
            // division drops any leftover columns.
            var source = new Rectangle(Width * frame, 0, Width, Height);
            batch.Draw(texture, position, source, Color.White, Rotation, Origin, Scale, SpriteEffects, Depth);
        }
    }
}
