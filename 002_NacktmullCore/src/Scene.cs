/*
 * A scene is a named list of placements, each with its own name, local transform and the name of a
 * prefab. Instantiate builds one object per placement through Prefab.Instantiate, then overwrites
 * its name, local position, rotation and scale. Scenes are read and written as XML under
 * Content/Scenes or kept in a static name-keyed cache.
 */
using Nacktmull.Core.Components;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Nacktmull.Core
{
    [Serializable]
    public class SceneElement
    {
        public string Name;
        public Transform Transform;
        public string PrefabName;
    }

    public class Scene
    {
        static Dictionary<string, Scene> storedScenes = new Dictionary<string, Scene>();

        public string Name;
        public SceneElement[] SceneElements;

        public void Store()
        {
            storedScenes[Name] = this;
        }

        public void Instantiate()
        {
            foreach (SceneElement entry in SceneElements)
            {
                // The prefab comes from Prefab's cache or, on first use, from its file.
                GameObject go = Prefab.Instantiate(entry.PrefabName);
                go.Name = entry.Name;
                go.Transform.LocalPosition = entry.Transform.LocalPosition;
                go.Transform.LocalRotation = entry.Transform.LocalRotation;
                go.Transform.LocalScale = entry.Transform.LocalScale;
            }
        }

        public static Scene Load(string name)
        {
            // Only the cache is searched: a name that was never stored throws
            // KeyNotFoundException, and LoadFromFile does not store its result.
            return storedScenes[name];
        }

        public void SaveToFile(string name)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Scene));

            using (var writer = new System.IO.StreamWriter("Content/Scenes/" + name + ".xml"))
            {
                serializer.Serialize(writer, this);
            }
        }

        public static Scene LoadFromFile(string name)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Scene));

            using (var reader = new System.IO.StreamReader("Content/Scenes/" + name + ".xml"))
            {
                return (Scene)serializer.Deserialize(reader);
            }
        }
    }
}
