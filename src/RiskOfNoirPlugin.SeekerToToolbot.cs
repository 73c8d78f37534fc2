/*
 * Adds extra skins to three player bodies: one for Seeker and a Noir skin each for False Son and
 * MUL-T, each behind its own config toggle. Each Add method finds the body prefab by name and
 * builds a SkinDef for the in-game model, then builds a second SkinDef for the survivor's lobby
 * display prefab. Each new skin is appended to the matching ModelSkinController's skins array. The
 * Create methods build those SkinDefs from meshes, materials and an icon loaded from assetBundle,
 * and they attach them to renderers found by name under the given model root. Failures are caught
 * and logged through the static InstanceLogger rather than thrown, so one broken skin does not
 * stop the others.
 */
using System;
using RoR2;
using RoR2.ContentManagement;
using BepInEx;
using UnityEngine;
using BepInEx.Logging;
using System.Security;
using System.Security.Permissions;
using System.Linq;
using System.Runtime.CompilerServices;
using BepInEx.Configuration;
using BepInEx.Bootstrap;

namespace RiskOfNoir
{
    public partial class RiskOfNoirPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Registers the Seeker skin on both the gameplay model and the lobby display, using
        /// CreateSeekerBodyNoirSeekerSkin for each target.
        /// </summary>
        private static void AddSeekerBodyNoirSeekerSkin()
        {
            // Local logger for FieldException: it prints the caller's failure message, then uses
            // error.Message as the name of the field that failed, and when the inner exception is
            // an ElementException it also prints which array element failed.
            static void LogFieldException(string failMessage, FieldException error)
            {
                InstanceLogger.LogWarning(failMessage);

                // An ElementException carries the index of the failing array entry, for example 1
                // for the second renderer info, so the log can point at that one entry.
                if (error.InnerException is ElementException innerEx)
                {
                    InstanceLogger.LogWarning($"Field causing issue: {error.Message}, element: {innerEx.Index}");
                    InstanceLogger.LogWarning(innerEx.Message);   // Makes logging cleaner
                }
                else
                {
                    InstanceLogger.LogWarning($"Field causing issue: {error.Message}");
                }

                // Only the inner exception is logged as an error, because the outer
                // FieldException's message has already been printed as the field name.
                InstanceLogger.LogError(error.InnerException);
            }

            // If the config toggle is off, the method returns before any lookup, so neither the
            // gameplay skin nor the lobby skin is added.
            if (!NoirSeekerEnabledConfig.Value)
                return;

            string bodyName = "SeekerBody";
            string skinName = "NoirSeeker";

            // FindBodyPrefab looks the body up by its catalog name; Unity's implicit bool on the
            // result treats a missing prefab as false.
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            if (!bodyPrefab)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
                return;
            }

            // The gameplay and lobby steps sit in separate try blocks, so an exception in the
            // first is logged and the lobby step still runs; a missing component instead hits a
            // return, which leaves the whole method and skips the lobby step too.
            try
            {
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();

                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
                    return;
                }

                // If modelTransform is null, this line throws, and the throw lands in the generic
                // catch below rather than in the mdl check.
                GameObject mdl = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = mdl ? mdl.GetComponent<ModelSkinController>() : null;

                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // The skin is built before the array grows, so if creation throws, the
                // controller's skins array keeps its old length and has no null slot at the end.
                SkinDef skin = CreateSeekerBodyNoirSeekerSkin(mdl, skinController);
                // Array.Resize replaces the field with a longer copy through ref; with 3 existing
                // skins the array becomes length 4 and the new skin goes into index 3.
                System.Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException error)
            {
                LogFieldException($"Failed to add \"{skinName}\" skin to \"{bodyName}\"", error);
            }
            catch (Exception error)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogError(error);
            }

            // Lobby step: the character-select display has its own ModelSkinController, which
            // needs its own SkinDef rooted on the display object.
            try
            {
                // Matches the survivor by reference equality of its body prefab against the prefab
                // found above; FirstOrDefault yields null when no survivor uses this body.
                SurvivorDef survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == bodyPrefab);

                if (!survivorDef)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because SurvivorDef doesn't exist");
                    return;
                }

                // GetComponentInChildren also checks the display prefab's root object, and by
                // default it skips inactive children.
                ModelSkinController displaySkinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();

                if (!displaySkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // The display controller's own GameObject is passed as the model root, so
                // renderers are searched under the display hierarchy, not the gameplay one.
                SkinDef displaySkin = CreateSeekerBodyNoirSeekerSkin(displaySkinController.gameObject, displaySkinController);
                System.Array.Resize(ref displaySkinController.skins, displaySkinController.skins.Length + 1);
                displaySkinController.skins[displaySkinController.skins.Length - 1] = displaySkin;
            }
            catch (FieldException error)
            {
                LogFieldException($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"", error);
            }
            catch (Exception error)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                InstanceLogger.LogError(error);
            }
        }

        /// <summary>
        /// Same flow as the Seeker method, but it uses the False Son body, its own config toggle
        /// and CreateFalseSonBodyNoirFalseSonSkin.
        /// </summary>
        private static void AddFalseSonBodyNoirFalseSonSkin()
        {
            static void LogFieldException(string failMessage, FieldException error)
            {
                InstanceLogger.LogWarning(failMessage);

                if (error.InnerException is ElementException innerEx)
                {
                    InstanceLogger.LogWarning($"Field causing issue: {error.Message}, element: {innerEx.Index}");
                    InstanceLogger.LogWarning(innerEx.Message);   // Makes logging cleaner
                }
                else
                {
                    InstanceLogger.LogWarning($"Field causing issue: {error.Message}");
                }

                InstanceLogger.LogError(error.InnerException);
            }

            // A disabled toggle skips both the gameplay skin and the lobby skin.
            if (!NoirFalseSonEnabledConfig.Value)
                return;

            string bodyName = "FalseSonBody";
            string skinName = "NoirFalseSon";

            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            if (!bodyPrefab)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
                return;
            }

            try
            {
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();

                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
                    return;
                }

                // A null modelTransform throws here and is reported by the generic catch.
                GameObject mdl = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = mdl ? mdl.GetComponent<ModelSkinController>() : null;

                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // Building the skin before resizing keeps the skins array unchanged if the build
                // throws.
                SkinDef skin = CreateFalseSonBodyNoirFalseSonSkin(mdl, skinController);
                System.Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException error)
            {
                LogFieldException($"Failed to add \"{skinName}\" skin to \"{bodyName}\"", error);
            }
            catch (Exception error)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogError(error);
            }

            try
            {
                // The lobby SurvivorDef is found by comparing body prefab references; null means
                // no lobby skin, and a warning is logged.
                SurvivorDef survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == bodyPrefab);

                if (!survivorDef)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because SurvivorDef doesn't exist");
                    return;
                }

                ModelSkinController displaySkinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();

                if (!displaySkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // The lobby SkinDef is a separate instance whose renderers come from the display
                // hierarchy.
                SkinDef displaySkin = CreateFalseSonBodyNoirFalseSonSkin(displaySkinController.gameObject, displaySkinController);
                System.Array.Resize(ref displaySkinController.skins, displaySkinController.skins.Length + 1);
                displaySkinController.skins[displaySkinController.skins.Length - 1] = displaySkin;
            }
            catch (FieldException error)
            {
                LogFieldException($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"", error);
            }
            catch (Exception error)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                InstanceLogger.LogError(error);
            }
        }

        /// <summary>
        /// Builds a False Son SkinDef rooted at mdl. Each field is set inside a labelled
        /// Helpers.TryCatchThrow step, and any exception that escapes goes up to the calling Add
        /// method's catch blocks. The same method serves both the gameplay model and the lobby
        /// display, because renderers are always looked up under the mdl passed in.
        /// </summary>
        private static SkinDef CreateFalseSonBodyNoirFalseSonSkin(GameObject mdl, ModelSkinController skinController)
        {
            // Passing true includes inactive renderers, so parts that are hidden when the skin is
            // built can still be matched by name.
            Renderer[] childRenderers = mdl.GetComponentsInChildren<Renderer>(true);
            Light[] childLights = mdl.GetComponentsInChildren<Light>(true);

            // Make sure these are the same you use when creating the skins
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            // The replacement data lives on a separate SkinDefParams object, which the SkinDef
            // references through skinDefParams.
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams = skinParams;

            // The asset name and the language token identify this skin; the token is resolved to
            // display text elsewhere.
            skin.name = "NoirFalseSon";
            skin.nameToken = "BELVIDEX_SKIN_NOIRFALSESON_NAME";
            skin.rootObject = mdl;

            // Each TryCatchThrow label names the step, and that label is what the FieldException
            // log reports as the field that failed.
            Helpers.TryCatchThrow("Icon", () =>
            {
                skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RiskOfNoir\Icons\NoirFalseSonIcon.png");
            });

            Helpers.TryCatchThrow("Unlockable Name", () =>
            {
                // A null unlockableDef means no unlockable is attached to this skin.
                skin.unlockableDef = null;
            });

            Helpers.TryCatchThrow("Base Skins", () =>
            {
                // An empty baseSkins array means this skin builds on no other skin's settings.
                skin.baseSkins = System.Array.Empty<SkinDef>();
            });

            Helpers.TryCatchThrow("Game Object Activations", () =>
            {
                skinParams.gameObjectActivations = System.Array.Empty<SkinDefParams.GameObjectActivation>();
            });

            Helpers.TryCatchThrow("Renderer Infos", () =>
            {
                // Three renderer entries, in order body, cloth and left weapon; the leading number
                // given to ThrowIfNull equals the entry's position in this array, so a failure can
                // be traced to the entry.
                skinParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // The body uses its own material, while the cloth and weapon entries both
                        // load the same weapon material.
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/FalseSon/Mat_NoirFalseSon.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"FalseSon_Body\"", childRenderers.FirstOrDefault(r => r.name == "FalseSon_Body")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/FalseSon/Mat_NoirFalseWeapon.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"FalseSon_Cloth\"", childRenderers.FirstOrDefault(r => r.name == "FalseSon_Cloth")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/FalseSon/Mat_NoirFalseWeapon.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(2, "There is no renderer with the name \"L_FalseSon_Weapon\"", childRenderers.FirstOrDefault(r => r.name == "L_FalseSon_Weapon")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false
                    }
                };
            });

            Helpers.TryCatchThrow("MeshReplacements", () =>
            {
                // Mesh replacements use the same three renderers in the same order as the renderer
                // infos, so index 0, 1 and 2 refer to the same parts in both arrays.
                skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
                {
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\FalseSon_Body_low.mesh"),
                        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"FalseSon_Body\"", childRenderers.FirstOrDefault(r => r.name == "FalseSon_Body"))
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\FalseSon_Cloth_low.mesh"),
                        renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"FalseSon_Cloth\"", childRenderers.FirstOrDefault(r => r.name == "FalseSon_Cloth"))
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\L_FalseSon_Weapon_low.mesh"),
                        renderer = Helpers.ThrowIfNull(2, "There is no renderer with the name \"L_FalseSon_Weapon\"", childRenderers.FirstOrDefault(r => r.name == "L_FalseSon_Weapon"))
                    }
                };
            });

            // Just to play it safe
            Helpers.TryCatchThrow("Light Infos", () =>
            {
                skinParams.lightReplacements = System.Array.Empty<CharacterModel.LightInfo>();
            });

            Helpers.TryCatchThrow("Minion Skin Replacements", () =>
            {
                // Empty arrays here leave minions and projectile ghosts with their normal look.
                skinParams.minionSkinReplacements = System.Array.Empty<SkinDefParams.MinionSkinReplacement>();
            });

            Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>
            {
                skinParams.projectileGhostReplacements = System.Array.Empty<SkinDefParams.ProjectileGhostReplacement>();
            });

            // The caller appends this skin to the controller; this method does not touch
            // skinController.skins.
            return skin;
        }

        /// <summary>
        /// Same flow as the other Add methods, for the ToolbotBody and its toggle, with
        /// CreateToolbotBodyNoirToolbotSkin building both skins.
        /// </summary>
        private static void AddToolbotBodyNoirToolbotSkin()
        {
            static void LogFieldException(string failMessage, FieldException error)
            {
                InstanceLogger.LogWarning(failMessage);

                if (error.InnerException is ElementException innerEx)
                {
                    InstanceLogger.LogWarning($"Field causing issue: {error.Message}, element: {innerEx.Index}");
                    InstanceLogger.LogWarning(innerEx.Message);   // Makes logging cleaner
                }
                else
                {
                    InstanceLogger.LogWarning($"Field causing issue: {error.Message}");
                }

                InstanceLogger.LogError(error.InnerException);
            }

            // With the toggle off, MUL-T gets neither skin.
            if (!NoirToolbotEnabledConfig.Value)
                return;

            string bodyName = "ToolbotBody";
            string skinName = "NoirToolbot";

            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            if (!bodyPrefab)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
                return;
            }

            try
            {
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();

                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
                    return;
                }

                GameObject mdl = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = mdl ? mdl.GetComponent<ModelSkinController>() : null;

                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // At this point the new skin already has skinController.skins[0] as its base,
                // taken before the array grows.
                SkinDef skin = CreateToolbotBodyNoirToolbotSkin(mdl, skinController);
                System.Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException error)
            {
                LogFieldException($"Failed to add \"{skinName}\" skin to \"{bodyName}\"", error);
            }
            catch (Exception error)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogError(error);
            }

            try
            {
                SurvivorDef survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == bodyPrefab);

                if (!survivorDef)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because SurvivorDef doesn't exist");
                    return;
                }

                ModelSkinController displaySkinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();

                if (!displaySkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // The lobby skin's base is index 0 of the display controller's own array, not of
                // the gameplay controller's array.
                SkinDef displaySkin = CreateToolbotBodyNoirToolbotSkin(displaySkinController.gameObject, displaySkinController);
                System.Array.Resize(ref displaySkinController.skins, displaySkinController.skins.Length + 1);
                displaySkinController.skins[displaySkinController.skins.Length - 1] = displaySkin;
            }
            catch (FieldException error)
            {
                LogFieldException($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"", error);
            }
            catch (Exception error)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                InstanceLogger.LogError(error);
            }
        }

        /// <summary>
        /// Builds the MUL-T SkinDef. Unlike the False Son version, it reads skinController to use
        /// that controller's first skin as its base skin, so the controller must already hold at
        /// least one skin when this is called.
        /// </summary>
        private static SkinDef CreateToolbotBodyNoirToolbotSkin(GameObject mdl, ModelSkinController skinController)
        {
            Renderer[] childRenderers = mdl.GetComponentsInChildren<Renderer>(true);
            Light[] childLights = mdl.GetComponentsInChildren<Light>(true);

            // Make sure these are the same you use when creating the skins
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams = skinParams;


            skin.name = "NoirToolbot";
            skin.nameToken = "BELVIDEX_SKIN_NOIRTOOLBOT_NAME";
            // rootObject is the object the renderer lookups above were made from, whether that is
            // the gameplay model or the lobby display.
            skin.rootObject = mdl;

            Helpers.TryCatchThrow("Icon", () =>
            {
                skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RiskOfNoir\Icons\NoirToolbotIcon.png");
            });


            Helpers.TryCatchThrow("Unlockable Name", () =>
            {
                skin.unlockableDef = null;
            });

            Helpers.TryCatchThrow("Base Skins", () =>
            {
                // Takes element 0 of the existing skins; on an empty array the bounds check
                // throws, and the Add method logs it as a Base Skins failure with element 0.
                skin.baseSkins = new SkinDef[] { Helpers.ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", skinController.skins, 0) };
            });


            Helpers.TryCatchThrow("Game Object Activations", () =>
            {
                skinParams.gameObjectActivations = System.Array.Empty<SkinDefParams.GameObjectActivation>();
            });

            Helpers.TryCatchThrow("Renderer Infos", () =>
            {
                skinParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // A single renderer entry: the mesh named ToolbotMesh gets the Noir MUL-T
                        // material.
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/noir/MUL-T/mat_noirToolbot.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"ToolbotMesh\"", childRenderers.FirstOrDefault(r => r.name == "ToolbotMesh")),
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
                        // Swaps the mesh on the same ToolbotMesh renderer that the renderer info
                        // targets, so the material and the geometry change together.
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\NoirToolbotMesh.mesh"),
                        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"ToolbotMesh\"", childRenderers.FirstOrDefault(r => r.name == "ToolbotMesh"))
                    },
                };
            });

            // Just to play it safe
            Helpers.TryCatchThrow("Light Infos", () =>
            {
                skinParams.lightReplacements = System.Array.Empty<CharacterModel.LightInfo>();
            });

            Helpers.TryCatchThrow("Minion Skin Replacements", () =>
            {
                skinParams.minionSkinReplacements = System.Array.Empty<SkinDefParams.MinionSkinReplacement>();
            });

            Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>
            {
                skinParams.projectileGhostReplacements = System.Array.Empty<SkinDefParams.ProjectileGhostReplacement>();
            });

            // Any step that threw has already left this method, so a returned skin had every field
            // step succeed.
            return skin;
        }
    }
}
