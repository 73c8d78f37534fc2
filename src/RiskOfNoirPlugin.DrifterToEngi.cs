/*
 * Builds custom skins for three character bodies found in the game's body catalog, and for the
 * Drifter and DroneTech bodies appends them to the skin lists of both the in-run model and the
 * lobby display model. Each Create method makes a SkinDef plus its own SkinDefParams. It fills
 * them one field at a time inside Helpers.TryCatchThrow, so a failure carries a field label, and
 * it finds target renderers by name under the model it is given. Each Add method looks up the body
 * prefab and runs its Create method against the model's ModelSkinController. It then repeats the
 * work for the SurvivorDef display prefab, logging warnings instead of throwing when something is
 * missing. Every asset comes from the shared assetBundle field, and the base skin is read from the
 * controller's existing skins, so both must be in place before these methods run.
 */
using BepInEx;
using BepInEx.Logging;
using RoR2;
using RoR2.ContentManagement;
using System;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace RiskOfNoir
{
    public partial class RiskOfNoirPlugin : BaseUnityPlugin
    {
        #region Drifter

        /// <summary>
        /// Returns a SkinDef rooted at mdl, so the same builder serves both the in-run model and
        /// the lobby display model. The skin is not attached to anything here; the caller decides
        /// where it goes. If meshDrifter or meshBag cannot be found under mdl, a ThrowIf helper
        /// throws inside the Renderer Infos or MeshReplacements step. The caller receives that as
        /// an exception rather than a partly filled skin.
        /// </summary>
        private static SkinDef CreateDrifterBodyNoirDrifterSkin(GameObject mdl, ModelSkinController skinController)
        {
            // includeInactive is true so renderers on disabled child objects are matched too; this
            // one array is reused by every name lookup below, and FirstOrDefault takes the first
            // renderer with a matching name if several share it.
            Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);
            Light[] lights = mdl.GetComponentsInChildren<Light>(true);

            // Both objects are created at runtime rather than loaded from the bundle; the params
            // object holds all replacement arrays, while the SkinDef holds identity, icon, unlock
            // and base skins and points at the params through skinDefParams.
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();

            skin.skinDefParams = skinParams;

            // name is the string other code can match when searching a body's skins, as the
            // Engineer builder below does for its turret skins, so it must not collide with
            // another skin on the same body.
            skin.name = "NoirDrifter";
            skin.nameToken = "BELVIDEX_SKIN_NOIRDRIFTER_NAME";

            skin.rootObject = mdl;

            // Each field is set in its own TryCatchThrow call with a label. The Add methods catch
            // FieldException and log its Message as the field causing the issue, so the label is
            // what tells which step failed.
            Helpers.TryCatchThrow("Icon", () =>
            {
                skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RiskOfNoir\Icons\NoirDrifterIcon.png");
            });

            Helpers.TryCatchThrow("Unlockable Name", () =>
            {
                // Assigned explicitly so no unlockable is attached to this skin.
                skin.unlockableDef = null;
            });

            // The base skin is element 0 of the controller's current skins array, so this skin is
            // applied on top of whatever sits first there. ThrowIfOutOfBounds covers a controller
            // whose skins array is empty, where index 0 does not exist.
            Helpers.TryCatchThrow("Base Skins", () =>
            {
                skin.baseSkins = new SkinDef[1]
                {
                    Helpers.ThrowIfOutOfBounds(0, $"Index 0 is out of bounds of skins array", skinController.skins, 0)
                };
            });

            // The unused replacement lists are set to empty arrays explicitly, so they hold zero
            // entries instead of being left unassigned.
            Helpers.TryCatchThrow("Game Object Activations", () =>
            {
                skinParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[] { };
            });

            // Two entries, one per renderer; each pairs a renderer found by exact name with a
            // material from the bundle and keeps shadows on and overlays enabled.
            Helpers.TryCatchThrow("Renderer Infos", () =>
            {
                skinParams.rendererInfos = new CharacterModel.RendererInfo[2]
                {
                    new CharacterModel.RendererInfo
                    {
                        // Only the renderer lookup is checked by a helper; the loaded material is
                        // assigned as returned, so a wrong asset path is not reported by this
                        // step.
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Drifter/Mat_NoirDrifterBody.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull
                        (
                            0,
                            $"There is no renderer with the name \"meshDrifter\"",
                            renderers.FirstOrDefault(r => r.name == "meshDrifter")
                        ),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Drifter/Mat_NoirDrifterBag.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull
                        (
                            1,
                            $"There is no renderer with the name \"meshBag\"",
                            renderers.FirstOrDefault(r => r.name == "meshBag")
                        ),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false
                    }
                };
            });

            // Swaps the meshes on the same two renderers used in the renderer infos; the name
            // lookups are repeated rather than shared, so both blocks must use matching names for
            // the material and mesh to land on the same renderer.
            Helpers.TryCatchThrow("MeshReplacements", () =>
            {
                skinParams.meshReplacements = new SkinDefParams.MeshReplacement[2]
                {
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\NoirDrifterBody.mesh"),
                        renderer = Helpers.ThrowIfNull(0, $"There is no renderer with the name \"meshDrifter\"", renderers.FirstOrDefault(r => r.name == "meshDrifter"))
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\NoirDrifterBag.mesh"),
                        renderer = Helpers.ThrowIfNull(1, $"There is no renderer with the name \"meshBag\"", renderers.FirstOrDefault(r => r.name == "meshBag"))
                    }
                };
            });

            Helpers.TryCatchThrow("Light Infos", () =>
            {
                skinParams.lightReplacements = new CharacterModel.LightInfo[] { };
            });

            Helpers.TryCatchThrow("Minion Skin Replacements", () =>
            {
                skinParams.minionSkinReplacements = new SkinDefParams.MinionSkinReplacement[] { };
            });

            Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>
            {
                skinParams.projectileGhostReplacements = new SkinDefParams.ProjectileGhostReplacement[] { };
            });

            // The SkinDef is returned unattached; appending it to a skins array is left to the
            // caller.
            return skin;
        }

        /// <summary>
        /// Adds the Drifter skin twice: once to the body prefab's model and once to the lobby
        /// display prefab, each with its own SkinDef built from that model. The two parts sit in
        /// separate try blocks, so an exception in the first still lets the lobby part run. An
        /// early return for a missing ModelLocator or ModelSkinController leaves the whole method,
        /// which also skips the lobby skin.
        /// </summary>
        private static void AddDrifterBodyNoirDrifterSkin()
        {
            const string bodyName = "DrifterBody";
            const string skinName = "NoirDrifter";

            // Returns null when no body has this name; the Unity bool check below then logs one
            // warning and neither skin is added.
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            // Checked before both try blocks because the in-run part and the lobby part both
            // depend on bodyPrefab.
            if (!bodyPrefab)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                return;
            }

            try
            {
                ModelLocator modelLoc = bodyPrefab.GetComponent<ModelLocator>();

                if (!modelLoc)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"{nameof(ModelLocator)}\" component");

                    return;
                }

                // If modelTransform is not set, this line throws, and the general catch below logs
                // the exception.
                GameObject mdl = modelLoc.modelTransform.gameObject;

                // Unity's overloaded bool treats destroyed objects as null, so the ternary avoids
                // calling GetComponent on one and lets the next check report it.
                ModelSkinController skinCtrl = mdl ? mdl.GetComponent<ModelSkinController>() : null;

                if (!skinCtrl)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"{nameof(ModelSkinController)}\" component");

                    return;
                }

                // If the build throws, the skins array is left as it was, because the append
                // happens only after a successful build.
                var skin = CreateDrifterBodyNoirDrifterSkin(mdl, skinCtrl);

                // Array.Resize copies into a new array one element longer and stores it back
                // through ref; for example a controller with 3 skins gets a 4-slot array whose
                // last slot, index 3, is still null until the next statement fills it.
                Array.Resize(ref skinCtrl.skins, skinCtrl.skins.Length + 1);

                skinCtrl.skins[skinCtrl.skins.Length - 1] = skin;
            }
            catch (FieldException ex)
            {
                // Logs ex.Message as the field and, for an ElementException, its Index as the
                // element. In the Create methods these correspond to the TryCatchThrow labels and
                // to the first argument given to the ThrowIf helpers. A missing meshBag, for
                // example, shows up as element 1 under Renderer Infos.
                if (ex.InnerException is ElementException elementException)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(elementException.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
                else
                {
                    // Other inner exceptions are logged without an element number; in both
                    // branches the inner exception is what gets passed to LogError, not the
                    // FieldException wrapper.
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}");
                    InstanceLogger.LogError(ex.InnerException);
                }
            }
            catch (Exception ex)
            {
                // Exceptions that are not FieldException, such as a null reference while walking
                // the prefab, land here and are logged whole.
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogError(ex);
            }

            // The lobby part runs after the in-run part, whether that part succeeded or failed by
            // exception.
            try
            {
                // Matches the survivor whose bodyPrefab is this exact prefab object; a body with
                // no SurvivorDef stops here with a warning and gets no lobby skin.
                SurvivorDef lobbySurv = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == bodyPrefab);

                if (!lobbySurv)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because SurvivorDef doesn't exist");

                    return;
                }

                GameObject lobbyMdl = lobbySurv.displayPrefab;

                // The search includes children, so the controller may sit below the display prefab
                // root. The controller's own GameObject, not the prefab root, then becomes the
                // skin's root and the scope of the renderer lookups. A null displayPrefab throws
                // here and is logged by the general catch.
                ModelSkinController lobbySkinCtrl = lobbyMdl.GetComponentInChildren<ModelSkinController>();

                if (!lobbySkinCtrl)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because it doesn't have \"{nameof(ModelSkinController)}\" component");

                    return;
                }

                // A separate SkinDef instance is built for the lobby, with its base skin taken
                // from the lobby controller's own skins[0] rather than from the in-run controller.
                var lobbySkin = CreateDrifterBodyNoirDrifterSkin(lobbySkinCtrl.gameObject, lobbySkinCtrl);

                // Same append-by-resize as the in-run part, applied to the lobby controller's
                // array.
                Array.Resize(ref lobbySkinCtrl.skins, lobbySkinCtrl.skins.Length + 1);

                lobbySkinCtrl.skins[lobbySkinCtrl.skins.Length - 1] = lobbySkin;
            }
            catch (FieldException ex)
            {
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
            catch (Exception ex)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                InstanceLogger.LogError(ex);
            }
        }

        #endregion

        #region DroneTech

        /// <summary>
        /// Same build steps as the Drifter builder, but with three renderer entries and four mesh
        /// replacements, all resolved by name under mdl. The names used are DroneTech_Body,
        /// DroneTech_Gun, Operator_Glow_01 and Operator_Glow_04. If any one is missing, the step
        /// that needs it fails and the exception reaches the caller.
        /// </summary>
        private static SkinDef CreateDroneTechBodyNoirDroneTechSkin(GameObject mdl, ModelSkinController skinController)
        {
            Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);
            Light[] lights = mdl.GetComponentsInChildren<Light>(true);

            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();

            skin.skinDefParams = skinParams;

            skin.name = "NoirDroneTech";
            skin.nameToken = "BELVIDEX_SKIN_NOIRDRONETECH_NAME";

            skin.rootObject = mdl;

            Helpers.TryCatchThrow("Icon", () =>
            {
                skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RiskOfNoir\Icons\NoirDroneTechIcon.png");
            });

            Helpers.TryCatchThrow("Unlockable Name", () =>
            {
                skin.unlockableDef = null;
            });

            Helpers.TryCatchThrow("Base Skins", () =>
            {
                skin.baseSkins = new SkinDef[1]
                {
                    Helpers.ThrowIfOutOfBounds(0, $"Index 0 is out of bounds of skins array", skinController.skins, 0)
                };
            });

            Helpers.TryCatchThrow("Game Object Activations", () =>
            {
                skinParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[] { };
            });

            Helpers.TryCatchThrow("Renderer Infos", () =>
            {
                // Entry 1, DroneTech_Gun, has shadow casting off while entries 0 and 2 keep it on;
                // entries 1 and 2 load the same backpack material.
                skinParams.rendererInfos = new CharacterModel.RendererInfo[3]
                {
                    new CharacterModel.RendererInfo
                    {
                        // These materials come from a different folder of the bundle than the icon
                        // and meshes.
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Operator/mat_NoirDroneTechBody.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull
                        (
                            0,
                            $"There is no renderer with the name \"DroneTech_Body\"",
                            renderers.FirstOrDefault(r => r.name == "DroneTech_Body")
                        ),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Operator/mat_NoirDroneTechBackpack.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull
                        (
                            1,
                            $"There is no renderer with the name \"DroneTech_Gun\"",
                            renderers.FirstOrDefault(r => r.name == "DroneTech_Gun")
                        ),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Operator/mat_NoirDroneTechBackpack.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull
                        (
                            2,
                            $"There is no renderer with the name \"Operator_Glow_04\"",
                            renderers.FirstOrDefault(r => r.name == "Operator_Glow_04")
                        ),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false
                    }
                };
            });

            Helpers.TryCatchThrow("MeshReplacements", () =>
            {
                // Four replacements against three renderer entries: Operator_Glow_01 appears only
                // in this list, so this skin gives it a mesh but no material entry.
                skinParams.meshReplacements = new SkinDefParams.MeshReplacement[4]
                {
                    new SkinDefParams.MeshReplacement
                    {
                        // Each element's index passed to ThrowIfNull matches its position in this
                        // array, 0 through 3.
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\NoirDroneTech_Body.mesh"),
                        renderer = Helpers.ThrowIfNull(0, $"There is no renderer with the name \"DroneTech_Body\"", renderers.FirstOrDefault(r => r.name == "DroneTech_Body"))
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\Operator_Glow_01.mesh"),
                        renderer = Helpers.ThrowIfNull(1, $"There is no renderer with the name \"Operator_Glow_01\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_01"))
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\DroneTech_Gun.mesh"),
                        renderer = Helpers.ThrowIfNull(2, $"There is no renderer with the name \"DroneTech_Gun\"", renderers.FirstOrDefault(r => r.name == "DroneTech_Gun"))
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\NoirDroneTechBackpack.mesh"),
                        renderer = Helpers.ThrowIfNull(3, $"There is no renderer with the name \"Operator_Glow_04\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_04"))
                    },
                };
            });

            Helpers.TryCatchThrow("Light Infos", () =>
            {
                skinParams.lightReplacements = new CharacterModel.LightInfo[] { };
            });

            Helpers.TryCatchThrow("Minion Skin Replacements", () =>
            {
                skinParams.minionSkinReplacements = new SkinDefParams.MinionSkinReplacement[] { };
            });

            Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>
            {
                skinParams.projectileGhostReplacements = new SkinDefParams.ProjectileGhostReplacement[] { };
            });

            return skin;
        }

        /// <summary>
        /// Same flow as AddDrifterBodyNoirDrifterSkin, applied to DroneTechBody, including the
        /// early returns that also skip the lobby step.
        /// </summary>
        private static void AddDroneTechBodyNoirDroneTechSkin()
        {
            const string bodyName = "DroneTechBody";
            const string skinName = "NoirDroneTech";

            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            if (!bodyPrefab)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                return;
            }

            try
            {
                ModelLocator modelLoc = bodyPrefab.GetComponent<ModelLocator>();

                if (!modelLoc)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"{nameof(ModelLocator)}\" component");

                    return;
                }

                GameObject mdl = modelLoc.modelTransform.gameObject;

                ModelSkinController skinCtrl = mdl ? mdl.GetComponent<ModelSkinController>() : null;

                if (!skinCtrl)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"{nameof(ModelSkinController)}\" component");

                    return;
                }

                // Built before the resize, so a failed build leaves skinCtrl.skins unchanged.
                var skin = CreateDroneTechBodyNoirDroneTechSkin(mdl, skinCtrl);

                Array.Resize(ref skinCtrl.skins, skinCtrl.skins.Length + 1);

                skinCtrl.skins[skinCtrl.skins.Length - 1] = skin;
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
            catch (Exception ex)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogError(ex);
            }

            // Lobby step for DroneTechBody; it runs even if the in-run part threw, because those
            // exceptions were caught above.
            try
            {
                SurvivorDef lobbySurv = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == bodyPrefab);

                if (!lobbySurv)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because SurvivorDef doesn't exist");

                    return;
                }

                GameObject lobbyMdl = lobbySurv.displayPrefab;

                ModelSkinController lobbySkinCtrl = lobbyMdl.GetComponentInChildren<ModelSkinController>();

                if (!lobbySkinCtrl)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because it doesn't have \"{nameof(ModelSkinController)}\" component");

                    return;
                }

                // The lobby controller's GameObject is the root here, so renderer names are
                // searched only below it.
                var lobbySkin = CreateDroneTechBodyNoirDroneTechSkin(lobbySkinCtrl.gameObject, lobbySkinCtrl);

                Array.Resize(ref lobbySkinCtrl.skins, lobbySkinCtrl.skins.Length + 1);

                lobbySkinCtrl.skins[lobbySkinCtrl.skins.Length - 1] = lobbySkin;
            }
            catch (FieldException ex)
            {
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
            catch (Exception ex)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                InstanceLogger.LogError(ex);
            }
        }

        #endregion

        #region Engineer

        /// <summary>
        /// Builds a one-renderer skin for the Engineer model. Its minion replacements point the
        /// turret bodies at skins that must already be registered in SkinCatalog. If either turret
        /// body or either named skin is missing, the Minion Skin Replacements step throws, so the
        /// catalogs have to be filled before this is called.
        /// </summary>
        private static SkinDef CreateEngiBodyNoirEngiSkin(GameObject mdl, ModelSkinController skinController)
        {
            Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);
            Light[] lights = mdl.GetComponentsInChildren<Light>(true);

            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();

            skin.skinDefParams = skinParams;

            skin.name = "NoirEngi";
            skin.nameToken = "BELVIDEX_SKIN_NOIRENGI_NAME";

            skin.rootObject = mdl;

            Helpers.TryCatchThrow("Icon", () =>
            {
                skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RiskOfNoir\Icons\NoirEngiIcon.png");
            });

            Helpers.TryCatchThrow("Unlockable Name", () =>
            {
                skin.unlockableDef = null;
            });

            Helpers.TryCatchThrow("Base Skins", () =>
            {
                skin.baseSkins = new SkinDef[1]
                {
                    Helpers.ThrowIfOutOfBounds(0, $"Index 0 is out of bounds of skins array", skinController.skins, 0)
                };
            });

            Helpers.TryCatchThrow("Game Object Activations", () =>
            {
                skinParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[] { };
            });

            Helpers.TryCatchThrow("Renderer Infos", () =>
            {
                // One entry, for the renderer named EngiMesh, matched by exact name.
                skinParams.rendererInfos = new CharacterModel.RendererInfo[1]
                {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Engi/Mat_noirEngi.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull
                        (
                            0,
                            $"There is no renderer with the name \"EngiMesh\"",
                            renderers.FirstOrDefault(r => r.name == "EngiMesh")
                        ),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false
                    },
                };
            });

            Helpers.TryCatchThrow("MeshReplacements", () =>
            {
                // The same EngiMesh renderer gets its replacement mesh; the lookup repeats the one
                // in the renderer infos.
                skinParams.meshReplacements = new SkinDefParams.MeshReplacement[1]
                {
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\EngiMesh_low.mesh"),
                        renderer = Helpers.ThrowIfNull(0, $"There is no renderer with the name \"EngiMesh\"", renderers.FirstOrDefault(r => r.name == "EngiMesh"))
                    },
                };
            });

            Helpers.TryCatchThrow("Light Infos", () =>
            {
                skinParams.lightReplacements = new CharacterModel.LightInfo[] { };
            });

            Helpers.TryCatchThrow("Minion Skin Replacements", () =>
            {
                // Each entry maps a turret body prefab to a skin found by name among that body's
                // catalog skins. The skins named NoirEngiTurret and NoirEngiWalkerTurret must
                // therefore exist on those bodies by the time this runs.
                skinParams.minionSkinReplacements = new SkinDefParams.MinionSkinReplacement[]
                {
                    new SkinDefParams.MinionSkinReplacement
                    {
                        // ThrowIfEquals rejects BodyIndex.None before FindSkinsForBody is called,
                        // so a missing turret body is reported with element 0 or 1 instead of a
                        // search over an invalid index; minionBodyPrefab itself comes from a
                        // separate lookup that is not checked.
                        minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiTurretBody"),
                        minionSkin = Helpers.ThrowIfNull
                        (
                            0,
                            $"There is no skin with the name \"NoirEngiTurret\" for body \"EngiTurretBody\"",
                            SkinCatalog.FindSkinsForBody( Helpers.ThrowIfEquals(0, $"Body \"EngiTurretBody\" doesn't exist", BodyCatalog.FindBodyIndex("EngiTurretBody"), BodyIndex.None) ).FirstOrDefault(s => s.name == "NoirEngiTurret")
                        )
                    },
                    new SkinDefParams.MinionSkinReplacement
                    {
                        minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiWalkerTurretBody"),
                        minionSkin = Helpers.ThrowIfNull
                        (
                            1,
                            $"There is no skin with the name \"NoirEngiWalkerTurret\" for body \"EngiWalkerTurretBody\"",
                            SkinCatalog.FindSkinsForBody( Helpers.ThrowIfEquals(1, $"Body \"EngiWalkerTurretBody\" doesn't exist", BodyCatalog.FindBodyIndex("EngiWalkerTurretBody"), BodyIndex.None) ).FirstOrDefault(s => s.name == "NoirEngiWalkerTurret")
                        )
                    },
                };
            });

            // Left empty like the light replacements, so no projectile ghosts are swapped by this
            // skin.
            Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>
            {
                skinParams.projectileGhostReplacements = new SkinDefParams.ProjectileGhostReplacement[] { };
            });

            // Returned unattached, like the other builders; the caller chooses which controller's
            // skins array receives it.
            return skin;
        }

        #endregion
    }
}
