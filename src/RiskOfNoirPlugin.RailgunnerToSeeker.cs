/*
 * Builds Noir skins for the Railgunner, Mercenary and Seeker bodies from the icons, materials and
 * meshes in assetBundle, and adds the Railgunner and Mercenary ones to the game. Each Create
 * method makes a fresh SkinDef and SkinDefParams for one model, running every step inside
 * Helpers.TryCatchThrow so a failure names its step and, through ThrowIfNull or
 * ThrowIfOutOfBounds, the element index. Each Add method is gated by its config entry and looks up
 * the body prefab. It appends one skin to the in-run model's ModelSkinController and then, in a
 * separate try, another to the lobby display's controller, logging through InstanceLogger instead
 * of throwing. The lookups need BodyCatalog and ContentManager.survivorDefs filled before an Add
 * method runs.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using RoR2;
using RoR2.ContentManagement;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace RiskOfNoir
{
    public partial class RiskOfNoirPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Builds one SkinDef bound to the given model: its renderers, meshes and base skin all
        /// come from mdl and skinController. It is called once for the in-run model and once for
        /// the lobby display, so each controller gets its own instance pointing at its own
        /// renderers. It never returns a partial skin: any failing step throws out to the caller's
        /// catch. skinController.skins must hold at least one element, because skins[0] becomes the
        /// only base skin.
        /// </summary>
        private static SkinDef CreateRailgunnerBodyNoirRailgunnerSkin(GameObject mdl, ModelSkinController skinController)
        {
            // Passing true includes inactive children, so renderers on disabled parts are still
            // found by name; if two share a name, FirstOrDefault takes the first one returned.
            var renderers = mdl.GetComponentsInChildren<Renderer>(true);
            var lights = mdl.GetComponentsInChildren<Light>(true);

            // Time to start creating our actual skin!
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

            // Self explanatory. This can just be an "empty" instance
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            // The params object is attached first and filled afterwards through skinParams, so
            // every later step writes into the object the skin already holds.
            skin.skinDefParams = skinParams;

            // name is what the tests compare against skins.Last().name; nameToken is the language
            // key that Language.GetString turns into the shown name.
            skin.name = "NoirRailgunner";
            skin.nameToken = "BELVIDEX_SKIN_NOIRRAILGUNNER_NAME";
            // All renderer lookups below search under this same mdl, so the skin only refers to
            // objects inside the model it is rooted on.
            skin.rootObject = mdl; // Pretty important.

            // Each label names its step; as the error-path tests show, a failure reaches the Add
            // method as a FieldException whose Message is this label, e.g. "Renderer Infos", with
            // the original exception inside.
            Helpers.TryCatchThrow("Icon", () =>
            {
                skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RiskOfNoir\Icons\NoirRailgunnerIcon.png");
            });

            Helpers.TryCatchThrow("Unlockable Name", () =>
            {
                skin.unlockableDef = null;
            });

            Helpers.TryCatchThrow("Base Skins", () =>
            {
                // The controller's current first skin becomes the base, read before the Add method
                // grows the array. With an empty skins array, ThrowIfOutOfBounds fails as element
                // 0 and the build stops at "Base Skins", as the lobby test with no default skin
                // checks.
                skin.baseSkins = new SkinDef[] {
            Helpers.ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", skinController.skins, 0)
            };
            });

            Helpers.TryCatchThrow("Game Object Activations", () =>
            {
                skinParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>();
            });

            Helpers.TryCatchThrow("Renderer Infos", () =>
            {
                // Two entries, each putting the same material on one renderer found by name.
                // ThrowIfNull tags a missing renderer with its position in this array, so a
                // missing "mdlRailgunProto" is reported as element 1 and "mdlRailGunnerBase" as
                // element 0.
                skinParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
            new CharacterModel.RendererInfo
            {
                defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Railgunner/Mat_NoirGunner.mat"),
                defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                ignoreOverlays = false,
                renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"mdlRailGunnerBase\"", renderers.FirstOrDefault(r => r.name == "mdlRailGunnerBase")),
                hideOnDeath = false,
                ignoresMaterialOverrides = false
            },
            new CharacterModel.RendererInfo
            {
                defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Railgunner/Mat_NoirGunner.mat"),
                defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                ignoreOverlays = false,
                renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"mdlRailgunProto\"", renderers.FirstOrDefault(r => r.name == "mdlRailgunProto")),
                hideOnDeath = false,
                ignoresMaterialOverrides = false
            },
            };
            });

            Helpers.TryCatchThrow("MeshReplacements", () =>
            {
                // Swaps the meshes on the same two renderers, in the same order, so element
                // indexes agree with the renderer infos. Because Renderer Infos runs first, a
                // missing renderer already stops the build there and these lookups are reached
                // only when both exist.
                skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
            {
                new SkinDefParams.MeshReplacement
                {
                    mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\mdlRailGunnerBase.mesh"),
                    renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"mdlRailGunnerBase\"", renderers.FirstOrDefault(r => r.name == "mdlRailGunnerBase")),
                },
                new SkinDefParams.MeshReplacement
                {
                    mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\mdlRailgunProto.mesh"),
                    renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"mdlRailgunProto\"", renderers.FirstOrDefault(r => r.name == "mdlRailgunProto")),
                },
            };
            });

            Helpers.TryCatchThrow("Light Infos", () =>
            {
                skinParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>();
            });

            Helpers.TryCatchThrow("Minion Skin Replacements", () =>
            {
                skinParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>();
            });

            Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>
            {
                skinParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>();
            });

            // The skin is returned unattached; putting it into a controller's skins array is the
            // caller's job.
            return skin;
        }
        /// <summary>
        /// Adds the Railgunner skin in two independent stages: the body's own model, then the lobby
        /// display. A skin build that throws in the first stage is logged and the lobby stage still
        /// runs. An early return inside either stage leaves the whole method, though, so a missing
        /// ModelLocator or ModelSkinController on the body also skips the lobby skin.
        /// </summary>
        private static void AddRailgunnerBodyNoirRailgunnerSkin()
        {
            // With the config entry off, neither the model nor the lobby controller gets the skin.
            if (!NoirRailgunnerEnabledConfig.Value)
            {
                return;
            }
            string bodyName = "RailgunnerBody";
            string skinName = "NoirRailgunner";
            GameObject RailgunnerBody = BodyCatalog.FindBodyPrefab(bodyName);
            // Unity's object check, so a destroyed prefab counts as missing as well; returning
            // here skips the lobby stage too.
            if (!RailgunnerBody)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                return;
            }

            // The try covers finding the controller and building the skin; the returns inside it
            // are not errors and log only a warning.
            try
            {
                var modelLocator = RailgunnerBody.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
                    return;
                }
                // A null modelTransform throws here and lands in the general catch below, after
                // which the lobby stage still runs.
                GameObject modelObject = modelLocator.modelTransform.gameObject;
                // Checks modelObject with Unity's object test before asking it for the controller.
                var skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // Now the internal process of making new skin.
                SkinDef skin = CreateRailgunnerBodyNoirRailgunnerSkin(modelObject, skinController);

                // Add our new SkinDef to the game.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Appends only after the build succeeded, so a failed build leaves the array as it
                // was. For example, a controller holding [Default] becomes [Default,
                // NoirRailgunner], with Default, read before the resize, as the base skin.
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException ex)
            {
                // The FieldException carries the step label; an ElementException inside it adds
                // the failing array element. Together they give lines such as "Field causing
                // issue: Renderer Infos, element: 1" followed by the inner message, e.g. the
                // missing renderer's name.
                if (ex.InnerException is ElementException elementException)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(ex.InnerException.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
                else
                {
                    // Without an element index only the label is logged, and the inner exception
                    // carries the actual cause.
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
            }
            catch (Exception ex)
            {
                // Any other exception, such as one from a null modelTransform, is logged whole; in
                // every catch, control falls through to the lobby stage.
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(ex);
            }

            // Now LobbyConfigMenu

            try
            {
                // Matches the survivor whose bodyPrefab is this same prefab object; when none
                // matches, FirstOrDefault yields null and the check below reports it.
                var survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == RailgunnerBody);
                if (!survivorDef)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because SurvivorDef doesn't exist");
                    // This return ends only the lobby stage, which is the last thing the method
                    // does.
                    return;
                }

                // Searches the display prefab's children, so the controller need not sit on its
                // root; its own GameObject then serves as the skin's root.
                var skinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();
                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // Now the internal process of making new skin.
                SkinDef skin = CreateRailgunnerBodyNoirRailgunnerSkin(skinController.gameObject, skinController);

                // Add our new SkinDef to the game.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // A second SkinDef, bound to the lobby model's renderers, is built and appended
                // the same way; its base skin is the lobby controller's own first skin.
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException ex)
            {
                // Same logging as the body stage, with "lobby skin" in the text so the two stages
                // can be told apart in the log.
                if (ex.InnerException is ElementException elementException)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(ex.InnerException.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
            }
            catch (Exception ex)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(ex);
            }
        }
        /// <summary>
        /// Same build as the Railgunner skin, with the Mercenary icon, material and meshes on the
        /// renderers "MercMesh" (element 0) and "MercSwordMesh" (element 1).
        /// </summary>
        private static SkinDef CreateMercBodyNoirMercSkin(GameObject mdl, ModelSkinController skinController)
        {
            var renderers = mdl.GetComponentsInChildren<Renderer>(true);
            var lights = mdl.GetComponentsInChildren<Light>(true);

            // Time to start creating our actual skin!
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

            // Self explanatory. This can just be an "empty" instance
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams = skinParams;

            skin.name = "NoirMerc";
            skin.nameToken = "BELVIDEX_SKIN_NOIRMERC_NAME";
            skin.rootObject = mdl; // Pretty important.

            Helpers.TryCatchThrow("Icon", () =>
            {
                skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RiskOfNoir\Icons\NoirMercIcon.png");
            });

            Helpers.TryCatchThrow("Unlockable Name", () =>
            {
                skin.unlockableDef = null;
            });

            Helpers.TryCatchThrow("Base Skins", () =>
            {
                skin.baseSkins = new SkinDef[] {
            Helpers.ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", skinController.skins, 0)
            };
            });

            Helpers.TryCatchThrow("Game Object Activations", () =>
            {
                skinParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>();
            });

            Helpers.TryCatchThrow("Renderer Infos", () =>
            {
                skinParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
            new CharacterModel.RendererInfo
            {
                defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Mercenary/Mat_noirMerc.mat"),
                defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                ignoreOverlays = false,
                renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"MercMesh\"", renderers.FirstOrDefault(r => r.name == "MercMesh")),
                hideOnDeath = false,
                ignoresMaterialOverrides = false
            },
            new CharacterModel.RendererInfo
            {
                defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Mercenary/Mat_noirMerc.mat"),
                defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                ignoreOverlays = false,
                renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"MercSwordMesh\"", renderers.FirstOrDefault(r => r.name == "MercSwordMesh")),
                hideOnDeath = false,
                ignoresMaterialOverrides = false
            },
            };
            });

            Helpers.TryCatchThrow("MeshReplacements", () =>
            {
                skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
            {
                new SkinDefParams.MeshReplacement
                {
                    mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\MercMesh.mesh"),
                    renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"MercMesh\"", renderers.FirstOrDefault(r => r.name == "MercMesh")),
                },
                new SkinDefParams.MeshReplacement
                {
                    mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\MercSwordMesh.mesh"),
                    renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"MercSwordMesh\"", renderers.FirstOrDefault(r => r.name == "MercSwordMesh")),
                },
            };
            });

            Helpers.TryCatchThrow("Light Infos", () =>
            {
                skinParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>();
            });

            Helpers.TryCatchThrow("Minion Skin Replacements", () =>
            {
                skinParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>();
            });

            Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>
            {
                skinParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>();
            });

            return skin;
        }
        /// <summary>
        /// Same two-stage flow as the Railgunner method, gated by NoirMercEnabledConfig and working
        /// on "MercBody".
        /// </summary>
        private static void AddMercBodyNoirMercSkin()
        {
            if (!NoirMercEnabledConfig.Value)
            {
                return;
            }
            string bodyName = "MercBody";
            string skinName = "NoirMerc";
            GameObject MercBody = BodyCatalog.FindBodyPrefab(bodyName);
            if (!MercBody)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                return;
            }

            try
            {
                var modelLocator = MercBody.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
                    return;
                }
                GameObject modelObject = modelLocator.modelTransform.gameObject;
                var skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // Now the internal process of making new skin.
                SkinDef skin = CreateMercBodyNoirMercSkin(modelObject, skinController);

                // Add our new SkinDef to the game.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Appended last, so the new skin's index equals the old length, e.g. 1 when the
                // controller held only its default.
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException ex)
            {
                if (ex.InnerException is ElementException elementException)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(ex.InnerException.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
            }
            catch (Exception ex)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(ex);
            }

            // Now LobbyConfigMenu

            try
            {
                // The lobby stage again needs survivorDefs loaded; a Mercenary skin failure in the
                // model stage does not prevent this one.
                var survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == MercBody);
                if (!survivorDef)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because SurvivorDef doesn't exist");
                    return;
                }

                var skinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();
                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // Now the internal process of making new skin.
                SkinDef skin = CreateMercBodyNoirMercSkin(skinController.gameObject, skinController);

                // Add our new SkinDef to the game.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException ex)
            {
                if (ex.InnerException is ElementException elementException)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(ex.InnerException.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
            }
            catch (Exception ex)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(ex);
            }
        }
        /// <summary>
        /// Same build again for the Seeker, with a single renderer, "meshSeekerBody", so the
        /// renderer info and mesh replacement arrays hold one element each and a missing renderer
        /// reports element 0.
        /// </summary>
        private static SkinDef CreateSeekerBodyNoirSeekerSkin(GameObject mdl, ModelSkinController skinController)
        {
            var renderers = mdl.GetComponentsInChildren<Renderer>(true);
            var lights = mdl.GetComponentsInChildren<Light>(true);

            // Time to start creating our actual skin!
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

            // Self explanatory. This can just be an "empty" instance
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams = skinParams;

            skin.name = "NoirSeeker";
            skin.nameToken = "BELVIDEX_SKIN_NOIRSEEKER_NAME";
            skin.rootObject = mdl; // Pretty important.

            Helpers.TryCatchThrow("Icon", () =>
            {
                skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RiskOfNoir\Icons\NoirSeekerIcon.png");
            });

            Helpers.TryCatchThrow("Unlockable Name", () =>
            {
                skin.unlockableDef = null;
            });

            Helpers.TryCatchThrow("Base Skins", () =>
            {
                skin.baseSkins = new SkinDef[] {
            Helpers.ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", skinController.skins, 0)
            };
            });

            Helpers.TryCatchThrow("Game Object Activations", () =>
            {
                skinParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>();
            });

            Helpers.TryCatchThrow("Renderer Infos", () =>
            {
                skinParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
            new CharacterModel.RendererInfo
            {
                defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Seeker/Mat_NoirSeeker.mat"),
                defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                ignoreOverlays = false,
                renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"meshSeekerBody\"", renderers.FirstOrDefault(r => r.name == "meshSeekerBody")),
                hideOnDeath = false,
                ignoresMaterialOverrides = false
            },
            };
            });

            Helpers.TryCatchThrow("MeshReplacements", () =>
            {
                skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
            {
                new SkinDefParams.MeshReplacement
                {
                    mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\meshSeekerBody.mesh"),
                    renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"meshSeekerBody\"", renderers.FirstOrDefault(r => r.name == "meshSeekerBody")),
                },
            };
            });

            Helpers.TryCatchThrow("Light Infos", () =>
            {
                skinParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>();
            });

            Helpers.TryCatchThrow("Minion Skin Replacements", () =>
            {
                skinParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>();
            });

            Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>
            {
                skinParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>();
            });

            return skin;
        }
    }
}
