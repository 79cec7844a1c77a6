// Stand-in for the AssetBundleManager sample (AssetBundles): bundles read from local folders instead of downloaded
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AssetBundles
{
	public class LoadedAssetBundle
	{
		public AssetBundle m_AssetBundle;

		public LoadedAssetBundle(AssetBundle assetBundle)
		{
			m_AssetBundle = assetBundle;
		}
	}

	/// <summary>
	/// A bundle is the folder &lt;AppContext.BaseDirectory&gt;/Bundles/&lt;bundle name&gt;/. Queued
	/// bundles load one per frame (after Updates); a missing folder is a download error.
	/// </summary>
	public static class AssetBundleManager
	{
		public static List<string> m_DownloadingBundles = new List<string>();
		public static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();

		static readonly Dictionary<string, LoadedAssetBundle> loadedBundles = new Dictionary<string, LoadedAssetBundle>();
		static string sourceURL;

		public static bool IsInitialized { get; private set; }

		static string BundlesRoot {
			get { return Path.Combine(AppContext.BaseDirectory, "Bundles"); }
		}

		static AssetBundleManager()
		{
			PlayerLoop.Resetting += () => {
				m_DownloadingBundles.Clear();
				m_DownloadingErrors.Clear();
				loadedBundles.Clear();
				sourceURL = null;
				IsInitialized = false;
			};
			PlayerLoop.AfterUpdate += LoadNextBundle;
		}

		public static void SetSourceAssetBundleURL(string url)
		{
			// The URL is only kept and logged, and bundles are read from BundlesRoot whatever it
			// says, unlike the sample manager, which downloads bundles from this URL.
			sourceURL = url;
			Debug.Log("[AssetBundles] source " + url + " (read from " + BundlesRoot + ")");
		}

		/// <summary>Becomes IsInitialized on a later frame. Returns null: callers do not use the result.</summary>
		public static object Initialize()
		{
			IsInitialized = false;
			PlayerLoop.RunOnMainThread(() => {
				if (Directory.Exists(BundlesRoot)) {
					IsInitialized = true;
					Debug.Log("[AssetBundles] initialized");
				}
				else {
					m_DownloadingErrors["Bundles"] = "no bundles folder at " + BundlesRoot;
				}
			});
			return null;
		}

		public static void LoadAssetBundle(string assetBundleName)
		{
			if (loadedBundles.ContainsKey(assetBundleName) || m_DownloadingBundles.Contains(assetBundleName)) {
				return;
			}
			m_DownloadingBundles.Add(assetBundleName);
		}

		public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
		{
			if (m_DownloadingErrors.TryGetValue(assetBundleName, out error)) {
				return null;
			}
			LoadedAssetBundle bundle;
			// There is no dependency check here, whereas the sample manager also answers null
			// until every dependency of the bundle is loaded.
			return loadedBundles.TryGetValue(assetBundleName, out bundle) ? bundle : null;
		}

		static void LoadNextBundle()
		{
			if (m_DownloadingBundles.Count == 0) {
				return;
			}
			string name = m_DownloadingBundles[0];
			m_DownloadingBundles.RemoveAt(0);
			string folder = Path.Combine(BundlesRoot, name);
			if (Directory.Exists(folder)) {
				loadedBundles[name] = new LoadedAssetBundle(new AssetBundle(folder));
				Debug.Log("[AssetBundles] loaded " + name);
			}
			else {
				m_DownloadingErrors[name] = "bundle folder not found: " + folder;
			}
		}
	}
}
