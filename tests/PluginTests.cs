/*
 * Each test loads the plug-in on a fresh host, and all but the first then call StandInGame.Start
 * before inspecting the game. The tests check the config file and bundle material shaders, each
 * body's skin list and renderer data, the language strings for skin names, the Engi skin's turret
 * minion replacements, and that a skin disabled in the config is left out.
 */
using System.IO;
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

namespace RiskOfNoir.Tests
{
    public class PluginTests
    {
        [Fact]
        public void StartWritesItsConfigAndGivesTheBundlesMaterialsTheGamesShader()
        {
            // No config lines are passed, so the file read below must have been written by the
            // load itself.
            Host.LoadPlugin();

            var config = File.ReadAllLines(Host.ConfigFile);
            // Expects 18 sections, all enabled, which is two fewer than the 20 NoirSkins entries.
            Assert.Equal(18, config.Count(line => line.StartsWith("[Noir")));
            Assert.Equal(18, config.Count(line => line == "Enabled = true"));

            var materialPaths = Host.BundlePaths().Where(path => path.EndsWith(".mat")).ToArray();
            // Every one of the 31 .mat paths must load with the very same shader instance the game
            // uses.
            Assert.Equal(31, materialPaths.Length);
            Assert.All(materialPaths, path => Assert.Same(Host.HGStandard, Host.Bundle.LoadAsset<Material>(path).shader));
        }

        [Fact]
        public void EveryBodyWearsItsNoirSkinLast()
        {
            Host.LoadPlugin();
            StandInGame.Start();

            var bundlePaths = Host.BundlePaths();
            foreach (var (bodyName, (skinName, _)) in Host.NoirSkins)
            {
                // Index 0 is the in-run model, and index 1 is the lobby display, which may be
                // null.
                var skinControllers = new[] { Host.ModelSkinController(bodyName), Host.LobbySkinController(bodyName) };
                // Only EngiTurretBody and EngiWalkerTurretBody contain "Turret", so only those two
                // must have no lobby controller.
                Assert.Equal(!bodyName.Contains("Turret"), skinControllers[1] != null);
                foreach (var skinController in skinControllers.Where(c => c != null))
                {
                    var skin = skinController.skins.Last();
                    var renderers = skinController.gameObject.GetComponentsInChildren<Renderer>(true);
                    // Exactly two skins: the body's own at index 0 and the Noir skin last.
                    Assert.Equal(2, skinController.skins.Length);
                    Assert.Equal(skinName, skin.name);
                    Assert.Same(skinController.gameObject, skin.rootObject);
                    Assert.All(skin.baseSkins, baseSkin => Assert.Same(skinController.skins[0], baseSkin));
                    Assert.NotEmpty(skin.skinDefParams.rendererInfos);
                    Assert.All(skin.skinDefParams.rendererInfos, info =>
                    {
                        Assert.Contains(info.renderer, renderers);
                        // A material's name must match a bundle path line exactly, not just a file
                        // name.
                        Assert.Contains(info.defaultMaterial.name, bundlePaths);
                        Assert.Same(Host.HGStandard, info.defaultMaterial.shader);
                    });
                    Assert.Contains(skin.skinDefParams.meshReplacements, replacement => replacement.mesh);
                    Assert.All(skin.skinDefParams.meshReplacements, replacement =>
                    {
                        Assert.Contains(replacement.renderer, renderers);
                        Assert.True(!replacement.mesh || bundlePaths.Contains(replacement.mesh.name));
                    });
                }
            }
        }

        [Fact]
        public void NoirSkinNamesReadBackFromTheLanguage()
        {
            Host.LoadPlugin();
            StandInGame.Start();

            // Each last skin's nameToken must resolve through Language.GetString to the display
            // name, so the plug-in must register these strings.
            foreach (var (bodyName, (_, displayName)) in Host.NoirSkins)
                Assert.Equal(displayName, Language.GetString(Host.ModelSkinController(bodyName).skins.Last().nameToken));
        }

        [Fact]
        public void NoirEngiTurretsWearTheTurretsNoirSkins()
        {
            Host.LoadPlugin();
            StandInGame.Start();

            var minions = Host.ModelSkinController("EngiBody").skins.Last().skinDefParams.minionSkinReplacements;
            // Order matters: the stationary turret comes first, then the walker, as indexed below.
            Assert.Equal(new[] { BodyCatalog.FindBodyPrefab("EngiTurretBody"), BodyCatalog.FindBodyPrefab("EngiWalkerTurretBody") }, minions.Select(m => m.minionBodyPrefab));
            Assert.Same(Host.ModelSkinController("EngiTurretBody").skins.Last(), minions[0].minionSkin);
            Assert.Same(Host.ModelSkinController("EngiWalkerTurretBody").skins.Last(), minions[1].minionSkin);
            Assert.Equal(new[] { "NoirEngiTurret", "NoirEngiWalkerTurret" }, minions.Select(m => m.minionSkin.name));
        }

        [Fact]
        public void ASkinDisabledInTheConfigIsNotAdded()
        {
            // The seeded config disables only the Merc skin.
            Host.LoadPlugin("[NoirMerc]", "Enabled = false");
            StandInGame.Start();

            // Both Merc controllers keep just their original skin.
            Assert.Single(Host.ModelSkinController("MercBody").skins);
            Assert.Single(Host.LobbySkinController("MercBody").skins);
            // The load keeps the user's false value rather than resetting it to true.
            Assert.Contains("Enabled = false", File.ReadAllLines(Host.ConfigFile));
            foreach (var bodyName in Host.NoirSkins.Keys.Where(b => b != "MercBody"))
                Assert.Equal(Host.NoirSkins[bodyName].skin, Host.ModelSkinController(bodyName).skins.Last().name);
        }
    }
}
