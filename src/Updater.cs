/*
 * Keeps a downloaded data patch under the persistent data path in step with the server.
 * UpdateData, run as a coroutine, wipes the patch when the server sends no version, or, when
 * checkIfNeedsUpdate agrees, tries each URL in turn until one archive downloads and unpacks, then
 * stores the server version in PlayerData. checkIfNeedsUpdate first lets confirmIfNeedsClean wipe
 * a stale patch, then compares version parts and an MD5 digest of the local files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using CommandDataObjects;
using UnityEngine.UI;

public class Updater {

    public List<string> updateURLs;

    public bool failed = false;

    private string localDataPath = Application.persistentDataPath + "/new_data";

    public IEnumerator UpdateData(SystemCheckfileResponce checkInfo) {
        updateURLs = checkInfo.data.urls != null ? checkInfo.data.urls : new List<string>();

        if (String.IsNullOrEmpty(checkInfo.data.version)) {
            cleanDataPatch();
        }
        else if (checkIfNeedsUpdate(checkInfo.data.verify, checkInfo.data.version) && updateURLs.Count > 0) {
            failed = false;
            string unpackPath = localDataPath;
            int unzipErrcode = 1;

            foreach (string url in updateURLs) {

                Debug.Log("download data: " + url);

                var www = new WWW(url);

                LoadingScript loading = UnityEngine.Object.FindObjectOfType<LoadingScript>();
                if (loading != null) {
                    // The size is divided by 1000 twice, e.g. 25000000 is passed as 25.
                    yield return loading.downloadUpdate(www, StrUtil.GetText("str_10277"), checkInfo.data.size / 1000 / 1000);
                }


                yield return www;
                if (www.error == null) {

                    byte[] data = www.bytes;

                    //返回为1 代表正常
                    unzipErrcode = lzip.decompress_File(null, unpackPath, new int[] { 0 }, data);

                    if (unzipErrcode != 1) {
                        failed = true;
                        UnityEngine.Debug.Log("unzip err : " + unzipErrcode);
                    }
                    else {
                        failed = false;
                        // The first URL that downloads and unpacks ends the loop; later URLs are
                        // tried only after a failure.
                        break;
                    }

                }
                else {
                    UnityEngine.Debug.Log(www.error);
                    failed = true;
                }

                www.Dispose();
                www = null;
            }

            // If every URL failed, the stored data version is left unchanged.
            if (!failed) {
                PlayerData.Instance.dataVersion = checkInfo.data.version;
            }
        }

        yield return 0;
    }

    public bool checkIfNeedsUpdate(string checksum, string serVersion) {
        confirmIfNeedsClean(serVersion);
        failed = false;
        string[] serList = serVersion.Split('.');
        string[] localList = VersionInf.inf.version.Split('.');
        bool ok = true;
        try {
            if (serList.Length > 3 && localList.Length > 2) {
                for (int i = 0; i < 3; i++) {
                    if (int.Parse(serList[i]) != int.Parse(localList[i])) {
                        UnityEngine.Debug.Log("服务器数据包和客户端大版本号不一致");
                        return false;
                    }
                }
            }

        } catch (Exception e) {
            UnityEngine.Debug.Log(e);
        }

        // Equal checksums mean the local patch matches and no download is needed.
        if (checksum == this.localDataChecksum)
            ok = false;

        return ok;
    }

    private string localDataChecksum {
        get {
            return getFolderFilesHash(localDataPath, "*.json.txt|*.bin.bytes");
        }
    }

    private void confirmIfNeedsClean(string serVer) {
        string[] localList = PlayerData.Instance.dataVersion.Split('.');
        string[] localList2 = VersionInf.inf.version.Split('.');
        bool shoudClean = false;
        try {
            if (string.IsNullOrEmpty(serVer)) {
                shoudClean = true;
            }

            if (localList.Length > 2 && localList2.Length > 2) {
                for (int i = 0; i < 3; i++) {
                    if (int.Parse(localList[i]) != int.Parse(localList2[i])) {
                        shoudClean = true;
                        break;
                    }
                }
            }
            // cleanDataPatch stores the app version plus ".0", so this check wipes the folder
            // again on each call until a successful update stores the server version.
            if (localList.Length > 3 && localList[3] == "0") {
                shoudClean = true;
            }

            if (shoudClean)
                cleanDataPatch();

        } catch (Exception e) {
            UnityEngine.Debug.Log(e);
        }
    }

    private void cleanDataPatch() {
        try {
            if (Directory.Exists(localDataPath)) {
                DirectoryInfo fd = new DirectoryInfo(localDataPath);
                fd.Delete(true);
            }

        } catch (Exception e) {
            UnityEngine.Debug.Log("cleanDataPatch err : " + e);
        }

        PlayerData.Instance.dataVersion = VersionInf.inf.version + ".0";

    }

    private static String getFolderFilesHash(string folderPath, string pattern) {
        string result;

        try {
            string[] files = Util.GetFiles(folderPath, pattern, SearchOption.AllDirectories);
            var allHashes = new StringBuilder();
            foreach (string file in files) {
                allHashes.Append(getFileHash(file));
            }
            // Per-file hashes are joined in the order Util.GetFiles returns the files and hashed
            // again with Util.md5; any exception yields an empty string.
            result = Util.md5(allHashes.ToString());
        } catch (Exception e) {
            UnityEngine.Debug.Log("[getFolderFilesHash] " + e);
            result = String.Empty;
        }

        return result;
    }

    private static String getFileHash(string filePath) {
        string result;
        try {
            var fileData = new WWW("file:///" + filePath);
            // Blocks until the local file read completes.
            while (!fileData.isDone) { }
            var mdata = fileData.bytes;
            var sha = new MD5CryptoServiceProvider();
            var bHash = sha.ComputeHash(mdata);
            var hashStr = string.Empty;

            foreach (var h in bHash) {
                // Each byte is written in hex without padding, so 0x0A adds "a" and 0xFF adds
                // "ff".
                hashStr = hashStr + Convert.ToString(h, 16);
            }

            result = hashStr;
        } catch (Exception e) {
            UnityEngine.Debug.Log("[getFileHash]" + e);
            result = String.Empty;
        }

        return result;
    }
}
