/*
 * Each test gets a fresh game folder and a freshly loaded RiskOfNoirPlugin from LoadPlugin, with
 * an optional config file written before the load. BepInEx's Chainloader is initialized on that
 * folder, and console output is captured in Log. The other members read results back. Skin
 * controllers come from a body's model or from its survivor display prefab. The plug-in's private
 * asset bundle is read by reflection, the bundle's path list comes from an embedded resource, and
 * the game's HGStandard shader is loaded through Addressables. ConfigFile and Log are static and
 * replaced on every load, so tests must run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

// The tests share the host's static state: one at a time, each from a fresh host
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RiskOfNoir.Tests
{
    // The host's part: a new game folder, BepInEx loading the plug-in, and what the tests read back
    internal static class Host
    {
        // Each body that RiskOfNoir dresses: its Noir skin and that skin's display name
        public static readonly Dictionary<string, (string skin, string displayName)> NoirSkins = new Dictionary<string, (string, string)>
        {
            // The 20 keys are body names for BodyCatalog.FindBodyPrefab. The tests compare the
            // first value with SkinDef.name and the second with the language string of the skin's
            // nameToken.
            ["MageBody"] = ("NoirMage", "Super Secret Agent"),
            ["Bandit2Body"] = ("NoirBandit", "Bandit... P.I"),
            ["CaptainBody"] = ("NoirCaptain", "Godfather"),
            ["LoaderBody"] = ("NoirLoader", "Bodyguard"),
            ["VoidSurvivorBody"] = ("NoirVoidFiend", "「Mon?ster??』"),
            ["TreebotBody"] = ("NoirREX", "Suspicious Lamp"),
            ["CommandoBody"] = ("NoirCommando", "Journalist"),
            ["EngiTurretBody"] = ("NoirEngiTurret", "Camera Man Stationary"),
            ["EngiWalkerTurretBody"] = ("NoirEngiWalkerTurret", "Camera Man Walker"),
            ["HuntressBody"] = ("NoirHuntress", "Sandiego"),
            ["RailgunnerBody"] = ("NoirRailgunner", "Perfect Shot"),
            ["MercBody"] = ("NoirMerc", "Yakuza"),
            ["SeekerBody"] = ("NoirSeeker", "Bartender"),
            ["FalseSonBody"] = ("NoirFalseSon", "False Hero"),
            ["ToolbotBody"] = ("NoirToolbot", "Train Operator"),
            ["CrocoBody"] = ("NoirAcrid", "Gojira"),
            ["ChefBody"] = ("NoirCHEF", "Train Conductor"),
            ["DrifterBody"] = ("NoirDrifter", "Riveter"),
            ["DroneTechBody"] = ("NoirDroneTech", "M.I.A"),
            ["EngiBody"] = ("NoirEngi", "Camera Man"),
        };

        /// <summary>
        /// The path is set even when LoadPlugin writes nothing. A test that reads the file after
        /// LoadPlugin() therefore relies on it being created during the load.
        /// </summary>
        public static string ConfigFile { get; private set; }
        /// <summary>
        /// Holds all Console output written after LoadPlugin redirects it, including the
        /// Chainloader's.
        /// </summary>
        public static StringWriter Log { get; private set; }

        // A fresh host in a new game folder, its config file holding these lines before the plug-in loads
        public static void LoadPlugin(params string[] configLines)
        {
            // Each call makes a new, uniquely named directory, so no config or state on disk
            // carries over between tests.
            var gameRoot = Directory.CreateTempSubdirectory("RiskOfNoir").FullName;
            ConfigFile = Path.Combine(gameRoot, "BepInEx", "config", "com.BelviDex.RiskOfNoir.cfg");
            // With no lines, neither the directory nor the file is created, and the plug-in starts
            // from its defaults.
            if (configLines.Length > 0)
            {
                // File.WriteAllLines does not create missing directories, so BepInEx/config must
                // exist first.
                Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
                File.WriteAllLines(ConfigFile, configLines);
            }

            // The redirect comes before Chainloader.Initialize so that anything written to the
            // console during initialization and loading lands in Log.
            Log = new StringWriter();
            Console.SetOut(Log);
            // Initializing on gameRoot ties BepInEx paths such as the config directory to the temp
            // folder, and this must precede LoadPlugin.
            Chainloader.Initialize(gameRoot);
            Chainloader.LoadPlugin(typeof(RiskOfNoirPlugin));
        }

        /// <summary>
        /// Follows body prefab, then ModelLocator.modelTransform, then ModelSkinController. An
        /// unknown body name or a missing component throws instead of returning null.
        /// </summary>
        public static ModelSkinController ModelSkinController(string bodyName) =>
            BodyCatalog.FindBodyPrefab(bodyName).GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>();

        // null for a body that is not a survivor
        public static ModelSkinController LobbySkinController(string bodyName) =>
            ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == BodyCatalog.FindBodyPrefab(bodyName))?.displayPrefab.GetComponentInChildren<ModelSkinController>();

        /// <summary>
        /// Reads the plug-in's private static field assetBundle, so GetValue takes null as the
        /// target. If the field is renamed, GetField returns null and this throws.
        /// </summary>
        public static AssetBundle Bundle => (AssetBundle)typeof(RiskOfNoirPlugin).GetField("assetBundle", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>
        /// Treats the embedded resource as text and keeps lines that are non-empty and not starting
        /// with '#'. For example, "a.mat\n\n# x\nb.mat" gives ["a.mat", "b.mat"].
        /// </summary>
        public static string[] BundlePaths()
        {
            using var reader = new StreamReader(typeof(RiskOfNoirPlugin).Assembly.GetManifestResourceStream("RiskOfNoir.belvidexriskofnoir"));
            return reader.ReadToEnd().Split('\n').Where(line => line.Length > 0 && !line.StartsWith("#")).ToArray();
        }

        /// <summary>
        /// Blocks until the load completes. The tests compare with Assert.Same, so repeated calls
        /// are expected to yield the same Shader instance.
        /// </summary>
        public static Shader HGStandard => Addressables.LoadAssetAsync<Shader>("RoR2/Base/Shaders/HGStandard.shader").WaitForCompletion();
    }
}
