/*
 * Collider tied to a DynamicTextureRenderer. Initialize takes the renderer on its own GameObject
 * when none was assigned, then runs the base initialization. Cloning throws, so prefabs holding
 * this component cannot be instantiated.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nacktmull.Core.Components
{
    public class DynamicTextureCollider : Collider
    {
        public DynamicTextureRenderer DynamicTexture;
        
        public override void Initialize()
        {
            if (this.DynamicTexture == null)
            {
                this.DynamicTexture = GameObject.GetComponent<DynamicTextureRenderer>();
            }
            base.Initialize();
        }

        public override object Clone()
        {
            throw new NotSupportedException();
        }
    }
}
