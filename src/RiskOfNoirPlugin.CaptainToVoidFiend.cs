/*
 * Appends custom skins to the Captain, Loader and Void Fiend survivor bodies, each behind its own
 * config entry. Each Add method finds the body prefab by name, takes the ModelSkinController on
 * its model, builds a SkinDef through the matching Create method and appends it to that
 * controller's skins array. It then does the same again for the survivor's lobby display prefab,
 * so the skin is offered in character select as well as in play. The Create methods fill a SkinDef
 * and its SkinDefParams one field at a time, each step wrapped in Helpers.TryCatchThrow with a
 * field label, and look up renderers by name under the root they are given. Failures inside the
 * try blocks are written to InstanceLogger rather than thrown to the caller.
 */
using BepInEx;
using System;
using System.Linq;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.Rendering;
namespace RiskOfNoir
{
	public partial class RiskOfNoirPlugin : BaseUnityPlugin
	{
		/// <summary>
		/// Adds the skin to the in-game body model and, separately, to the lobby display model. The
		/// two try blocks are independent, so a failure on the body model is logged and the lobby
		/// step is still attempted.
		/// </summary>
		private static void AddCaptainBodyNoirCaptainSkin()
		{
			// When the config entry is off, nothing is touched and nothing is logged.
			if (!RiskOfNoirPlugin.NoirCaptainEnabledConfig.Value)
			{
				return;
			}
			const string bodyName = "CaptainBody";
			const string skinName = "NoirCaptain";
			// Only this lookup stops the whole method, because the lobby step below matches its
			// SurvivorDef by this same prefab reference.
			GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
			if (!bodyPrefab)
			{
				RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
				return;
			}
			try
			{
				ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				if (!modelLocator)
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
				}
				else
				{
					// If modelTransform is null, reading gameObject throws, and the general catch
					// below logs that.
					GameObject mdl = modelLocator.modelTransform.gameObject;
					// Unity's bool conversion on mdl treats both null and destroyed objects as
					// false, leaving skinController null in either case.
					ModelSkinController skinController = (mdl ? mdl.GetComponent<ModelSkinController>() : null);
					if (!skinController)
					{
						RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
					}
					else
					{
						// The body model is passed as the root, so the renderers the skin refers
						// to are looked up inside this hierarchy.
						SkinDef skin = RiskOfNoirPlugin.CreateCaptainBodyNoirCaptainSkin(mdl, skinController);
						// Array.Resize copies the existing entries into an array one longer, and
						// the new skin goes in the last slot. With 3 skins the array becomes
						// length 4 and the skin sits at index 3, so existing skin indices keep
						// their positions.
						Array.Resize<SkinDef>(ref skinController.skins, skinController.skins.Length + 1);
						skinController.skins[skinController.skins.Length - 1] = skin;
					}
				}
			}
			catch (FieldException error)
			{
				// The FieldException handler must come before the general Exception one, or it
				// could never be reached. Its Message is logged as the field at fault, and an
				// ElementException inside it also supplies the element index.
				ElementException elementException = error.InnerException as ElementException;
				if (elementException != null)
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
					RiskOfNoirPlugin.InstanceLogger.LogWarning(string.Format("Field causing issue: {0}, element: {1}", error.Message, elementException.Index));
					RiskOfNoirPlugin.InstanceLogger.LogWarning(elementException.Message);
					// Logs the inner exception rather than the FieldException, so the stack trace
					// shows where the field step actually failed.
					RiskOfNoirPlugin.InstanceLogger.LogError(error.InnerException);
				}
				else
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Field causing issue: " + error.Message);
					RiskOfNoirPlugin.InstanceLogger.LogError(error.InnerException);
				}
			}
			catch (Exception error)
			{
				// Catches everything not raised as a FieldException, such as a null reference
				// while walking the prefab.
				RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
				RiskOfNoirPlugin.InstanceLogger.LogError(error);
			}
			try
			{
				// FirstOrDefault returns null when no SurvivorDef uses this body prefab, which the
				// check below then reports.
				SurvivorDef survivorDef = ContentManager.survivorDefs.FirstOrDefault((SurvivorDef d) => d.bodyPrefab == bodyPrefab);
				if (!survivorDef)
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because SurvivorDef doesn't exist");
				}
				else
				{
					// Searches the display prefab and its children, because the controller may sit
					// on a child of the display prefab rather than on its root.
					ModelSkinController skinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();
					if (!skinController)
					{
						RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
					}
					else
					{
						// A second SkinDef is built whose rootObject is the lobby model, not the
						// body model. Its renderer references must point into the display
						// hierarchy, so the in-game SkinDef cannot be shared here.
						SkinDef skin = RiskOfNoirPlugin.CreateCaptainBodyNoirCaptainSkin(skinController.gameObject, skinController);
						Array.Resize<SkinDef>(ref skinController.skins, skinController.skins.Length + 1);
						skinController.skins[skinController.skins.Length - 1] = skin;
					}
				}
			}
			catch (FieldException error)
			{
				ElementException elementException = error.InnerException as ElementException;
				if (elementException != null)
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
					RiskOfNoirPlugin.InstanceLogger.LogWarning(string.Format("Field causing issue: {0}, element: {1}", error.Message, elementException.Index));
					RiskOfNoirPlugin.InstanceLogger.LogWarning(elementException.Message);
					RiskOfNoirPlugin.InstanceLogger.LogError(error.InnerException);
				}
				else
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Field causing issue: " + error.Message);
					RiskOfNoirPlugin.InstanceLogger.LogError(error.InnerException);
				}
			}
			catch (Exception error)
			{
				RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
				RiskOfNoirPlugin.InstanceLogger.LogError(error);
			}
		}

		/// <summary>
		/// Builds the Loader SkinDef against whichever model root is passed in, either the body
		/// model or the lobby display model. Every renderer reference is resolved by name under
		/// mdl, so the result is valid only for that hierarchy. Any step that throws aborts the
		/// build and propagates to the Add method's catch blocks.
		/// </summary>
		private static SkinDef CreateLoaderBodyNoirLoaderSkin(GameObject mdl, ModelSkinController skinController)
		{
			// Passing true includes renderers on inactive objects, so parts hidden by default can
			// still be matched by name.
			Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);
			mdl.GetComponentsInChildren<Light>(true);
			// The SkinDefParams is linked to the SkinDef before it is filled. The steps below fill
			// skinParams in place, and skin already points to it.
			SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
			SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
			skin.skinDefParams = skinParams;
			skin.name = "NoirLoader";
			skin.nameToken = "BELVIDEX_SKIN_NOIRLOADER_NAME";
			skin.rootObject = mdl;
			// The string label is the field name that the Add method's FieldException handler logs
			// when this step fails.
			Helpers.TryCatchThrow("Icon", delegate()
			{
				skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\RiskOfNoir\\Icons\\NoirLoaderIcon.png");
			});
			Helpers.TryCatchThrow("Unlockable Name", delegate()
			{
				// With a null unlockableDef, no unlockable is attached to this skin.
				skin.unlockableDef = null;
			});
			Helpers.TryCatchThrow("Base Skins", delegate()
			{
				// An empty base-skin array means this skin builds on no other skin, unlike the
				// Void Fiend skin below.
				skin.baseSkins = Array.Empty<SkinDef>();
			});
			Helpers.TryCatchThrow("Game Object Activations", delegate()
			{
				skinParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>();
			});
			Helpers.TryCatchThrow("Renderer Infos", delegate()
			{
				// Only these two named renderers get new default materials. Renderers not listed
				// here are not given a material by this skin.
				skinParams.rendererInfos = new CharacterModel.RendererInfo[]
				{
					new CharacterModel.RendererInfo
					{
						// AssetBundle.LoadAsset returns null for a name that is not in the bundle,
						// so a wrong path leaves the material null rather than raising an
						// exception.
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Loader/mat_noirLoaderMetal.mat"),
						defaultShadowCastingMode = ShadowCastingMode.On,
						ignoreOverlays = false,
						renderer = Helpers.ThrowIfNull<Renderer>(0, "There is no renderer with the name \"LoaderMechMesh\"", renderers.FirstOrDefault((Renderer r) => r.name == "LoaderMechMesh")),
						hideOnDeath = false,
						ignoresMaterialOverrides = false
					},
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/Loader/mat_noirLoader 1.mat"),
						defaultShadowCastingMode = ShadowCastingMode.On,
						ignoreOverlays = false,
						renderer = Helpers.ThrowIfNull<Renderer>(1, "There is no renderer with the name \"PilotFemaleMesh\"", renderers.FirstOrDefault((Renderer r) => r.name == "PilotFemaleMesh")),
						hideOnDeath = false,
						ignoresMaterialOverrides = false
					}
				};
			});
			Helpers.TryCatchThrow("MeshReplacements", delegate()
			{
				// The integer passed to each ThrowIfNull call matches that element's position in
				// this array. LoaderMechMesh and PilotFemaleMesh therefore appear here as elements
				// 0 and 2, while in the renderer infos they were 0 and 1.
				skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
				{
					new SkinDefParams.MeshReplacement
					{
						// Pairs the mech renderer with a replacement mesh. The middle entry pairs
						// the folded jumpsuit renderer with a null mesh.
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\LoaderMechMesh.mesh"),
						renderer = Helpers.ThrowIfNull<Renderer>(0, "There is no renderer with the name \"LoaderMechMesh\"", renderers.FirstOrDefault((Renderer r) => r.name == "LoaderMechMesh"))
					},
					new SkinDefParams.MeshReplacement
					{
						mesh = null,
						renderer = Helpers.ThrowIfNull<Renderer>(1, "There is no renderer with the name \"PilotFemaleFoldedOverJumpsuit\"", renderers.FirstOrDefault((Renderer r) => r.name == "PilotFemaleFoldedOverJumpsuit"))
					},
					new SkinDefParams.MeshReplacement
					{
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\PilotFemaleMesh.mesh"),
						renderer = Helpers.ThrowIfNull<Renderer>(2, "There is no renderer with the name \"PilotFemaleMesh\"", renderers.FirstOrDefault((Renderer r) => r.name == "PilotFemaleMesh"))
					}
				};
			});
			// The remaining parameter arrays are set to empty arrays instead of being left unset,
			// so the SkinDefParams holds an empty array for each of them.
			Helpers.TryCatchThrow("Light Infos", delegate()
			{
				skinParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>();
			});
			Helpers.TryCatchThrow("Minion Skin Replacements", delegate()
			{
				skinParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>();
			});
			Helpers.TryCatchThrow("Projectile Ghost Replacements", delegate()
			{
				skinParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>();
			});
			return skin;
		}

		/// <summary>
		/// Follows the same steps and the same logging as the Captain method above, with the Loader
		/// body name, skin name, config entry and Create method. Because each call appends one
		/// SkinDef to each controller, calling it twice would add the skin twice.
		/// </summary>
		private static void AddLoaderBodyNoirLoaderSkin()
		{
			if (!RiskOfNoirPlugin.NoirLoaderEnabledConfig.Value)
			{
				return;
			}
			const string bodyName = "LoaderBody";
			const string skinName = "NoirLoader";
			// When no body with this name is registered, a warning is logged and both the body and
			// lobby steps are skipped.
			GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
			if (!bodyPrefab)
			{
				RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
				return;
			}
			try
			{
				ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				if (!modelLocator)
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
				}
				else
				{
					GameObject mdl = modelLocator.modelTransform.gameObject;
					ModelSkinController skinController = (mdl ? mdl.GetComponent<ModelSkinController>() : null);
					if (!skinController)
					{
						RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
					}
					else
					{
						// Building the skin can throw a FieldException out of any
						// Helpers.TryCatchThrow step. In that case the resize below never runs and
						// the skins array is left unchanged.
						SkinDef skin = RiskOfNoirPlugin.CreateLoaderBodyNoirLoaderSkin(mdl, skinController);
						Array.Resize<SkinDef>(ref skinController.skins, skinController.skins.Length + 1);
						skinController.skins[skinController.skins.Length - 1] = skin;
					}
				}
			}
			catch (FieldException error)
			{
				ElementException elementException = error.InnerException as ElementException;
				if (elementException != null)
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
					RiskOfNoirPlugin.InstanceLogger.LogWarning(string.Format("Field causing issue: {0}, element: {1}", error.Message, elementException.Index));
					RiskOfNoirPlugin.InstanceLogger.LogWarning(elementException.Message);
					RiskOfNoirPlugin.InstanceLogger.LogError(error.InnerException);
				}
				else
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Field causing issue: " + error.Message);
					RiskOfNoirPlugin.InstanceLogger.LogError(error.InnerException);
				}
			}
			catch (Exception error)
			{
				RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
				RiskOfNoirPlugin.InstanceLogger.LogError(error);
			}
			try
			{
				// Matching is by reference to the prefab found above, so a SurvivorDef pointing at
				// a different copy of the body would not match.
				SurvivorDef survivorDef = ContentManager.survivorDefs.FirstOrDefault((SurvivorDef d) => d.bodyPrefab == bodyPrefab);
				if (!survivorDef)
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because SurvivorDef doesn't exist");
				}
				else
				{
					ModelSkinController skinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();
					if (!skinController)
					{
						RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
					}
					else
					{
						// The controller's own GameObject becomes the root here, so renderer names
						// are searched under the controller rather than the whole display prefab.
						SkinDef skin = RiskOfNoirPlugin.CreateLoaderBodyNoirLoaderSkin(skinController.gameObject, skinController);
						Array.Resize<SkinDef>(ref skinController.skins, skinController.skins.Length + 1);
						skinController.skins[skinController.skins.Length - 1] = skin;
					}
				}
			}
			catch (FieldException error)
			{
				ElementException elementException = error.InnerException as ElementException;
				if (elementException != null)
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
					RiskOfNoirPlugin.InstanceLogger.LogWarning(string.Format("Field causing issue: {0}, element: {1}", error.Message, elementException.Index));
					RiskOfNoirPlugin.InstanceLogger.LogWarning(elementException.Message);
					RiskOfNoirPlugin.InstanceLogger.LogError(error.InnerException);
				}
				else
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Field causing issue: " + error.Message);
					RiskOfNoirPlugin.InstanceLogger.LogError(error.InnerException);
				}
			}
			catch (Exception error)
			{
				RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
				RiskOfNoirPlugin.InstanceLogger.LogError(error);
			}
		}

		/// <summary>
		/// Builds the Void Fiend SkinDef for the given root. Unlike the Loader skin, it sets a base
		/// skin taken from the controller's existing skins, so it must run before the new skin is
		/// appended to that array.
		/// </summary>
		private static SkinDef CreateVoidSurvivorBodyNoirVoidFiendSkin(GameObject mdl, ModelSkinController skinController)
		{
			Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);
			// Passing true includes inactive children in the lookups, as in the Loader method.
			mdl.GetComponentsInChildren<Light>(true);
			SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
			SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
			skin.skinDefParams = skinParams;
			skin.name = "NoirVoidFiend";
			skin.nameToken = "BELVIDEX_SKIN_NOIRVOIDFIEND_NAME";
			skin.rootObject = mdl;
			Helpers.TryCatchThrow("Icon", delegate()
			{
				skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\RiskOfNoir\\Icons\\NoirVoidFiendIcon.png");
			});
			Helpers.TryCatchThrow("Unlockable Name", delegate()
			{
				skin.unlockableDef = null;
			});
			Helpers.TryCatchThrow("Base Skins", delegate()
			{
				// The base skin is whatever already sits at index 0 of the controller passed in,
				// from the body controller in play or the display controller in the lobby. If that
				// array is empty, ThrowIfOutOfBounds fails this step, and the Add method logs the
				// label "Base Skins".
				skin.baseSkins = new SkinDef[]
				{
					Helpers.ThrowIfOutOfBounds<SkinDef>(0, "Index 0 is out of bounds of skins array", skinController.skins, 0)
				};
			});
			Helpers.TryCatchThrow("Game Object Activations", delegate()
			{
				skinParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>();
			});
			Helpers.TryCatchThrow("Renderer Infos", delegate()
			{
				// The body and head renderers share one material, and the metal renderer gets a
				// separate one. All three are looked up by exact name, and the first match wins
				// when names repeat.
				skinParams.rendererInfos = new CharacterModel.RendererInfo[]
				{
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/VoidFiend/NoidVoidFiend_base.mat"),
						defaultShadowCastingMode = ShadowCastingMode.On,
						ignoreOverlays = false,
						renderer = Helpers.ThrowIfNull<Renderer>(0, "There is no renderer with the name \"mdlVoidSurvivorBody\"", renderers.FirstOrDefault((Renderer r) => r.name == "mdlVoidSurvivorBody")),
						hideOnDeath = false,
						ignoresMaterialOverrides = false
					},
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/VoidFiend/NoidVoidFiend_base.mat"),
						defaultShadowCastingMode = ShadowCastingMode.On,
						ignoreOverlays = false,
						renderer = Helpers.ThrowIfNull<Renderer>(1, "There is no renderer with the name \"mdlVoidSurvivorHead\"", renderers.FirstOrDefault((Renderer r) => r.name == "mdlVoidSurvivorHead")),
						hideOnDeath = false,
						ignoresMaterialOverrides = false
					},
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/VoidFiend/NoidVoidFiend_arm.mat"),
						defaultShadowCastingMode = ShadowCastingMode.On,
						ignoreOverlays = false,
						renderer = Helpers.ThrowIfNull<Renderer>(2, "There is no renderer with the name \"mdlVoidSurvivorMetal\"", renderers.FirstOrDefault((Renderer r) => r.name == "mdlVoidSurvivorMetal")),
						hideOnDeath = false,
						ignoresMaterialOverrides = false
					}
				};
			});
			Helpers.TryCatchThrow("MeshReplacements", delegate()
			{
				skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
				{
					new SkinDefParams.MeshReplacement
					{
						// All three Void Fiend renderers are given replacement meshes, listed in
						// the same order and with the same element indices as the renderer infos.
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\NoirVoidSurvivorBody.mesh"),
						renderer = Helpers.ThrowIfNull<Renderer>(0, "There is no renderer with the name \"mdlVoidSurvivorBody\"", renderers.FirstOrDefault((Renderer r) => r.name == "mdlVoidSurvivorBody"))
					},
					new SkinDefParams.MeshReplacement
					{
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\NoirVoidSurvivorHead.mesh"),
						renderer = Helpers.ThrowIfNull<Renderer>(1, "There is no renderer with the name \"mdlVoidSurvivorHead\"", renderers.FirstOrDefault((Renderer r) => r.name == "mdlVoidSurvivorHead"))
					},
					new SkinDefParams.MeshReplacement
					{
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\NoirVoidSurvivorMetal.mesh"),
						renderer = Helpers.ThrowIfNull<Renderer>(2, "There is no renderer with the name \"mdlVoidSurvivorMetal\"", renderers.FirstOrDefault((Renderer r) => r.name == "mdlVoidSurvivorMetal"))
					}
				};
			});
			// Lights, minion skins and projectile ghosts are set to empty arrays, so this skin
			// changes none of them.
			Helpers.TryCatchThrow("Light Infos", delegate()
			{
				skinParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>();
			});
			Helpers.TryCatchThrow("Minion Skin Replacements", delegate()
			{
				skinParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>();
			});
			Helpers.TryCatchThrow("Projectile Ghost Replacements", delegate()
			{
				skinParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>();
			});
			return skin;
		}

		/// <summary>
		/// Adds the Void Fiend skin to the body model and to the lobby display model, following the
		/// same flow as the other two Add methods. The Create call reads index 0 of the target
		/// controller's skins before Array.Resize runs, so the base skin is always a skin that was
		/// already present.
		/// </summary>
		private static void AddVoidSurvivorBodyNoirVoidFiendSkin()
		{
			if (!RiskOfNoirPlugin.NoirVoidFiendEnabledConfig.Value)
			{
				return;
			}
			const string bodyName = "VoidSurvivorBody";
			const string skinName = "NoirVoidFiend";
			// The name lookup in the body catalog must succeed here before either skin can be
			// built.
			GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
			if (!bodyPrefab)
			{
				RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
				return;
			}
			try
			{
				ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				if (!modelLocator)
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
				}
				else
				{
					GameObject mdl = modelLocator.modelTransform.gameObject;
					ModelSkinController skinController = (mdl ? mdl.GetComponent<ModelSkinController>() : null);
					if (!skinController)
					{
						RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
					}
					else
					{
						// If the body controller has no skins, the base-skin step throws a
						// FieldException. That exception is handled below, and nothing is
						// appended.
						SkinDef skin = RiskOfNoirPlugin.CreateVoidSurvivorBodyNoirVoidFiendSkin(mdl, skinController);
						Array.Resize<SkinDef>(ref skinController.skins, skinController.skins.Length + 1);
						skinController.skins[skinController.skins.Length - 1] = skin;
					}
				}
			}
			catch (FieldException error)
			{
				ElementException elementException = error.InnerException as ElementException;
				if (elementException != null)
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
					RiskOfNoirPlugin.InstanceLogger.LogWarning(string.Format("Field causing issue: {0}, element: {1}", error.Message, elementException.Index));
					RiskOfNoirPlugin.InstanceLogger.LogWarning(elementException.Message);
					RiskOfNoirPlugin.InstanceLogger.LogError(error.InnerException);
				}
				else
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Field causing issue: " + error.Message);
					RiskOfNoirPlugin.InstanceLogger.LogError(error.InnerException);
				}
			}
			catch (Exception error)
			{
				RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
				RiskOfNoirPlugin.InstanceLogger.LogError(error);
			}
			try
			{
				// This lookup runs even when the body step above failed, because only a missing
				// body prefab causes an early return.
				SurvivorDef survivorDef = ContentManager.survivorDefs.FirstOrDefault((SurvivorDef d) => d.bodyPrefab == bodyPrefab);
				if (!survivorDef)
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because SurvivorDef doesn't exist");
				}
				else
				{
					ModelSkinController skinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();
					if (!skinController)
					{
						RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
					}
					else
					{
						// Here the base skin comes from the display controller's own index 0, not
						// from the body controller used above.
						SkinDef skin = RiskOfNoirPlugin.CreateVoidSurvivorBodyNoirVoidFiendSkin(skinController.gameObject, skinController);
						Array.Resize<SkinDef>(ref skinController.skins, skinController.skins.Length + 1);
						skinController.skins[skinController.skins.Length - 1] = skin;
					}
				}
			}
			catch (FieldException error)
			{
				ElementException elementException = error.InnerException as ElementException;
				if (elementException != null)
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
					RiskOfNoirPlugin.InstanceLogger.LogWarning(string.Format("Field causing issue: {0}, element: {1}", error.Message, elementException.Index));
					RiskOfNoirPlugin.InstanceLogger.LogWarning(elementException.Message);
					RiskOfNoirPlugin.InstanceLogger.LogError(error.InnerException);
				}
				else
				{
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
					RiskOfNoirPlugin.InstanceLogger.LogWarning("Field causing issue: " + error.Message);
					RiskOfNoirPlugin.InstanceLogger.LogError(error.InnerException);
				}
			}
			catch (Exception error)
			{
				RiskOfNoirPlugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
				RiskOfNoirPlugin.InstanceLogger.LogError(error);
			}
		}
	}
}
