/*
 * Loads Unity assets either from named asset bundles, obtained through AssetBundleManager, or from
 * Resources paths. It hands back either the raw asset or a freshly instantiated copy. Bundle
 * lookups lowercase the bundle name, add a file extension where it is missing, and prepend a
 * per-bundle prefix registered through SetAssetPrefix, so a prefix must be set before the lookups
 * that rely on it. InitCache preloads a fixed set of Resources prefabs into a static dictionary,
 * and the path overload of GetGameObject instantiates from that dictionary instead of calling
 * Resources.Load again. Both dictionaries are static and shared by every caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AssetUtils
{
    /// <summary>
    /// Looked up with the bundle name already lowercased, so an entry only matches when it is
    /// stored under a lowercase key.
    /// </summary>
    private static Dictionary<string, string> assetPrefix = new Dictionary<string, string>();

    /// <summary>
    /// Keyed by Resources path; only InitCache fills it.
    /// </summary>
    private static Dictionary<string, GameObject> cachedObjects = new Dictionary<string, GameObject>();

    public static void SetAssetPrefix(string bundleName, string prefix)
    {
        AssetUtils.assetPrefix[bundleName] = prefix;
    }

    public static void InitCache()
    {
        CacheGameObject("Island/Upgrade/Beam");
        CacheGameObject("Island/Upgrade/SwishAnimation");
        CacheGameObject("Wheel/WheelCoinBurst_small");
        CacheGameObject("Wheel/WheelCoinBurst_medium");
        CacheGameObject("Wheel/WheelCoinBurst_large");
        CacheGameObject("Wheel/WheelCoinBurst_huge");
        CacheGameObject("Wheel/RouletteTilePrizePS");
    }

    private static void CacheGameObject(string path)
    {
        // The loaded prefab stays in the dictionary, and a throwaway instance of it is created and
        // handed to Utils.Destroy with a 0.2 s delay.
        AssetUtils.cachedObjects[path] = Resources.Load<GameObject>(path);
        GameObject instance = UnityEngine.Object.Instantiate<GameObject>(AssetUtils.cachedObjects[path]);
        Utils.Destroy(instance, 0.2f);
    }

    private static AssetBundle GetAssetBundle(string bundleName)
    {
        string error;
        AssetBundles.LoadedAssetBundle loadedAssetBundle = AssetBundles.AssetBundleManager.GetLoadedAssetBundle(bundleName, out error);
        // Either an error string or a missing bundle counts as failure; both log and return null,
        // which GetAsset and GetSpritesFromAtlas pass straight on to their callers.
        if (error != null || loadedAssetBundle == null)
        {
            Debug.LogError(string.Format("couldn't load asset bundle {0}: {1}", bundleName, error));
            return null;
        }
        return loadedAssetBundle.m_AssetBundle;
    }

    public static T GetAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object
    {
        bundleName = bundleName.ToLower();
        // Example: with prefix "ui_" registered for bundle "menu", "Button.prefab" becomes
        // "ui_Button.prefab", while "ui_Button.prefab" is left unchanged.
        if (AssetUtils.assetPrefix.ContainsKey(bundleName) && !assetName.StartsWith(AssetUtils.assetPrefix[bundleName]))
        {
            assetName = AssetUtils.assetPrefix[bundleName] + assetName;
        }
        AssetBundle assetBundle = AssetUtils.GetAssetBundle(bundleName);
        if (assetBundle == null)
        {
            return null;
        }
        return assetBundle.LoadAsset<T>(assetName);
    }

    public static GameObject GetGameObject(string bundleName, string objectName)
    {
        // The extension is added here before GetAsset applies the prefix, so "Ship" is looked up
        // as prefix + "Ship.prefab".
        GameObject asset = AssetUtils.GetAsset<GameObject>(bundleName, (objectName.EndsWith(".prefab") ? objectName : (objectName + ".prefab")));
        if (asset == null)
        {
            return null;
        }
        return UnityEngine.Object.Instantiate<GameObject>(asset);
    }

    public static GameObject GetGameObject(string path)
    {
        if (AssetUtils.cachedObjects.ContainsKey(path))
        {
            GameObject instance = UnityEngine.Object.Instantiate<GameObject>(AssetUtils.cachedObjects[path]);
            // Instances of cached prefabs are explicitly activated before they are returned.
            instance.SetActive(true);
            return instance;
        }
        return UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
    }

    public static Sprite GetSprite(string bundleName, string spriteName)
    {
        return AssetUtils.GetAsset<Sprite>(bundleName, (spriteName.EndsWith(".png") ? spriteName : (spriteName + ".png")));
    }

    public static Sprite GetSprite(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    public static RuntimeAnimatorController GetAnimatorController(string path)
    {
        return Resources.Load<RuntimeAnimatorController>(path);
    }

    public static Sprite[] GetSpritesFromAtlas(string bundleName, string atlasName)
    {
        bundleName = bundleName.ToLower();
        // Same naming rules as GetAsset, repeated inline because LoadAssetWithSubAssets returns
        // every sprite sliced from the atlas rather than one asset.
        atlasName = (atlasName.EndsWith(".png") ? atlasName : (atlasName + ".png"));
        if (AssetUtils.assetPrefix.ContainsKey(bundleName) && !atlasName.StartsWith(AssetUtils.assetPrefix[bundleName]))
        {
            atlasName = AssetUtils.assetPrefix[bundleName] + atlasName;
        }
        AssetBundle assetBundle = AssetUtils.GetAssetBundle(bundleName);
        if (assetBundle == null)
        {
            return null;
        }
        return assetBundle.LoadAssetWithSubAssets<Sprite>(atlasName);
    }

    public static Sprite[] GetSpritesFromAtlas(string path)
    {
        return Resources.LoadAll<Sprite>(path);
    }
}
