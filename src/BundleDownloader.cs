/*
 * Downloads and unpacks one archive per run of the download coroutine, keeping progress in
 * PlayerPrefs so a later run can continue. The stored finished value counts completed steps,
 * starting at -1, and picks the archive urls[Count - finished - 1], so archives are taken from the
 * last entry toward the first. A failed fetch or extraction retries the same archive from the next
 * base URL that ResUpdate offers, for as long as it offers one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BundleDownloader
{
    const string finishedKey = "finished";
    const string totalKey = "total";
    public int downloadnum = 0 ;
    public static bool downloaded {
        get {
            bool ret = false;
            if (PlayerPrefs.HasKey(finishedKey) && PlayerPrefs.HasKey(totalKey)) {
                var finished = PlayerPrefs.GetInt(finishedKey);
                var total = PlayerPrefs.GetInt(totalKey);

                // With 3 archives the three successful calls store 0, 1 and 2 in turn, and 2 >= 3
                // - 1 then reports the download as complete.
                if (finished >= 0 && finished >= total - 1) {
                    ret = true;
                }
            }
            return ret;
        }
    }

    public float totalSize {
        get;
        private set;
    }

    public float currentDownloaded {
        get;
        private set;
    }

    public float current {
        get {
            // bytesDownloaded is divided as an integer, so the archive in flight adds only whole
            // millions of bytes.
            return currentDownloaded + (www != null ? www.bytesDownloaded / 1000 / 1000 : 0);
        }
    }

    public bool failed {
        get;
        private set;
    }

    WWW www;

    public IEnumerator download(string prefix, List<CommandDataObjects.Zipinfo> urls, string str)
    {
        currentDownloaded = 0;
        totalSize = 0;
        failed = false;
        PlayerPrefs.SetInt(totalKey, urls.Count);

        int finished = -1;
        if (PlayerPrefs.HasKey(finishedKey)) {
            finished = PlayerPrefs.GetInt(finishedKey);
        }
        for (int i = 0; i < urls.Count; i++) {
            totalSize += urls[i].size;
        }
        for (int i = 0; i < finished && i < urls.Count; i++) {
            currentDownloaded += urls [i].size;
        }
        // Example with 3 archives and no stored key: finished goes from -1 to 0, downloadnum is 3
        // and urls[2] is fetched; the next call reaches urls[1].
        finished++;
        downloadnum =urls.Count - finished ;
        Debug.Log(downloadnum+"----");
        if ((downloadnum-1 >= 0) && (downloadnum <= urls.Count)) {
          var info = urls[downloadnum-1];
          string target = Application.persistentDataPath + "/" + info.path;
          www = new WWW(prefix + info.file);

          LoadingScript loading = GameObject.FindObjectOfType<LoadingScript>();
          if( loading != null ){
            // When a loading screen exists, its progress coroutine is awaited before the request
            // itself.
            yield return loading.downloadUpdate(www, str, info.size);
          }

          yield return www;
          if (www.error == null) {
            byte[] data = www.bytes;
            // Only a return value of 1 counts as a successful extraction into the persistent data
            // path.
            int ret = lzip.decompress_File(null, target, new int[1], data);
            if( ret != 1 ){
              failed = true;
            }
            else{
              downloadnum--;
            }
          } else {
            failed = true;
          }
          System.GC.Collect();
          System.GC.WaitForPendingFinalizers();

          if (!failed) {
            PlayerPrefs.SetInt(finishedKey, finished);
            PlayerPrefs.Save();
            currentDownloaded += info.size;
          }

          if (failed) {
            string urlnext = ResUpdate.urlNextab(false);
            if (string.IsNullOrEmpty(urlnext) == false) {
                yield return download(urlnext, urls, str);
            }
          }
        }

        yield return 0;
    }
}
