/*
 * Loads Unity asset bundles from the persistent data folder or the packaged data folder, matching
 * language variant suffixes against the bundle manifest, and falls back to Resources when a bundle
 * or the manifest cannot be found. Get finds and caches a bundle, and reads the manifest the first
 * time the "bundle" key is loaded. Load and Load<T> call Get for the target, then for the
 * manifest, then for each dependency, before loading the asset by its file name. Bundles stay in a
 * static cache, keyed without variant suffix, until CleanOne or Clean unloads them. ResOne holds
 * one resource record and converts it to and from a comma-separated line.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Linq;

public class ResLoader : HelixSingleton<ResLoader>
{
    /// <summary>
    /// Suffixes recognised by remapVariant; a bundle name ending in a dot plus any of these is
    /// rewritten to CurrentVariant.
    /// </summary>
    public static List<string> Variants = new List<string>() { "cn", "tw", "jp", "kr", "en" };
    /// <summary>
    /// Read once at static initialisation; callers append it after a dot, so "cn" gives ".cn".
    /// </summary>
    public static string CurrentVariant = VersionInf.inf.variant; 

	//以包名为key储存assetbundle对象
    static Dictionary<string, AssetBundle> cache = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Keyed by the full path passed to GetAsset; Clean does not empty it.
    /// </summary>
    static Dictionary<string, UnityEngine.Object> asset_cache = new Dictionary<string, UnityEngine.Object>();
    /// <summary>
    /// Filled lazily from the manifest by Get and emptied by Clean, so the next Get refills it.
    /// </summary>
    static List<string> _allBundleName = null;

    /// <summary>
    /// Searched before PATH_STREAMING in Get, so a bundle file here takes precedence over one with
    /// the same name under the data folder.
    /// </summary>
    public static readonly string PATH_PERSISTENT = Application.persistentDataPath + "/Res/";
    public static readonly string PATH_STREAMING = Application.dataPath + "/assets/Res/";

    /// <summary>
    /// Set by Get when the "bundle" key is first loaded and reset only by Clean; the Load methods
    /// use it for dependency lookup.
    /// </summary>
    public static AssetBundleManifest AssetMain = null;
    
    public static UnityEngine.Object GetAsset(AssetBundle b, string path)
    {
        // Results are cached by the full path, so the same path returns the first object loaded,
        // while it has not been destroyed, even if a different bundle is passed later.
        if (asset_cache.ContainsKey(path) && asset_cache[path] != null)
        {
            return asset_cache[path];
        }

        string[] ts = path.Split('/');
        // Only the last path segment names the asset, e.g. "ui/icons/star" loads "star".
        string name = ts.Length <= 1 ? ts[0] : ts[ts.Length - 1];

        UnityEngine.Object o = b.LoadAsset(name);

        asset_cache[path] = o;
        
        return o;
    }

    /// <summary>
    /// Never returns null, so callers can test Count directly.
    /// </summary>
    static List<string> allBundleName
    {
        get
        {
            if (_allBundleName == null)
            {
                _allBundleName = new List<string>();
            }
            return _allBundleName;

        }
        set { _allBundleName = value; }
    }

	/// <summary>
	/// 获取Bundle AB包
	/// </summary>
	/// <returns>The bundle.</returns>
	/// <param name="key">Key.</param>
    public static AssetBundle Get(string key,out bool skip)
    {
        string v = "." + CurrentVariant; 
        // The list is built once, on the first call after the manifest exists; while it is empty
        // the variant rewrite below is skipped.
        if (AssetMain != null && allBundleName.Count == 0)
        {
            allBundleName = AssetMain.GetAllAssetBundles().ToList();
        }
        if (allBundleName.Count > 0 && key != "bundle")
        {
            string variantTPL = string.Empty;
            // If the exact key is not a known bundle, the variant suffix is toggled: with variant
            // "cn", "ui/main.cn" becomes "ui/main" and "ui/main" becomes "ui/main.cn". The toggled
            // name is not checked against the list, and the key "bundle" is never rewritten.
            if (key.Contains(v) && !allBundleName.Exists(o => o == key))
            {
                variantTPL = key.Replace(v, string.Empty);
            }
            else if (!key.Contains(v) && !allBundleName.Exists(o => o == key))
            {
                variantTPL = key + v;
            }
            key = !string.IsNullOrEmpty(variantTPL) ? variantTPL : key;
        }
        skip = false;
        
	    Func<string,string,AssetBundle> load = (p,k) =>
	    {
		    // Cache keys drop the variant suffix, so "ui/main" and "ui/main.cn" share one entry,
		    // and a cached bundle is returned before any file is opened.
		    string akey = k.Replace("."+CurrentVariant, string.Empty);
			if (cache.ContainsKey(akey))
			{
				return cache[akey];
			}
		    AssetBundle ab = AssetBundle.LoadFromFile(p );
			if (ab == null) 
			{
				return null;
			}
			
			if (!cache.ContainsKey(akey)) 
			{
				cache.Add (akey, ab);
			}
			
			// Uses the outer key, so the manifest is read only from the bundle loaded for
			// "bundle".
			if(AssetMain == null && key == "bundle") {
				AssetMain = ((AssetBundleManifest)ab.LoadAsset( "AssetBundleManifest")) ;
			}
		    return ab;
	    };

	    // There are four attempts in order: persistent, packaged, then both again with the variant
	    // suffix appended. The first non-null bundle wins, and null is returned if all fail.
	    AssetBundle a =  load(PATH_PERSISTENT + key, key);
	    if (a == null)
	    {
		    a = load(PATH_STREAMING + key,key);
	    }
	    if (a == null)
	    {
		    a = load(PATH_PERSISTENT + key+ v, key+ v);
	    }
	    if (a == null)
	    {
		    a = load(PATH_STREAMING + key+ v, key+ v);
	    }
	    return a;
    }


	/// <summary>
	/// 清理 指定资源 
	/// </summary>
	/// <param name="name">Name.</param>
	public static void CleanOne(string name)
	{
		// Cache keys are lowercase and carry no variant suffix, so the name must match that form.
		name = name.ToLower ();

		if (cache != null) 
		{
			string key = string.Empty;
			foreach (string o in cache.Keys) 
			{
				if (o == name) 
				{
					AssetBundle a = cache [o];
					if (a != null) 
					{
                        key = o;
						// Unload(true) also destroys objects already loaded from this bundle.
						a.Unload (true);
                        
					}
				}
			}

            // Removal happens after the loop because changing a Dictionary while enumerating its
            // keys throws.
            if (!string.IsNullOrEmpty(key) && cache.ContainsKey(key))
            {
                cache.Remove(key);
            }
		}
	}

	/// <summary>
	/// 清理加载资源
	/// </summary>
	public static void Clean()
	{
        AssetMain = null;
        allBundleName.Clear();
        
		if (cache != null) 
		{
			foreach (AssetBundle a in cache.Values) 
			{
				if (a != null) 
				{
					// Unload(false) frees the bundle but keeps objects already loaded from it
					// alive.
					a.Unload (false);
				}
			}
			cache.Clear();
		}
	}
    
    public static string remapVariant(string input)
    {
        var result = input;
        // If the name ends with any known variant, everything after the last dot is replaced: with
        // CurrentVariant "cn", "fonts/main.jp" becomes "fonts/main.cn". Other names are returned
        // unchanged.
        var del = Variants.FindAll(o => result.EndsWith("."+o)).Count > 0;
        if (del)
        {
            result = result.Substring(0, result.LastIndexOf(".") + 1) + CurrentVariant;
        }
        
        return result;
    }

	/// <summary>
	/// 加载Assstb Bundle里面的指定资源
	/// </summary>
	/// <returns>The.</returns>
	/// <param name="path">Path.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T Load<T>(string path) where T : UnityEngine.Object
	{
		// The lowercased key is used for bundle lookup, while the Resources fallback receives the
		// original path.
		string key = path.ToLower ();
		bool skip = false;
		AssetBundle a = Get(key, out skip);

		if (a == null ) 
		{
			return Resources.Load<T>(path);
		}

		if (a != null) 
		{
			bool s = false;
			
			// Loading "bundle" ensures AssetMain is set; without it the dependency query cannot
			// run, so Resources is used instead.
			AssetBundle t = Get("bundle", out s);
			if (t == null) 
			{
				return Resources.Load<T>(path);
			}

			// Dependencies are looked up under the key if the manifest lists it, otherwise under
			// the key with the variant suffix. Each dependency is loaded into the cache so that
			// the asset's references resolve.
			string[] names = AssetMain.GetAllDependencies(AssetMain.GetAllAssetBundles().Contains(key) ? key : key + "." + CurrentVariant);
			List<AssetBundle> toUnloadDeps = new List<AssetBundle>();
			if (names.Length > 0) {
				for (int i = 0; i < names.Length; i++)
				{
                    
					bool s1 = false;
					AssetBundle d = Get(remapVariant(names[i]), out s1);
					if (s1 && !toUnloadDeps.Contains(d)) toUnloadDeps.Add(d);
				}
			}

			string[] ts = key.Split('/');
			string name = ts.Length <= 1 ? ts[0] : ts[ts.Length - 1];
            // Data files are looked up with an extra extension: "cfg/new_data/items.json" loads
            // "items.json.txt", "heroes.json" gets ".txt" in any folder, and ".bin" under new_data
            // gets ".bytes".
            if (name.EndsWith(".json")) 
            {
                if (key.Contains("new_data") || name == "heroes.json") 
                {
                    name = name + ".txt";
                }
            }
		    if (name.EndsWith(".bin") && key.Contains("new_data"))
		    {
		        name = name + ".bytes";
		    }

            var o = a.LoadAsset(name);
			
			toUnloadDeps.ForEach(o1 => {
				o1.Unload(false);
			});

            if (skip)
            {
                a.Unload(false);
            }

			// The cast yields null if the asset is missing or is not a T.
			return o as T;
		}

		return null;
	}

	/// <summary>
	/// 加载Assetbundle里面的Object
	/// </summary>
	/// <returns>The.</returns>
	/// <param name="path">Path.</param>
	public static UnityEngine.Object Load(string path)
	{
		// Follows the same steps as Load<T> but returns the asset untyped.
		string key = path.ToLower ();
		bool skip = false;
		AssetBundle a = Get(key,out skip);

		if (a == null ) 
		{
			return Resources.Load(path);
		}

		if (a != null) 
		{
			bool s = false;
			AssetBundle t = Get("bundle", out s);
			if (t == null) 
			{
				return Resources.Load(path);
			}


			string[] names = AssetMain.GetAllDependencies(AssetMain.GetAllAssetBundles().Contains(key) ? key : key + "." + CurrentVariant);
            
			List<AssetBundle> toUnloadDeps = new List<AssetBundle>();
			if (names.Length > 0) {
				for (int i = 0; i < names.Length; i++)
				{
					bool s1 = false;

					AssetBundle d = Get(remapVariant(names[i]), out s1);
					if (s1 && !toUnloadDeps.Contains(d)) toUnloadDeps.Add(d);
				}
			}

			string[] ts = key.Split('/');
			string name = ts.Length <= 1 ? ts[0] : ts[ts.Length - 1];

            if (name.EndsWith(".json")) 
            {
                if (key.Contains("new_data") || name == "heroes.json") 
                {
                    name = name + ".txt";
                }
                
            }
		    if (name.EndsWith(".bin") && key.Contains("new_data"))
		    {
		        name = name + ".bytes";
		    }
			var o = a.LoadAsset(name) ;


			toUnloadDeps.ForEach(o1 => {
				o1.Unload(false);
			});


            if (skip)
            {
                a.Unload(false);
            }


			return o ;
            

		}

		return null;
	}
}


/// <summary>
/// Describes one resource by name, parent, hash and size, stored as one comma-separated line.
/// </summary>
public class ResOne {

	public string name = string.Empty;
	public string parent = string.Empty;
	public string hash = string.Empty;
	public int size;
	public string code
	{
		get{
			// Produces "name,parent,hash,size", the format the string constructor parses back.
			return string.Format("{0},{1},{2},{3}", name, parent, hash, size);
		}
	}

	public ResOne()
	{
	}

	public ResOne(string n,string p ,string h,int s)
	{
		name = n;
		parent = p;
		hash = h;
		size = s;
	}

	public ResOne(string config)
	{
		if (string.IsNullOrEmpty (config)) 
		{
			return;
		}

		string[] names = config.Split (',');
		// Any other field count, such as a field that contains a comma, leaves every field at its
		// default; a non-numeric size becomes 0.
		if (names != null && names.Length == 4) 
		{
			name = names[0];
			parent = names[1];
			hash = names[2];

			int si = 0;
			int.TryParse(names[3], out si);

			size = si;
		}
	}

	
}
