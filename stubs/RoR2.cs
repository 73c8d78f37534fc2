// Stand-in for Risk of Rain 2's game assembly (RoR2): its catalogs, skins, survivors and language. Not the game's code.
using System;
using System.Collections.Generic;
using System.Linq;
using MonoMod.RuntimeDetour.HookGen;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public enum BodyIndex
    {
        None = -1
    }

    public class ResourceAvailability
    {
        private bool available;
        private Action onAvailable;

        public void CallWhenAvailable(Action callback)
        {
            if (available)
                callback();
            else
                onAvailable += callback;
        }

        public void MakeAvailable()
        {
            if (available)
                return;
            available = true;
            onAvailable?.Invoke();
            onAvailable = null;
        }
    }

    public static class BodyCatalog
    {
        public static ResourceAvailability availability = new ResourceAvailability();
        private static GameObject[] bodyPrefabs = Array.Empty<GameObject>();

        public static void SetBodyPrefabs(GameObject[] newBodyPrefabs) => bodyPrefabs = newBodyPrefabs;

        public static BodyIndex FindBodyIndex(string bodyName)
        {
            var index = Array.FindIndex(bodyPrefabs, prefab => prefab.name == bodyName);
            return index < 0 ? BodyIndex.None : (BodyIndex)index;
        }

        public static GameObject FindBodyPrefab(string bodyName) => GetBodyPrefab(FindBodyIndex(bodyName));

        public static GameObject GetBodyPrefab(BodyIndex bodyIndex) => bodyIndex == BodyIndex.None ? null : bodyPrefabs[(int)bodyIndex];
    }

    public static class SkinCatalog
    {
        // The skins on the body's ModelSkinController
        public static SkinDef[] FindSkinsForBody(BodyIndex bodyIndex)
        {
            var bodyPrefab = BodyCatalog.GetBodyPrefab(bodyIndex);
            var modelLocator = bodyPrefab ? bodyPrefab.GetComponent<ModelLocator>() : null;
            var skinController = modelLocator ? modelLocator.modelTransform.GetComponent<ModelSkinController>() : null;
            return skinController ? skinController.skins : Array.Empty<SkinDef>();
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = Array.Empty<SkinDef>();
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
            public bool hideOnDeath;
            public bool ignoresMaterialOverrides;
        }

        public struct LightInfo
        {
        }
    }

    public class UnlockableDef : ScriptableObject
    {
    }

    public class SkinDef : ScriptableObject
    {
        public string nameToken;
        public GameObject rootObject;
        public Sprite icon;
        public UnlockableDef unlockableDef;
        public SkinDef[] baseSkins;
        public SkinDefParams skinDefParams;
    }

    public class SkinDefParams : ScriptableObject
    {
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public CharacterModel.LightInfo[] lightReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;

        public struct GameObjectActivation
        {
        }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct MinionSkinReplacement
        {
            public GameObject minionBodyPrefab;
            public SkinDef minionSkin;
        }

        public struct ProjectileGhostReplacement
        {
        }
    }

    public class SurvivorDef : ScriptableObject
    {
        public GameObject bodyPrefab;
        public GameObject displayPrefab;
    }

    public class Language
    {
        private readonly Dictionary<string, string> stringsByToken = new Dictionary<string, string>();

        public static Language currentLanguage { get; internal set; }

        // Hookable: runs through the hooks added for it, the last calling its own body
        public void LoadStrings()
        {
            HookEndpointManager.Run(typeof(Language).GetMethod(nameof(LoadStrings)), this, self =>
            {
                self.stringsByToken.Clear();
                self.stringsByToken["SKIN_DEFAULT"] = "Default";
            });
        }

        public void SetStringByToken(string token, string localizedString) => stringsByToken[token] = localizedString;

        // The token itself where the language has no string for it
        public static string GetString(string token) =>
            currentLanguage != null && currentLanguage.stringsByToken.TryGetValue(token, out var localizedString) ? localizedString : token;
    }
}

namespace RoR2.ContentManagement
{
    public static class ContentManager
    {
        public static SurvivorDef[] survivorDefs { get; internal set; } = Array.Empty<SurvivorDef>();
    }
}
