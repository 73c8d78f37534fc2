/*
 * Adds "Noir" skins to three character bodies: the Engineer turret, the Engineer walker turret and
 * the Huntress. Each Add method checks its config toggle and finds the body prefab through
 * BodyCatalog. It then runs two independent attempts, one on the in-game model and one on the
 * SurvivorDef's lobby display prefab. Each attempt builds a fresh SkinDef through the matching
 * Create method and appends it to that model's ModelSkinController.skins array. Each Create method
 * fills every SkinDef and SkinDefParams field inside a labelled Helpers.TryCatchThrow call, and
 * the Add methods' catch blocks report the label and any element index to the log.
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
        /// Installs the turret skin on both the body model and the lobby model. An early return
        /// inside the first try, such as a missing ModelLocator, exits the whole method and skips
        /// the lobby step. An exception in the first try is logged and execution falls through to
        /// the lobby step.
        /// </summary>
        private static void AddEngiTurretBodyNoirEngiTurretSkin()
        {
            // When the config entry is false, nothing is looked up or logged, and the body keeps
            // only its existing skins.
            if (!NoirEngiTurretEnabledConfig.Value)
            {
                return;
            }
            string bodyName = "EngiTurretBody";
            string skinName = "NoirEngiTurret";
            // BodyCatalog resolves the prefab by its catalog name, so this must run after the
            // catalog is populated. The negation uses Unity's object truthiness, so a destroyed
            // prefab counts as missing, just as null does.
            GameObject EngiTurretBody = BodyCatalog.FindBodyPrefab(bodyName);
            if (!EngiTurretBody)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                return;
            }

            // Exceptions here are logged and swallowed so that the lobby attempt below still runs.
            try
            {
                var modelLocator = EngiTurretBody.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
                    return;
                }
                // The skin is attached to the model object that the ModelLocator points at, not to
                // the body root, because that object holds the ModelSkinController.
                GameObject modelObject = modelLocator.modelTransform.gameObject;
                // The conditional guards against a model object that Unity reports as destroyed,
                // so the check below sees a missing controller.
                var skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // Now the internal process of making new skin.
                SkinDef skin = CreateEngiTurretBodyNoirEngiTurretSkin(modelObject, skinController);

                // Add our new SkinDef to the game.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Array.Resize copies the array into a new one that is one element longer, and the
                // new SkinDef fills the last slot. For example, 2 existing skins become an array
                // of length 3 with the Noir skin at index 2. The base skin is read inside the
                // Create call before this resize, so it is still the controller's original skin at
                // index 0.
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException ex)
            {
                // An ElementException inside the FieldException means one entry of an array field
                // failed, so its Index is logged next to the field label. Otherwise only the field
                // label and the inner error are logged.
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
                // Any other failure, such as a null reference during lookup, is logged with the
                // full exception and does not stop the lobby step.
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(ex);
            }

            // Now LobbyConfigMenu

            try
            {
                // The lobby model is found through the SurvivorDef whose bodyPrefab is this exact
                // prefab object. If no survivor uses this body, the method logs a warning and ends
                // here.
                var survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == EngiTurretBody);
                if (!survivorDef)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because SurvivorDef doesn't exist");
                    return;
                }

                // The display prefab is searched in its children for the skin controller, and that
                // controller's GameObject is passed to the Create method as the skin's root
                // object.
                var skinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();
                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // Now the internal process of making new skin.
                SkinDef skin = CreateEngiTurretBodyNoirEngiTurretSkin(skinController.gameObject, skinController);

                // Add our new SkinDef to the game.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Same append pattern as above, applied to the lobby controller's own skins array.
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException ex)
            {
                // These catch blocks mirror the in-game ones, and their messages say "lobby skin"
                // so the two failures can be told apart in the log.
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
        /// Builds a walker turret SkinDef that keeps the base model's layout but swaps the mesh and
        /// material of the renderer named "EngiWalkerTurretMesh". Every field assignment is wrapped
        /// with a label, so a failure shows which field broke.
        /// </summary>
        private static SkinDef CreateEngiWalkerTurretBodyNoirEngiWalkerTurretSkin(GameObject mdl, ModelSkinController skinController)
        {
            // Passing true includes inactive children, so renderers hidden by default can still be
            // matched by name below.
            var renderers = mdl.GetComponentsInChildren<Renderer>(true);
            var lights = mdl.GetComponentsInChildren<Light>(true);

            // Time to start creating our actual skin!
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

            // Self explanatory. This can just be an "empty" instance
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            // The params object is linked to the skin before it is filled, so the assignments
            // below write directly into the skin's params.
            skin.skinDefParams = skinParams;

            skin.name = "NoirEngiWalkerTurret";
            skin.nameToken = "BELVIDEX_SKIN_NOIRENGIWALKERTURRET_NAME";
            // rootObject ties the skin to this specific model instance, which is why the in-game
            // and lobby models each get their own SkinDef.
            skin.rootObject = mdl; // Pretty important.

            Helpers.TryCatchThrow("Icon", () =>
            {
                // The walker turret skin gets no icon, while the Huntress skin below loads one
                // from the asset bundle.
                skin.icon = null;
            });

            Helpers.TryCatchThrow("Unlockable Name", () =>
            {
                // No unlockable is attached, so nothing in the skin's data gates it behind an
                // unlock.
                skin.unlockableDef = null;
            });

            Helpers.TryCatchThrow("Base Skins", () =>
            {
                // skins[0], the model's original skin, becomes the only base skin, and this skin's
                // params are layered over it. ThrowIfOutOfBounds is given index 0 to check, so an
                // empty skins array fails here under the "Base Skins" label instead of later.
                skin.baseSkins = new SkinDef[] {
            Helpers.ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", skinController.skins, 0)
            };
            });

            Helpers.TryCatchThrow("Game Object Activations", () =>
            {
                // Empty arrays rather than null keep these fields defined while changing nothing
                // from the base skin.
                skinParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>();
            });

            Helpers.TryCatchThrow("Renderer Infos", () =>
            {
                // Each RendererInfo pairs a renderer found by name with a material loaded from the
                // module-level assetBundle. The first argument to ThrowIfNull, here 0, is the
                // entry's position in this array.
                skinParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
            new CharacterModel.RendererInfo
            {
                defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Engi/Mat_noirEngiTurret.mat"),
                defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                ignoreOverlays = false,
                renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"EngiWalkerTurretMesh\"", renderers.FirstOrDefault(r => r.name == "EngiWalkerTurretMesh")),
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
                    // The mesh replacement targets the same named renderer as the RendererInfo
                    // above, so the mesh and the material swap apply to one part. A second
                    // FirstOrDefault search is run here, and it returns the same renderer.
                    mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\EngiWalkerTurretMesh.mesh"),
                    renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"EngiWalkerTurretMesh\"", renderers.FirstOrDefault(r => r.name == "EngiWalkerTurretMesh")),
                },
            };
            });

            Helpers.TryCatchThrow("Light Infos", () =>
            {
                // The remaining params (lights, minion skins, projectile ghosts) are set to empty
                // arrays, so this skin overrides only renderers and meshes.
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

            // The SkinDef is returned without being added anywhere, and the caller appends it to a
            // ModelSkinController.
            return skin;
        }
        /// <summary>
        /// Same two-stage install as the turret method above, for "EngiWalkerTurretBody" under its
        /// own config toggle, and it uses the walker turret Create method for both models.
        /// </summary>
        private static void AddEngiWalkerTurretBodyNoirEngiWalkerTurretSkin()
        {
            if (!NoirEngiWalkerTurretEnabledConfig.Value)
            {
                return;
            }
            string bodyName = "EngiWalkerTurretBody";
            string skinName = "NoirEngiWalkerTurret";
            // A missing prefab logs one warning and skips both the in-game and the lobby attempts.
            GameObject EngiWalkerTurretBody = BodyCatalog.FindBodyPrefab(bodyName);
            if (!EngiWalkerTurretBody)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                return;
            }

            try
            {
                var modelLocator = EngiWalkerTurretBody.GetComponent<ModelLocator>();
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
                SkinDef skin = CreateEngiWalkerTurretBodyNoirEngiWalkerTurretSkin(modelObject, skinController);

                // Add our new SkinDef to the game.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Appends at the new last index after growing the array by one.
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
                // If no SurvivorDef uses this body, only this warning is logged, and the in-game
                // skin added above stays in place.
                var survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == EngiWalkerTurretBody);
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
                SkinDef skin = CreateEngiWalkerTurretBodyNoirEngiWalkerTurretSkin(skinController.gameObject, skinController);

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
        /// Builds the Huntress skin from three body parts, "HuntressMesh", "HuntressScarfMesh" and
        /// "BowMesh". Each part gets a material and a mesh replacement, with indices 0 to 2
        /// matching across both arrays.
        /// </summary>
        private static SkinDef CreateHuntressBodyNoirHuntressSkin(GameObject mdl, ModelSkinController skinController)
        {
            // The renderers include inactive children. Each part is later picked by exact name
            // with FirstOrDefault, so if two renderers share a name, the first one found wins.
            var renderers = mdl.GetComponentsInChildren<Renderer>(true);
            var lights = mdl.GetComponentsInChildren<Light>(true);

            // Time to start creating our actual skin!
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

            // Self explanatory. This can just be an "empty" instance
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams = skinParams;

            // The name identifies the asset, and the token is a language key for the display name
            // shown in the skin picker.
            skin.name = "NoirHuntress";
            skin.nameToken = "BELVIDEX_SKIN_NOIRHUNTRESS_NAME";
            skin.rootObject = mdl; // Pretty important.

            Helpers.TryCatchThrow("Icon", () =>
            {
                // Unlike the walker turret, this skin has an icon loaded from the asset bundle. If
                // that load fails, the failure is reported under the "Icon" label.
                skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RiskOfNoir\Icons\NoirHuntressIcon.png");
            });

            Helpers.TryCatchThrow("Unlockable Name", () =>
            {
                skin.unlockableDef = null;
            });

            Helpers.TryCatchThrow("Base Skins", () =>
            {
                // The Huntress's original skin at index 0 is the base, so any parts not replaced
                // below keep their default look.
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
                // The body and the scarf share one material, and the bow uses its own. The
                // ThrowIfNull indices 0, 1 and 2 follow the entries' order, so a missing "BowMesh"
                // is reported as element 2.
                skinParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
            new CharacterModel.RendererInfo
            {
                // The same material path is loaded again for the second entry, and both entries
                // receive the asset that the bundle returns for that path.
                defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Huntress/NoirHuntress.mat"),
                defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                ignoreOverlays = false,
                renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"HuntressMesh\"", renderers.FirstOrDefault(r => r.name == "HuntressMesh")),
                hideOnDeath = false,
                ignoresMaterialOverrides = false
            },
            new CharacterModel.RendererInfo
            {
                defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Huntress/NoirHuntress.mat"),
                defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                ignoreOverlays = false,
                renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"HuntressScarfMesh\"", renderers.FirstOrDefault(r => r.name == "HuntressScarfMesh")),
                hideOnDeath = false,
                ignoresMaterialOverrides = false
            },
            new CharacterModel.RendererInfo
            {
                defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Huntress/NoirHuntressBow.mat"),
                defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                ignoreOverlays = false,
                renderer = Helpers.ThrowIfNull(2, "There is no renderer with the name \"BowMesh\"", renderers.FirstOrDefault(r => r.name == "BowMesh")),
                hideOnDeath = false,
                ignoresMaterialOverrides = false
            },
            };
            });

            // There are three mesh replacements in the same order as the renderer infos. If a part
            // is missing, the whole meshReplacements assignment fails, and the error names that
            // part's index.
            Helpers.TryCatchThrow("MeshReplacements", () =>
            {
                skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
            {
                new SkinDefParams.MeshReplacement
                {
                    mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\NoirHuntressMesh.mesh"),
                    renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"HuntressMesh\"", renderers.FirstOrDefault(r => r.name == "HuntressMesh")),
                },
                new SkinDefParams.MeshReplacement
                {
                    mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\NoirHuntressScarfMesh.mesh"),
                    renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"HuntressScarfMesh\"", renderers.FirstOrDefault(r => r.name == "HuntressScarfMesh")),
                },
                new SkinDefParams.MeshReplacement
                {
                    mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\NoirBowMesh.mesh"),
                    renderer = Helpers.ThrowIfNull(2, "There is no renderer with the name \"BowMesh\"", renderers.FirstOrDefault(r => r.name == "BowMesh")),
                },
            };
            });

            // Lights, minion skins and projectile ghosts get empty arrays, as in the walker turret
            // skin.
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

            // Returned unattached, and the caller appends it to the matching controller.
            return skin;
        }
        /// <summary>
        /// Installs the Huntress skin on the body model and then on the lobby display model, under
        /// the NoirHuntressEnabledConfig toggle. It uses the same control flow and error reporting
        /// as the two turret methods.
        /// </summary>
        private static void AddHuntressBodyNoirHuntressSkin()
        {
            if (!NoirHuntressEnabledConfig.Value)
            {
                return;
            }
            string bodyName = "HuntressBody";
            string skinName = "NoirHuntress";
            // The reference returned here is also used below to match the SurvivorDef by its
            // bodyPrefab.
            GameObject HuntressBody = BodyCatalog.FindBodyPrefab(bodyName);
            if (!HuntressBody)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                return;
            }

            try
            {
                var modelLocator = HuntressBody.GetComponent<ModelLocator>();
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
                SkinDef skin = CreateHuntressBodyNoirHuntressSkin(modelObject, skinController);

                // Add our new SkinDef to the game.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // The new skin goes after the existing ones, so their indices stay the same, and
                // the base skin at index 0 was read before this resize.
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
                // The Huntress SurvivorDef is found by comparing its bodyPrefab reference to the
                // prefab looked up above.
                var survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == HuntressBody);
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
                SkinDef skin = CreateHuntressBodyNoirHuntressSkin(skinController.gameObject, skinController);

                // Add our new SkinDef to the game.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Appends the lobby instance to the display model's controller, so the skin shows
                // up on the lobby model as well as in-game.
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
                // Failures are only logged, so a failed lobby step leaves the in-game skin from
                // the first step in place.
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(ex);
            }
        }
    }
}
