/*
 * Builds custom skins for three bodies (TreebotBody, CommandoBody and EngiTurretBody) from assets
 * in a loaded asset bundle and appends them to ModelSkinController skin arrays. Each Create method
 * makes a new SkinDef with a linked SkinDefParams and fills one field per Helpers.TryCatchThrow
 * step. Renderer lookups go through Helpers.ThrowIfNull with an element index. The two Add methods
 * check a config flag, find the body prefab, and append a skin to the in-game model's controller.
 * They then build a second skin for the survivor's lobby display prefab, and each of the two
 * stages has its own error handling.
 */
using System;
using System.Linq;
using BepInEx;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.Rendering;

namespace RiskOfNoir
{
    public partial class RiskOfNoirPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Builds a TreebotBody skin whose renderer and mesh entries point at renderers inside
        /// mdl's own hierarchy, so the result only fits the model it was built from. Each call
        /// creates fresh ScriptableObject instances, so calling it once for the body model and once
        /// for the lobby display gives two independent skins. A renderer that can't be found by its
        /// exact GameObject name makes ThrowIfNull fail the step it sits in, instead of leaving a
        /// null renderer in the skin.
        /// </summary>
        private static SkinDef CreateTreebotBodyNoirREXSkin(GameObject mdl, ModelSkinController skinController)
        {
            // Passing true includes renderers on inactive children, so parts that are hidden at
            // build time can still be matched by name.
            Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);
            Light[] lights = mdl.GetComponentsInChildren<Light>(true);

            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            // The renderer, mesh, light, minion and projectile settings live on this linked
            // SkinDefParams object, while the name, icon and base skins stay on the SkinDef; the
            // steps below fill each object in turn.
            skin.skinDefParams = skinParams;

            skin.name = "NoirREX";
            // The name token is a localization key; the name shown to players comes from whatever
            // language entry matches it.
            skin.nameToken = "BELVIDEX_SKIN_NOIRREX_NAME";
            skin.rootObject = mdl;

            // If the sprite isn't in the bundle, LoadAsset returns null and the skin has no icon;
            // nothing here checks for that.
            Helpers.TryCatchThrow("Icon", () => 
                skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RiskOfNoir\Icons\NoirREXIcon.png")
            );

            Helpers.TryCatchThrow("Unlockable Name", () => 
                skin.unlockableDef = null
            );
	
            // No unlockable and no base skins: the skin needs no unlock and builds on no other
            // skin's settings.
            Helpers.TryCatchThrow("Base Skins", () => 
                skin.baseSkins = Array.Empty<SkinDef>()
            );
	
            // Empty arrays rather than null, so code that walks these lists sees zero entries.
            Helpers.TryCatchThrow("Game Object Activations", () =>
                skinParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>()
            );
	
            // Pairs three materials with three renderers: TreebotBotMesh gets the metal material,
            // TreebotRootMesh the lamp-pot material and TreebotFlowerMesh the foliage material.
            // The first argument to each ThrowIfNull matches that entry's position in this array,
            // from 0 to 2.
            Helpers.TryCatchThrow("Renderer Infos", () => 
		        skinParams.rendererInfos = new CharacterModel.RendererInfo[] {
			        new CharacterModel.RendererInfo
			        {
				        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/noir/REX/mat_noirRexMetal.mat"),
				        defaultShadowCastingMode = ShadowCastingMode.On,
				        ignoreOverlays = false,
				        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"TreebotBotMesh\"", renderers.FirstOrDefault(r => r.name == "TreebotBotMesh")),
				        hideOnDeath = false,
				        ignoresMaterialOverrides = false
			        },
			        new CharacterModel.RendererInfo
			        {
				        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/noir/REX/NoirREX_LampPot.mat"),
				        defaultShadowCastingMode = ShadowCastingMode.On,
				        ignoreOverlays = false,
				        renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"TreebotRootMesh\"", renderers.FirstOrDefault(r => r.name == "TreebotRootMesh")),
				        hideOnDeath = false,
				        ignoresMaterialOverrides = false
			        },
			        new CharacterModel.RendererInfo
			        {
				        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/noir/REX/NoirREX_foliage.mat"),
				        defaultShadowCastingMode = ShadowCastingMode.On,
				        ignoreOverlays = false,
				        renderer = Helpers.ThrowIfNull(2, "There is no renderer with the name \"TreebotFlowerMesh\"", renderers.FirstOrDefault(r => r.name == "TreebotFlowerMesh")),
				        hideOnDeath = false,
				        ignoresMaterialOverrides = false
			        }
		        }
	        );
	
	        // Four mesh entries in a different order from the renderer infos above: Bot, Flower,
	        // Leaflet and Root, indexed 0 to 3 in that order. The Leaflet entry pairs its renderer
	        // with a null mesh instead of a bundle asset. Only the renderers are checked, so a
	        // mesh missing from the bundle still yields a null mesh and doesn't fail this step.
	        Helpers.TryCatchThrow("MeshReplacements", () => 
		        skinParams.meshReplacements = new SkinDefParams.MeshReplacement[] {
			        new SkinDefParams.MeshReplacement
			        {
				        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\TreebotBotMesh.mesh"),
				        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"TreebotBotMesh\"", renderers.FirstOrDefault(r => r.name == "TreebotBotMesh"))
			        },
			        new SkinDefParams.MeshReplacement
			        {
				        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\TreebotFlowerMesh.mesh"),
				        renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"TreebotFlowerMesh\"", renderers.FirstOrDefault(r => r.name == "TreebotFlowerMesh"))
			        },
			        new SkinDefParams.MeshReplacement
			        {
				        mesh = null,
				        renderer = Helpers.ThrowIfNull(2, "There is no renderer with the name \"TreebotLeafletMesh\"", renderers.FirstOrDefault(r => r.name == "TreebotLeafletMesh"))
			        },
			        new SkinDefParams.MeshReplacement
			        {
				        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\TreebotRootMesh.mesh"),
				        renderer = Helpers.ThrowIfNull(3, "There is no renderer with the name \"TreebotRootMesh\"", renderers.FirstOrDefault(r => r.name == "TreebotRootMesh"))
			        }
		        }
	        );
	
            // The light, minion and projectile ghost lists are all empty, so nothing is replaced
            // in those categories.
            Helpers.TryCatchThrow("Light Infos", () =>
                skinParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>()
            );
	
	        Helpers.TryCatchThrow("Minion Skin Replacements", () =>
		        skinParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>()
	        );
	
	        Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>
		        skinParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>()
	        );

            // The skin isn't registered here; the caller appends it to a controller's skins array.
            return skin;
        }

        /// <summary>
        /// Adds the NoirREX skin in two stages: first to the in-game model under the TreebotBody
        /// prefab, then to that survivor's lobby display prefab. Each stage has its own try block,
        /// so an exception in the first is logged and the second still runs. A return inside the
        /// first try, for a missing component, leaves the whole method and also skips the lobby
        /// stage.
        /// </summary>
        private static void AddTreebotBodyNoirREXSkin()
        {
            // With the config flag off, both skin arrays are left untouched.
            if (!NoirREXEnabledConfig.Value)
                return;

	        const string bodyName = "TreebotBody";
	        const string skinName = "NoirREX";

	        // Looked up by catalog name; if the body catalog doesn't hold this prefab yet, the
	        // result is null and only a warning is logged.
	        GameObject body = BodyCatalog.FindBodyPrefab(bodyName);
	
	        // Unity's bool conversion also counts destroyed objects as missing.
	        if (!body)
	        {
	            InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
		        return;
	        }
	
	        try
	        {
		        ModelLocator modelLocator = body.GetComponent<ModelLocator>();
		
		        if (!modelLocator)
		        {
		            InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
			        return;
		        }

                // A null modelTransform makes this line throw; the general catch below logs it,
                // and the lobby stage still runs.
                GameObject modelObject = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
		
		        if (!skinController)
		        {
		            InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
			        return;
		        }

		        SkinDef skin = CreateTreebotBodyNoirREXSkin(modelObject, skinController);
                // Array.Resize allocates a longer array, copies the existing skins and writes the
                // new array back into the field through ref; the new skin takes the freed last
                // slot. For example, 3 existing skins become a length-4 array with the new skin at
                // index 3, after all existing ones.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
	        }
	        catch (FieldException ex)
	        {
		        // When the inner exception is an ElementException, its Index and message are
		        // logged next to the FieldException message, so the log names both the failing
		        // field and an element position.
		        if (ex.InnerException is ElementException elementEx)
		        {
		            InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
		            InstanceLogger.LogWarning($"Field causing issue: {ex.Message}, element: {elementEx.Index}");
			        InstanceLogger.LogWarning(elementEx.Message);
		            // The inner exception is logged rather than the wrapper, so the log shows the
		            // error thrown inside the failing step.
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
	            // Any other exception, such as a null dereference while reaching the model, gets
	            // only a generic message plus the exception itself.
	            InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
		        InstanceLogger.LogError(ex);
	        }
	
	        // Runs whether or not the in-game stage succeeded, as long as that stage didn't return
	        // early.
	        try
	        {
		        // Matches by prefab reference, not by name, so only a SurvivorDef that holds this
		        // exact body object qualifies; a body with no such SurvivorDef gets no lobby skin.
		        SurvivorDef survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == body);
		
		        if (!survivorDef)
		        {
		            InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because SurvivorDef doesn't exist");
			        return;
		        }

                // The display prefab holds its own model copy, and renderer references must belong
                // to that hierarchy, so a separate SkinDef is built below. GetComponentInChildren
                // without arguments searches only active objects. A null displayPrefab throws here
                // and ends up in the general catch.
                ModelSkinController skinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();
		
		        if (!skinController)
		        {
		            InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
			        return;
		        }

		        // Here the controller's own GameObject is the model root, whereas the in-game
		        // stage uses the ModelLocator's model transform.
		        SkinDef skin = CreateTreebotBodyNoirREXSkin(skinController.gameObject, skinController);
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
	        }
	        catch (FieldException ex)
	        {
		        if (ex.InnerException is ElementException elementEx)
		        {
		            InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
		            InstanceLogger.LogWarning($"Field causing issue: {ex.Message}, element: {elementEx.Index}");
			        InstanceLogger.LogWarning(elementEx.Message);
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

        /// <summary>
        /// Builds the CommandoBody skin in the same way as the TreebotBody builder. All three
        /// renderer entries use one material. GunMesh.001 and GunMesh both receive the same
        /// NoirGunMesh.001 mesh asset, and CommandoMesh gets its own mesh.
        /// </summary>
        private static SkinDef CreateCommandoBodyNoirCommandoSkin(GameObject mdl, ModelSkinController skinController)
        {
            Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);
            Light[] lights = mdl.GetComponentsInChildren<Light>(true);

            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams = skinParams;

            skin.name = "NoirCommando";
            skin.nameToken = "BELVIDEX_SKIN_NOIRCOMMANDO_NAME";
            skin.rootObject = mdl;

            Helpers.TryCatchThrow("Icon", () => 
                skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RiskOfNoir\Icons\NoirCommandoIcon.png")
            );
	
	        Helpers.TryCatchThrow("Unlockable Name", () => 
                skin.unlockableDef = null
            );
	
	        Helpers.TryCatchThrow("Base Skins", () =>
                skin.baseSkins = Array.Empty<SkinDef>()
            );
	
	        Helpers.TryCatchThrow("Game Object Activations", () =>
                skinParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>()
            );
	
	        // The ThrowIfNull indices 0 to 2 follow the entry order GunMesh.001, GunMesh and
	        // CommandoMesh; the mesh entries below repeat that order.
	        Helpers.TryCatchThrow("Renderer Infos", () => 
		        skinParams.rendererInfos = new CharacterModel.RendererInfo[] {
			        new CharacterModel.RendererInfo
			        {
				        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/noir/Commando/Mat_NoirCommando.mat"),
				        defaultShadowCastingMode = ShadowCastingMode.On,
				        ignoreOverlays = false,
				        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"GunMesh.001\"", renderers.FirstOrDefault(r => r.name == "GunMesh.001")),
				        hideOnDeath = false,
				        ignoresMaterialOverrides = false
			        },
			        new CharacterModel.RendererInfo
			        {
				        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/noir/Commando/Mat_NoirCommando.mat"),
				        defaultShadowCastingMode = ShadowCastingMode.On,
				        ignoreOverlays = false,
				        renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"GunMesh\"", renderers.FirstOrDefault(r => r.name == "GunMesh")),
				        hideOnDeath = false,
				        ignoresMaterialOverrides = false
			        },
			        new CharacterModel.RendererInfo
			        {
				        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/noir/Commando/Mat_NoirCommando.mat"),
				        defaultShadowCastingMode = ShadowCastingMode.On,
				        ignoreOverlays = false,
				        renderer = Helpers.ThrowIfNull(2, "There is no renderer with the name \"CommandoMesh\"", renderers.FirstOrDefault(r => r.name == "CommandoMesh")),
				        hideOnDeath = false,
				        ignoresMaterialOverrides = false
			        }
		        }
	        );
	
	        // A mesh that can't be loaded leaves a null mesh on its entry; only the renderer
	        // lookups are checked.
	        Helpers.TryCatchThrow("MeshReplacements", () => 
		        skinParams.meshReplacements = new SkinDefParams.MeshReplacement[] {
			        new SkinDefParams.MeshReplacement
			        {
				        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\NoirGunMesh.001.mesh"),
				        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"GunMesh.001\"", renderers.FirstOrDefault(r => r.name == "GunMesh.001"))
			        },
			        new SkinDefParams.MeshReplacement
			        {
				        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\NoirGunMesh.001.mesh"),
				        renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"GunMesh\"", renderers.FirstOrDefault(r => r.name == "GunMesh"))
			        },
			        new SkinDefParams.MeshReplacement
			        {
				        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\NoirCommandoMesh.mesh"),
				        renderer = Helpers.ThrowIfNull(2, "There is no renderer with the name \"CommandoMesh\"", renderers.FirstOrDefault(r => r.name == "CommandoMesh"))
			        }
		        }
	        );

            Helpers.TryCatchThrow("Light Infos", () =>
                skinParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>()
            );
	
	        Helpers.TryCatchThrow("Minion Skin Replacements", () =>
		        skinParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>()
	        );
	
	        Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>
		        skinParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>()
	        );

            return skin;
        }

        /// <summary>
        /// Runs the same two-stage flow as the REX method, but for CommandoBody and under its own
        /// config flag. Both stages call the Commando builder, and each gets a separate SkinDef.
        /// </summary>
        private static void AddCommandoBodyNoirCommandoSkin()
        {
            if (!NoirCommandoEnabledConfig.Value)
                return;

            const string bodyName = "CommandoBody";
            const string skinName = "NoirCommando";

            GameObject body = BodyCatalog.FindBodyPrefab(bodyName);

            if (!body)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
                return;
            }

            try
            {
                ModelLocator modelLocator = body.GetComponent<ModelLocator>();

                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
                    return;
                }

                GameObject modelObject = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;

                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                SkinDef skin = CreateCommandoBodyNoirCommandoSkin(modelObject, skinController);
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException ex)
            {
                if (ex.InnerException is ElementException elementEx)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}, element: {elementEx.Index}");
                    InstanceLogger.LogWarning(elementEx.Message);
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

            try
            {
                // The lobby stage depends on ContentManager.survivorDefs already holding the
                // Commando SurvivorDef; otherwise only a warning is logged.
                SurvivorDef survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == body);

                if (!survivorDef)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because SurvivorDef doesn't exist");
                    return;
                }

                ModelSkinController skinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();

                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // Built against the display controller's hierarchy so that its renderer references
                // resolve inside the lobby model.
                SkinDef skin = CreateCommandoBodyNoirCommandoSkin(skinController.gameObject, skinController);
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException ex)
            {
                if (ex.InnerException is ElementException elementEx)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {ex.Message}, element: {elementEx.Index}");
                    InstanceLogger.LogWarning(elementEx.Message);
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

        /// <summary>
        /// Builds the EngiTurretBody skin with one renderer and one mesh entry and no icon. Unlike
        /// the other two builders, it uses the passed skinController: the skin at index 0 of that
        /// controller's skins array becomes its only base skin. The result therefore depends on
        /// what that controller holds when this runs.
        /// </summary>
        private static SkinDef CreateEngiTurretBodyNoirEngiTurretSkin(GameObject mdl, ModelSkinController skinController)
        {
            Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);
            Light[] lights = mdl.GetComponentsInChildren<Light>(true);
            
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams = skinParams;

            skin.name = "NoirEngiTurret";
            skin.nameToken = "BELVIDEX_SKIN_NOIRENGITURRET_NAME";
            skin.rootObject = mdl;

            // The turret skin has no icon.
            Helpers.TryCatchThrow("Icon", () =>
                skin.icon = null
            );
	
	        Helpers.TryCatchThrow("Unlockable Name", () =>
                skin.unlockableDef = null
            );
	
	        // The base skin is read at build time from index 0, the controller's first entry.
	        // ThrowIfOutOfBounds is given that index against the skins array, so an empty array is
	        // handled by that helper inside the Base Skins step.
	        Helpers.TryCatchThrow("Base Skins", () => 
                skin.baseSkins = new SkinDef[] {
			        Helpers.ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", skinController.skins, 0)
		        }
            );

            Helpers.TryCatchThrow("Game Object Activations", () =>
                skinParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>()
            );
	
	        // A single entry, so EngiTurretMesh is the only renderer this skin restyles; its index
	        // is 0.
	        Helpers.TryCatchThrow("Renderer Infos", () => 
		        skinParams.rendererInfos = new CharacterModel.RendererInfo[] {
			        new CharacterModel.RendererInfo
			        {
				        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/noir/Engi/Mat_noirEngiTurret.mat"),
				        defaultShadowCastingMode = ShadowCastingMode.On,
				        ignoreOverlays = false,
				        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"EngiTurretMesh\"", renderers.FirstOrDefault(r => r.name == "EngiTurretMesh")),
				        hideOnDeath = false,
				        ignoresMaterialOverrides = false
			        }
		        }
	        );
	
	        // Pairs the same EngiTurretMesh renderer with the turret mesh from the bundle, at
	        // element index 0.
	        Helpers.TryCatchThrow("MeshReplacements", () => 
                skinParams.meshReplacements = new SkinDefParams.MeshReplacement[] {
			        new SkinDefParams.MeshReplacement
			        {
				        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RiskOfNoir\Meshes\EngiTurretMesh.mesh"),
				        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"EngiTurretMesh\"", renderers.FirstOrDefault(r => r.name == "EngiTurretMesh"))
			        }
		        }
            );
	
	        // As in the other builders, lights, minions and projectile ghosts get empty lists.
	        Helpers.TryCatchThrow("Light Infos", () =>
                skinParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>()
            );
	
	        Helpers.TryCatchThrow("Minion Skin Replacements", () =>
                skinParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>()
            );
	
	        Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>
                skinParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>()
            );

            // As with the other builders, the caller must append this skin to a skins array for it
            // to take effect.
            return skin;
        }
    }
}
