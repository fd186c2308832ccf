using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nacktmull.Core.Components
{
    /// <summary>
    /// A component that draws. A camera draws it when their RenderLayerFlags share a bit, in
    /// ascending ZIndex.
    /// </summary>
    public abstract class Renderer : Component
    {
        public int ZIndex;

        public uint RenderLayerFlags = DefaultLayers.Game;

        public abstract void Render(SpriteBatch batch, Matrix viewMatrix);
    }
}
