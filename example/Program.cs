// The host's part: BepInEx loads RiskOfNoir, the stand-in game starts, and each body's skins are shown
// with the names that the language gives them.
using System;
using System.Linq;
using BepInEx.Bootstrap;
using RiskOfNoir;
using RoR2;
using RoR2.ContentManagement;

Chainloader.Initialize(Environment.CurrentDirectory);
Chainloader.LoadPlugin(typeof(RiskOfNoirPlugin));
StandInGame.Start();

foreach (var bodyPrefab in BodyCatalog.allBodyPrefabs)
{
    var modelSkins = bodyPrefab.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>().skins;
    var survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == bodyPrefab);

    Console.WriteLine(bodyPrefab.name);
    Console.WriteLine("  model: " + Describe(modelSkins));
    if (survivorDef)
        Console.WriteLine("  lobby: " + Describe(survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>().skins));
}

static string Describe(SkinDef[] skins) => string.Join(", ", skins.Select(s => $"{s.name} \"{Language.GetString(s.nameToken)}\""));
