/*
 * Downloads Unity asset bundles through WWW coroutines, keeps each one in a static dictionary
 * keyed by bundle name plus version, and serves assets from whichever loaded bundle holds a given
 * name. A "path" bundle read from streaming assets supplies JSON that fills assetPath.
 * GetBundleInfoFromName searches that data for each bundle's version, local flag and relative url.
 * _DownloadAssetBundle builds the download url from that entry and stores the result, and the
 * lookup, load and unload methods read the same dictionary. SceneLoad combines a download with an
 * async asset load behind an enumerator that a coroutine can yield on.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// Shape of the JSON held in the "path" text asset. JsonUtility fills these fields by matching
/// names.
/// </summary>
[Serializable]
public class URLAssetPath
{
    public string version;
    public string baseurl;
    public List<BundleDL> bundles;
}
[Serializable]
public class BundleDL
{
    public string name;
    /// <summary>
    /// Nonzero means the bundle is read from streaming assets. Zero means it is fetched from
    /// baseurl.
    /// </summary>
    public int isLocal;
    /// <summary>
    /// Combined with name to form the dictionary key, and passed to Caching.IsVersionCached.
    /// </summary>
    public int version;
    public string url;
}

public static class AssetBundleManager
{
    /// <summary>
    /// A loaded bundle, together with the full url and version it was downloaded from.
    /// </summary>
    private class AssetBundleRef
    {
        public AssetBundle assetBundle = null;
        public int version;
        public string url;

        public AssetBundleRef(string strUrlIn, int intVersionIn)
        {
            url = strUrlIn;
            version = intVersionIn;
        }
    };

    /// <summary>
    /// The key is the bundle name with the version appended, so "ui" at version 3 is stored under
    /// "ui3".
    /// </summary>
    private static Dictionary<string, AssetBundleRef> dictAssetBundleRefs;

    /// <summary>
    /// _DownloadPathAssetBundle replaces this whole object. Until then its bundles list is null, so
    /// name-only lookups need that download to have finished.
    /// </summary>
    static URLAssetPath assetPath = new URLAssetPath();

    static AssetBundleManager()
    {
        dictAssetBundleRefs = new Dictionary<string, AssetBundleRef>();
    }

    /// <summary>
    /// Returns null when this name and version pair was never downloaded or has been unloaded.
    /// </summary>
    public static AssetBundle GetAssetBundle(string bundleName, int version)
    {
        string keyName = bundleName + version.ToString();
        AssetBundleRef abRef;
        if (dictAssetBundleRefs.TryGetValue(keyName, out abRef))
            return abRef.assetBundle;
        else
            return null;
    }

    public static AssetBundle GetAssetBundle(string bundleName)
    {
        // The version comes from the path data, so this finds only the version that the data
        // currently lists.
        BundleDL bundleInfo = GetBundleInfoFromName(bundleName);

        return GetAssetBundle(bundleName,bundleInfo.version);
    }
    public static AssetBundle GetAssetBundleFromObjectName(string objectName)
    {
        // Scans a copy of the keys and returns the first bundle that lists objectName. If several
        // bundles hold that name, the winner depends on the dictionary's enumeration order.
        List<string> keys = new List<string>(dictAssetBundleRefs.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            if (dictAssetBundleRefs[keys[i]].assetBundle.Contains(objectName))
            {
                return dictAssetBundleRefs[keys[i]].assetBundle;
            }
        }
        return null;
    }

    public static UnityEngine.Object GetAsset(string name, System.Type objectType)
    {
        List<string> keys = new List<string>(dictAssetBundleRefs.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            if (dictAssetBundleRefs[keys[i]].assetBundle.Contains(name))
            {
                // This is a synchronous load from the first bundle that lists the name.
                UnityEngine.Object item = dictAssetBundleRefs[keys[i]].assetBundle.LoadAsset(name, objectType);
                // A null load makes ChangeType return null, so the scan goes on to any other
                // bundle that lists the same name.
                if (Convert.ChangeType(item, objectType) != null)
                {
                    
                    return item;
                }
                  
                
            }
        }

        return null;
    }
    public static AssetBundleRequest GetAssetAsync(string name, System.Type objectType)
    {
        List<string> keys = new List<string>(dictAssetBundleRefs.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            if (dictAssetBundleRefs[keys[i]].assetBundle.Contains(name))
            {
                // Returns the pending request at once, and the caller polls or yields it. The
                // method returns null when no loaded bundle holds the name.
                AssetBundleRequest Request = dictAssetBundleRefs[keys[i]].assetBundle.LoadAssetAsync(name, objectType);
                return Request;
            }
        }

        return null;
    }

    public static UnityEngine.Object[] GetAllAsset(string name, System.Type objectType)
    {
        List<string> keys = new List<string>(dictAssetBundleRefs.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            if (dictAssetBundleRefs[keys[i]].assetBundle.Contains(name))
            {
                // Returns the main asset together with its sub-assets, such as sprites sliced from
                // one texture.
                return dictAssetBundleRefs[keys[i]].assetBundle.LoadAssetWithSubAssets(name, objectType);
            }
        }

        return null;
    }

    //Load a AssetBundle And Include Its Dependencies.
    public static IEnumerator _DownloadAssetBundle(string assetName)
    {
        // The name is resolved through the path data, and the key is built the same way
        // GetAssetBundle builds it.
        BundleDL bundleInfo = GetBundleInfoFromName(assetName);
        string keyName = bundleInfo.name + bundleInfo.version.ToString();

		//Is it already loaded.
		if (dictAssetBundleRefs.ContainsKey(keyName))
		{
            yield break; //Silently ignore multiple loads.
		}

		//Calculate the exact url to download from.
		string downloadPath = string.Empty;

        //we are bundled locally
        if (bundleInfo.isLocal != 0)
        {
            DebugTool.Log("Bundle is local " + assetName, null);
            // For example: streamingAssetsPath + "/AssetBundles/android/" + url, with
            // ".assetbundle" added below.
            downloadPath = Application.streamingAssetsPath + "/AssetBundles/" + GetLocalBundlePlatformFolder() + bundleInfo.url;

            if (!downloadPath.ToLower().Contains("http") && !downloadPath.ToLower().Contains("file"))
            {
                downloadPath = "file://" + downloadPath;
            }
        }
        else
        {
            DebugTool.Log("not local"+ assetName, null);
            downloadPath = assetPath.baseurl + bundleInfo.url;
        }

        // The same ".assetbundle" suffix goes on both local and remote urls.
        downloadPath += GetBundlePlatformSuffix();

        DebugTool.Log("get bundle from " + downloadPath, null);

        // This only logs. The plain WWW request below runs in either case.
        if (Caching.IsVersionCached(downloadPath, bundleInfo.version))
        {
            DebugTool.Log("Assets already cached " + bundleInfo.name + " " + bundleInfo.version,null);

        }
		using (WWW www = new WWW(downloadPath))
		{
			// Suspends the coroutine until the request finishes, whether it succeeds or fails.
			yield return www;

			//Check Error.
			if (www.error != null)
			{
                DebugTool.Log("<color=red>WWW</color> download:" + www.error,null);
				www.Dispose();
				// Nothing is stored on failure, so a later call tries the download again.
				yield break;
			}

			// The stored url includes the suffix, and the entry's version matches the key suffix.
			AssetBundleRef abRef = new AssetBundleRef(downloadPath, bundleInfo.version);
			abRef.assetBundle = www.assetBundle;
		   	dictAssetBundleRefs.Add(keyName, abRef);
            DebugTool.Log("bundle download complete " + assetName,null);
            // unload
            www.Dispose();
        }
	}

    //coroutines

    public abstract class LoadNumerator : IEnumerator
    {
        /// <summary>
        /// Called by MoveNext each frame until IsDone. Returning true ends the enumeration early.
        /// </summary>
        public abstract bool Update();

        public abstract bool IsDone();

        public abstract float Progress();

        protected LoadNumerator()
        {
        }

        public object Current
        {
            get
            {
                return null;
            }
        }

        public bool MoveNext()
        {
            // Keeps a yielding coroutine waiting: while not done, an Update that returns false
            // gives MoveNext true, so the coroutine waits another frame.
            return IsDone() ? false : !Update();
        }

        public void Reset()
        {
        }
    }
    public class SceneLoad : LoadNumerator
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected string m_DownloadingError;
        protected AssetBundleRequest m_Request;
        protected bool m_Downloaded;

        public SceneLoad(MonoBehaviour caller,string bundleName, string assetName
            )
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            // The download runs as a coroutine on caller, so caller has to be an active
            // MonoBehaviour.
            caller.StartCoroutine(downloadAsset(caller,m_AssetBundleName));
            
        }

        public override bool Update()
        {
            // Once the request exists, Update only waits, and IsDone decides when the enumeration
            // ends.
            if (m_Request != null)
                return false;

            if (!m_Downloaded)
                return false;

            // If the download failed, no bundle is stored. Update then returns true and the
            // enumeration stops with no request, so IsDone stays false and Progress stays 0.
            AssetBundle bundle = AssetBundleManager.GetAssetBundle(m_AssetBundleName);
            
            if (bundle != null)
            {
                // The asset is loaded by name only, without a type.
                m_Request = bundle.LoadAssetAsync(m_AssetName);
                return false;
            }
            else
                return true;
        }

        public override bool IsDone()
        {
            return  m_Request != null && m_Request.isDone;
        }

        public override float Progress()
        {
            // Progress reads 0 until the request exists, then follows the request's progress from
            // 0 to 1.
            if (m_Request == null)
                return 0;

            return m_Request == null ? 0f : m_Request.progress;
        }
        protected IEnumerator downloadAsset(MonoBehaviour caller, string name)
        {

            // Waits for the download coroutine whether it succeeded or failed, then lets Update
            // try the bundle lookup.
            yield return caller.StartCoroutine(AssetBundleManager._DownloadAssetBundle(m_AssetBundleName));
            m_Downloaded = true;

        }
    }


    //load bundle path (us) and populate information used on download.
    public static IEnumerator _DownloadPathAssetBundle()
    {
       

        DebugTool.Log("Get Path bundle " + GetPathAssetURL(),null);
        
        // The path bundle is always read from the local streaming assets folder.
        using (WWW www = new WWW(GetPathAssetURL()))
        {
            yield return www;

            //Check Error.
            if (www.error != null)
            {
                DebugTool.Log("<color=red>WWW</color> download:" + www.error,null);
                // On error, assetPath keeps its previous contents.
                yield break;
            }

            // Path data is loaded only when the bundle holds a text asset named "path".
            if(www.assetBundle.Contains("path"))
            {
                DebugTool.Log("found path text",null);
                TextAsset t = www.assetBundle.LoadAsset("path", typeof(TextAsset)) as TextAsset;
               
                // Replaces assetPath entirely. The JSON keys have to match version, baseurl and
                // bundles.
                assetPath = JsonUtility.FromJson<URLAssetPath>(t.text);
                DebugTool.Log("Asset Path Success " + assetPath.bundles.Count,null);
                // Unload(true) frees the bundle and the TextAsset loaded from it. The parsed data
                // no longer depends on either.
                www.assetBundle.Unload(true);
                www.Dispose();
            }
        }

        
    }

    public static void Unload(string assetName,int version, bool allObjects)
    {
        
        // Does nothing if this name and version pair is not loaded.
        string keyName = assetName + version.ToString();

        AssetBundleRef abRef;
        if (dictAssetBundleRefs.TryGetValue(keyName, out abRef))
        {
           
		    // With allObjects true, assets already loaded from the bundle are destroyed as well.
		    abRef.assetBundle.Unload(allObjects);
            abRef.assetBundle = null;
		    dictAssetBundleRefs.Remove(keyName);
        }
	}

    public static void Unload(string assetName, bool allObjects)
    {
        BundleDL bundle = GetBundleInfoFromName(assetName);
        // Unloads the version that the path data currently lists.
        Unload(assetName, bundle.version,allObjects);
    }

    //Load a level from bundle
    public static LoadNumerator LoadLevelAsync(MonoBehaviour caller, string assetBundleName, string levelName)
    {

        // The caller yields the returned enumerator inside a coroutine.
        return new SceneLoad(caller, assetBundleName, levelName);
    }

    public static void LoadSceneAsset(string bundleName, string sceneName)
    {
        BundleDL info = GetBundleInfoFromName(bundleName);
        // The bundle has to be downloaded already, at the version the path data lists. The loaded
        // object is discarded.
        AssetBundle bundle = GetAssetBundle(info.name, info.version);

        //this will load the scene into memory 
        bundle.LoadAsset(sceneName);
        
    }

    static BundleDL GetBundleInfoFromName(string bundleName)
    {
        // Returns the first entry with an exact, case-sensitive name match, or null when there is
        // none.
        for (int i = 0; i < assetPath.bundles.Count; i++)
        {
            if (assetPath.bundles[i].name == bundleName)
            {
                DebugTool.Log("found matching bundle " + assetPath.bundles[i].name + " " + assetPath.bundles[i].isLocal,null);
                return assetPath.bundles[i];
            }
        }

        DebugTool.Log("didn't find matching bundle " + bundleName, null);
        return null;
    }

    #region Private

    static string GetPathAssetURL()
    {
        string url = string.Empty;

        url = Application.streamingAssetsPath + "/AssetBundles/" + GetLocalBundlePlatformFolder() + "path" + ".assetbundle";
        
        if (!url.ToLower().Contains("http") && !url.ToLower().Contains("file"))
        {
            url = "file://" + url;
        }
        
        return url;
    }

    private static string GetLocalBundlePlatformFolder()
    {

        string platformFolder = string.Empty;

        // Returns the same folder on every platform.
        platformFolder = "android/";

        return platformFolder;
    }
	
	static string GetBundlePlatformSuffix()
	{

        string suffix = string.Empty;
		
		suffix += ".assetbundle";
		
		return suffix;
	}

    #endregion

}
