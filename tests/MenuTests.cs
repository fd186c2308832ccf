/*
 * Drives fresh games through keystrokes and the drawn screen. It checks the menu's picture and its
 * highlighted entry, wrapping selection, the story and credits screens, Exit, and Escape from the
 * round. SetScene with Step loads a given screen directly, and DrawScreen renders a frame so that
 * pixels can be sampled.
 */
using Microsoft.Xna.Framework;
using Nacktmull.Components;
using Nacktmull.Core.Components;
using System;
using System.Linq;
using Xunit;

namespace Nacktmull.Tests
{
    /// <summary>
    /// The menu, its navigation, story, credits, exit and Escape, through the keyboard.
    /// </summary>
    public class MenuTests
    {
        [Fact]
        public void StartShowsTheMenuPicturesAndEntries()
        {
            var game = new TestGame();
            // One step loads the start scene and creates its components; the draw follows
            // separately.
            game.Step();
            game.DrawScreen();

            Assert.NotNull(game.Find<MainMenu>("MainMenu"));
            // Fixed pixels sampled from the menu's pictures.
            Assert.Equal(new Color(0x3c, 0x6e, 0x3c), game.Pixel(20, 100));
            Assert.Equal(new Color(0xc8, 0xa4, 0x64), game.Pixel(20, 600));
            Assert.Equal(new Color(0xf0, 0xa0, 0xb4), game.Pixel(700, 600));
            // Start Game, the selected entry, is white; Story below it is black.
            Assert.Contains(Enumerable.Range(500, 280), x => game.Pixel(x, 322) == Color.White);
            Assert.Contains(Enumerable.Range(500, 280), x => game.Pixel(x, 394) == Color.Black);
            Assert.DoesNotContain(Enumerable.Range(500, 280), x => game.Pixel(x, 394) == Color.White);
        }

        [Fact]
        public void UpAndDownWrapAroundAndEnterOpensTheSelectedEntry()
        {
            var game = new TestGame();
            // Up wraps 0 -> 3, Down wraps 3 -> 0, then Down selects Story.
            game.Play(TestGame.Keys("Up", "Down", "Down", "Return"));

            Assert.NotNull(game.Find<StoryScreen>("StoryScreen"));
        }

        /// <summary>
        /// Scene 1 shows the story and scene 2 the credits.
        /// </summary>
        [Theory]
        [InlineData(1, typeof(StoryScreen))]
        [InlineData(2, typeof(CreditsScreen))]
        public void StoryAndCreditsShowTheirTextOnParchmentAndEnterReturns(int scene, Type screen)
        {
            var game = new TestGame();
            game.SetScene(scene);
            game.Step();
            game.DrawScreen();

            // The screen object is named after its type, and its renderer is that type.
            Assert.IsType(screen, game.FindGameObject(screen.Name).Renderer);
            Assert.Equal("Pergament", game.Find<UIElementRenderer>("Pergament").TextureName);
            Assert.Equal(new Color(0xf0, 0xe0, 0xb4), game.Pixel(5, 5));
            // Scans a 40-row band from y 340 over the full 1280 width for black text. Index i maps
            // to x = i % 1280 and y = 340 + i / 1280.
            Assert.Contains(Enumerable.Range(0, 1280 * 40), i => game.Pixel(i % 1280, 340 + i / 1280) == Color.Black);

            game.Play(TestGame.Keys("Return"));
            Assert.NotNull(game.Find<MainMenu>("MainMenu"));
        }

        [Fact]
        public void ExitClosesTheGame()
        {
            var game = new TestGame();
            // Up from Start Game wraps to the last entry, Exit. The 30 waiting frames give the
            // game time to close, and the test expects Play to report that it ended.
            bool endedEarly = game.Play(TestGame.Keys("Up", "Return").Concat(TestGame.Wait(30)).ToArray());

            Assert.True(endedEarly);
        }

        [Fact]
        public void EscapeReturnsToTheMenuFromTheRound()
        {
            var game = new TestGame();
            // Scene 0 is the round, which contains the object Nacktmull1.
            game.SetScene(0);
            game.Step();
            Assert.NotNull(game.FindGameObject("Nacktmull1"));

            game.Play(TestGame.Keys("Escape"));
            Assert.NotNull(game.Find<MainMenu>("MainMenu"));
            // Leaving for the menu clears the round's objects.
            Assert.Null(game.FindGameObject("Nacktmull1"));
        }
    }
}
