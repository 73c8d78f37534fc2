/*
 * Adds the NoirEngi skin, when enabled in config, to the EngiBody prefab's ModelSkinController and
 * then to the survivor's display prefab used in the lobby. Each step looks up the needed objects,
 * builds a skin with CreateEngiBodyNoirEngiSkin, and appends it to that controller's skins array.
 * The two steps sit in separate try blocks, so a failed body skin is logged and the lobby skin is
 * still tried. A FieldException is logged with its field message and, when it wraps an
 * ElementException, the failing element index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using MonoMod.RuntimeDetour;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace RiskOfNoir
{
    public partial class RiskOfNoirPlugin : BaseUnityPlugin
    {
        private static void AddEngiBodyNoirEngiSkin()
        {
            // The config check comes first, so a disabled skin touches no prefab.
            if (!NoirEngiEnabledConfig.Value)
                return;
            
            var bodyName = "EngiBody";
            var skinName = "NoirEngi";
            
            var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
            if (!bodyPrefab)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
                return;
            }

            try
            {
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
                    return;
                }

                var modelObject = modelLocator.modelTransform.gameObject;
                // The model object is checked with Unity's bool conversion before GetComponent is
                // called on it.
                var skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                var skin = CreateEngiBodyNoirEngiSkin(modelObject, skinController);
            
                // The new skin goes last, so existing skins keep their indexes.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
            }
            catch (FieldException e)
            {
                // An inner ElementException comes from the element checks in Helpers, so its index
                // is logged beside the field name and its own message.
                if (e.InnerException is ElementException elementException)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(elementException.Message);
                    InstanceLogger.LogError(e.InnerException); 
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                    InstanceLogger.LogError(e.InnerException); 
                }
            }
            catch (Exception e)
            {
                // Any other exception ends the body step but still falls through to the lobby
                // step.
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogError(e); 
            }
            
            try
            {
                // Matches by reference to the same bodyPrefab found above; FirstOrDefault yields
                // null when none matches, and the check below reports that.
                var survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == bodyPrefab);
                if (!survivorDef)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because SurvivorDef doesn't exist");
                    return;
                }
                
                // The lobby controller is searched for on the display prefab and its children, and
                // that controller's own GameObject is passed as the model object.
                var lobbySkinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();
                if (!lobbySkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }
                
                var lobbySkin = CreateEngiBodyNoirEngiSkin(lobbySkinController.gameObject, lobbySkinController);
            
                // As with the body skin, appending at the end leaves existing lobby skin indexes
                // unchanged.
                Array.Resize(ref lobbySkinController.skins, lobbySkinController.skins.Length + 1);
                lobbySkinController.skins[lobbySkinController.skins.Length - 1] = lobbySkin;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException elementException)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(elementException.Message);
                    InstanceLogger.LogError(e.InnerException); 
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                    InstanceLogger.LogError(e.InnerException); 
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                InstanceLogger.LogError(e); 
            }
        }
        
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();
    }
}
