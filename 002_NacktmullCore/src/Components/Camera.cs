/*
 * Renders a set of game objects through one camera into a sub-rectangle of the screen.
 * Render(IEnumerable, SpriteBatch) publishes the camera in the static CurrentRenderingCamera for
 * renderers that read it. It then narrows the viewport and scissor rectangle to its view and
 * builds a look-at view matrix from its GameObject's transform. Each matching renderer's
 * Render(batch, matrix) is called in ascending ZIndex order. Afterwards the previous viewport and
 * scissor rectangle are restored and the static is cleared, so cameras must render one after
 * another, not nested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nacktmull.Core.Components
{
    public class Camera : Renderer
    {
        /// <summary>
        /// Set only while Render(IEnumerable, SpriteBatch) runs, and null outside it.
        /// </summary>
        public static Camera CurrentRenderingCamera;

        /// <summary>
        /// left border, in percent (of the screen: 0 is left, 1 is right)
        /// </summary>
        public float LeftPercentage = 0.0f;
        /// <summary>
        /// top border, in percent (of the screen: 0 is top, 1 is bottom)
        /// </summary>
        public float TopPercentage = 0.0f;
        /// <summary>
        /// right border, in percent (of the screen: 0 is left, 1 is right)
        /// </summary>
        public float RightPercentage = 1.0f;
        /// <summary>
        /// bottom border, in percent (of the screen: 0 is top, 1 is bottom)
        /// </summary>
        public float BottomPercentage = 1.0f;
        /// <summary>
        /// Defines whether the cameras rotation is relative to the world or relative to its parent
        /// </summary>
        public bool UseLocalRotation = true;

        /// <summary>
        /// When set, this rectangle is used in pixels instead of the four percentage borders.
        /// </summary>
        public Rectangle? ViewArea;

        public Camera()
            : base()
        {
            ZIndex = Int32.MinValue;
        }

        public override void Render(SpriteBatch batch, Matrix viewMatrix)
        {
            // do nothing, camera has no own rendering routines
        }

        public void Render(IEnumerable<GameObject> gameObjects, SpriteBatch batch)
        {
            Camera.CurrentRenderingCamera = this;

            var viewport = GraphicsDevice.Viewport;
            var scissorRectangle = GraphicsDevice.ScissorRectangle;

            Rectangle view = new Rectangle();
            if (ViewArea == null)
            {
                // Percentages are of the current viewport: with a 1280×720 viewport, Left 0.5 and
                // Right 1 give x 640 and width 640.
                view = new Rectangle((int)(viewport.Width * LeftPercentage), (int)(viewport.Height * TopPercentage), (int)(viewport.Width * (RightPercentage - LeftPercentage)), (int)(viewport.Height * (BottomPercentage - TopPercentage)));
            }
            else
            {
                view = ViewArea.Value;
            }
            GraphicsDevice.Viewport = new Viewport(view);
            GraphicsDevice.ScissorRectangle = view;

            Matrix camera;
            // Read after the viewport change, so this is half of the camera's own view size.
            Vector3 offset = new Vector3(GraphicsDevice.Viewport.Width / 2, GraphicsDevice.Viewport.Height / 2, 0);

            // The eye sits at z 0 and looks toward z -1. With an up vector of (0,1), the view
            // matrix is a plain translation by minus the eye, which puts the object's position at
            // the view's centre. The up vector comes from the local or world direction, so the
            // view rotates with it.
            if (UseLocalRotation)
            {
                camera = Matrix.CreateLookAt(MakePixelPerfect(new Vector3(GameObject.Transform.Position, 0) - offset), MakePixelPerfect(new Vector3(GameObject.Transform.Position, -1) - offset), new Vector3(GameObject.Transform.LocalDirection, 0));
            }
            else
            {
                camera = Matrix.CreateLookAt(MakePixelPerfect(new Vector3(GameObject.Transform.Position, 0) - offset), MakePixelPerfect(new Vector3(GameObject.Transform.Position, -1) - offset), new Vector3(GameObject.Transform.Direction, 0));
            }
            
            // Deferred query, run by the foreach below. Other cameras are excluded, and a renderer
            // needs at least one layer bit in common with this camera. OrderBy is stable, so equal
            // ZIndex values keep their input order.
            var renderableObjects = from g in gameObjects
                                    where g.IsEnabled && g.Renderer != null && !(g.Renderer is Camera) && g.Renderer.IsEnabled && (g.Renderer.RenderLayerFlags & this.RenderLayerFlags) != 0
                                    orderby g.Renderer.ZIndex
                                    select g;

            // Calls this camera's own override, which draws nothing.
            Render(batch, camera);

            foreach (var g in renderableObjects)
            {
                g.Renderer.Render(batch, camera);
            }

            GraphicsDevice.Viewport = viewport;
            GraphicsDevice.ScissorRectangle = scissorRectangle;
            Camera.CurrentRenderingCamera = null;
        }

        static Vector3 MakePixelPerfect(Vector3 input)
        {
            return input;
        }

        public override object Clone()
        {
            return new Camera
            {
                LeftPercentage = LeftPercentage,
                TopPercentage = TopPercentage,
                RightPercentage = RightPercentage,
                BottomPercentage = BottomPercentage,
                UseLocalRotation = UseLocalRotation,
                ZIndex = ZIndex,
                RenderLayerFlags = RenderLayerFlags,
                ViewArea = ViewArea,
            };
        }
    }
}
