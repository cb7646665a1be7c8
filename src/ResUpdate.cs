/*
 * Brings a device's downloadable resources up to date with the server before the game continues.
 * Start asks the server for the current asset, data and bundle versions and mirror lists,
 * estimates the download size, waits for the player to accept, then runs the data updater and the
 * bundle downloader before comparing the local and server version lists. The files that differ are
 * fetched one at a time by a callback chain that restarts itself; each is written under the
 * persistent Res folder and recorded in the local version file, and the cached data tables are
 * reloaded at the end. Progress and the final result reach listeners only as strings through
 * OnFinished.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;
using CommandDataObjects;


public class ResUpdate : MonoBehaviour
{
    /// <summary>
    /// Name of the version list. The local copy is stored under this exact name, while the server
    /// copy is requested with "." plus the server's asset version appended.
    /// </summary>
    public static readonly string VERSION_FILE = "resources_info.txt";
    public static string SERVER_RES_URL = string.Empty;
    public static List<string> SERVER_RES_URLS = new List<string>();
    public static List<string> SERVER_RES_URLS_AB = new List<string>();

    /// <summary>
    /// Position in SERVER_RES_URLS, shared by every asset download. urlNext moves it and tryUrl
    /// reads it, so a retry in one download also shifts where the next one starts unless that
    /// download resets with init.
    /// </summary>
    private static int urlIndex = 0;
    /// <summary>
    /// Mirror cursor for the bundle list, moved only by urlNextab.
    /// </summary>
    private static int urlIndexab = 0;
    /// <summary>
    /// Asset version string from the check response, used as the suffix of the server version file
    /// name.
    /// </summary>
    public static string current = string.Empty;

    /// <summary>
    /// Resets the cursor to the first mirror when init is true, otherwise advances it by one, and
    /// returns the mirror now selected. Once the cursor passes the end it returns an empty string,
    /// which callers treat as "no mirrors left". With three mirrors, an init call and then two more
    /// calls give the third mirror, and a further call gives empty.
    /// </summary>
    public static string urlNext(bool init = false)
    {
        if (SERVER_RES_URLS.Count == 0)
        {
            urlIndex = 0;
            return string.Empty;
        }

        if (!init)
        {
            urlIndex++;
        }
        else
        {
            urlIndex = 0;
        }
        return tryUrl;
    }

    /// <summary>
    /// Mirror at the current cursor, or empty when the list is empty or the cursor has run past its
    /// end. Reading it never moves the cursor.
    /// </summary>
    public static string tryUrl
    {
        get
        {
            if (SERVER_RES_URLS.Count == 0)
            {
                return string.Empty;
            }
            return urlIndex < SERVER_RES_URLS.Count ? SERVER_RES_URLS[urlIndex] : string.Empty;
        }
    }

    /// <summary>
    /// Bundle-list counterpart of urlNext, with the same reset, advance and empty-on-exhaustion
    /// rules.
    /// </summary>
    public static string urlNextab(bool init = false)
    {
        if (SERVER_RES_URLS_AB.Count == 0)
        {
            urlIndexab = 0;
            return string.Empty;
        }

        if (!init)
        {
            urlIndexab++;
        }
        else
        {
            urlIndexab = 0;
        }
        return tryUrlab;
    }

    public static string tryUrlab
    {
        get
        {
            if (SERVER_RES_URLS_AB.Count == 0)
            {
                return string.Empty;
            }
            return urlIndexab < SERVER_RES_URLS_AB.Count ? SERVER_RES_URLS_AB[urlIndexab] : string.Empty;
        }
    }

    public static readonly string LOCAL_RES_URL = "file://" + Application.persistentDataPath + "/Res/";
    public static readonly string LOCAL_RES_PATH = Application.persistentDataPath + "/Res/";

    
    #region MonoBehaviour
    /// <summary>
    /// Each step is awaited before the next because later steps read fields set by earlier
    /// callbacks, such as checkInfo, the mirror lists and ServerResVersion.
    /// </summary>
    IEnumerator Start()
    {
        // One-time wipe. On a run where this preference key is absent, the whole Res folder is
        // deleted so every resource is fetched again, and the key is set so later runs skip this
        // step.
        if (!PlayerPrefs.HasKey("1_9"))
        {
            PlayerPrefs.SetInt("1_9", 1);
            DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + "/Res");
            if (di != null && di.Exists)
            {
                di.Delete(true);
            }
        }

        this.LocalResVersion = new List<ResOne>();
        this.ServerResVersion = new List<ResOne>();
        this.NeedDownFiles = new List<ResOne>();

        bool failed = false;

        // The callback fills checkInfo and the mirror lists only when the response code is zero;
        // otherwise they keep their previous values and checkInfo stays null.
        yield return StartCoroutine(
            ServerCommand.create(Command.SystemCheckfile, ServerCommand.URLType.Game)
                .addPostValue<string>("device", Application.platform != RuntimePlatform.Android ? "ios" : "android")
                .addPostValue<string>("version", VersionInf.inf.version)
                .send<SystemCheckfileResponce>((int code, SystemCheckfileResponce obj) => {
                    if (code == 0) {
                        checkInfo = obj;
                        SERVER_RES_URL = obj.assets.url;
                        SERVER_RES_URLS = obj.assets.urls;
                        SERVER_RES_URLS_AB = obj.ab.urls;
                        current = obj.assets.version;
                    }
                })
        );

        // Without a check response the coroutine stops here without raising OnFinished.
        if (checkInfo == null)
        {
            yield break;
        }

        #region Update

        // DATA
        Updater updater = new Updater();
        
        string alert = "str_10480";
        // Estimated download in megabytes of 1,000,000 bytes, shown to the player before anything
        // is fetched.
        float updateSize = 0;

        // res
        updateSize += (float)checkInfo.assets.size / 1000f / 1000f;

        // data
        if (checkInfo.data != null && updater.checkIfNeedsUpdate(checkInfo.data.verify, checkInfo.data.version)) {
            updateSize += (float)checkInfo.data.size / 1000f / 1000f;
        }

        // ab
        bool ignorePatches = false;
        // When bundles have not been downloaded yet and the response lists bundle zips, their
        // sizes are added without scaling. ignorePatches then skips the per-file comparison below,
        // so its byte count is left out of the estimate.
        if (!BundleDownloader.downloaded && checkInfo.ab != null && checkInfo.ab.zips != null)
        {
            foreach (var f in checkInfo.ab.zips)
            {
                updateSize += (float)f.size;
            }
            ignorePatches = true;
        }

        // get local Version
        yield return StartCoroutine(DownLoad(LOCAL_RES_URL, VERSION_FILE, www =>
        {
            // The read is flagged local, so this callback runs even when the read fails. Empty or
            // null text parses to an empty list, which makes every server file count as missing.
            LocalResVersion = ParseVersionFile(www.text);
        }, true));

        // get server Version
        string nextUrl = urlNext(init: true);
        // The cursor is reset to the first mirror. An empty result means the list has no mirrors;
        // then ServerResVersion stays empty and failed stays false.
        if (!string.IsNullOrEmpty(nextUrl))
        {
            // DownLoad moves to the next mirror on each error and calls this callback with the
            // failed request only after the last mirror fails. A set error then marks the update
            // as failed.
            yield return StartCoroutine(DownLoad(nextUrl, VERSION_FILE + "." + current, www =>
            {
                if (www.error == null)
                {
                    ServerResVersion = ParseVersionFile(www.text);

                    // Example: assets.size of 2,500,000 gives 2.5, and a comparison that finds a
                    // 300,000-byte file to replace adds 0.3, so 2.8 is shown to the player.
                    updateSize += (!ignorePatches) ? this.CompareVersion() : 0;
                }
                else
                {
                    failed = true;
                }
            }));
        }

        Debug.Log("-----------" + failed);

        bool confirmed = false;
        // Nothing to fetch skips the prompt entirely.
        if (updateSize <= 0)
        {
            confirmed = true;
        }
        if (updateSize > 0 && !confirmed)
        {
            // Small but nonzero sizes are raised to 0.1 so the prompt never shows 0.0. The accept
            // callback sets confirmed and the decline callback sets failed.
            if (updateSize < 0.1f)
            {
                updateSize = 0.1f;
            }
            Util.Alert(StrUtil.GetText(alert, string.Format("{0:0.0}", updateSize)), true, () =>
            {
                confirmed = true;
            }, () =>
            {
                failed = true;
            });
        }

        // wait for user action
        while (!confirmed && !failed)
        {
            // Polls once per fixed update until one of the alert callbacks sets a flag. A failure
            // before this point ends the wait at once.
            yield return new WaitForFixedUpdate();
        }
        if (!failed)
        {
            // Table data is updated first, and its failure flag decides whether bundles and
            // resource files are attempted at all.
            yield return StartCoroutine(updater.UpdateData(checkInfo));
            failed = updater.failed;

            // bundle
            if (!failed && !BundleDownloader.downloaded && checkInfo.ab.zips != null && checkInfo.ab.zips.Count > 0)
            {
                // downloadnum starts at the zip count and is read back as the number still
                // pending. The loop calls download once per zip, each time from the first bundle
                // mirror with the full zip list, and reports progress as "current mb/total
                // mb_ratio_done_count".
                BundleDownloader downloader = new BundleDownloader();
                downloader.downloadnum = checkInfo.ab.zips.Count;
                for (int i = 0; i < checkInfo.ab.zips.Count; i++)
                {
                    string curProgress = StrUtil.GetText("str_10277") + " ";
                    yield return downloader.download(urlNextab(init: true), checkInfo.ab.zips, curProgress);
                    if (this.OnFinished != null)
                    {
                        float Cur = downloader.current;
                        float Total = downloader.totalSize;
                        this.OnFinished(string.Format("{0}mb/{1}mb_{2}_{3}_{4}", Cur, Total, Cur / Total, checkInfo.ab.zips.Count - downloader.downloadnum, checkInfo.ab.zips.Count));
                    }
                }
                // Any zip left pending counts as failure even when downloader.failed is false.
                failed = downloader.failed || downloader.downloadnum > 0;
            }
        }

        // compare 
        if (!failed)
        {
            // The local version file is read and compared again, because earlier steps may have
            // changed it and, when ignorePatches was set, no comparison has run yet. NeedDownFiles
            // is emptied first because CompareVersion only appends.
            yield return StartCoroutine(DownLoad(LOCAL_RES_URL, VERSION_FILE, www =>
            {
                this.NeedDownFiles = new List<ResOne>();

                LocalResVersion = ParseVersionFile(www.text);

                this.CompareVersion();
            }, true));
        }

        if (!failed)
        {
            succeedCount = 0;
                
            // succeedCount is zeroed just before the chain starts, so Show compares only this
            // run's writes against total.
            DownLoadRes();
        }
        else
        {
            if (this.OnFinished != null)
            {
                // This branch is reached only when failed is true, so listeners receive "-1" here.
                this.OnFinished(!failed ? string.Empty : "-1");
            }

            Debug.Log("checkfile responce nil");
        }

        #endregion

    }

    #endregion
    
    #region private
    /// <summary>
    /// Parsed version lists. Entries are matched by name, and the hash decides whether a file must
    /// be fetched.
    /// </summary>
    private List<ResOne> LocalResVersion;
    private List<ResOne> ServerResVersion;
    /// <summary>
    /// Files still to fetch. DownLoadRes takes them from the front, so the count is the number
    /// remaining.
    /// </summary>
    private List<ResOne> NeedDownFiles;

    /// <summary>
    /// Set by CompareVersion when anything differs; it tells UpdateLocalVersionFile to overwrite
    /// the local list with the server list.
    /// </summary>
    private bool NeedUpdateLocalVersionFile;

    private CommandDataObjects.SystemCheckfileResponce checkInfo = null;
    

    /// <summary>
    /// succeedCount counts files actually written and total counts files queued by the last
    /// comparison. totalSize and currentSize are byte counts used for the progress text.
    /// </summary>
    private int succeedCount = 0;
    private int total = 0;
    private int totalSize = 0;
    private int currentSize = 0;
    /// <summary>
    /// Size of a file according to the server list, or 0 when the name is absent there. Entries in
    /// NeedDownFiles carry size 0, so real sizes come from here.
    /// </summary>
    private int GetSize(string file)
    {
        int tmp = 0;
        var s = ServerResVersion.Find(o => o.name == file);
        if (s != null)
        {
            tmp = s.size;
        }
        return tmp;
    }

    /// <summary>
    /// Sums the server sizes of all queued files, skipping zeros, and restarts the progress
    /// counter.
    /// </summary>
    private void InitDownloadBytesTotal()
    {
        totalSize = 0;
        NeedDownFiles.ForEach(o => {
            var t = GetSize(o.name);
            if (t > 0)
            {
                totalSize += t;
            }
        });
        currentSize = 0;
    }

    /// <summary>
    /// Listeners receive "-1" on failure, an empty string on full success, and otherwise a progress
    /// string whose parts are separated by underscores.
    /// </summary>
    public event HandleFinishUpdate OnFinished;

    public delegate void HandleFinishUpdate(string percent);
    public delegate void HandleFinishDownload(WWW www);

    /// <summary>
    /// Each success callback writes and records a file, reports progress, then calls this method
    /// again; an empty queue ends the chain by writing the version file. A file that fails on every
    /// mirror stops the chain inside DownLoadWWW, so this method is not called again.
    /// </summary>
    private void DownLoadRes() {
        if (NeedDownFiles.Count == 0)
        {
            UpdateLocalVersionFile();
            return;
        }

        string file = NeedDownFiles[0].name;
        string parent = NeedDownFiles[0].parent;
        NeedDownFiles.RemoveAt(0);

        // Each file starts from the first mirror, and the server path is the file name with "."
        // plus its parent appended.
        StartCoroutine(DownLoadWWW(urlNext(init: true), file + "." + parent, delegate (WWW w) {
            // The file is written and then recorded in the local version file with its server
            // entry. If the run is cut off later, a new run compares this entry as current and
            // does not fetch the file again.
            ReplaceLocalRes(file, w.bytes);

            // save 
            DotSave(ServerResVersion.Find(o => o.name == file));

            if (this.OnFinished != null)
            {
                // This is the share of files done, not of bytes. With total 4 and three files
                // still queued after this one, p is 0.25 and the done count is 1. total is at
                // least 1 here because the queue was non-empty when the comparison set it.
                float p = 1f * (total - NeedDownFiles.Count) / (total * 1f);

                currentSize += GetSize(file);

                // Byte counts are shown in units of 1024 using integer division, so a file under 1
                // KB can leave the shown value unchanged.
                int kb = 1024;
                this.OnFinished(string.Format("{0}kb/{1}kb_{2}_{3}_{4}", currentSize / kb, totalSize / kb, p, total - NeedDownFiles.Count, total));
            }

            DownLoadRes();
        }));
    }

    /// <summary>
    /// Shown when a file cannot be fetched from any mirror; accepting the alert logs out with
    /// isClear.
    /// </summary>
    private void failedAlert()
    {
        var msg = StrUtil.GetText("str_10434");
        var force = false;
        Util.Alert(msg, force, () => {
            SceneMgr.Instance.Logout(isClear: true);
        });
    }

    /// <summary>
    /// Inserts or overwrites the local entry for the downloaded file, then rewrites the whole local
    /// version file with one "name,parent,hash,size" line per entry. FileMode.Create discards the
    /// old content. A null entry, which comes from a name missing in the server list, is ignored.
    /// </summary>
    private void DotSave(ResOne dot)
    {
        if (dot == null)
        {
            return;
        }
        // final file
        var item = LocalResVersion.Find(o => o.name == dot.name);
        if (item == null)
        {
            LocalResVersion.Add(new ResOne(dot.name, dot.parent, dot.hash, dot.size));
        }
        else
        {
            item.name = dot.name;
            item.parent = dot.parent;
            item.hash = dot.hash;
            item.size = dot.size;
        }

        StringBuilder s = new StringBuilder();
        foreach (ResOne i in LocalResVersion)
        {
            s.Append(i.name).Append(",").Append(i.parent).Append(",").Append(i.hash).Append(",").Append(i.size).Append("\n");
        }
        FileStream fs = new FileStream(LOCAL_RES_PATH + VERSION_FILE, FileMode.Create);
        byte[] data = System.Text.Encoding.UTF8.GetBytes(s.ToString());
        fs.Write(data, 0, data.Length);
        fs.Flush();
        fs.Close();
    }

    private void CommandCD(string pathNext)
    {
        string[] ps = pathNext.Split('/');
        if (ps.Length > 1)
        {
            for (int i = 0, c = ps.Length - 1; i < c; i++)
            {
                if (!Directory.Exists(LOCAL_RES_PATH + ps[i]))
                {
                    Directory.CreateDirectory(LOCAL_RES_PATH + ps[i]);
                }
            }
        }
    }

    /// <summary>
    /// Resolves the name to a full path under the Res folder before writing the bytes. A name that
    /// resolves outside the folder, such as "../x.txt", is logged and skipped without counting as a
    /// success.
    /// </summary>
    private void ReplaceLocalRes(string fileName, byte[] data)
    {
        string basePath = Path.GetFullPath(LOCAL_RES_PATH);
        // The trailing separator stops a sibling folder whose name merely starts with "Res" from
        // passing the prefix check below.
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            basePath += Path.DirectorySeparatorChar;
        }
        string finalPath = Path.GetFullPath(basePath + fileName);
        if (!finalPath.StartsWith(basePath, StringComparison.Ordinal))
        {
            Debug.LogWarning("res file outside res directory: " + fileName);
            return;
        }
        var finalPathNV = Path.GetDirectoryName(finalPath);

        if (!Directory.Exists(finalPathNV))
        {
            Directory.CreateDirectory(finalPathNV);
        }

        // final file at local res direcotry
        FileStream fs = new FileStream(finalPath, FileMode.Create);
        fs.Write(data, 0, data.Length);
        fs.Flush();
        fs.Close();
        // The counter rises only after the write, so Show treats rejected names as missing.
        succeedCount++;
    }

    /// <summary>
    /// Waits a frame before reporting. It reports "-1" if fewer files were written than were
    /// queued, and reloads cached data in either case.
    /// </summary>
    private IEnumerator Show()
    {
        yield return new WaitForSeconds(0);
        
        Debug.Log(string.Format("total:{0} down{1}", total, succeedCount));

        if (this.OnFinished != null)
        {
            this.OnFinished(total != succeedCount ? "-1" : string.Empty);
        }

        Debug.Log("==========reload data=========");
        ResLoader.Clean();
        reloadData();
    }

    /// <summary>
    /// After every queued file is done, the local list is replaced with the full server list, which
    /// also drops entries the server no longer lists. With nothing queued, the file is left as it
    /// is.
    /// </summary>
    private void UpdateLocalVersionFile()
    {
        if (NeedUpdateLocalVersionFile)
        {
            StringBuilder s = new StringBuilder();
            foreach (ResOne i in ServerResVersion)
            {
                s.Append(i.name).Append(",").Append(i.parent).Append(",").Append(i.hash).Append(",").Append(i.size).Append("\n");
            }
            FileStream fs = new FileStream(LOCAL_RES_PATH + VERSION_FILE, FileMode.Create);
            byte[] data = System.Text.Encoding.UTF8.GetBytes(s.ToString());
            fs.Write(data, 0, data.Length);
            fs.Flush();
            fs.Close();
        }

        StartCoroutine(Show());
    }

    /// <summary>
    /// 比较版本，得到需要更新的文件
    /// </summary>
    /// <returns></returns>
    private float CompareVersion()
    {
        // Queues every server file that is missing locally or whose hash differs (case-sensitive
        // string comparison) and sums their server sizes. Example: server files a (500,000 bytes)
        // and b (300,000), with local a matching and local b holding another hash, give one queued
        // file and a return value of 0.3.
        int bytes = 0;
        foreach (ResOne one in ServerResVersion)
        {
            string fileName = one.name;

            Action f = () =>
            {
                bytes += one.size;
            };
            if (!LocalResVersion.Exists(o => o.name == fileName))
            {
                // Only the name and parent of the queued copy are used later. Hash and size are
                // left empty because sizes are looked up in the server list through GetSize.
                NeedDownFiles.Add(new ResOne(one.name, one.parent, string.Empty, 0));

                f();
            }
            else
            {
                // exmaine md5
                var c = LocalResVersion.Find(o => o.name == fileName);
                if (c != null)
                {
                    if (!one.hash.Equals(c.hash))
                    {
                        NeedDownFiles.Add(new ResOne(one.name, one.parent, string.Empty, 0));
                        f();
                    }
                }
            }
        }

        // Because this method appends, calling it again without emptying NeedDownFiles would queue
        // files twice. total counts the whole list.
        this.NeedUpdateLocalVersionFile = NeedDownFiles.Count > 0;

        total = NeedDownFiles.Count;
            
        InitDownloadBytesTotal();
        
        return (float)bytes / 1000000;
    }

    /// <summary>
    /// Splits on newline and keeps only lines whose parsed name is non-empty, so blank lines such
    /// as the one after the last entry are dropped. Null or empty content gives an empty list.
    /// </summary>
    private List<ResOne> ParseVersionFile(string content)
    {
        List<ResOne> list = new List<ResOne>();
        if (content == null || content.Length == 0)
        {
            return list;
        }
        string[] contentArr = content.Split('\n');

        foreach (string i in contentArr)
        {
            ResOne one = new ResOne(i);
            if (!string.IsNullOrEmpty(one.name))
            {
                list.Add(one);
            }
        }
        return list;
    }

    /// <summary>
    /// On error, advances the shared mirror cursor and retries the same file from the next mirror.
    /// When no mirrors remain, it shows failedAlert without calling finishFun. Only spaces are
    /// escaped in the file name.
    /// </summary>
    private IEnumerator DownLoadWWW(string url, string file, HandleFinishDownload finishFun)
    {
        Debug.Log("=======try downloadwww:" + url + file);
        WWW www = new WWW(url + file.Replace(" ", "%20"));
        yield return www;
        if (www.error == null && finishFun != null)
        {
            finishFun(www);
        }
        else if (www.error != null)
        {
            string _url = urlNext(init: false);
            if (string.IsNullOrEmpty(_url))
            {
                this.failedAlert();
            }
            else
            {
                yield return StartCoroutine(DownLoadWWW(_url, file, finishFun));
            }
        }
        // Runs after any nested retry has finished, since that retry is awaited above.
        www.Dispose();
    }

    private IEnumerator DownLoad(string url, string file, HandleFinishDownload finishFun, bool isLocal = false)
    {
        Debug.Log("=======try download:" + url + file);
        WWW www = new WWW(url + file.Replace(" ", "%20"));
        yield return www;
        if ((www.error == null && finishFun != null) || isLocal)
        {
            finishFun(www);
        }
        else if (www.error != null)
        {
            string _url = urlNext(init: false);
            if (string.IsNullOrEmpty(_url))
            {
                finishFun(www);
            }
            else
            {
                yield return StartCoroutine(DownLoad(_url, file, finishFun));
            }
        }
        www.Dispose();
    }


    #endregion

    /// <summary>
    /// Clears each cached table's items and calls its create again, so the tables are rebuilt after
    /// the update. The create argument differs by table and is kept as written. SkillData,
    /// SpineEmulator and the StrUtil text cache are reset the same way.
    /// </summary>
    public void reloadData()
    {

        // Reload data
        Data.MapConfig.items = null;
        Data.MapConfig.create(0);

        Data.PVP.items = null;
        Data.PVP.create(0);

        Data.PVPCountCost.items = null;
        Data.PVPCountCost.create(0);

        Data.PVPMonthBonus.items = null;
        Data.PVPMonthBonus.create(0);

        Data.PVPRankBonus.items = null;
        Data.PVPRankBonus.create(string.Empty);

        Data.PVPStore.items = null;
        Data.PVPStore.create(0);

        Data.PVPStoreRefreshCost.items = null;
        Data.PVPStoreRefreshCost.create(0);

        Data.PVPTimeOut.items = null;
        Data.PVPTimeOut.create(string.Empty);

        Data.Activity.items = null;
        Data.Activity.create(0);

        Data.Arrow.items = null;
        Data.Arrow.create(0);

        Data.BaseAttribute.items = null;
        Data.BaseAttribute.create(0);

        Data.Bond.items = null;
        Data.Bond.create(0);

        Data.Card.items = null;
        Data.Card.create(0);

        Data.Class.items = null;
        Data.Class.create(0);

        Data.ColorBonus.items = null;
        Data.ColorBonus.create(0);

        Data.DailyReward.items = null;
        Data.DailyReward.create(0);

        Data.Dialog.items = null;
        Data.Dialog.create(0);

        Data.EqpAttribute.items = null;
        Data.EqpAttribute.create(0);

        Data.EqpExp.items = null;
        Data.EqpExp.create(0);

        Data.EqpInfo.items = null;
        Data.EqpInfo.create(0);

        Data.EqpRandom.items = null;
        Data.EqpRandom.create(0);

        Data.Equipment.items = null;
        Data.Equipment.create(0);

        Data.ExtraMember.items = null;
        Data.ExtraMember.create(0);

        Data.FirstChargeReward.items = null;
        Data.FirstChargeReward.create(0);

        Data.FoundationReward.items = null;
        Data.FoundationReward.create(0);

        Data.Guild.items = null;
        Data.Guild.create(0);

        Data.GuildBattle.items = null;
        Data.GuildBattle.create(0);

        Data.GuildBattleBonus.items = null;
        Data.GuildBattleBonus.create(0);

        Data.GuildBattleGrade.items = null;
        Data.GuildBattleGrade.create(0);

        Data.GuildBattlePowerUP.items = null;
        Data.GuildBattlePowerUP.create(0);

        Data.GuildBuff.items = null;
        Data.GuildBuff.create(0);

        Data.GuildTask.items = null;
        Data.GuildTask.create(0);

        Data.GuildTaskPush.items = null;
        Data.GuildTaskPush.create(0);

        Data.GuildBossRankReward.items = null;
        Data.GuildBossRankReward.create(0);

        Data.GuildBossRankScore.items = null;
        Data.GuildBossRankScore.create(0);

        Data.GuildInfo.items = null;
        Data.GuildInfo.create(0);

        Data.GuildLvlBonus.items = null;
        Data.GuildLvlBonus.create(0);

        Data.Item.items = null;
        Data.Item.create(0);

        Data.Jewelry.items = null;
        Data.Jewelry.create(0);

        Data.LevelBonus.items = null;
        Data.LevelBonus.create(0);

        Data.LevelReward.items = null;
        Data.LevelReward.create(0);

        Data.Loading.items = null;
        Data.Loading.create(0);

        Data.LoseGuide.items = null;
        Data.LoseGuide.create(0);

        Data.Material.items = null;
        Data.Material.create(0);

        Data.MonsterClass.items = null;
        Data.MonsterClass.create(0);

        Data.OtherItem.items = null;
        Data.OtherItem.create(0);

        Data.PlayerExp.items = null;
        Data.PlayerExp.create(0);

        Data.Power.items = null;
        Data.Power.create(string.Empty);

        Data.Purchase.items = null;
        Data.Purchase.create(0);

        Data.Rank.items = null;
        Data.Rank.create(0);

        Data.RankItem.items = null;
        Data.RankItem.create(0);

        Data.RankName.items = null;
        Data.RankName.create(0);

        Data.RndName.items = null;
        Data.RndName.create(0);

        Data.Shop.items = null;
        Data.Shop.create(0);

        Data.ShopItem.items = null;
        Data.ShopItem.create(0);

        Data.Skill.items = null;
        Data.Skill.create(0);

        Data.SkillCost.items = null;
        Data.SkillCost.create(0);

        Data.Sponsor.items = null;
        Data.Sponsor.create(0);

        Data.StarBonus.items = null;
        Data.StarBonus.create(0);

        Data.StarsReward.items = null;
        Data.StarsReward.create(0);

        Data.Tower.items = null;
        Data.Tower.create(0);

        Data.TowerClassInfo.items = null;
        Data.TowerClassInfo.create(0);

        Data.TowerPointInfo.items = null;
        Data.TowerPointInfo.create(string.Empty);

        Data.TuituEnemyinfo.items = null;
        Data.TuituEnemyinfo.create(string.Empty);

        Data.TuituMapinfo.items = null;
        Data.TuituMapinfo.create(string.Empty);

        Data.TuituStageinfo.items = null;
        Data.TuituStageinfo.create(string.Empty);

        Data.VersionUrl.items = null;
        Data.VersionUrl.create(0);

        Data.Vip.items = null;
        Data.Vip.create(0);

        Data.VipCostInfo.items = null;
        Data.VipCostInfo.create(string.Empty);

        Data.MaxAttr.items = null;
        Data.MaxAttr.create(0);

        Data.BuffTips.items = null;
        Data.BuffTips.create(0);

        Data.Guide.items = null;
        Data.Guide.create(string.Empty);

        Data.WorldBossRankReward.items = null;
        Data.WorldBossRankReward.create(0);

        Data.TowerRankReward.items = null;
        Data.TowerRankReward.create(0);

        Data.HelpText.items = null;
        Data.HelpText.create(0);

        Data.Skin.items = null;
        Data.Skin.create(0);

        Data.GemTeam.items = null;
        Data.GemTeam.create(0);

        Data.GemStage.items = null;
        Data.GemStage.create(string.Empty);

        Data.GemConst.items = null;
        Data.GemConst.create(string.Empty);

        Data.GemChapter.items = null;
        Data.GemChapter.create(0);

        Data.GemRelation.items = null;
        Data.GemRelation.create(string.Empty);

        Data.Gem.items = null;
        Data.Gem.create(0);

        Data.LanguageCn.items = null;
        Data.LanguageCn.create(string.Empty);

        Data.PurchaseFund.items = null;
        Data.PurchaseFund.create(0);

        Data.PurchaseGift.items = null;
        Data.PurchaseGift.create(0);

        Data.Draw.items = null;
        Data.Draw.create(0);

        Data.LoginReward.items = null;
        Data.LoginReward.create(0);

        SkillData.skills = null;
        SkillData.create(0);

        SpineEmulator.spines = null;
        SpineEmulator.create(0);

        // The text cache is cleared last, after the language table above has been recreated.
        StrUtil._base_cache = null;
    }
}
