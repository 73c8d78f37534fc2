// Stand-in for Risk of Rain 2's game assembly (RoR2): its catalogs, skins, survivors and language, and a plain
// start-up of the game that builds the 20 survivor and turret bodies that RiskOfNoir dresses. Not the game's code.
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

        public static IEnumerable<GameObject> allBodyPrefabs => bodyPrefabs;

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
                // Stands in for reading the language's string files: it clears the table and sets
                // only the one default skin string, so GetString gives any other token back as
                // itself.
                self.stringsByToken.Clear();
                self.stringsByToken["SKIN_DEFAULT"] = "Default";
            });
        }

        public void SetStringByToken(string token, string localizedString) => stringsByToken[token] = localizedString;

        // The token itself where the language has no string for it
        public static string GetString(string token) =>
            currentLanguage != null && currentLanguage.stringsByToken.TryGetValue(token, out var localizedString) ? localizedString : token;
    }

    // The game's start-up, as far as RiskOfNoir sees it
    public static class StandInGame
    {
        // Each body and the renderers on its model; the Engi turrets are not survivors
        private static readonly (string bodyName, bool survivor, string[] rendererNames)[] bodies =
        {
            ("MageBody", true, new[] { "MageMesh", "MageCapeMesh" }),
            ("Bandit2Body", true, new[] { "Bandit2ArmsMesh", "Bandit2BodyMesh", "Bandit2CoatMesh", "BanditShotgunMesh", "Bandit2HatMesh", "BanditPistolMesh", "Bandit2AccessoriesMesh" }),
            ("CaptainBody", true, new[] { "CaptainHat", "CaptainChestArmor", "Captain", "CaptainCoat", "CaptainGunArm", "CaptainHead", "CaptainUndercoat" }),
            ("LoaderBody", true, new[] { "LoaderMechMesh", "PilotFemaleMesh", "PilotFemaleFoldedOverJumpsuit" }),
            ("VoidSurvivorBody", true, new[] { "mdlVoidSurvivorBody", "mdlVoidSurvivorHead", "mdlVoidSurvivorMetal" }),
            ("TreebotBody", true, new[] { "TreebotBotMesh", "TreebotRootMesh", "TreebotFlowerMesh", "TreebotLeafletMesh" }),
            ("CommandoBody", true, new[] { "GunMesh.001", "GunMesh", "CommandoMesh" }),
            ("EngiTurretBody", false, new[] { "EngiTurretMesh" }),
            ("EngiWalkerTurretBody", false, new[] { "EngiWalkerTurretMesh" }),
            ("HuntressBody", true, new[] { "HuntressMesh", "HuntressScarfMesh", "BowMesh" }),
            ("RailgunnerBody", true, new[] { "mdlRailGunnerBase", "mdlRailgunProto" }),
            ("MercBody", true, new[] { "MercMesh", "MercSwordMesh" }),
            ("SeekerBody", true, new[] { "meshSeekerBody" }),
            ("FalseSonBody", true, new[] { "FalseSon_Body", "FalseSon_Cloth", "L_FalseSon_Weapon" }),
            ("ToolbotBody", true, new[] { "ToolbotMesh" }),
            ("CrocoBody", true, new[] { "CrocoMesh", "CrocoSpineMesh" }),
            ("ChefBody", true, new[] { "meshChef", "meshChefPizzaCutter", "meshlChefCleaver", "meshChefIceBox", "meshChefOven" }),
            ("DrifterBody", true, new[] { "meshDrifter", "meshBag" }),
            ("DroneTechBody", true, new[] { "DroneTech_Body", "DroneTech_Gun", "Operator_Glow_04", "Operator_Glow_01" }),
            ("EngiBody", true, new[] { "EngiMesh" }),
        };

        // Builds the bodies and survivors into BodyCatalog and ContentManager, which are not yet available
        public static void LoadContent()
        {
            var bodyPrefabs = new List<GameObject>();
            var survivorDefs = new List<SurvivorDef>();
            foreach (var (bodyName, survivor, rendererNames) in bodies)
            {
                var bodyPrefab = new GameObject(bodyName);
                bodyPrefab.AddComponent<ModelLocator>().modelTransform = BuildModel(bodyName, rendererNames, bodyPrefab.transform);
                bodyPrefabs.Add(bodyPrefab);
                if (!survivor)
                    continue;

                var survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
                survivorDef.bodyPrefab = bodyPrefab;
                survivorDef.displayPrefab = new GameObject(bodyName.Replace("Body", "Display"));
                BuildModel(bodyName, rendererNames, survivorDef.displayPrefab.transform);
                survivorDefs.Add(survivorDef);
            }

            BodyCatalog.SetBodyPrefabs(bodyPrefabs.ToArray());
            ContentManager.survivorDefs = survivorDefs.ToArray();
        }

        // A model with one default skin and a renderer for each name
        private static Transform BuildModel(string bodyName, string[] rendererNames, Transform parent)
        {
            var model = new GameObject("mdl" + bodyName.Replace("Body", ""));
            model.transform.parent = parent;

            var defaultSkin = ScriptableObject.CreateInstance<SkinDef>();
            defaultSkin.name = "skin" + bodyName.Replace("Body", "") + "Default";
            defaultSkin.nameToken = "SKIN_DEFAULT";
            defaultSkin.rootObject = model;
            model.AddComponent<ModelSkinController>().skins = new[] { defaultSkin };

            foreach (var rendererName in rendererNames)
            {
                var renderer = new GameObject(rendererName);
                renderer.transform.parent = model.transform;
                renderer.AddComponent<SkinnedMeshRenderer>();
            }

            return model.transform;
        }

        // Loads the content, makes BodyCatalog available and loads the current language
        public static void Start()
        {
            // Runs in one synchronous call rather than through the game's asynchronous content
            // loading. Callbacks waiting on BodyCatalog run inside MakeAvailable, after the bodies
            // exist but while Language.currentLanguage is still the null that
            // Chainloader.Initialize left.
            LoadContent();
            BodyCatalog.availability.MakeAvailable();
            var language = new Language();
            language.LoadStrings();
            Language.currentLanguage = language;
        }
    }
}

namespace RoR2.ContentManagement
{
    public static class ContentManager
    {
        public static SurvivorDef[] survivorDefs { get; internal set; } = Array.Empty<SurvivorDef>();
    }
}
