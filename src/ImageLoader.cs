using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One image: the URL it is downloaded from and the local file it is kept in. Without a URL the
/// path is a resource path.
/// </summary>
public class ImageLoaderInfo
{
    public string url;
    public string path;

    public ImageLoaderInfo(string url, string path)
    {
        this.url = url;
        this.path = path;
    }
}

/// <summary>
/// Downloads the server's banner and icon images into persistentDataPath once, and puts them on
/// UITextures.
/// </summary>
public class ImageLoader : MonoBehaviour
{
    private static ImageLoader instance;
    public static ImageLoader Instance
    {
        get
        {
            if (instance == null)
            {
                var obj = new GameObject("image_loader");
                instance = obj.AddComponent<ImageLoader>();
            }
            return instance;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// A URL without a path is kept under the URL's hash, as the activities name their files.
    /// </summary>
    static string LocalPath(string url, string path)
    {
        return string.IsNullOrEmpty(path) ? Application.persistentDataPath + "/Image/" + url.GetHashCode() : path;
    }

    /// <summary>
    /// Without a URL the path is loaded from the resources; otherwise the file is downloaded when
    /// missing and then loaded from disk.
    /// </summary>
    public void SetTexture(Transform ts, string path, string url)
    {
        if (ts == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(url))
        {
            ts.DoTexture(path);
            return;
        }
        StartCoroutine(SetTextureYield(ts, LocalPath(url, path), url));
    }

    IEnumerator SetTextureYield(Transform ts, string path, string url)
    {
        if (!File.Exists(path))
        {
            yield return StartCoroutine(DownloadPng(url, path));
        }
        if (!File.Exists(path))
        {
            yield break;
        }
        WWW www = new WWW("file:///" + path);
        yield return www;
        UITexture texture = ts == null ? null : ts.GetComponent<UITexture>();
        if (texture != null && www.error == null && www.texture != null)
        {
            texture.mainTexture = www.texture;
        }
        www.Dispose();
    }

    /// <summary>
    /// Downloads, one after another, every image that has a URL and is not on disk yet.
    /// </summary>
    public IEnumerator DownloadPngsYield(List<ImageLoaderInfo> infos)
    {
        foreach (var info in infos)
        {
            if (string.IsNullOrEmpty(info.url))
            {
                continue;
            }
            string path = LocalPath(info.url, info.path);
            if (!File.Exists(path))
            {
                yield return StartCoroutine(DownloadPng(info.url, path));
            }
        }
    }

    IEnumerator DownloadPng(string url, string path)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, www.bytes);
        }
        else
        {
            Debug.Log("image " + url + ": " + www.error);
        }
        www.Dispose();
    }
}
