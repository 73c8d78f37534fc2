using System;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using BepInEx;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using MonoMod.RuntimeDetour;
using static RiskOfNoir.Helpers;

namespace RiskOfNoir
{
    public partial class RiskOfNoirPlugin : BaseUnityPlugin
    {
        // Args:
        // - mdl:
        //     The GameObject of the model to create the skin for, e.g. the commando body model prefab.
        //     Generally speaking, this is grabbed from the prefabs themselves and passed in this creation function with that GameObject.
        //
        // - skinController: good to search online documenation and source to see what each element could need
        //     Typically this would be passed the object reference of the model 'transform' of something, then you 'GetComponent<ModelSkinController>()' on it, 
        //     and that component would be passed here. 
        //
        // Returns:
        //     The SkinDef of the created skin.
        private static SkinDef CreateBandit2BodyNoirBanditSkin(GameObject mdl, ModelSkinController skinController)
        {
            // The code here is organized specifically in the similar ordering of the elements of the SkinDef.
            // You can use this same approach and search out the fields of a skin in-editor for more info.
            // You can also read slightly-better more organized and clarified info on this approach in the Testing page:
            // https://risk-of-thunder.github.io/R2Wiki/Mod-Creation/Assets/Skins/Testing/

            /// This part grabs the renderers from the model itself, amidst other things.
            // You'd mostly need this to grab the renderers for your character.
            Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);
            Light[] lights = mdl.GetComponentsInChildren<Light>(true);

            /// Detach this from a .asset variable or from a previous skin creation function all-together, which is important to ensure it's a new instance, not just overriding the old instance..
            // Otherwise, due to the way Unity works, it will end up just being a reference to the same scriptable object asset reference, and assigning one would assign this new variable a reference to the asset, which is not how it's designed to be! Doing this addresses that, so you can freely assign, instantiate or force references to interact and work alone.
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            // Linked before any field is filled, so every step below writes into the params owned
            // by this skin.
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams = skinParams;

            // Same string as skinName in AddBandit2BodyNoirBanditSkin, which uses it only in log
            // text.
            skin.name = "NoirBandit";

            // The name token used to refer to the displayed skin name.
            skin.nameToken = "BELVIDEX_SKIN_NOIRBANDIT_NAME";

            // The root object of the skin, used for activating the right skin on a model in case there are multiple bodies for example.
            // Since it's a model, the mdl that we're getting passed is the root object to use here! Duh!
            skin.rootObject = mdl;

            // Icon displayed in the skin selection
            TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\RiskOfNoir\\Icons\\NoirBanditIcon.png"));
            

            // If you're using unlockables, this would be treated as the skin's unlockable - and you could use
            // RoR2.ContentManagement stuff to register something unlockable later onward and
            // then pass it here for the unlock logic, so the skin is disabled if it's locked, basically.

            TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);

            // If this skin is a "Base Skin" of other or multiple parent/root skins, this would be relevant for you 
            // in setting up unlockable-skins so that you could have them enabled even with the base skin lock by 
            // having them included here as base skin.

            TryCatchThrow("Base Skins", () => skin.baseSkins = new[] { ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", skinController.skins, 0) });

            // GameObjectActivations is an array of GameObject references to activate on the use of the skin.
            TryCatchThrow("Game Object Activations", () => skinParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

            // Renderer infos assign the skin's materials to the renderers of the model.
            TryCatchThrow("Renderer Infos", () => skinParams.rendererInfos = new[]
            {
                // Okay so, you're simply just filling each one of these infos manually here.
                // Search around each field in the generated skin asset file in the Unity inspector and in-engine, along with its source code,
                // then you'll get a better idea of what each of these values do.

                new CharacterModel.RendererInfo
                {
                    // The arms, body, coat and hat renderers share one material, while the shotgun
                    // and pistol share mat_NoirBanditWeapon. The ThrowIfNull numbers follow array
                    // positions 0 to 5, so keep them in step when reordering.
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Bandit/mat_NoiirBandit.mat"),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false,
                    // Since this and the extra mesh replacementsare simpler,we can just get the renderer right away in the array initialization here itself.
                    renderer = ThrowIfNull(0, "There is no renderer with the name \"Bandit2ArmsMesh\"", renderers.FirstOrDefault(r => r.name == "Bandit2ArmsMesh")),
                    hideOnDeath = false,
                    ignoresMaterialOverrides = false
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Bandit/mat_NoiirBandit.mat"),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = ThrowIfNull(1, "There is no renderer with the name \"Bandit2BodyMesh\"", renderers.FirstOrDefault(r => r.name == "Bandit2BodyMesh")),
                    hideOnDeath = false,
                    ignoresMaterialOverrides = false
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Bandit/mat_NoiirBandit.mat"),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = ThrowIfNull(2, "There is no renderer with the name \"Bandit2CoatMesh\"", renderers.FirstOrDefault(r => r.name == "Bandit2CoatMesh")),
                    hideOnDeath = false,
                    ignoresMaterialOverrides = false
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Bandit/mat_NoirBanditWeapon.mat"),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = ThrowIfNull(3, "There is no renderer with the name \"BanditShotgunMesh\"", renderers.FirstOrDefault(r => r.name == "BanditShotgunMesh")),
                    hideOnDeath = false,
                    ignoresMaterialOverrides = false
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Bandit/mat_NoiirBandit.mat"),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = ThrowIfNull(4, "There is no renderer with the name \"Bandit2HatMesh\"", renderers.FirstOrDefault(r => r.name == "Bandit2HatMesh")),
                    hideOnDeath = false,
                    ignoresMaterialOverrides = false
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Bandit/mat_NoirBanditWeapon.mat"),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = ThrowIfNull(5, "There is no renderer with the name \"BanditPistolMesh\"", renderers.FirstOrDefault(r => r.name == "BanditPistolMesh")),
                    hideOnDeath = false,
                    ignoresMaterialOverrides = false
                },
            });

            // Seven entries against six renderer infos. Bandit2AccessoriesMesh has no renderer
            // info and is given mesh = null, but it must still exist, or ThrowIfNull raises at
            // index 6.
            TryCatchThrow("MeshReplacements", () => skinParams.meshReplacements = new[]
            {
                 // Real quick, for each one of these mesh replacemnets, the renderer field should absolutely be:
                 // The current Orignal renderer, that surrounds the Orignal material too. It's the reference to the renderer used to replace the original mesh and material of that renderer.
                 // With the mesh field having the replacement Mesh asset to replace with

                 new SkinDefParams.MeshReplacement
                 {
                     // In the below statement(s), you'll generally just load what you need through the AssetBundle.LoadAsset<T> method,
                     // to grab the asset at the path you provide it, from the bundle which you should have a variable set with reference through.
                     mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\Bandit2ArmsMesh.mesh")
                 ,
                     // However, notice this slightly different method of loading in the renderer.
                     // 'ThrowIfNull' and 'ThrowIfOutOfBounds' are just methods to make debugging easier and nicer, ensuring the app will
                     //          return a exception showing exactly what went wrong and at what field.
                     // FirstOrDefault is a standard singular function that predicates through an enumerable through a filter you can describe. This generally simply does:
                     //          r => r.name == "rendererName"
                     //          will filter out any renderers that don't have their name set to "rendererName".
                     renderer = ThrowIfNull(0, "There is no renderer with the name \"Bandit2ArmsMesh\"", renderers.FirstOrDefault(r => r.name == "Bandit2ArmsMesh"))
                 },
                 new SkinDefParams.MeshReplacement
                 {

                     mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\Bandit2BodyMesh.mesh"),
                     renderer = ThrowIfNull(1, "There is no renderer with the name \"Bandit2BodyMesh\"", renderers.FirstOrDefault(r => r.name == "Bandit2BodyMesh"))
                 },
                 new SkinDefParams.MeshReplacement
                 {

                     mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\Bandit2CoatMesh.mesh"),
                     renderer = ThrowIfNull(2, "There is no renderer with the name \"Bandit2CoatMesh\"", renderers.FirstOrDefault(r => r.name == "Bandit2CoatMesh"))
                 },
                 new SkinDefParams.MeshReplacement
                 {

                     mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\BanditShotgunMesh.mesh"),
                     renderer = ThrowIfNull(3, "There is no renderer with the name \"BanditShotgunMesh\"", renderers.FirstOrDefault(r => r.name == "BanditShotgunMesh"))
                 },
                 new SkinDefParams.MeshReplacement
                 {

                     mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\Bandit2HatMesh.mesh"),
                     renderer = ThrowIfNull(4, "There is no renderer with the name \"Bandit2HatMesh\"", renderers.FirstOrDefault(r => r.name == "Bandit2HatMesh"))
                 },
                 new SkinDefParams.MeshReplacement
                 {

                     mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\BanditPistolMesh.mesh"),
                     renderer = ThrowIfNull(5, "There is no renderer with the name \"BanditPistolMesh\"", renderers.FirstOrDefault(r => r.name == "BanditPistolMesh"))
                 },
                 new SkinDefParams.MeshReplacement
                 {
                     mesh = null,
                 
                     renderer = ThrowIfNull(6, "There is no renderer with the name \"Bandit2AccessoriesMesh\"", renderers.FirstOrDefault(r => r.name == "Bandit2AccessoriesMesh"))
                 },
            });
            // Light infos are info required for any lights you want to replace settings / color for on a skin.
            // They have a reference for a light too, then the new range and color values given to that light instance.
            TryCatchThrow("Light Infos", () => skinParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());
            // This would be relevant for if you were to, for example, create a skin of Nemmando for Commando, and want
            // to have it change out the Drone body part for a Jizzle model / body model part when the Drone is still
            // alive, for example since drones would 'copy' the skin.
            TryCatchThrow("Minion Skin Replacements", () => skinParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>());
            // Projectile ghosts are simply arrays of two projectile references, one being the original and the other 
            // the replacement. You can replace stuff like visual effects for a projectile here (such as Commando's
            // Direshots) to replace them in game for the skin.
            TryCatchThrow("Projectile Ghost Replacements", () => skinParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());

            return skin;
        }

        /// <summary>
        /// Adds the skin to the Bandit2Body model and then to the lobby display. The two attempts
        /// have separate try blocks, so a logged failure in the first does not stop the second.
        /// </summary>
        private static void AddBandit2BodyNoirBanditSkin()
        {
            // With the config off, neither the body skin nor the lobby skin is added.
            if (!NoirBanditEnabledConfig.Value)
            {
                return;
            }

            const string skinName = "NoirBandit";

            const string bodyName = "Bandit2Body";

            GameObject? bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            // A missing body prefab is logged and skips both additions.
            if (!bodyPrefab)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                return;
            }

            try
            {
                // A return inside this try leaves the whole method, so the lobby skin is skipped
                // as well.
                if (!bodyPrefab.GetComponent<ModelLocator>())
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
                    return;
                }
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                // A null modelTransform throws here before the check and ends in the general
                // catch.
                var modelSkinController = modelLocator.modelTransform.gameObject.GetComponent<ModelSkinController>();
                if (!modelSkinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }
                var model = modelLocator.modelTransform.gameObject;
                // Created before the resize. If it throws, the controller's skins stay unchanged,
                // and the skins[0] read inside is the old first skin.
                var skin = CreateBandit2BodyNoirBanditSkin(model, modelSkinController);
                // Appends at the end so existing skin indices keep their meaning. Example: 5 skins
                // become 6, with the new skin at index 5.
                Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
                modelSkinController.skins[modelSkinController.skins.Length - 1] = skin;
            }
            catch (FieldException e)
            {
                // Must precede the general catch. When the inner exception is an ElementException,
                // the failing array entry's Index is logged as well.
                if (e.InnerException is ElementException elementException)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(elementException.Message);
                    InstanceLogger.LogError(e.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                    InstanceLogger.LogError(e.InnerException);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(e);
            }

            // Lobby skins!
            try
            {
                // Matches by prefab reference. The result is null when no SurvivorDef uses this
                // body.
                SurvivorDef? survivorDef = ContentManager.survivorDefs
                    .FirstOrDefault(d => d.bodyPrefab == bodyPrefab);

                if (!survivorDef)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because SurvivorDef doesn't exist");
                    return;
                }

                // The search covers the display prefab's children. The controller's GameObject
                // becomes the lobby skin's rootObject.
                ModelSkinController modelSkinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();

                if (!modelSkinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // A separate SkinDef from the body one, so its renderers are those under the
                // display model.
                SkinDef skin = CreateBandit2BodyNoirBanditSkin(modelSkinController.gameObject, modelSkinController);
                Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
                modelSkinController.skins[modelSkinController.skins.Length - 1] = skin;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException elementException)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(elementException.Message);
                    InstanceLogger.LogError(e.InnerException);
                    return;
                }
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
                return;
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(e);
                return;
            }
        }

        /// <summary>
        /// Six renderer infos and seven mesh replacements. The method is called once per model, and
        /// each call yields a new SkinDef bound to the renderers under mdl.
        /// </summary>
        private static SkinDef CreateCaptainBodyNoirCaptainSkin(GameObject mdl, ModelSkinController skinController)
        {
            // The code here is organized specifically in the similar ordering of the elements of the SkinDef.
            // You can use this same approach and search out the fields of a skin in-editor for more info.
            // You can also read slightly-better more organized and clarified info on this approach in the Testing page:
            // https://risk-of-thunder.github.io/R2Wiki/Mod-Creation/Assets/Skins/Testing/

            /// This part grabs the renderers from the model itself, amidst other things.
            // You'd mostly need this to grab the renderers for your character.
            Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);
            Light[] lights = mdl.GetComponentsInChildren<Light>(true);

            /// Detach this from a .asset variable or from a previous skin creation function all-together, which is important to ensure it's a new instance, not just overriding the old instance..
            // Otherwise, due to the way Unity works, it will end up just being a reference to the same scriptable object asset reference, and assigning one would assign this new variable a reference to the asset, which is not how it's designed to be! Doing this addresses that, so you can freely assign, instantiate or force references to interact and work alone.
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            // Linked before the fields are filled, so every step below writes into this skin's own
            // params.
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams = skinParams;

            skin.name = "NoirCaptain";

            // The name token used to refer to the displayed skin name.
            skin.nameToken = "BELVIDEX_SKIN_NOIRCAPTAIN_NAME";

            // The root object of the skin, used for activating the right skin on a model in case there are multiple bodies for example.
            // Since it's a model, the mdl that we're getting passed is the root object to use here! Duh!
            skin.rootObject = mdl;

            // Icon displayed in the skin selection
            TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\RiskOfNoir\\Icons\\NoirCaptainIcon.png"));
            

            // If you're using unlockables, this would be treated as the skin's unlockable - and you could use
            // RoR2.ContentManagement stuff to register something unlockable later onward and
            // then pass it here for the unlock logic, so the skin is disabled if it's locked, basically.

            TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);

            // If this skin is a "Base Skin" of other or multiple parent/root skins, this would be relevant for you 
            // in setting up unlockable-skins so that you could have them enabled even with the base skin lock by 
            // having them included here as base skin.

            TryCatchThrow("Base Skins", () => skin.baseSkins = new[] { ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", skinController.skins, 0) });

            // GameObjectActivations is an array of GameObject references to activate on the use of the skin.
            TryCatchThrow("Game Object Activations", () => skinParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

            // Renderer infos assign the skin's materials to the renderers of the model.
            TryCatchThrow("Renderer Infos", () => skinParams.rendererInfos = new[]
            {
                // Okay so, you're simply just filling each one of these infos manually here.
                // Search around each field in the generated skin asset file in the Unity inspector and in-engine, along with its source code,
                // then you'll get a better idea of what each of these values do.

                new CharacterModel.RendererInfo
                {
                    // The two arrays list renderers in different orders. CaptainHat is index 0
                    // here and 3 in the mesh replacements, because the ThrowIfNull numbers follow
                    // each array's own order. Coat material goes on CaptainHat, Captain and
                    // CaptainCoat, body material on CaptainChestArmor, and metal on CaptainGunArm
                    // and CaptainHead.
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Captain/mat_NoirCapCoat.mat"),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false,
                    // Since this and the extra mesh replacementsare simpler,we can just get the renderer right away in the array initialization here itself.
                    renderer = ThrowIfNull(0, "There is no renderer with the name \"CaptainHat\"", renderers.FirstOrDefault(r => r.name == "CaptainHat")),
                    hideOnDeath = false,
                    ignoresMaterialOverrides = false
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Captain/mat_NoirCapBody.mat"),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = ThrowIfNull(1, "There is no renderer with the name \"CaptainChestArmor\"", renderers.FirstOrDefault(r => r.name == "CaptainChestArmor")),
                    hideOnDeath = false,
                    ignoresMaterialOverrides = false
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Captain/mat_NoirCapCoat.mat"),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = ThrowIfNull(2, "There is no renderer with the name \"Captain\"", renderers.FirstOrDefault(r => r.name == "Captain")),
                    hideOnDeath = false,
                    ignoresMaterialOverrides = false
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Captain/mat_NoirCapCoat.mat"),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = ThrowIfNull(3, "There is no renderer with the name \"CaptainCoat\"", renderers.FirstOrDefault(r => r.name == "CaptainCoat")),
                    hideOnDeath = false,
                    ignoresMaterialOverrides = false
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Captain/mat_noircapMetal.mat"),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = ThrowIfNull(4, "There is no renderer with the name \"CaptainGunArm\"", renderers.FirstOrDefault(r => r.name == "CaptainGunArm")),
                    hideOnDeath = false,
                    ignoresMaterialOverrides = false
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Captain/mat_noircapMetal.mat"),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = ThrowIfNull(5, "There is no renderer with the name \"CaptainHead\"", renderers.FirstOrDefault(r => r.name == "CaptainHead")),
                    hideOnDeath = false,
                    ignoresMaterialOverrides = false
                },
            });

            // CaptainUndercoat appears only here, with mesh = null. The renderer must still exist,
            // or ThrowIfNull raises at index 6.
            TryCatchThrow("MeshReplacements", () => skinParams.meshReplacements = new[]
            {
                 // Real quick, for each one of these mesh replacemnets, the renderer field should absolutely be:
                 // The current Orignal renderer, that surrounds the Orignal material too. It's the reference to the renderer used to replace the original mesh and material of that renderer.
                 // With the mesh field having the replacement Mesh asset to replace with

                 new SkinDefParams.MeshReplacement
                 {
                     // In the below statement(s), you'll generally just load what you need through the AssetBundle.LoadAsset<T> method,
                     // to grab the asset at the path you provide it, from the bundle which you should have a variable set with reference through.
                     mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\Captain.mesh")
                 ,
                     // However, notice this slightly different method of loading in the renderer.
                     // 'ThrowIfNull' and 'ThrowIfOutOfBounds' are just methods to make debugging easier and nicer, ensuring the app will
                     //          return a exception showing exactly what went wrong and at what field.
                     // FirstOrDefault is a standard singular function that predicates through an enumerable through a filter you can describe. This generally simply does:
                     //          r => r.name == "rendererName"
                     //          will filter out any renderers that don't have their name set to "rendererName".
                     renderer = ThrowIfNull(0, "There is no renderer with the name \"Captain\"", renderers.FirstOrDefault(r => r.name == "Captain"))
                 },
                 new SkinDefParams.MeshReplacement
                 {

                     mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\CaptainChestArmor_low.mesh"),
                     renderer = ThrowIfNull(1, "There is no renderer with the name \"CaptainChestArmor\"", renderers.FirstOrDefault(r => r.name == "CaptainChestArmor"))
                 },
                 new SkinDefParams.MeshReplacement
                 {

                     mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\CaptainCoat.mesh"),
                     renderer = ThrowIfNull(2, "There is no renderer with the name \"CaptainCoat\"", renderers.FirstOrDefault(r => r.name == "CaptainCoat"))
                 },
                 new SkinDefParams.MeshReplacement
                 {

                     mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\CaptainHat_low.mesh"),
                     renderer = ThrowIfNull(3, "There is no renderer with the name \"CaptainHat\"", renderers.FirstOrDefault(r => r.name == "CaptainHat"))
                 },
                 new SkinDefParams.MeshReplacement
                 {

                     mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\CaptainGunArm.mesh"),
                     renderer = ThrowIfNull(4, "There is no renderer with the name \"CaptainGunArm\"", renderers.FirstOrDefault(r => r.name == "CaptainGunArm"))
                 },
                 new SkinDefParams.MeshReplacement
                 {

                     mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\CaptainHead.mesh"),
                     renderer = ThrowIfNull(5, "There is no renderer with the name \"CaptainHead\"", renderers.FirstOrDefault(r => r.name == "CaptainHead"))
                 },
                 new SkinDefParams.MeshReplacement
                 {
                     mesh = null,
                 
                     renderer = ThrowIfNull(6, "There is no renderer with the name \"CaptainUndercoat\"", renderers.FirstOrDefault(r => r.name == "CaptainUndercoat"))
                 },
            });
            // Light infos are info required for any lights you want to replace settings / color for on a skin.
            // They have a reference for a light too, then the new range and color values given to that light instance.
            TryCatchThrow("Light Infos", () => skinParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());
            // This would be relevant for if you were to, for example, create a skin of Nemmando for Commando, and want
            // to have it change out the Drone body part for a Jizzle model / body model part when the Drone is still
            // alive, for example since drones would 'copy' the skin.
            TryCatchThrow("Minion Skin Replacements", () => skinParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>());
            // Projectile ghosts are simply arrays of two projectile references, one being the original and the other 
            // the replacement. You can replace stuff like visual effects for a projectile here (such as Commando's
            // Direshots) to replace them in game for the skin.
            TryCatchThrow("Projectile Ghost Replacements", () => skinParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());

            return skin;
        }
    }
}
