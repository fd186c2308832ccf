/*
 * Describes a reusable tree of game objects as a name, component templates and child prefabs, and
 * turns it into game objects. Prefabs come from a live GameObject, from XML files under
 * Content/Prefabs, or from a static name-keyed cache that Load fills on first use. The static
 * constructor gathers Component subclasses so the XML reader can handle concrete component types.
 * Instantiate clones each template component and builds the children recursively.
 */
using Nacktmull.Core.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Nacktmull.Core
{
    [Serializable]
    public class Prefab
    {
        private static Type[] componentTypes;

        /// <summary>
        /// The reader for prefab files, made once: a serializer built with extra types is not
        /// cached by .NET, and each one generates an assembly that is never unloaded.
        /// </summary>
        private static XmlSerializer fileSerializer;

        static Dictionary<string, Prefab> storedPrefabs = new Dictionary<string, Prefab>();

        /// <summary>
        /// Runs once, on first use of Prefab, so component types in assemblies loaded later are not
        /// known to LoadFromFile.
        /// </summary>
        static Prefab()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            Assembly[] assemblies = domain.GetAssemblies();
            
            IEnumerable<Type> componentTypes = assemblies.SelectMany(assembly => FindSubClassesOf<Components.Component>(assembly));

            Prefab.componentTypes = componentTypes.ToArray();
        }


        static IEnumerable<Type> FindSubClassesOf<TBaseType>(Assembly assembly)
        {
            Type baseType = typeof(TBaseType);
            var allTypes = assembly.GetTypes();
            return allTypes.Where(t => t.IsSubclassOf(baseType));
        }

        public string Name;
        public Component[] Components;
        public Prefab[] Children;

        private IEnumerable<Type> GetTypes()
        {
            // Requires Components and Children to be non-null at every level; Union drops
            // duplicate types.
            return Components.Select(c => c.GetType()).Union(Children.SelectMany(c => c.GetTypes()));
        }

        public void Store()
        {
            // Replaces any prefab already stored under the same name.
            storedPrefabs[Name] = this;
        }

        public static Prefab Load(string name)
        {
            // A cached prefab wins over the file, so the file is not read again for that name.
            if (storedPrefabs.ContainsKey(name)) return storedPrefabs[name];

            var prefab = LoadFromFile(name);
            prefab.Store();
            return prefab;
        }

        public void SaveToFile(string name)
        {
            Type[] types = GetTypes().Distinct().ToArray();
            XmlSerializer serializer = new XmlSerializer(typeof(Prefab), types);
            
            using (var writer = new System.IO.StreamWriter("Content/Prefabs/" + name + ".xml"))
            {
                serializer.Serialize(writer, this);
            }
        }

        public static Prefab LoadFromFile(string name)
        {
            XmlSerializer serializer = fileSerializer ?? (fileSerializer = new XmlSerializer(typeof(Prefab), componentTypes));

            // The path is relative to the process's working directory.
            using (var reader = new System.IO.StreamReader("Content/Prefabs/" + name + ".xml"))
            {
                return (Prefab)serializer.Deserialize(reader);
            }
        }

        public static Prefab FromGameObject(GameObject gameObject)
        {
            var prefab = new Prefab { Name = gameObject.Name };

            var children = new List<Prefab>();
            var components = gameObject.Components;

            foreach (var child in gameObject.Transform.Children)
            {
                children.Add(Prefab.FromGameObject(child.GameObject));
            }

            prefab.Children = children.ToArray();
            // The array holds the live component instances, not clones; Instantiate clones them
            // later.
            prefab.Components = components.ToArray();

            return prefab;
        }

        public static GameObject Instantiate(string name)
        {
            return Prefab.Load(name).Instantiate();
        }

        public GameObject Instantiate(GameObject parent = null)
        {
            var go = new GameObject();
            go.Name = Name;

            foreach (var component in Components)
            {
                // Each new object gets its own copy, so instances share no component state with
                // the template.
                var newComponent = (Component)component.Clone();
                go.AddComponent(newComponent);
            }

            foreach (var child in Children)
            {
                // Children are built and attached before this object gets its parent; a prefab
                // with two children yields three objects.
                child.Instantiate(go);
            }

            if (parent != null) go.Transform.Parent = parent.Transform;

            return go;
        }
    }
}
