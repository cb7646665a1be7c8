/*
 * Displays a notice image from the URL stored in player data, caching the downloaded picture under
 * persistentDataPath/ImageCache in a file named by the URL's hash code. Start hides the children
 * and either begins loading or destroys the panel when there is no URL or no texture widget. Both
 * loaders size the texture and collider to the image and then reveal the children.
 */
using UnityEngine;
using System.IO;
using System.Collections;
/// <summary>
/// 公告面板
/// </summary>
public class NoticePanel : MonoBehaviour
{
    UITexture texture;
    string path;
    /// <summary>
    /// Read once, when the component is constructed, so later changes to noticeURL do not reach
    /// this panel.
    /// </summary>
    string url = PlayerData.Instance.noticeURL;

    // Use this for initialization
    void Start()
    {
        path = Application.persistentDataPath + "/ImageCache/";
        NGUITools.SetActiveChildren(gameObject, false);
        Transform tran = transform.Find("Panel/Notice/bg");
        if (tran != null)
            texture = tran.GetComponent<UITexture>();

        //如果url不是空字符串，言情图片显示
        if (texture != null && url != string.Empty)
            setImage();
        else //如果是空字符串，直接关闭自己
            Destroy(gameObject);
    }

    void setImage()
    {
        // The cache file name is the URL's hash code, so a URL that has been seen before is read
        // from disk instead of the network.
        if (!File.Exists(path + url.GetHashCode()))
            StartCoroutine(downloadImage());
        else
            StartCoroutine(loadLocalImage());
    }

    //下载图片
    IEnumerator downloadImage()
    {
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);

        WWW www = new WWW(url);

        yield return www;

        if (www.error == null && www.texture != null)
        {
            Texture2D image = www.texture;
            byte[] pngData = image.EncodeToPNG();
            // The image is re-encoded as PNG before it is written, so the cache holds PNG data
            // whatever format the server sent.
            File.WriteAllBytes(path + url.GetHashCode(), pngData);
           
            resetBgSize(image.width, image.height);
            texture.mainTexture = image;
        }
        // Children are revealed even when the download fails; the texture then keeps its previous
        // content.
        NGUITools.SetActiveChildren(gameObject, true);
    }

    //从本地加载图片
    IEnumerator loadLocalImage()
    {
        WWW www = new WWW("file:///" + path + url.GetHashCode());

        yield return www;

        if (www.error == null && www.texture != null)
        {
            Texture2D image = www.texture;
            
            resetBgSize(image.width, image.height);
            texture.mainTexture = image;
        }
        NGUITools.SetActiveChildren(gameObject, true);
    }

    /// <summary>
    /// 点击关闭，返回游戏
    /// </summary>
    public void OnBack()
    {
        Destroy(gameObject);
    }


    //调整brackground的长宽
    void resetBgSize(int width, int height)
    {
        texture.width = width;
        texture.height = height;

        //////调整notice 区域，图片显示
        Transform innerPanel = transform.Find("Panel/Notice");
        BoxCollider coll = innerPanel.GetComponent<BoxCollider>();
        coll.size = new Vector2(width, height);

        // The collider keeps its X centre, and its Y centre moves down by half the height from an
        // offset of 346. For example, a height of 400 gives a Y centre of 146.
        coll.center = new Vector2(coll.center.x, -height / 2f + 346);
    }

}
