/*
 * Adds two extra character skins, Noir Acrid on CrocoBody and Noir CHEF on ChefBody, each switched
 * on by its own config entry. Each Add method finds the body prefab and calls the matching Create
 * method twice: once for the in-game model and once for the lobby display model. Each call appends
 * the new SkinDef to that model's ModelSkinController.skins array. The Create methods fill a new
 * SkinDef and SkinDefParams from the shared assetBundle, one labelled Helpers step per field, so a
 * failure can be reported by field and element. Both Create methods read skins[0] as the base
 * skin, so they must run before anything is appended.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using RoR2;
using RoR2.ContentManagement;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace RiskOfNoir
{
    public partial class RiskOfNoirPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Builds the Noir Acrid skin for the given model root and skin controller, and returns it
        /// without registering it anywhere. The caller must append it to the controller.
        /// </summary>
        private static SkinDef CreateCrocoBodyNoirAcridSkin(GameObject mdl, ModelSkinController skinController)
        {
            // Passing true includes inactive children, so renderers on hidden parts of the model
            // can still be found by name below.
            Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);
            Light[] lights = mdl.GetComponentsInChildren<Light>(true);

            // Both objects are runtime ScriptableObject instances, and skinParams only reaches the
            // game through skin.skinDefParams.
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams = skinParams;

            // name is the internal skin name, and nameToken is the language token shown to
            // players.
            skin.name = "NoirAcrid";
            skin.nameToken = "BELVIDEX_SKIN_NOIRACRID_NAME";
            skin.rootObject = mdl;

            // Each assignment is wrapped with a label. The Add methods' FieldException handler
            // logs the exception message as the field causing the issue, so the label tells which
            // step failed.
            Helpers.TryCatchThrow("Icon", () =>
            {
                skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\RiskOfNoir\\Icons\\NoirAcridIcon.png");
            });
            // A null unlockableDef leaves the skin with no unlockable requirement.
            Helpers.TryCatchThrow("Unlockable Name", () =>
            {
                skin.unlockableDef = null;
            });
            // Uses the controller's current first skin as the base. Because the Add methods call
            // this before Array.Resize, index 0 is still an existing skin and never the one being
            // built. An empty skins array goes through ThrowIfOutOfBounds instead of returning a
            // value.
            Helpers.TryCatchThrow("Base Skins", () =>
            {
                skin.baseSkins = new SkinDef[]
                {
                    Helpers.ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", skinController.skins, 0),
                };
            });
            // Empty arrays rather than null keep these fields non-null while adding no
            // activations, lights, minion skins or projectile ghosts.
            Helpers.TryCatchThrow("Game Object Activations", () =>
            {
                skinParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>();
            });
            // Both renderers get the same Acrid material. The leading number passed to ThrowIfNull
            // is the entry's position in this array, 0 for CrocoMesh and 1 for CrocoSpineMesh.
            Helpers.TryCatchThrow("Renderer Infos", () =>
            {
                skinParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // FirstOrDefault takes the first renderer whose name matches exactly and
                        // returns null if none does, which ThrowIfNull then reports with the given
                        // index and message.
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Acrid/mat_NoirAcrid.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"CrocoMesh\"", renderers.FirstOrDefault(r => r.name == "CrocoMesh")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Acrid/mat_NoirAcrid.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"CrocoSpineMesh\"", renderers.FirstOrDefault(r => r.name == "CrocoSpineMesh")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    }
                };
            });
            // Gives the body and spine renderers the _low meshes from the bundle. The renderer
            // lookups repeat the ones above, with indices counted within this array.
            Helpers.TryCatchThrow("MeshReplacements", () =>
            {
                skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
                {
                    new SkinDefParams.MeshReplacement
                    {
                        // LoadAsset results are assigned as returned; only the renderer lookups go
                        // through ThrowIfNull.
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\CrocoMesh_low.mesh"),
                        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"CrocoMesh\"", renderers.FirstOrDefault(r => r.name == "CrocoMesh")),
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\CrocoSpineMesh_low.mesh"),
                        renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"CrocoSpineMesh\"", renderers.FirstOrDefault(r => r.name == "CrocoSpineMesh")),
                    }
                };
            });
            // The remaining fields get empty arrays, so this skin replaces no lights, minion skins
            // or projectile ghosts.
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

            // The skin is returned with the field values set above; registering it is left to the
            // caller.
            return skin;
        }

        /// <summary>
        /// Registers the Noir Acrid skin on the CrocoBody model and on its lobby display model, in
        /// two independent try blocks. An exception in the first block is logged and the second
        /// still runs. A return inside the first block ends the whole method, so the lobby skin is
        /// skipped too.
        /// </summary>
        private static void AddCrocoBodyNoirAcridSkin()
        {
            // When the config entry is off, nothing is looked up or changed.
            if (!NoirAcridEnabledConfig.Value) return;
            string bodyName = "CrocoBody";
            string skinName = "NoirAcrid";

            // Returns null when no body with this name is in the catalog. Only a warning is
            // logged, so calling this before the catalog holds the body silently skips the skin.
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
            if (!bodyPrefab)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
                return;
            }

            // Adds the skin to the in-game model reached through the prefab's ModelLocator.
            try
            {
                // These early returns exit the method, so the lobby block below does not run
                // either.
                if (!bodyPrefab.TryGetComponent(out ModelLocator modelLocator))
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
                    return;
                }

                // If modelTransform itself is null, reading .gameObject throws, and the general
                // catch below logs it. The !mdl check covers a missing or destroyed object.
                GameObject mdl = modelLocator.modelTransform.gameObject;
                if (!mdl || !mdl.TryGetComponent(out ModelSkinController skinController))
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // The skin is built before the array grows, so its base skin is read from the
                // original skins[0].
                SkinDef skin = CreateCrocoBodyNoirAcridSkin(mdl, skinController);

                // Array.Resize assigns a new, longer array back to the field. With 3 existing
                // skins the length becomes 4, and the new skin goes in at index 3, keeping earlier
                // skin indices unchanged.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException ex)
            {
                // An ElementException inside the FieldException means one array entry failed. The
                // handler logs its Index and message next to the field label.
                if (ex.InnerException is ElementException elementException)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(elementException.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
                else
                {
                    // Without an ElementException only the field label and the inner exception are
                    // logged.
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}");
                    InstanceLogger.LogError(ex.InnerException);
                }
            }
            catch (Exception e)
            {
                // Any other exception, such as a null reference, is logged whole, and the method
                // goes on to the lobby block.
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogError(e);
            }

            // Adds a second, separate skin instance to the survivor's lobby display model. That
            // model has its own renderers and its own ModelSkinController.
            try
            {
                // Matches the SurvivorDef whose bodyPrefab is the same object found above. If no
                // survivor uses this body, a warning is logged and nothing is added.
                SurvivorDef survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == bodyPrefab);
                if (!survivorDef)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because SurvivorDef doesn't exist");
                    return;
                }

                // Searches the display prefab and its children for the first ModelSkinController.
                // A null displayPrefab would throw here and be logged by the general catch.
                ModelSkinController skinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // For the lobby, the controller's own GameObject is the model root, so renderer
                // names are searched beneath it.
                SkinDef skin = CreateCrocoBodyNoirAcridSkin(skinController.gameObject, skinController);

                // Same append as the in-game block, applied to the display controller's own skins
                // array.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException ex)
            {
                // Same reporting as the first block, except the messages say "lobby skin" so the
                // two failures can be told apart in the log.
                if (ex.InnerException is ElementException elementException)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(elementException.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}");
                    InstanceLogger.LogError(ex.InnerException);
                }
            }
            catch (Exception e)
            {
                // Failures here affect only the lobby display. The in-game skin added earlier
                // stays registered.
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                InstanceLogger.LogError(e);
            }
        }

        /// <summary>
        /// Builds the Noir CHEF skin in the same way as the Acrid builder, with five renderer infos
        /// and five mesh replacements. Base skin handling, empty arrays and error reporting by
        /// field and index are unchanged.
        /// </summary>
        private static SkinDef CreateChefBodyNoirCHEFSkin(GameObject mdl, ModelSkinController skinController)
        {
            Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);
            Light[] lights = mdl.GetComponentsInChildren<Light>(true);

            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams = skinParams;

            skin.name = "NoirCHEF";
            skin.nameToken = "BELVIDEX_SKIN_NOIRCHEF_NAME";
            skin.rootObject = mdl;

            Helpers.TryCatchThrow("Icon", () =>
            {
                // Loads the CHEF icon from the same bundle folder as the Acrid icon.
                skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\RiskOfNoir\\Icons\\NoirCHEFIcon.png");
            });
            Helpers.TryCatchThrow("Unlockable Name", () =>
            {
                skin.unlockableDef = null;
            });
            Helpers.TryCatchThrow("Base Skins", () =>
            {
                // As for Acrid, skins[0] must still be the controller's original first skin when
                // this runs.
                skin.baseSkins = new SkinDef[]
                {
                    Helpers.ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", skinController.skins, 0),
                };
            });
            Helpers.TryCatchThrow("Game Object Activations", () =>
            {
                skinParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>();
            });
            Helpers.TryCatchThrow("Renderer Infos", () =>
            {
                // Three renderers (meshChef, meshChefPizzaCutter, meshlChefCleaver) share the body
                // material, and the ice box and oven share the box material. Indices 0 to 4 follow
                // this array's order.
                skinParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // The same material path is loaded separately for each entry that uses it.
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/CHEF/mat_NoirChefBody.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"meshChef\"", renderers.FirstOrDefault(r => r.name == "meshChef")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/CHEF/mat_NoirChefBody.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"meshChefPizzaCutter\"", renderers.FirstOrDefault(r => r.name == "meshChefPizzaCutter")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/CHEF/mat_NoirChefBody.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(2, "There is no renderer with the name \"meshlChefCleaver\"", renderers.FirstOrDefault(r => r.name == "meshlChefCleaver")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/CHEF/mat_NoirChefBox.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(3, "There is no renderer with the name \"meshChefIceBox\"", renderers.FirstOrDefault(r => r.name == "meshChefIceBox")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/CHEF/mat_NoirChefBox.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(4, "There is no renderer with the name \"meshChefOven\"", renderers.FirstOrDefault(r => r.name == "meshChefOven")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    }
                };
            });
            // The replacement order differs from the renderer infos above, so index 1 here is
            // meshChefIceBox while index 1 there is meshChefPizzaCutter. An index reported in the
            // log must be read against the array named by the field label.
            Helpers.TryCatchThrow("MeshReplacements", () =>
            {
                skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
                {
                    new SkinDefParams.MeshReplacement
                    {
                        // Each entry pairs a bundle mesh with a renderer found by exact name.
                        // meshTicketPuncher_low goes onto the meshChefPizzaCutter renderer.
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\meshChef_low.mesh"),
                        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"meshChef\"", renderers.FirstOrDefault(r => r.name == "meshChef")),
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\meshChefIceBox_low.mesh"),
                        renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"meshChefIceBox\"", renderers.FirstOrDefault(r => r.name == "meshChefIceBox")),
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\meshChefOven_low.mesh"),
                        renderer = Helpers.ThrowIfNull(2, "There is no renderer with the name \"meshChefOven\"", renderers.FirstOrDefault(r => r.name == "meshChefOven")),
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\meshTicketPuncher_low.mesh"),
                        renderer = Helpers.ThrowIfNull(3, "There is no renderer with the name \"meshChefPizzaCutter\"", renderers.FirstOrDefault(r => r.name == "meshChefPizzaCutter")),
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\meshlChefCleaver_low.mesh"),
                        renderer = Helpers.ThrowIfNull(4, "There is no renderer with the name \"meshlChefCleaver\"", renderers.FirstOrDefault(r => r.name == "meshlChefCleaver")),
                    }
                };
            });
            // No lights, minion skins or projectile ghosts are replaced for CHEF either.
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
        /// Registers the Noir CHEF skin on ChefBody's in-game and lobby models, with the same
        /// two-block flow and logging as the Acrid method.
        /// </summary>
        private static void AddChefBodyNoirCHEFSkin()
        {
            // This is a separate config entry, so each skin can be turned on or off independently.
            if (!NoirCHEFEnabledConfig.Value) return;
            string bodyName = "ChefBody";
            string skinName = "NoirCHEF";

            // A missing ChefBody ends the method after a warning, leaving both the in-game and
            // lobby controllers untouched.
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
            if (!bodyPrefab)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
                return;
            }

            try
            {
                // Returning here also skips the lobby block, as in the Acrid method.
                if (!bodyPrefab.TryGetComponent(out ModelLocator modelLocator))
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
                    return;
                }

                // A null modelTransform throws on .gameObject and is caught by the general
                // handler.
                GameObject mdl = modelLocator.modelTransform.gameObject;
                if (!mdl || !mdl.TryGetComponent(out ModelSkinController skinController))
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                SkinDef skin = CreateChefBodyNoirCHEFSkin(mdl, skinController);

                // Grows the array by one and stores the new skin last. This runs after the Create
                // call, which read the original skins[0].
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException ex)
            {
                if (ex.InnerException is ElementException elementException)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(elementException.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}");
                    InstanceLogger.LogError(ex.InnerException);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogError(e);
            }

            try
            {
                // Looks up the lobby survivor by reference equality with the body prefab found
                // earlier.
                SurvivorDef survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == bodyPrefab);
                if (!survivorDef)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because SurvivorDef doesn't exist");
                    return;
                }

                // The first ModelSkinController found under the display prefab receives the lobby
                // skin.
                ModelSkinController skinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // A new skin instance is built here, bound to the display model's renderers rather
                // than the in-game ones.
                SkinDef skin = CreateChefBodyNoirCHEFSkin(skinController.gameObject, skinController);

                // Appends to the display controller's array in the same way as the in-game block.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException ex)
            {
                // Element failures report the index within whichever array the field label names.
                if (ex.InnerException is ElementException elementException)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(elementException.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}");
                    InstanceLogger.LogError(ex.InnerException);
                }
            }
            catch (Exception e)
            {
                // Any other exception during the lobby step is logged whole, and the method then
                // returns normally.
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                InstanceLogger.LogError(e);
            }
        }
    }
}
