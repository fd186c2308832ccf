/*
 * Runs Collider.DetectCollisions through one game step and checks its rules: the two-way layer
 * mask, trigger versus solid contact, which pairs are skipped, sand with a hole, and the bounce.
 * Each body is a radius-10 circle with a Rigidbody that writes its contacts into the log. The log
 * order follows the pair order, with the earlier-made collider reported first.
 */
using Microsoft.Xna.Framework;
using Nacktmull.Core;
using Nacktmull.Core.Components;
using System.Collections.Generic;
using Xunit;
using Layers = Nacktmull.Core.Components.Collider.Layers;

namespace Nacktmull.Tests
{
    /// <summary>
    /// The rules by which the game finds and answers contacts between colliders.
    /// </summary>
    public class CollisionTests
    {
        private readonly List<string> log = new List<string>();

        /// <summary>
        /// Circles 5 apart overlap and circles 500 apart do not, so each test groups its pairs by
        /// distance.
        /// </summary>
        private CircleCollider Circle(string name, Vector2 position, Layers collisionClass = Layers.Default, Layers mask = Layers.All)
        {
            // Joins GameBase.Current, so EmptyScene must run before this helper.
            var body = new GameObject(name);
            body.Transform.Position = position;
            body.AddComponent<Rigidbody>();
            var circle = body.AddComponent<CircleCollider>();
            circle.Radius = 10;
            circle.CollisionClass = collisionClass;
            circle.CollidesWithMask = mask;
            circle.OnCollide += info => log.Add(name + " collides with " + info.Collider.GameObject.Name);
            circle.OnTrigger += info => log.Add(name + " triggered by " + info.Collider.GameObject.Name);
            return circle;
        }

        [Fact]
        public void CollidersMeetWhenEitherMaskHoldsTheOthersClassAndTriggersOnlyReport()
        {
            var game = EngineTests.EmptyScene();
            // Item's mask holds only Default, but Player's mask All holds Item's class, so they
            // meet. Because Item is a trigger, both only report.
            Circle("Item", new Vector2(0, 0), Layers.Default, Layers.Default).IsTrigger = true;
            Circle("Player", new Vector2(5, 0), Layers.Player1, Layers.All);
            // Other's mask lacks Poop1, but Poop's mask holds Other's class Player2, so they meet
            // as solid bodies.
            Circle("Poop", new Vector2(500, 0), Layers.Poop1, Layers.Player2);
            Circle("Other", new Vector2(505, 0), Layers.Player2, Layers.Default);
            // Own's mask leaves out Player1, and Owner's mask leaves out Poop1 (Player1Poop).
            // Neither holds the other's class, so no log line is expected.
            Circle("Own", new Vector2(1000, 0), Layers.Poop1, Layers.All ^ Layers.Player1 ^ Layers.Poop1);
            Circle("Owner", new Vector2(1005, 0), Layers.Player1, Layers.All & ~Layers.Player1Poop);

            game.Step();

            // Item was made before Player and Poop before Other, which gives this order.
            Assert.Equal(new[] { "Item triggered by Player", "Player triggered by Item", "Poop collides with Other", "Other collides with Poop" }, log);
        }

        [Fact]
        public void StaticPairsCollidersOfOneObjectAndDisabledOnesAreNotTested()
        {
            var game = EngineTests.EmptyScene();
            // Two static colliders are never tested against each other.
            Circle("Wall", new Vector2(0, 0)).IsStatic = true;
            Circle("Pillar", new Vector2(5, 0)).IsStatic = true;
            // A second collider on the same object is skipped against the first.
            var twin = Circle("Twin", new Vector2(500, 0)).GameObject;
            twin.AddComponent<CircleCollider>().Radius = 10;
            // Near lies within 20 of both Off and Away. It meets neither, because a disabled
            // component or object is left out of the tested list.
            Circle("Off", new Vector2(1000, 0)).IsEnabled = false;
            Circle("Away", new Vector2(1005, 0)).GameObject.IsEnabled = false;
            Circle("Near", new Vector2(1000, 5));

            game.Step();

            Assert.Empty(log);
        }

        [Fact]
        public void ACircleMeetsSandButNotAHoleDugIntoIt()
        {
            var game = EngineTests.EmptyScene();
            // A 100 by 100 ground sampled by a 10 by 10 texel grid.
            var ground = new GameObject("Ground");
            var sand = ground.AddComponent<DynamicTextureRenderer>();
            sand.TextureName = "sand";
            sand.Width = sand.Height = 100;
            sand.DynamicTextureWidth = sand.DynamicTextureHeight = 10;
            ground.AddComponent<DynamicTextureCollider>().IsStatic = true;
            Circle("Ball", new Vector2(50, 50));
            game.Step();
            Assert.Equal(new[] { "Ball collides with Ground" }, log);

            // Makes columns and rows 3 to 6 transparent, using the same x + y * width indexing as
            // CircleCollider.
            for (int i = 0; i < sand.DynamicContent.Length; i++)
            {
                int x = i % 10, y = i / 10;
                if (x >= 3 && x <= 6 && y >= 3 && y <= 6)
                {
                    sand.DynamicContent[i] = Color.Transparent;
                }
            }
            // Emptied so that only the second step's contacts are checked.
            log.Clear();
            game.Step();
            Assert.Empty(log);
        }

        [Fact]
        public void AMovingBodyGoesBackAndBouncesWithItsBouncyness()
        {
            var game = EngineTests.EmptyScene();
            // Ball and Block are 25 apart with radii 10, so the test expects Ball's move this step
            // to bring them into contact.
            Circle("Block", new Vector2(0, 25)).IsStatic = true;
            var ball = Circle("Ball", new Vector2(0, 0));
            ball.Bouncyness = 0.5f;
            ball.Rigidbody.Velocity = new Vector2(0, 600);

            game.Step();

            // The normal runs from Block towards Ball along -Y and opposes the velocity, so Ball
            // goes back to its position before the move. Reflecting (0, 600) gives (0, -600), and
            // Bouncyness 0.5 halves it.
            Assert.Equal(new Vector2(0, 0), ball.Transform.Position);
            Assert.Equal(new Vector2(0, -300), ball.Rigidbody.Velocity);
            Assert.Contains("Ball collides with Block", log);
        }
    }
}
