/*
 * Shows a scaled-down world map. Initialize creates a parchment UI element named "Pergament" and a
 * camera, both on the MiniMap render layer, and Update keeps the camera's MiniMapWidth ×
 * MiniMapHeight view area centred at the bottom of the back buffer. Items call ReportCrossPosition
 * to place their marker, and DrawWay paints into the parchment's pixels to trace a path; both
 * divide world coordinates by MapWidth and MapHeight.
 */
using Microsoft.Xna.Framework;
using Nacktmull.Core;
using Nacktmull.Core.Components;

namespace Nacktmull.Components
{
	public class Minimap : Component
	{
		public int MiniMapWidth = 200;
		public int MiniMapHeight = 200;
		public int MapWidth = 2048;
		public int MapHeight = 2048;
		
		private Camera camera;
		private Rectangle cameraViewArea;

		private UIElementRenderer uiElementRenderer;

		public override void Initialize()
		{
			var obj = new GameObject("Pergament");
			this.uiElementRenderer = obj.AddComponent<UIElementRenderer>();
			this.uiElementRenderer.TextureName = "Pergament";
			this.uiElementRenderer.RenderLayerFlags = DefaultLayers.MiniMap;
			this.uiElementRenderer.ZIndex = int.MinValue;

			this.camera = GameObject.AddComponent<Camera>();
			cameraViewArea = new Rectangle(0, 0, MiniMapWidth, MiniMapHeight);
			this.camera.ViewArea = cameraViewArea;
			this.camera.RenderLayerFlags = DefaultLayers.MiniMap;
			
			base.Initialize();
		}

		public override void Update(GameTime gameTime)
		{
			// With a 1280×720 back buffer and a 200×200 view this gives X 540 and Y 520.
			this.cameraViewArea.X = this.GraphicsDevice.PresentationParameters.BackBufferWidth/2 - this.cameraViewArea.Width/2;
			this.cameraViewArea.Y = this.GraphicsDevice.PresentationParameters.BackBufferHeight - this.cameraViewArea.Height;
			this.camera.ViewArea = this.cameraViewArea;
			base.Update(gameTime);
		}

		public void ReportCrossPosition(Transform newPosition, Transform realPosition)
		{
			Vector2 pos = realPosition.Position;
			pos.X = pos.X / MapWidth;
			pos.Y = pos.Y / MapHeight;
			pos.X = pos.X * MiniMapWidth;
			pos.Y = pos.Y * MiniMapHeight;

			// World (1024, 512) on a 2048 map becomes (100, 50), then (0, -50) after subtracting
			// half the minimap size.
			newPosition.Position = pos - new Vector2(MiniMapWidth, MiniMapHeight) / 2;
		}

		public void DrawWay(Vector2 pos, Color color, int size)
		{
			pos.X = pos.X / MapWidth;
			pos.Y = pos.Y / MapHeight;
			// Scaled to the texture's pixel size rather than MiniMapWidth, so the index below
			// addresses DynamicContent.
			pos.X = pos.X * uiElementRenderer.Texture.Width;
			pos.Y = pos.Y * uiElementRenderer.Texture.Height;

			// Paints a (2·size+1)² square: size 0 is one texel, size 2 a 5×5 block.
			for (int x = -size; x <= size; x++)
			{
				for (int y = -size; y <= size; y++)
				{
					// Texels that fall off the texture are skipped, so squares near the edge are
					// drawn in part.
					if (pos.X + x < 0 || pos.Y + y < 0 || pos.X + x >= uiElementRenderer.Texture.Width || pos.Y + y >= uiElementRenderer.Texture.Height)
						continue;

					// Row-major index: on a 256-wide texture, (10.7, 3.2) gives 3·256 + 10 = 778.
					int index = ((int) (pos.Y + y)) * uiElementRenderer.Texture.Width + ((int) pos.X + x);
					// Transparent texels are skipped too, which keeps colour off the parchment's
					// clear border.
					if (uiElementRenderer.DynamicContent[index].A == 0)
						continue;

					uiElementRenderer.DynamicContent[index] = color;
					uiElementRenderer.Invalidate();
				}
			}
		}

		public override object Clone()
		{
			// Only the size settings are copied; camera and parchment come from Initialize.
			return new Minimap()
			{
				MiniMapWidth = MiniMapWidth,
				MiniMapHeight = MiniMapHeight,
				MapWidth = MapWidth,
				MapHeight = MapHeight,
			};
		}
	}
}
