using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using MonoMod.RuntimeDetour;
using MonoMod.RuntimeDetour.HookGen;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace RiskOfNoir
{
    [BepInPlugin("com.BelviDex.RiskOfNoir", "RiskOfNoir", "5.0.3")]
    public partial class RiskOfNoirPlugin : BaseUnityPlugin
    {
        internal static RiskOfNoirPlugin Instance { get; private set; }
        internal static ManualLogSource InstanceLogger => Instance?.Logger;
        private static AssetBundle assetBundle;

        void Start()
        {
            // Instance must be set before anything else, because the Bind calls below go through
            // Instance.Config. InstanceLogger also yields null until this runs, so logging before
            // it would throw.
            Instance = this;
            
            // Saving is switched off while the entries are bound, so the config file is written
            // once by the explicit Save below rather than after each Bind.
            Config.SaveOnConfigSet = false;
            NoirMageEnabledConfig = Instance.Config.Bind("NoirMage", "Enabled", true);
            NoirBanditEnabledConfig = Instance.Config.Bind("NoirBandit", "Enabled", true);
            NoirCaptainEnabledConfig = Instance.Config.Bind("NoirCaptain", "Enabled", true);
            NoirLoaderEnabledConfig = Instance.Config.Bind("NoirLoader", "Enabled", true);
            NoirVoidFiendEnabledConfig = Instance.Config.Bind("NoirVoidFiend", "Enabled", true);
            NoirREXEnabledConfig = Instance.Config.Bind("NoirREX", "Enabled", true);
            NoirCommandoEnabledConfig = Instance.Config.Bind("NoirCommando", "Enabled", true);
            NoirEngiTurretEnabledConfig = Instance.Config.Bind("NoirEngiTurret", "Enabled", true);
            NoirEngiWalkerTurretEnabledConfig = Instance.Config.Bind("NoirEngiWalkerTurret", "Enabled", true);
            NoirHuntressEnabledConfig = Instance.Config.Bind("NoirHuntress", "Enabled", true);
            NoirRailgunnerEnabledConfig = Instance.Config.Bind("NoirRailgunner", "Enabled", true);
            NoirMercEnabledConfig = Instance.Config.Bind("NoirMerc", "Enabled", true);
            NoirSeekerEnabledConfig = Instance.Config.Bind("NoirSeeker", "Enabled", true);
            NoirFalseSonEnabledConfig = Instance.Config.Bind("NoirFalseSon", "Enabled", true);
            NoirToolbotEnabledConfig = Instance.Config.Bind("NoirToolbot", "Enabled", true);
            NoirAcridEnabledConfig = Instance.Config.Bind("NoirAcrid", "Enabled", true);
            NoirCHEFEnabledConfig = Instance.Config.Bind("NoirCHEF", "Enabled", true);
            NoirEngiEnabledConfig = Instance.Config.Bind("NoirEngi", "Enabled", true);
            Config.SaveOnConfigSet = true;
            Config.Save();

            // The bundle has to be loaded before ReplaceShaders and before the body catalog
            // callback, since both read assetBundle. The resource name must match the embedded
            // resource's manifest name exactly.
            using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RiskOfNoir.belvidexriskofnoir"))
            {
                assetBundle = AssetBundle.LoadFromStream(assetStream);
            }

            // Used to correct materials that use incorrect shaders
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);

            // The delegate must have the (orig, self) shape that matches Language.LoadStrings, or
            // the hook cannot be attached. The replacement names are applied on every string load,
            // not just the first.
            HookEndpointManager.Add(typeof(Language).GetMethod(nameof(Language.LoadStrings)), new Action<Action<Language>, Language>(LanguageLoadStrings));
            
            ReplaceShaders();
        }

        public static ConfigEntry<bool> NoirMageEnabledConfig;
        public static ConfigEntry<bool> NoirBanditEnabledConfig;
        public static ConfigEntry<bool> NoirCaptainEnabledConfig;
        public static ConfigEntry<bool> NoirLoaderEnabledConfig;
        public static ConfigEntry<bool> NoirVoidFiendEnabledConfig;
        public static ConfigEntry<bool> NoirREXEnabledConfig;
        public static ConfigEntry<bool> NoirCommandoEnabledConfig;
        public static ConfigEntry<bool> NoirEngiTurretEnabledConfig;
        public static ConfigEntry<bool> NoirEngiWalkerTurretEnabledConfig;
        public static ConfigEntry<bool> NoirHuntressEnabledConfig;
        public static ConfigEntry<bool> NoirRailgunnerEnabledConfig;
        public static ConfigEntry<bool> NoirMercEnabledConfig;
        public static ConfigEntry<bool> NoirSeekerEnabledConfig;
        public static ConfigEntry<bool> NoirFalseSonEnabledConfig;
        public static ConfigEntry<bool> NoirToolbotEnabledConfig;
        public static ConfigEntry<bool> NoirAcridEnabledConfig;
        public static ConfigEntry<bool> NoirCHEFEnabledConfig;
        public static ConfigEntry<bool> NoirEngiEnabledConfig;

        private static void ReplaceShaders()
        {
            // We want to replace all the material shaders to use an RoR2 shader instead of "standard"
            // I made some new Shaders in the past to help replace these but they only added issues anyway
            LoadMaterialsWithReplacedShader
            (
                "RoR2/Base/Shaders/HGStandard.shader",
                "Assets/noir/ARTI/mat_NoirMage.mat",
                "Assets/noir/Bandit/mat_NoiirBandit.mat",
                "Assets/noir/Bandit/mat_NoirBanditWeapon.mat",
                "Assets/noir/Captain/mat_NoirCapCoat.mat",
                "Assets/noir/Captain/mat_NoirCapBody.mat",
                "Assets/noir/Captain/mat_noircapMetal.mat",
                "Assets/noir/Loader/mat_noirLoaderMetal.mat",
                "Assets/noir/Loader/mat_noirLoader 1.mat",
                "Assets/noir/VoidFiend/NoidVoidFiend_base.mat",
                "Assets/noir/VoidFiend/NoidVoidFiend_arm.mat",
                "Assets/noir/REX/mat_noirRexMetal.mat",
                "Assets/noir/REX/NoirREX_LampPot.mat",
                "Assets/noir/REX/NoirREX_foliage.mat",
                "Assets/noir/Engi/Mat_noirEngi.mat",
                "Assets/noir/Commando/Mat_NoirCommando.mat",
                "Assets/noir/Engi/Mat_noirEngiTurret.mat",
                "Assets/noir/Huntress/NoirHuntress.mat",
                "Assets/noir/Huntress/NoirHuntressBow.mat",
                "Assets/noir/Railgunner/Mat_NoirGunner.mat",
                "Assets/noir/Mercenary/Mat_noirMerc.mat",
                "Assets/noir/Seeker/Mat_NoirSeeker.mat",
                "Assets/noir/FalseSon/Mat_NoirFalseSon.mat",
                "Assets/noir/FalseSon/Mat_NoirFalseWeapon.mat",
                "Assets/noir/MUL-T/mat_noirToolbot.mat",
                "Assets/noir/Acrid/mat_NoirAcrid.mat",
                "Assets/noir/CHEF/mat_NoirChefBody.mat",
                "Assets/noir/CHEF/mat_NoirChefBox.mat",
                "Assets/noir/Drifter/Mat_NoirDrifterBody.mat",
                "Assets/noir/Drifter/Mat_NoirDrifterBag.mat",
                "Assets/noir/Operator/mat_NoirDroneTechBody.mat",
                "Assets/noir/Operator/mat_NoirDroneTechBackpack.mat"
            );
        }

        /// <summary>
        /// The shader is loaded once and shared by every listed material. WaitForCompletion blocks
        /// until it arrives. A path missing from the bundle makes LoadAsset return null, so the
        /// shader assignment throws and the remaining materials in the list are not processed.
        /// </summary>
        private static void LoadMaterialsWithReplacedShader(string shaderPath, params string[] materialPaths)
        {
            var shader = Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();
            foreach (var materialPath in materialPaths)
            {
                var material = assetBundle.LoadAsset<Material>(materialPath);
                material.shader = shader;
                materialsWithRoRShader.Add(material);
            }
        }

        /*
         * Orig will call the original code for this method
         * We then use "self" which is a class we haven't changed yet, and replace the value of each string
         * This is best used when the skin name is different from what it is internally
         */
        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            // The original loader runs first so these assignments are applied after it. Setting
            // them before the call would leave them open to being overwritten by the load.
            orig(self);
            // Each token must match the nameToken set in the corresponding skin creation method,
            // for example "BELVIDEX_SKIN_NOIRMAGE_NAME" in CreateMageBodyNoirMageSkin.
            self.SetStringByToken("BELVIDEX_SKIN_NOIRMAGE_NAME", "Super Secret Agent");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRBANDIT_NAME", "Bandit... P.I");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRCAPTAIN_NAME", "Godfather");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRLOADER_NAME", "Bodyguard");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRVOIDFIEND_NAME", "「Mon?ster??』");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRREX_NAME", "Suspicious Lamp");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRCOMMANDO_NAME", "Journalist");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRENGITURRET_NAME", "Camera Man Stationary");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRENGIWALKERTURRET_NAME", "Camera Man Walker");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRHUNTRESS_NAME", "Sandiego");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRRAILGUNNER_NAME", "Perfect Shot");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRMERC_NAME", "Yakuza");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRSEEKER_NAME", "Bartender");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRFALSESON_NAME", "False Hero");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRTOOLBOT_NAME", "Train Operator");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRACRID_NAME", "Gojira");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRCHEF_NAME", "Train Conductor");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRDRIFTER_NAME", "Riveter");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRDRONETECH_NAME", "M.I.A");
            self.SetStringByToken("BELVIDEX_SKIN_NOIRENGI_NAME", "Camera Man");
        }

        /*
         * To add a skin to survivors, we need to do two things
         * The first, we have to get the skin controller for the survivor's model, and add a new skin to its list of skins
         * The second, we need to get the survivor's SurvivorDef which has its own prefab with a ModelSkinController, and add a new skin there as well
         * I have made this a class method that generates a skindef that we use to not duplicate a lot of code
         */
        
        private static void BodyCatalogInit()
        {
            // Arti

            AddMageBodyNoirMageSkin();
            
            // Bandit

            AddBandit2BodyNoirBanditSkin();

            // Captain

            AddCaptainBodyNoirCaptainSkin();

            // Loader

            AddLoaderBodyNoirLoaderSkin();

            // VoidSurvivor

            AddVoidSurvivorBodyNoirVoidFiendSkin();

            // TreeBot

            AddTreebotBodyNoirREXSkin();
            
            // Commando

            AddCommandoBodyNoirCommandoSkin();
            
            // Engi Turret


            AddEngiTurretBodyNoirEngiTurretSkin();

            // Engi Walker Turret

            AddEngiWalkerTurretBodyNoirEngiWalkerTurretSkin();

            // Huntress

            AddHuntressBodyNoirHuntressSkin();

            // Railgunner

            AddRailgunnerBodyNoirRailgunnerSkin();

            // Merc

            AddMercBodyNoirMercSkin();

            
            // Seeker

            AddSeekerBodyNoirSeekerSkin();
            
            // FalseSon

            AddFalseSonBodyNoirFalseSonSkin();
            
            // Toolbot

            
            
            AddToolbotBodyNoirToolbotSkin();
            
            // Acrid

            AddCrocoBodyNoirAcridSkin();
            
            // Chef

            AddChefBodyNoirCHEFSkin();
            
            // Drifter

            AddDrifterBodyNoirDrifterSkin();
            
            // Drone Technician

            AddDroneTechBodyNoirDroneTechSkin();
            
            // Engi

            AddEngiBodyNoirEngiSkin();
        }

        /// <summary>
        /// This builds a new SkinDef and SkinDefParams on each call. It runs once for the body
        /// model and once for the lobby display, so each controller holds its own instances.
        /// Renderers are found by name under whatever mdl is passed in.
        /// </summary>
        static SkinDef CreateMageBodyNoirMageSkin(GameObject mdl, ModelSkinController skinController)
        {
            // Inactive children are included so renderers that are disabled on the prefab can
            // still be matched by name.
            var renderers = mdl.GetComponentsInChildren<Renderer>(true);
            var lights = mdl.GetComponentsInChildren<Light>(true);
            
            var skin = ScriptableObject.CreateInstance<SkinDef>();
            var skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            // The renderer, mesh, light, minion and projectile settings below are written to
            // skinParams. They only reach the skin through this link.
            skin.skinDefParams = skinParams;

            skin.name = "NoirMage";
            skin.nameToken = "BELVIDEX_SKIN_NOIRMAGE_NAME";

            // I prefer to use the ThrowIfNull method, and have a Try/Catch wrapper above this to catch the
            // specific exception thrown that I can use to inform the user which component/asset is causing the issue
            // I don't throw on an error from loading an asset since I have a message telling me what asset I am loading

            skin.rootObject = mdl;
            
            // The label passed to TryCatchThrow names the step that failed, so the log points at
            // the field being set.
            Helpers.TryCatchThrow("Icon", () =>
            {
                // Icon
                skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\RiskOfNoir\\Icons\\NoirMageIcon.png");
            });
            
            // A null unlockableDef leaves the skin without an unlock requirement.
            Helpers.TryCatchThrow("Unlockable Name", () =>
            {
                // unlockableDef
                skin.unlockableDef = null;
            });

            // The empty arrays here and below keep every collection field non-null while adding
            // nothing to it.
            Helpers.TryCatchThrow("Base Skins", () =>
            {
                // baseSkins
                skin.baseSkins = Array.Empty<SkinDef>();
            });

            Helpers.TryCatchThrow("Game Object Activations", () =>
            {
                // gameObjectActivations
                skinParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>();
            });

            // The first argument to ThrowIfNull is the element's position in this array. A missing
            // renderer is reported with that index. Both entries share the same material.
            Helpers.TryCatchThrow("Renderer Infos", () =>
            {
                // rendererInfos
                skinParams.rendererInfos = new[]
                {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/ARTI/mat_NoirMage.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"MageMesh\"", renderers.FirstOrDefault(r => r.name == "MageMesh")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false
                        
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/noir/ARTI/mat_NoirMage.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"MageCapeMesh\"", renderers.FirstOrDefault(r => r.name == "MageCapeMesh")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false
                    },
                };
            });
            
            Helpers.TryCatchThrow("MeshReplacements", () =>
            {
                // meshReplacements
                skinParams.meshReplacements = new[]
                {
                    new SkinDefParams.MeshReplacement
                    {
                        // Mesh replacements must target the same renderer names used in
                        // rendererInfos. The indices 0 and 1 follow the order of this array.
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\MageMesh.mesh"),
                        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"MageMesh\"", renderers.FirstOrDefault(r => r.name == "MageMesh")),
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RiskOfNoir\\Meshes\\MageCapeMesh.mesh"),
                        renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"MageCapeMesh\"", renderers.FirstOrDefault(r => r.name == "MageCapeMesh")),
                    },
                };
            });
            
            Helpers.TryCatchThrow("Light Infos", () =>
            {
                // lightReplacements
                skinParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>();
            });
            
            Helpers.TryCatchThrow("Minion Skin Replacements", () =>
            {
                // minionSkinReplacements
                skinParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>();
            });
            
            Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>
            {
                // projectileGhostReplacements
                skinParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>();
            });
            
            return skin;
        }

        // This method is the skin itself, this includes its material/model changes and everything else
        // This is separate as I want to use this for two locations mentioned above in Start
        private static void AddMageBodyNoirMageSkin()
        {
            // The setting is read only when this runs from the catalog callback. When it is off,
            // neither the body skin nor the lobby skin is added.
            if (!NoirMageEnabledConfig.Value)
                return;
            
            const string bodyNameToken = "MageBody";
            const string skinName = "NoirMage";
            
            // The lookup is by body name, and bodies from content that isn't loaded return null.
            var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyNameToken);
            
            // We should check if the body is null
            if (!bodyPrefab)
            {
                // If it is null/doesn't exist, we should throw a warning in the logs
                // Not every body will exist, so this is used instead of an exception
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyNameToken}\" doesn't exist");
                // Returning here also skips the lobby section, because both depend on bodyPrefab.
                return;
            }
            
            //
            // First Location - Body Model
            //

            // If there's no SkinController on the body, don't bother creating a skin for it.
            // We wrap all of the skin creation code in a try/catch to catch exceptions thrown from inner code
            // If an exception is thrown somewhere, we allow the game to continue as normal by not adding this skin to the survivor
            // I've added a catch for Field Exceptions specifically
            // Field exceptions are thrown when accessing a field that doesn't exist with its name, or accessing an element of an array that doesn't exist by its index
            // This is thrown so we can tell the user what the field is that is causing the problem

            try
            {
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyNameToken}\" because it doesn't have \"ModelLocator\" component");
                    // These returns sit inside the first try, so they leave the whole method. A
                    // body without a ModelLocator or ModelSkinController therefore gets no lobby
                    // skin either.
                    return;
                }
                // A null modelTransform throws at this point. The general catch below then logs
                // it, and the lobby section still runs.
                var mdl = modelLocator.modelTransform.gameObject;
                var skinController = mdl
                    ? mdl.GetComponent<ModelSkinController>()
                    : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyNameToken}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // A SkinDef is created here only after both components are confirmed present.
                var skin = CreateMageBodyNoirMageSkin(mdl, skinController);

                // Appending keeps the indices of existing skins unchanged. With 5 skins the array
                // grows to 6 and the new skin lands at index 5.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            // Catch Field Exception
            catch (FieldException error)
            {
                // If the inner exception is an ElementException then we have done Throw(index) which throws an ElementException inside of a FieldException
                // The code will still run when the inner exception is an ElementException, but we can help the user with more information
                var elementException = error.InnerException as ElementException;
                
                // If the inner exception is an ElementException, we have more context as to what went wrong
                if (elementException != null)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyNameToken}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {error.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(elementException.Message); // Tells the user what we expected to find when looking for this element
                    // The inner exception is logged as well, so its stack trace shows where the
                    // element lookup failed.
                    InstanceLogger.LogError(error.InnerException);
                }
                // If the inner exception is not an ElementException, we only have the field name as to what went wrong
                // Basically this means that the Helpers.Throw method wasn't called and something else went wrong
                // This code should never be ran, but is here for safety just incase I change anything
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyNameToken}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {error.Message}");
                    // Without an ElementException only the field name from the message is
                    // available, so no element index is logged.
                    InstanceLogger.LogError(error.InnerException);
                }
            }
            // Catch any other exceptions
            catch (Exception error)
            {
                // Any other failure is logged and swallowed, so execution continues into the lobby
                // section below.
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyNameToken}\"");
                InstanceLogger.LogError(error);
            }

            //
            // Second Location - Lobby
            //

            // If there's no survivorDef for this body, then assume it's not a survivor and move on.
            // Same concept as above, wrapped using try catch to catch errors and throws
            // Lobby skins change both the model in the background, and the icon in the bottom-right of the screen for when you select your character

            try
            {
                // The SurvivorDef is matched by prefab reference, not by name. FirstOrDefault
                // returns null when the body has no SurvivorDef.
                var survivor = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == bodyPrefab);
                
                // I still added checking just incase this code ever errors, we can tell the user it didn't break due to something else
                if (!survivor)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyNameToken}\" because SurvivorDef doesn't exist");
                    // Bodies that aren't survivors stop here with only a warning. The model skin
                    // added above is kept.
                    return;
                }
                
                // A null displayPrefab throws here and is caught by the general handler below.
                var skinController = survivor.displayPrefab
                    .GetComponentInChildren<ModelSkinController>();
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyNameToken}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // The display receives its own SkinDef, with the display controller's object as
                // rootObject. Its renderers must carry the same names as the body model's.
                var skin = CreateMageBodyNoirMageSkin(skinController.gameObject, skinController);

                // This appends the same way as the body model, so the lobby skin takes the last
                // index of the display's skin list.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            // Catch Field Exception
            catch (FieldException error)
            {
                // If the inner exception is an ElementException then we have done Throw(index) which throws an ElementException inside of a FieldException
                // The code will still run when the inner exception is an ElementException, but we can help the user with more information
                var elementException = error.InnerException as ElementException;
                
                // If the inner exception is an ElementException, we have more context as to what went wrong
                if (elementException != null)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyNameToken}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {error.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(elementException.Message); // Tells the user what we expected to find when looking for this element
                    InstanceLogger.LogError(error.InnerException);
                }
                // If the inner exception is not an ElementException, we only have the field name as to what went wrong
                // Basically this means that the Helpers.Throw method wasn't called and something else went wrong
                // This code should never be ran, but is here for safety just incase I change anything
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyNameToken}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {error.Message}");
                    InstanceLogger.LogError(error.InnerException);
                }
            }
            // Catch any other exceptions
            catch (Exception error)
            {
                // A lobby failure is logged separately from the body failure, and neither one
                // undoes the other.
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyNameToken}\"");
                InstanceLogger.LogError(error);
            }
        }
    }
}
