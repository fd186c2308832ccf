/*
 * Builds and switches the game's scenes and decides the outcome of the two-player match. SetScene
 * only records a request. Update applies that request at the start of the next frame through the
 * CurrentScene setter, which clears the old scene and rebuilds through LoadScene. Scene -1 is the
 * menu, 0 the match, 1 the story and 2 the credits. During a match, Update watches both players;
 * when either dies, it disables both, disposes the minimap and shows each player a winner or loser
 * image on that player's render layer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Nacktmull.Core;
using Nacktmull.Core.Components;
using Nacktmull.Components;
using System;

namespace Nacktmull
{
	public class NacktmullGame : GameBase
	{
		/// <summary>
		/// Set only by CreateGameScene and cleared together when the match ends; Update uses
		/// nacktmull1 being non-null as its test for a running match.
		/// </summary>
		private Components.Nacktmull nacktmull1;
		private Components.Nacktmull nacktmull2;

		private int currentScene = -1;
		/// <summary>
		/// Pending request from SetScene, consumed at the start of Update.
		/// </summary>
		private int? desiredScene = null;

		private GameObject minimapGO;

		/// <summary>
		/// Places two 512 by 3000 strips at y = -500, one at x = -300 and one at x = 1900, with the
		/// largest ZIndex an int allows.
		/// </summary>
		public void CreateBorderTiles()
		{
			var border = new GameObject ("Border");
			border.Transform.LocalPosition = new Vector2 (-300, -500);
			var borderRenderer = border.AddComponent<DynamicTextureRenderer> ();
			borderRenderer.TextureName = "border";
			borderRenderer.Width = 512;
			borderRenderer.Height = 3000;
			borderRenderer.ZIndex = int.MaxValue;
			// DefaultLayers.Game sets both bits, so the object is drawn for player 1 (flag 1) and
			// player 2 (flag 2).
			borderRenderer.RenderLayerFlags = DefaultLayers.Game;


			border = new GameObject ("Border");
			border.Transform.LocalPosition = new Vector2 (1900, -500);
			borderRenderer = border.AddComponent<DynamicTextureRenderer> ();
			borderRenderer.TextureName = "border";
			borderRenderer.Width = 512;
			borderRenderer.Height = 3000;
			borderRenderer.ZIndex = int.MaxValue;
			borderRenderer.RenderLayerFlags = DefaultLayers.Game;
		}

		/// <summary>
		/// Lays out sand tiles of size by size world units, in columns -1 to tiles and rows 0 to
		/// tiles. Only tiles with x and y in [0, tiles) get a static Layer2 collider that collides
		/// with all layers; the extra left column, right column and bottom row are visual only.
		/// With tiles = 2 that makes 4 columns by 3 rows: 4 colliding tiles and 8 border tiles.
		/// </summary>
		public void CreateForeGround(int size, int tiles, int dynamicTextureResolution)
		{
			CreateBorderTiles();

			for (int y = 0; y <= tiles; y++) {
				for (int x = -1; x <= tiles; x++) {
					bool border = x < 0 || x == tiles || y == tiles;
					// Inner tiles are numbered row by row starting at 1; with tiles = 2, the tile
					// at (1, 1) gets 1*2 + 1 + 1 = 4.
					var name = "Foreground" + (y * tiles + x + 1);
					if (border) {
						name = "borderThingy";
					}
					GameObject foreground = new GameObject (name);
					foreground.Transform.LocalPosition = new Vector2 (x * size, y * size);
					DynamicTextureRenderer fgr = foreground.AddComponent<DynamicTextureRenderer> ();
					if (!border) {
						foreground.AddComponent<Rigidbody> ();
						DynamicTextureCollider fgc = foreground.AddComponent<DynamicTextureCollider> ();
						fgc.DynamicTexture = fgr;
						fgc.IsStatic = true;
						fgc.CollisionClass = Collider.Layers.Layer2;
						fgc.CollidesWithMask = Collider.Layers.All;
					}
					fgr.TextureName = "sand";
					fgr.Width = size;
					fgr.Height = size;
					fgr.ZIndex = 100;
					// The dynamic texture's pixel size doesn't depend on the tile's world size;
					// CreateGameScene's values put 256 pixels across 1024 units, one pixel per 4
					// units.
					fgr.DynamicTextureWidth = dynamicTextureResolution;
					fgr.DynamicTextureHeight = dynamicTextureResolution;
					fgr.RenderLayerFlags = DefaultLayers.Game;
				}
			}

		}
			
		public void SetScene(int desiredScene)
		{
			this.desiredScene = desiredScene;
		}

		/// <summary>
		/// Assigning the current value does nothing; any other value clears the pending request and
		/// rebuilds the scene from scratch.
		/// </summary>
		private int CurrentScene {
			get {
				return currentScene;
			}
			set {
				if (currentScene == value) {
					return;
				}
				desiredScene = null;
				currentScene = value;
				ClearScene ();
				LoadScene ();
			}
		}

		/// <summary>
		/// A scene number outside -1, 0, 1 and 2 leaves the scene empty after clearing.
		/// </summary>
		public override void LoadScene ()
		{
			ClearScene ();
			if (CurrentScene == -1) {
				CreateMenuScene ();
			} else if (CurrentScene == 1) {
				CreateStoryScene ();
			} else if (CurrentScene == 2) {
				CreateCreditsScene ();
			}
			else if (CurrentScene == 0) {
				CreateGameScene ();
			}
		}

		private void CreateStoryScene()
		{
			var camera = new GameObject ("Camera");
			camera.AddComponent<Camera> ();
			var parchment = new GameObject ("Pergament");
			var parRend = parchment.AddComponent<UIElementRenderer> ();
			parRend.TextureName = "Pergament";
			parRend.ZIndex = -1;

			var story = new GameObject("StoryScreen");
			story.AddComponent<StoryScreen> ();
		}

		private void CreateGameScene()
		{
			// A 2 by 2 grid of 1024-unit tiles, so the collidable sand spans 0 to 2048 on both
			// axes, the same width as UpperBackground's 2048-wide image.
			CreateForeGround (1024, 2, 256);

			GameObject upper = new GameObject ("UpperBackground");
			var background = upper.AddComponent<UpperBackground> ();
			background.RenderLayerFlags = DefaultLayers.Game;

			var ui = new GameObject ("UIRahmen");
			UIElementRenderer renderer = ui.AddComponent<UIElementRenderer> ();
			renderer.TextureName = "Rahmen";
			renderer.RenderLayerFlags = DefaultLayers.Game;

			GameObject background1 = new GameObject("Background");
			BackgroundRenderer bg = background1.AddComponent<BackgroundRenderer>();
			bg.TextureName = "finalsand";
			bg.RenderLayerFlags = DefaultLayers.Game;
			bg.ParallaxFactor = 1.3f;
			bg.Offset = new Vector2 (10, 10);

			background1 = new GameObject("Background");
			bg = background1.AddComponent<BackgroundRenderer>();
			bg.TextureName = "darksand";
			bg.RenderLayerFlags = DefaultLayers.Game;
			bg.ParallaxFactor = 1.2f;
			bg.Offset = new Vector2 (10, 10);

			background1 = new GameObject("Background");
			bg = background1.AddComponent<BackgroundRenderer>();
			bg.TextureName = "darksand";
			bg.RenderLayerFlags = DefaultLayers.Game;
			bg.ParallaxFactor = 1.1f;
			bg.Offset = new Vector2 (10, 10);

			for(int i = 0; i < 10; i++)
			{
				Prefab.Instantiate ("Muenze");
			}

			for(int i = 0; i < 10; i++)
			{
				Prefab.Instantiate ("Rum");
			}

			// Once these are assigned, Update starts checking each frame whether either player has
			// died.
			nacktmull1 = Prefab.Instantiate("Nacktmull1").GetComponent<Components.Nacktmull>();
			nacktmull2 = Prefab.Instantiate("Nacktmull2").GetComponent<Components.Nacktmull>();

			GameObject treasure = new GameObject("Treasure");
			UIElementRenderer treasureRenderer = treasure.AddComponent<UIElementRenderer>();
			treasureRenderer.TextureName = "Schatzkiste";
			treasureRenderer.RenderWithTextureSize = true;
			treasureRenderer.RenderLayerFlags = DefaultLayers.Game;


             GameObject healthCounter = new GameObject("Health");
            healthCounter.Transform.LocalPosition = new Vector2(100, 10);
            UIElementRenderer healthRenderer = healthCounter.AddComponent<UIElementRenderer>();
            healthRenderer.TextureName = "Lebensenergie";
			healthRenderer.RenderWithTextureSize = true;
			healthRenderer.RenderLayerFlags = DefaultLayers.Game;

            GameObject rumCounter = new GameObject("Rum");
            rumCounter.Transform.LocalPosition = new Vector2(200, 0);
            UIElementRenderer rumRenderer = rumCounter.AddComponent<UIElementRenderer>();
            rumRenderer.TextureName = "Rum";
			rumRenderer.RenderWithTextureSize = true;
			rumRenderer.RenderLayerFlags = DefaultLayers.Game;



            minimapGO = new GameObject("MiniMap");
			minimapGO.AddComponent<Minimap>();
		}

		private void CreateCreditsScene()
		{
			var camera = new GameObject ("Camera");
			camera.AddComponent<Camera> ();
			var parchment = new GameObject ("Pergament");
			var parRend = parchment.AddComponent<UIElementRenderer> ();
			parRend.TextureName = "Pergament";
			parRend.ZIndex = -1;

			var credits = new GameObject("CreditsScreen");
			credits.AddComponent<CreditsScreen> ();
		}

		private void CreateMenuScene()
		{
			var camera = new GameObject ("Camera");
			camera.AddComponent<Camera> ();

			var image = new GameObject ("Background");
			var imageRenderer = image.AddComponent<UIElementRenderer> ();
            imageRenderer.Top = 0;
			imageRenderer.TextureName = "sand";
			imageRenderer.ZIndex = -1;

			image = new GameObject ("Banner");
            imageRenderer = image.AddComponent<UIElementRenderer>();
            imageRenderer.Bottom = 0.4f;
			imageRenderer.TextureName = "piratepoop";
			imageRenderer.ZIndex = -1;

			image = new GameObject ("Picture");
			image.Transform.LocalPosition = new Vector2(650, 550);
            imageRenderer = image.AddComponent<UIElementRenderer>();
            imageRenderer.TextureName = "nackmullhq";
			imageRenderer.ZIndex = -1;
			imageRenderer.RenderWithTextureSize = true;

			var menu = new GameObject("MainMenu");
			menu.AddComponent<MainMenu> ();
		}

		protected override void Update(GameTime gameTime)
		{
			// Applied before anything else, so a change requested during the previous frame is
			// built before base.Update runs.
			if (desiredScene != null) {
				CurrentScene = desiredScene.Value;
			}
			if (nacktmull1 != null)
			{
				// The match ends as soon as either player dies, and treasure decides the result.
				// Both comparisons are strict, so a tie shows the loser image to both players: 300
				// against 300 leaves win1 and win2 false.
				if (nacktmull1.IsDead || nacktmull2.IsDead)
				{
					bool win1 = nacktmull1.Treasure > nacktmull2.Treasure;
					bool win2 = nacktmull2.Treasure > nacktmull1.Treasure;
					minimapGO.Dispose();
					nacktmull1.IsEnabled = false;
					nacktmull2.IsEnabled = false;
					// Clearing the references makes this block run only once per match.
					nacktmull1 = null;
					nacktmull2 = null;
					if (win1)
					{
						// Flags 1 and 2 select each player's render layer, so each image appears
						// only in that player's view.
						CreateWinnerImage(1);
					} else
					{
						CreateLoserImage(1);
					}
					if (win2)
					{
						CreateWinnerImage(2);
					} else
					{
						CreateLoserImage(2);
					}

					Content.Load<SoundEffect>("Sounds/Evil Laugh Hexe").Play();


				}
			}

			// Escape is requested again on every frame the key is held; once the menu is current,
			// the setter ignores the repeats.
			if (Keyboard.GetState().IsKeyDown(Keys.Escape))
			{
				SetScene(-1);
			}
			base.Update(gameTime);
		}

		/// <summary>
		/// Centres a 1024-wide area horizontally and sits 512 above the bottom edge; on a 1280 by
		/// 720 buffer that gives (128, 208). A ZIndex of int.MaxValue - 1 is one below the border
		/// strips.
		/// </summary>
		private void CreateLoserImage(uint flag)
		{
			var loser = new GameObject("Loser");
			var loserRenderer = loser.AddComponent<UIElementRenderer>();
			loserRenderer.TextureName = "gameover01";
			loserRenderer.RenderWithTextureSize = true;
			loserRenderer.RenderLayerFlags = flag;
			loserRenderer.ZIndex = int.MaxValue - 1;
			loser.Transform.LocalPosition = new Vector2(GraphicsDevice.PresentationParameters.BackBufferWidth / 2 - 512,
				GraphicsDevice.PresentationParameters.BackBufferHeight - 512);
		}

		/// <summary>
		/// Anchored at the left edge, 512 above the bottom, so unlike the loser image it isn't
		/// centred; on a 720-high buffer that is (0, 208).
		/// </summary>
		private void CreateWinnerImage(uint flag)
		{
			var winner = new GameObject("Winner");
			var winnerRenderer = winner.AddComponent<UIElementRenderer>();
			winnerRenderer.TextureName = "winner";
			winnerRenderer.RenderWithTextureSize = true;
			winnerRenderer.RenderLayerFlags = flag;
			winnerRenderer.ZIndex = int.MaxValue - 1;
			winner.Transform.LocalPosition = new Vector2(0,
				GraphicsDevice.PresentationParameters.BackBufferHeight - 512);
		}
	}
}
