// Stand-in for the Unity engine (core objects, asset bundles, Addressables) and the DynamicBone asset.
// Not Unity: a plain object model with no frame loop, no renderer and no scenes, holding only what
// RiskOfNoir and its host's part use, so that the plug-in's code can run outside the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // As in Unity, a destroyed object reads as false, like null
        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.destroyed;

        // Copies the hierarchy: each component a new instance of its type with its public fields copied,
        // references to objects inside the copy pointing at their copies
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copies = new Dictionary<Object, Object>();
            var copy = CopyHierarchy(original, copies);
            // Only public instance fields are carried over, whereas Unity's copy also carries
            // private fields marked [SerializeField], which are left at their defaults here.
            foreach (var pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), copies));
            }

            copy.name = original.name + "(Clone)";
            copy.transform.parent = parent;
            copy.AwakeIfActive();
            return copy;
        }

        private static GameObject CopyHierarchy(GameObject original, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { activeSelf = original.activeSelf };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (var component in original.components.Where(c => !(c is Transform)))
            {
                var componentCopy = (Component)Activator.CreateInstance(component.GetType());
                componentCopy.gameObject = copy;
                copy.components.Add(componentCopy);
                copies[component] = componentCopy;
            }

            foreach (var child in original.transform.children)
                CopyHierarchy(child.gameObject, copies).transform.parent = copy.transform;
            return copy;
        }

        private static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object obj)
                return copies.TryGetValue(obj, out var copy) ? copy : obj;
            if (value is Array array)
            {
                var arrayCopy = (Array)array.Clone();
                for (var i = 0; i < array.Length; i++)
                    arrayCopy.SetValue(Remap(array.GetValue(i), copies), i);
                return arrayCopy;
            }

            if (value is IList list && value.GetType().IsGenericType)
            {
                var listCopy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                    listCopy.Add(Remap(item, copies));
                return listCopy;
            }

            // Any other reference, such as a plain class instance, is shared by the original and
            // the copy, whereas Unity's serializer copies serializable classes by value.
            return value;
        }

        // Runs at once, there being no frame to wait for: OnDestroy for each behaviour that woke, then the objects are gone
        public static void Destroy(Object obj)
        {
            var gameObject = obj as GameObject;
            // Destroying a Transform on its own is refused by Unity, but here it is removed like
            // any other component.
            var components = gameObject != null ? gameObject.GetComponentsInChildren<Component>(true) : new[] { (Component)obj };
            // Unity calls OnDisable on enabled behaviours before OnDestroy, but this stub sends
            // only OnDestroy.
            foreach (var behaviour in components.OfType<MonoBehaviour>().Where(b => b.awoken))
                behaviour.SendMessage("OnDestroy");

            foreach (var component in components)
            {
                component.destroyed = true;
                if (gameObject != null)
                    component.gameObject.destroyed = true;
                else
                    component.gameObject.components.Remove(component);
            }

            if (gameObject != null)
                gameObject.transform.parent = null;
        }

        // The blank asset of type T named so, the same one each time it is asked of these assets
        internal static T Blank<T>(Dictionary<(string, Type), Object> assets, string name) where T : Object
        {
            if (!assets.TryGetValue((name, typeof(T)), out var asset))
            {
                asset = Activator.CreateInstance<T>();
                asset.name = name;
                assets[(name, typeof(T))] = asset;
            }

            return (T)asset;
        }

        // There are no scene loads here for an object to outlive
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only wakes behaviours. Unity also sends OnEnable on activation and OnDisable on
        /// deactivation, and neither is sent here.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            AwakeIfActive();
        }

        // Awake, then Start, for each behaviour that is active in the hierarchy for the first time
        internal void AwakeIfActive()
        {
            if (!activeInHierarchy)
                return;
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
                behaviour.AwakeOnce();
            foreach (var child in transform.children.ToList())
                child.gameObject.AwakeIfActive();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
                behaviour.AwakeOnce();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                found.AddRange(GetComponents<T>());
                foreach (var child in transform.children)
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            }

            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        /// <summary>
        /// Inactive parents are searched too, whereas Unity's GetComponentInParent without
        /// arguments skips inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var current = transform; current; current = current.parent)
            {
                var component = current.gameObject.GetComponent<T>();
                if (component != null)
                    return component;
            }

            return default;
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform GetChild(int index) => children[index];

        // A path of child names, "a/b"
        public Transform Find(string n)
        {
            var current = this;
            foreach (var childName in n.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == childName);
                if (!current)
                    return null;
            }

            return current;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;

        internal void AwakeOnce()
        {
            if (awoken)
                return;
            awoken = true;
            SendMessage("Awake");
            // Start follows Awake at once here, whereas Unity calls Start later, just before the
            // behaviour's first frame update.
            SendMessage("Start");
        }

        // Calls the message method of that name, whatever its access, as Unity does
        internal void SendMessage(string methodName)
        {
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(this, null);
                    return;
                }
            }
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent, though Unity sends both to a ScriptableObject as it is
        /// created.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public class Renderer : Component
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = Array.Empty<Transform>();
    }

    public class Light : Component
    {
    }

    public class Mesh : Object
    {
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Shader shader;
    }

    public class Sprite : Object
    {
    }

    // The placeholder bundle is a text file naming one asset path a line (# starts a comment); its assets are blank
    public class AssetBundle : Object
    {
        private readonly HashSet<string> assetPaths = new HashSet<string>();
        private readonly Dictionary<(string, Type), Object> assets = new Dictionary<(string, Type), Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            // The stream is closed once read, whereas Unity needs a stream given to LoadFromStream
            // to stay open while the bundle is loaded.
            using (var reader = new StreamReader(stream))
            {
                for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    if (line.Trim().Length > 0 && !line.StartsWith("#"))
                        bundle.assetPaths.Add(line.Trim());
                }
            }

            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return assetPaths.Contains(name) ? Blank<T>(assets, name) : null;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}

namespace UnityEngine.SceneManagement
{
    // There are no scenes here
    public static class SceneManager
    {
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        private readonly TObject result;

        internal AsyncOperationHandle(TObject result)
        {
            this.result = result;
        }

        public TObject WaitForCompletion() => result;
    }
}

namespace UnityEngine.AddressableAssets
{
    // The game's addressable assets: a blank one named by its key
    public static class Addressables
    {
        private static readonly Dictionary<(string, Type), Object> assets = new Dictionary<(string, Type), Object>();

        /// <summary>
        /// Any key gives a blank asset, whereas Addressables fails the operation for a key it
        /// cannot find.
        /// </summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) where TObject : Object =>
            new AsyncOperationHandle<TObject>(Object.Blank<TObject>(assets, key.ToString()));
    }
}

public class DynamicBone : MonoBehaviour
{
    public List<DynamicBoneCollider> m_Colliders = new List<DynamicBoneCollider>();
}

public class DynamicBoneCollider : MonoBehaviour
{
}
