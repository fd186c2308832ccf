/*
 * Checks that prefabs and scenes survive a round trip through XML files under Content/. Each test
 * builds objects in an empty scene, saves them, loads them back, and asserts that the copies keep
 * their names, component settings, hierarchy and transforms. Each file is deleted right after it
 * is loaded, before any assertion can fail, so it does not outlive the test.
 */
using Microsoft.Xna.Framework;
using Nacktmull.Core;
using Nacktmull.Core.Components;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Nacktmull.Tests
{
    /// <summary>
    /// Prefabs and scenes saved to Content/ and built again from there.
    /// </summary>
    public class PrefabTests
    {
        [Fact]
        public void APrefabWithAChildIsSavedLoadedAndInstantiatedAsItWas()
        {
            var game = EngineTests.EmptyScene();
            var crate = new GameObject("Crate");
            var sprite = crate.AddComponent<SpriteRenderer>();
            sprite.TextureName = "Muenze";
            sprite.BaseRotation = 0.5f;
            sprite.RenderLayerFlags = 2;
            var label = crate.AddComponent<UIElementRenderer>();
            label.TextureName = "Muenze";
            label.RenderWithTextureSize = true;
            var lid = new GameObject("Lid");
            lid.AddComponent<Camera>().LeftPercentage = 0.25f;
            // Parenting the lid makes the saved crate a hierarchy, so the round trip must also
            // rebuild a child and its link to the new parent.
            lid.Transform.Parent = crate.Transform;

            Prefab.FromGameObject(crate).SaveToFile("TestCrate");
            var copy = Prefab.LoadFromFile("TestCrate").Instantiate();
            // The file written by SaveToFile("TestCrate") is this one under Content/Prefabs.
            File.Delete("Content/Prefabs/TestCrate.xml");
            // One frame runs with the copy in the scene before its values are checked.
            game.Step();

            Assert.NotSame(crate, copy);
            Assert.Equal("Crate", copy.Name);
            var copiedSprite = copy.GetComponent<SpriteRenderer>();
            Assert.NotSame(sprite, copiedSprite);
            // 2u is unsigned so that the tuple's third element has the same type as
            // RenderLayerFlags.
            Assert.Equal(("Muenze", 0.5f, 2u), (copiedSprite.TextureName, copiedSprite.BaseRotation, copiedSprite.RenderLayerFlags));
            Assert.True(copy.GetComponent<UIElementRenderer>().RenderWithTextureSize);
            var copiedLid = copy.Transform.Children.Single();
            Assert.Equal("Lid", copiedLid.GameObject.Name);
            // The child must hang under the copy's transform, not under the original crate's.
            Assert.Same(copy.Transform, copiedLid.Parent);
            Assert.Equal(0.25f, copiedLid.GameObject.GetComponent<Camera>().LeftPercentage);
        }

        [Fact]
        public void ASceneIsSavedLoadedStoredAndInstantiatedWithItsNamesAndTransforms()
        {
            var game = EngineTests.EmptyScene();
            // An empty prefab that both scene elements refer to; each element supplies its own
            // name and transform.
            Prefab.FromGameObject(new GameObject("Post")).SaveToFile("TestPost");
            var scene = new Scene
            {
                Name = "TestScene",
                SceneElements = new[]
                {
                    new SceneElement { Name = "Left", PrefabName = "TestPost", Transform = new Transform { LocalPosition = new Vector2(10, 20), LocalRotation = 1.5f, LocalScale = 2 } },
                    new SceneElement { Name = "Right", PrefabName = "TestPost", Transform = new Transform { LocalPosition = new Vector2(30, 40) } },
                },
            };

            scene.SaveToFile("TestScene");
            // Load reads scenes that were stored, not files, so the loaded scene is stored before
            // it is looked up by name.
            Scene.LoadFromFile("TestScene").Store();
            Scene.Load("TestScene").Instantiate();
            File.Delete("Content/Scenes/TestScene.xml");
            File.Delete("Content/Prefabs/TestPost.xml");

            // The objects take the element names "Left" and "Right", not the prefab's name "Post".
            var left = game.FindGameObject("Left").Transform;
            Assert.Equal((new Vector2(10, 20), 1.5f, 2f), (left.LocalPosition, left.LocalRotation, left.LocalScale));
            var right = game.FindGameObject("Right").Transform;
            // Right set only its position, so rotation 0 and scale 1 are the defaults surviving
            // the round trip.
            Assert.Equal((new Vector2(30, 40), 0f, 1f), (right.LocalPosition, right.LocalRotation, right.LocalScale));
        }

        [Fact]
        public void LoadingASceneThatWasNeverStoredThrows()
        {
            Assert.Throws<KeyNotFoundException>(() => Scene.Load("NeverStored"));
        }
    }
}
