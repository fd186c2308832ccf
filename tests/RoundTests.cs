/*
 * Plays short stretches of a real round and checks its rules. A test sets scene 0, then either
 * steps frames directly or runs the game loop with scripted key presses. It then reads component
 * state, the dug mask's alpha and drawn screen pixels. StartRound retries until no item was taken
 * on the first frame. KeepOnly moves player two and unwanted items far away, so random spawn spots
 * cannot change what player one touches.
 */
using Microsoft.Xna.Framework;
using Nacktmull.Components;
using Nacktmull.Core;
using Nacktmull.Core.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Nacktmull.Tests
{
    /// <summary>
    /// The round built from its prefabs, digging, poop, pick-ups, minimap and its end.
    /// </summary>
    public class RoundTests
    {
        /// <summary>
        /// Items spawn at random; a start where one lay on the players' start spot and was taken
        /// at once is made again.
        /// </summary>
        private static TestGame StartRound()
        {
            TestGame game;
            do
            {
                // Each try builds a new game; TestGame keeps every instance it creates.
                game = new TestGame();
                game.SetScene(0);
                game.Step();
            }
            while (game.All<Item>().Any(item => !item.Renderer.IsEnabled));
            return game;
        }

        private static Components.Nacktmull Player(TestGame game, int number)
        {
            // Players are the objects named "Nacktmull1" and "Nacktmull2"; number is 1-based.
            return game.Find<Components.Nacktmull>("Nacktmull" + number);
        }

        /// <summary>
        /// The alpha of the mask texel under a world point, or null off the diggable sand.
        /// </summary>
        private static byte? MaskAlpha(TestGame game, Vector2 point)
        {
            // Only objects whose names start with "Foreground" are searched, and the first one
            // whose texture covers the point answers.
            foreach (var ground in game.All<DynamicTextureRenderer>().Where(g => g.GameObject.Name.StartsWith("Foreground")))
            {
                Vector2 texel = ground.ToDynamicTextureSpace(point);
                // A texel counts only when it lies in [0, width) by [0, height) of that ground's
                // texture.
                if (texel.X >= 0 && texel.Y >= 0 && texel.X < ground.DynamicTextureWidth && texel.Y < ground.DynamicTextureHeight)
                {
                    // The content is row-major: texel (3, 2) in a 256-wide texture is index 3 + 2
                    // * 256 = 515. Alpha 0 is dug, 255 is sand.
                    return ground.DynamicContent[(int)texel.X + (int)texel.Y * ground.DynamicTextureWidth].A;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves player two and every other item far off, so that player one meets only the
        /// given items, whatever their random spots.
        /// </summary>
        private static void KeepOnly(TestGame game, params Item[] items)
        {
            // Player two goes to a spot off the round's area; the keyboard test later checks that
            // it stayed there.
            Player(game, 2).Transform.Position = new Vector2(-3000, 0);
            // With no items given, Except leaves every item, so all of them are moved away.
            foreach (var other in game.All<Item>().Except(items))
            {
                other.Transform.Position = new Vector2(-5000, -5000);
            }
        }

        private static int Crosses(TestGame game, string texture)
        {
            // The cast assumes each Cross has a SpriteRenderer. "X" crosses drop with coins taken
            // and "XBlack" crosses with rum taken.
            return game.FindGameObjectsStartingWith("Cross").Count(g => g.IsEnabled && ((SpriteRenderer)g.Renderer).TextureName == texture);
        }

        [Fact]
        public void StartGameBuildsTheRoundFromThePrefabs()
        {
            var game = StartRound();

            var grounds = game.FindGameObjectsStartingWith("Foreground").ToArray();
            // The diggable ground is four tiles, each 256 texels wide.
            Assert.Equal(4, grounds.Length);
            Assert.All(grounds, g => Assert.Equal(256, g.GetComponent<DynamicTextureRenderer>().DynamicTextureWidth));
            Assert.All(grounds, g => Assert.True(g.GetComponent<DynamicTextureCollider>().IsStatic));
            Assert.Equal(10, game.All<Treasure>().Count());
            Assert.Equal(10, game.All<Rum>().Count());
            var crosses = game.FindGameObjectsStartingWith("Cross").Select(g => ((SpriteRenderer)g.Renderer).TextureName).ToArray();
            Assert.Equal(10, crosses.Count(t => t == "X"));
            Assert.Equal(10, crosses.Count(t => t == "XBlack"));
            Assert.Equal(DefaultLayers.MiniMap, game.Find<Camera>("MiniMap").RenderLayerFlags);

            for (int number = 1; number <= 2; number++)
            {
                var player = Player(game, number);
                // PlayerIndex is zero-based: player 1 gets PlayerIndex 0.
                Assert.Equal((PlayerIndex)(number - 1), player.PlayerIndex);
                Assert.Equal(Vector2.Zero, player.Transform.Position);
                var camera = player.Transform.Children.Single().GameObject.GetComponent<Camera>();
                Assert.Equal((uint)number, camera.RenderLayerFlags);
                // The split screen gives player 1 the left half (0 to 0.5) and player 2 the right
                // half (0.5 to 1).
                Assert.Equal(number == 1 ? 0f : 0.5f, camera.LeftPercentage);
                Assert.Equal(number == 1 ? 0.5f : 1f, camera.RightPercentage);
                // The starting HUD reads 0 points, 5 health and 4 rum.
                Assert.Equal(new[] { "0", "5", "4" }, new[] { player.pointsText, player.healthText, player.rumText }.Select(t => t.Text));
                Assert.All(new[] { player.pointsText, player.healthText, player.rumText }, t => Assert.Equal((uint)number, t.RenderLayerFlags));
            }
            // The hole dug for the start.
            Assert.Equal((byte?)0, MaskAlpha(game, new Vector2(50, 50)));
            Assert.Equal((byte?)255, MaskAlpha(game, new Vector2(500, 500)));

            game.Step();
            game.DrawScreen();
            // Index i maps to the pixel (540 + i % 200, 520 + i / 200) of the 200 by 200 minimap
            // area; for example, i = 201 is (541, 521).
            var minimap = Enumerable.Range(0, 200 * 200).Select(i => game.Pixel(540 + i % 200, 520 + i / 200));
            // More than 30000 of its 40000 pixels must be drawn in the sand colour.
            Assert.True(minimap.Count(c => c == new Color(0xf0, 0xe0, 0xb4)) > 30000);
        }

        [Fact]
        public void TheKeysMoveThePlayerWhoDigsThrowsDirtTurnsAndDrawsItsTrail()
        {
            var game = StartRound();
            var player = Player(game, 1);
            KeepOnly(game);
            bool dirtFlew = false;
            // The script holds s for 20 frames, then holds s and d together for 110 frames,
            // releases both and waits 70 frames; Play adds 20 frames before all of it.
            var steps = new List<Action> { TestGame.Press("s") };
            steps.AddRange(TestGame.Wait(20));
            steps.Add(TestGame.Press("d"));
            // The |= keeps the flag true once any Dirt was seen, even if the dirt is gone by the
            // end.
            steps.AddRange(Enumerable.Repeat<Action>(() => dirtFlew |= game.All<Dirt>().Any(), 110));
            steps.Add(() => { TestGame.Release("s")(); TestGame.Release("d")(); });
            steps.AddRange(TestGame.Wait(70));
            game.Play(steps.ToArray());

            Vector2 position = player.Transform.Position;
            Assert.True(position.X > 250 && position.Y > 250, position.ToString());
            Assert.Equal(new Vector2(-3000, 0), Player(game, 2).Transform.Position);
            // The player's only child, its camera holder, ends up at the player's position.
            Assert.Equal(position, player.Transform.Children.Single().Position);
            Assert.True(dirtFlew);
            // Holding both keys turns the player to π/4, checked to three decimals.
            Assert.Equal(MathHelper.PiOver4, player.Transform.LocalRotation, 3);
            Assert.Equal(Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, ((SpriteRenderer)player.Renderer).SpriteEffects);

            // Dug along the way, sand beside it.
            Vector2 behind = position - Vector2.Normalize(Vector2.One) * 30;
            // behind lies 30 units back along the diagonal path; beside lies 100 units below the
            // player, off the tunnel.
            Vector2 beside = position + new Vector2(0, 100);
            Assert.Equal((byte?)0, MaskAlpha(game, position - Vector2.Normalize(Vector2.One) * 100));
            Assert.Equal((byte?)0, MaskAlpha(game, behind));
            Assert.Equal((byte?)255, MaskAlpha(game, beside));

            // Player one's view: its centre follows the player; the background shows through the tunnel.
            game.DrawScreen();
            // Adding centre maps a world point into player one's view, where the player itself is
            // drawn at pixel (320, 360).
            Vector2 centre = new Vector2(320, 360) - position;
            Assert.Equal(new Color(0x6e, 0x50, 0x30), game.Pixel((int)(behind + centre).X, (int)(behind + centre).Y));
            Assert.Equal(new Color(0xc8, 0xa4, 0x64), game.Pixel((int)(beside + centre).X, (int)(beside + centre).Y));

            var parchment = game.Find<UIElementRenderer>("Pergament");
            // The 2048-unit world is scaled to the parchment's width; a position of (512, 512) on
            // a 256-wide texture lands on texel (64, 64).
            Vector2 onMap = position / 2048 * parchment.Texture.Width;
            Assert.Equal(Color.SandyBrown, parchment.DynamicContent[(int)onMap.X + (int)onMap.Y * parchment.Texture.Width]);
        }

        [Fact]
        public void PoopHitsTheOpponentOnceAndVanishesButNeverHurtsItsOwner()
        {
            var game = StartRound();
            var shooter = Player(game, 1);
            var target = Player(game, 2);
            // The shooter faces π/2 with the target 50 units to its left at the same height.
            shooter.Transform.Position = new Vector2(1000, 1000);
            shooter.Transform.LocalRotation = MathHelper.PiOver2;
            target.Transform.Position = new Vector2(950, 1000);
            game.Step(frames: 2);

            // Calling the action handler directly fires one poop, which costs one rum: 4 becomes
            // 3.
            shooter.GameObject.GetComponent<KeyboardController>().OnActionStarted(0, new GameTime());
            Assert.Equal(3, shooter.Rum);

            // At most 60 frames are run, and the loop stops on the first frame the target loses
            // health.
            for (int frame = 0; frame < 60 && target.HealthPoints == 5; frame++)
            {
                // The poops are taken before the step so that the one that hit can be seen
                // disappearing.
                var poops = game.FindGameObjectsStartingWith("Poop").ToArray();
                game.Step();
                if (target.HealthPoints < 5)
                {
                    Assert.Single(poops.Except(game.FindGameObjectsStartingWith("Poop")));
                }
            }
            // Exactly one point is lost, so the poop hit only once, and the shooter's own health
            // stays 5.
            Assert.Equal(4, target.HealthPoints);
            Assert.Equal("4", target.healthText.Text);
            Assert.Equal(5, shooter.HealthPoints);
        }

        [Fact]
        public void ACoinGivesTreasureAndComesBackTenSecondsLaterInItsSpawnArea()
        {
            var game = StartRound();
            var player = Player(game, 1);
            var coin = game.All<Treasure>().First();
            Vector2 spot = coin.Transform.Position;
            // Only this coin stays reachable, so the treasure and cross counts below come from it
            // alone.
            KeepOnly(game, coin);

            player.Transform.Position = spot;
            game.Step();
            Assert.Equal(100, player.Treasure);
            Assert.False(coin.Renderer.IsEnabled);
            Assert.Equal(9, Crosses(game, "X"));

            // The player leaves so that the coin is not taken again the moment it comes back.
            player.Transform.Position = new Vector2(-1000, -1000);
            // After one step of 9.5 seconds the coin is still hidden; after 0.6 more, 10.1 seconds
            // in all, it is back.
            game.Step(9.5f);
            Assert.False(coin.Renderer.IsEnabled);
            game.Step(0.6f);
            Assert.True(coin.Renderer.IsEnabled && coin.Collider.IsEnabled);
            Assert.Equal(10, Crosses(game, "X"));
            Assert.NotEqual(spot, coin.Transform.Position);
            // The new spot must lie inside the 2048 by 2048 area.
            Assert.True(new Rectangle(0, 0, 2048, 2048).Contains(coin.Transform.Position));
        }

        [Fact]
        public void RumGivesTwoBottlesUpToTen()
        {
            var game = StartRound();
            var player = Player(game, 1);
            var bottles = game.All<Rum>().Take(2).ToArray();
            // Only the first bottle is kept reachable; the second is moved in by hand further
            // down.
            KeepOnly(game, bottles[0]);

            player.Transform.Position = bottles[0].Transform.Position;
            game.Step();
            // One bottle adds two: 4 + 2 = 6.
            Assert.Equal(6, player.Rum);

            player.Rum = 9;
            bottles[1].Transform.Position = new Vector2(1500, 1500);
            player.Transform.Position = bottles[1].Transform.Position;
            game.Step();
            // 9 + 2 is capped at 10.
            Assert.Equal(10, player.Rum);
            // Two bottles were taken, leaving 8 of the 10 black crosses.
            Assert.Equal(8, Crosses(game, "XBlack"));
        }

        [Theory]
        [InlineData(100, "winner")]
        [InlineData(0, "gameover01")]
        public void TheRoundEndsWhenAPlayerDiesWithTheRicherPlayersImage(int treasureOfOne, string imageOfOne)
        {
            var game = StartRound();
            var one = Player(game, 1);
            var two = Player(game, 2);
            one.Treasure = treasureOfOne;

            // Player two's death ends the round on the next step.
            two.HealthPoints = 0;
            game.Step();

            Assert.False(one.IsEnabled || two.IsEnabled);
            Assert.Null(game.FindGameObject("MiniMap"));
            // The end images are the UI elements at ZIndex int.MaxValue - 1; layer 1 is player
            // one's view and layer 2 is player two's.
            var images = game.All<UIElementRenderer>().Where(r => r.ZIndex == int.MaxValue - 1).ToArray();
            // With 100 treasure player one shows "winner"; with 0 it gets "gameover01" as well.
            Assert.Equal(imageOfOne, images.Single(r => r.RenderLayerFlags == 1).TextureName);
            Assert.Equal("gameover01", images.Single(r => r.RenderLayerFlags == 2).TextureName);

            // The players no longer move.
            one.GameObject.GetComponent<KeyboardController>().OnDirection(Vector2.UnitX, new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1)));
            // After the end, direction input with 0.1 seconds elapsed leaves the velocity at zero.
            Assert.Equal(Vector2.Zero, one.Rigidbody.Velocity);
            game.Step();
            // A further step adds no more end images; there are still exactly two.
            Assert.Equal(2, game.All<UIElementRenderer>().Count(r => r.ZIndex == int.MaxValue - 1));
        }
    }
}
