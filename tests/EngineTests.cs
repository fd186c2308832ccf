/*
 * Probe records each lifecycle call the game makes into a static log. EngineTests use it to check
 * the order of Create, Initialize and Update, the skipping of disabled parts, and disposal. They
 * also check lookup by name and the parent-child math of Transform. EmptyScene gives each test a
 * game whose scene 99 has been stepped once, with the log cleared.
 */
using Microsoft.Xna.Framework;
using Nacktmull.Core;
using Nacktmull.Core.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Nacktmull.Tests
{
    /// <summary>
    /// Writes what the game calls on it into a shared log.
    /// </summary>
    public class Probe : Component
    {
        /// <summary>
        /// Static and shared by all probes, so EmptyScene clears it before each test.
        /// </summary>
        public static List<string> Log = new List<string>();
        public string Label;
        public bool AddsAnother;

        public override void Create()
        {
            Log.Add(Label + ".Create");
        }

        public override void Initialize()
        {
            Log.Add(Label + ".Initialize");
            if (AddsAnother)
            {
                // Added during Initialize, so it lands in the game's new-component list while that
                // list is being worked through. It gets its Create and Initialize in a later round
                // of the same update.
                new GameObject("Added").AddComponent<Probe>().Label = Label + "+";
            }
        }

        public override void Update(GameTime gameTime)
        {
            Log.Add(Label + ".Update");
        }

        public override void Dispose()
        {
            Log.Add(Label + ".Dispose");
        }
    }

    /// <summary>
    /// The rules of GameBase, GameObject and Transform that the screens and the round rest on.
    /// </summary>
    public class EngineTests
    {
        /// <summary>
        /// The game in its empty scene, with the log cleared.
        /// </summary>
        internal static TestGame EmptyScene()
        {
            // Scene 99 is the empty scene, according to the summary above.
            var game = new TestGame();
            game.SetScene(99);
            // One step creates whatever the scene built, so those calls are cleared from the log
            // before the test starts.
            game.Step();
            Probe.Log.Clear();
            return game;
        }

        private static Probe AddProbe(string name, string label)
        {
            var probe = new GameObject(name).AddComponent<Probe>();
            probe.Label = label;
            return probe;
        }

        [Fact]
        public void NewComponentsAreAllCreatedBeforeAnyIsInitializedAndSoAreThoseTheyAdd()
        {
            var game = EmptyScene();
            AddProbe("A", "a").AddsAnother = true;
            AddProbe("B", "b");
            Assert.Empty(Probe.Log);

            game.Step();

            // Both probes are created before either is initialized. The probe added by a is
            // handled in a second round, and all three are updated later in the same step, in
            // object order.
            Assert.Equal(new[] { "a.Create", "b.Create", "a.Initialize", "b.Initialize", "a+.Create", "a+.Initialize", "a.Update", "b.Update", "a+.Update" }, Probe.Log);
        }

        [Fact]
        public void DisabledComponentsAndComponentsOfDisabledObjectsAreNotUpdated()
        {
            var game = EmptyScene();
            // One disabled component and one disabled object, to check both filters.
            AddProbe("A", "a").IsEnabled = false;
            AddProbe("B", "b").GameObject.IsEnabled = false;
            AddProbe("C", "c");

            game.Step();

            // Only the Update entries are compared, since disabled components are still created
            // and initialized.
            Assert.Equal(new[] { "c.Update" }, Probe.Log.Where(l => l.EndsWith(".Update")));
        }

        [Fact]
        public void DisposingAnObjectDisposesItsComponentsOnceAndDropsItAtTheFramesEnd()
        {
            var game = EmptyScene();
            var gone = AddProbe("Gone", "g").GameObject;
            // Steps first, because Dispose only reaches components that were already created.
            game.Step();
            Probe.Log.Clear();

            gone.Dispose();
            // The second call returns early, so the log keeps one entry.
            gone.Dispose();
            Assert.Equal(new[] { "g.Dispose" }, Probe.Log);
            // Still in the scene list until the end of the next update.
            Assert.Same(gone, game.FindGameObject("Gone"));

            // That step skips the disposed object in its updates and then removes it from the
            // list.
            game.Step();
            Assert.Null(game.FindGameObject("Gone"));
            Assert.DoesNotContain("g.Update", Probe.Log);
        }

        [Fact]
        public void FindGameObjectTakesTheFirstOfANameAndTheOtherFindsEveryPrefix()
        {
            var game = EmptyScene();
            var first = new GameObject("Foreground1");
            var second = new GameObject("Foreground2");
            new GameObject("Background");

            Assert.Same(second, game.FindGameObject("Foreground2"));
            // FindGameObject matches whole names only, so a bare prefix finds nothing.
            Assert.Null(game.FindGameObject("Foreground"));
            Assert.Equal(new[] { first, second }, game.FindGameObjectsStartingWith("Foreground"));
        }

        [Fact]
        public void ChildTransformsFollowTheirParentAndDirectionFacesTheAngle()
        {
            // Transforms with no GameObject, tested without a game.
            var parent = new Transform { LocalPosition = new Vector2(100, 50), LocalRotation = MathHelper.PiOver2, LocalScale = 2 };
            var child = new Transform { LocalPosition = new Vector2(0, 10), LocalRotation = 0.25f, LocalScale = 0.5f };
            child.Parent = parent;

            Assert.Same(child, parent.Children.Single());
            // Rotate((0, 20), pi/2) is (20, 0), added to the parent's (100, 50). The child's local
            // (0, 10) is first scaled by the parent's 2.
            AssertNear(new Vector2(120, 50), child.Position);
            Assert.Equal(MathHelper.PiOver2 + 0.25f, child.Rotation, 5);
            // Scale 2 times 0.5.
            Assert.Equal(1f, child.Scale);

            child.Position = new Vector2(100, 70);
            // (100, 70) minus the parent's position is (0, 20). Turned by -pi/2 that gives (-20,
            // 0), and divided by scale 2 it gives (-10, 0).
            AssertNear(new Vector2(-10, 0), child.LocalPosition);
            AssertNear(new Vector2(100, 70), child.Position);

            parent.LocalPosition = new Vector2(0, 0);
            // With the parent at the origin, (-20, 0) turned by pi/2 is (0, 20).
            AssertNear(new Vector2(0, 20), child.Position);

            var facing = Vector2.Normalize(new Vector2(1, -1));
            // Atan2 of (X, Y) is the angle whose Direction, (sin r, cos r), is the given unit
            // vector.
            parent.LocalRotation = (float)Math.Atan2(facing.X, facing.Y);
            AssertNear(facing, parent.Direction);
            // Equal to Direction here, because this parent has no parent of its own.
            AssertNear(facing, parent.LocalDirection);
        }

        /// <summary>
        /// Allows for float rounding in the sine and cosine.
        /// </summary>
        private static void AssertNear(Vector2 expected, Vector2 actual)
        {
            Assert.True(Vector2.Distance(expected, actual) < 0.001f, $"expected {expected}, got {actual}");
        }
    }
}
