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
            if (!NoirEngiEnabledConfig.Value)
                return;
            
            var SurvivorName = "EngiBody";
            var SkinName = "NoirEngi";
            
            var BodyPrefab = BodyCatalog.FindBodyPrefab(SurvivorName);
            if (!BodyPrefab)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin because \"{SurvivorName}\" doesn't exist");
                return;
            }

            try
            {
                var ModelLocator = BodyPrefab.GetComponent<ModelLocator>();
                if (!ModelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{SurvivorName}\" because it doesn't have \"ModelLocator\" component");
                    return;
                }

                var ModelObject = ModelLocator.modelTransform.gameObject;
                var ModelSkinController = ModelObject ? ModelObject.GetComponent<ModelSkinController>() : null;
                if (!ModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{SurvivorName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                var NoirSkinDef = CreateEngiBodyNoirEngiSkin(ModelObject, ModelSkinController);
            
                Array.Resize(ref ModelSkinController.skins, ModelSkinController.skins.Length + 1);
                ModelSkinController.skins[ModelSkinController.skins.Length - 1] = NoirSkinDef;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException elementException)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{SurvivorName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(elementException.Message);
                    InstanceLogger.LogError(e.InnerException); 
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{SurvivorName}\"");
                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                    InstanceLogger.LogError(e.InnerException); 
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{SurvivorName}\"");
                InstanceLogger.LogError(e); 
            }
            
            try
            {
                var SurvivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == BodyPrefab);
                if (!SurvivorDef)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" lobby skin to \"{SurvivorName}\" because SurvivorDef doesn't exist");
                    return;
                }
                
                var LobbyModelSkinController = SurvivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();
                if (!LobbyModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" lobby skin to \"{SurvivorName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }
                
                var LobbyNoirSkinDef = CreateEngiBodyNoirEngiSkin(LobbyModelSkinController.gameObject, LobbyModelSkinController);
            
                Array.Resize(ref LobbyModelSkinController.skins, LobbyModelSkinController.skins.Length + 1);
                LobbyModelSkinController.skins[LobbyModelSkinController.skins.Length - 1] = LobbyNoirSkinDef;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException elementException)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" lobby skin to \"{SurvivorName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(elementException.Message);
                    InstanceLogger.LogError(e.InnerException); 
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" lobby skin to \"{SurvivorName}\"");
                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                    InstanceLogger.LogError(e.InnerException); 
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" lobby skin to \"{SurvivorName}\"");
                InstanceLogger.LogError(e); 
            }
        }
        
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();
    }
}
