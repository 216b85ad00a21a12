/*
 * Keeps a per-scene map from lower-cased ID to HaloTarget so tutorials can find a GameObject to
 * focus without holding a reference to it. All access goes through static methods on the singleton
 * instance. Registering creates the manager on demand, while unregistering does nothing and lookup
 * returns null when no instance exists. Because keys are lower-cased on every call,
 * "MarketInventory" and "marketinventory" name the same target.
 */
using System;
using System.Collections.Generic;
using CoreEngine;
using UnityEngine;

/// <summary>
/// Système descentralisé permetant de récupérer le GameObject auquel on veut se connecter avec des focus comme des tutoriaux par exemple.
/// </summary>
public class HaloTargetManager : PersistentSceneSingleton<HaloTargetManager>
{
    /// <summary>
    /// Holds at most one target per lower-cased ID; a second registration under an existing ID logs
    /// an error and the first target is kept.
    /// </summary>
    private Dictionary<string, HaloTarget> mHaloTargetDictionary = new Dictionary<string, HaloTarget>();

    public static void InstantiateHaloManager()
    {
        if (SceneSingleton<HaloTargetManager>.Instance == null)
        {
            // Creates a bare GameObject to host the manager; RegisterTarget calls this and then
            // retries, expecting the added component to serve as Instance.
            GameObject offlineCanvasContainer = new GameObject();
            offlineCanvasContainer.AddComponent<HaloTargetManager>();
        }
    }

    public static void RegisterTarget(HaloTarget target)
    {
        if (SceneSingleton<HaloTargetManager>.Instance != null)
        {
            //si ce Key n'existe pas dans la liste c'est /good/
            if (!SceneSingleton<HaloTargetManager>.Instance.mHaloTargetDictionary.ContainsKey(target.UniqueID.ToLower()))
            {
                SceneSingleton<HaloTargetManager>.Instance.mHaloTargetDictionary[target.UniqueID.ToLower()] = target;
            }
            else
            {
                Debug.LogError("> HaloTarget : " + target.UniqueID + ", déjà trouvé, soit un doublons soit l'objet ne s'est pas désenregistré");
            }
        }
        else
        {
            InstantiateHaloManager();
            RegisterTarget(target);
        }
    }

    public static void UnregisterTarget(HaloTarget target)
    {
        // Removes whatever is stored under the ID, without checking that it is the same target
        // that was passed in.
        if (SceneSingleton<HaloTargetManager>.Instance != null)
        {
            //si il existe alors on le retire
            if(SceneSingleton<HaloTargetManager>.Instance.mHaloTargetDictionary.ContainsKey(target.UniqueID.ToLower()))
                SceneSingleton<HaloTargetManager>.Instance.mHaloTargetDictionary.Remove(target.UniqueID.ToLower());
        }
    }
    
    public static HaloTarget GetHaloTargetByID(String uniqueID)
    {
        if (SceneSingleton<HaloTargetManager>.Instance != null)
        {
            // A missing ID and a missing manager both log an error and return null, so callers
            // need to check the result.
            if (!SceneSingleton<HaloTargetManager>.Instance.mHaloTargetDictionary.ContainsKey(uniqueID.ToLower()))
            {
                Debug.LogError("> HaloTarget : " + uniqueID.ToLower() + ", introuvable");
                return null;
            }
            
            return SceneSingleton<HaloTargetManager>.Instance.mHaloTargetDictionary[uniqueID.ToLower()];
        }
        
        Debug.LogError("> Instance de HaloTargetManager introuvable");
        return null;
    }
}
