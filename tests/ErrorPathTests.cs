/*
 * Each test loads the plugin and content, breaks one thing before the body catalog is made
 * available, then reads the log and the controllers' skin arrays.
 */
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

namespace RiskOfNoir.Tests
{
    // What the game lacks costs only that skin: a warning, and the other skins are still added
    public class ErrorPathTests
    {
        /// <summary>
        /// Each Add method appends its skin last, so the last skin name on every other body's model
        /// controller must be that body's Noir skin.
        /// </summary>
        private static void AssertOtherBodiesWearTheirNoirSkins(string bodyName)
        {
            foreach (var otherBody in Host.NoirSkins.Keys.Where(b => b != bodyName))
                Assert.Equal(Host.NoirSkins[otherBody].skin, Host.ModelSkinController(otherBody).skins.Last().name);
        }

        [Fact]
        public void ABodyThatDoesNotExist()
        {
            Host.LoadPlugin();
            StandInGame.LoadContent();
            // A destroyed prefab fails Unity's object check, so the plugin sees MageBody as
            // absent.
            Object.Destroy(BodyCatalog.FindBodyPrefab("MageBody"));
            BodyCatalog.availability.MakeAvailable();

            Assert.Contains("[Warning:RiskOfNoir] Failed to add \"NoirMage\" skin because \"MageBody\" doesn't exist", Host.Log.ToString());
            AssertOtherBodiesWearTheirNoirSkins("MageBody");
        }

        [Fact]
        public void AModelMissingARendererThatTheSkinNames()
        {
            Host.LoadPlugin();
            StandInGame.LoadContent();
            // HuntressScarfMesh is the second renderer the skin names, hence element 1. The model
            // keeps only its default skin, while the lobby stage, which runs separately, still
            // gets NoirHuntress.
            Object.Destroy(Host.ModelSkinController("HuntressBody").transform.Find("HuntressScarfMesh").gameObject);
            BodyCatalog.availability.MakeAvailable();

            var log = Host.Log.ToString();
            Assert.Contains("[Warning:RiskOfNoir] Failed to add \"NoirHuntress\" skin to \"HuntressBody\"", log);
            Assert.Contains("[Warning:RiskOfNoir] Field causing issue: Renderer Infos, element: 1", log);
            Assert.Contains("[Warning:RiskOfNoir] There is no renderer with the name \"HuntressScarfMesh\"", log);
            Assert.Single(Host.ModelSkinController("HuntressBody").skins);
            Assert.Equal("NoirHuntress", Host.LobbySkinController("HuntressBody").skins.Last().name);
            AssertOtherBodiesWearTheirNoirSkins("HuntressBody");
        }

        [Fact]
        public void AControllerWithNoDefaultSkin()
        {
            Host.LoadPlugin();
            StandInGame.LoadContent();
            // An empty lobby array leaves nothing at index 0 for the base skin; the model stage,
            // which runs before it, is unaffected.
            Host.LobbySkinController("CrocoBody").skins = new SkinDef[0];
            BodyCatalog.availability.MakeAvailable();

            var log = Host.Log.ToString();
            Assert.Contains("[Warning:RiskOfNoir] Failed to add \"NoirAcrid\" lobby skin to \"CrocoBody\"", log);
            Assert.Contains("[Warning:RiskOfNoir] Field causing issue: Base Skins, element: 0", log);
            Assert.Empty(Host.LobbySkinController("CrocoBody").skins);
            Assert.Equal("NoirAcrid", Host.ModelSkinController("CrocoBody").skins.Last().name);
            AssertOtherBodiesWearTheirNoirSkins("CrocoBody");
        }
    }
}
