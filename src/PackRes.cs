/*
 * Packs the shipped resources in the editor, then at run time moves them into a writable run
 * folder and brings them up to the server version. CopyResFiles writes file_list.txt with one
 * "relative/path|md5" line per file, copies Lua and Configs into StreamingAssets (compiling .lua
 * with an external tool) and copies client_version.txt. At start, CheckUpdateRes either extracts
 * the packed archive (UnPackLZMARes, then ExtraUPK) or goes straight to CheckHotFix, which
 * downloads each listed file whose MD5 differs from the local copy. Every exit of CheckHotFix
 * calls OnUpdateEnd, which registers asset bundles with ResMgr and then calls the handle. The
 * static cur_version and loadStep carry state between these steps.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using Utils;
using LuaInterface;

public class PackRes : MonoBehaviour
{
    /// <summary>
    /// Only files ending in one of these suffixes are listed, copied or extracted for the list;
    /// EndsWith here is case-sensitive, so "a.LUA" is skipped.
    /// </summary>
    private static string[] resTypeList = new string[] { ".txt", ".xml", ".lua", ".assetbundle", ".json"};
    /// <summary>
    /// Files matching these suffixes are passed through EncodeLuaFile instead of being copied byte
    /// for byte.
    /// </summary>
    private static string[] encodeTypeArr = new string[] {".lua"};
    /// <summary>
    /// Each line of this list reads "relative/path|md5". It is written at pack time, then read
    /// again when unpacking and during the hot fix.
    /// </summary>
    private static string RES_LIST_NAME = "file_list.txt";
    private static string CLIENT_VERSION_NAME = "client_version.txt";
    /// <summary>
    /// Filled by ExtraUPK and keyed by the entry id read from the archive; a repeated id makes
    /// Dictionary.Add throw.
    /// </summary>
    private Dictionary<int, OneFileInfor> m_allFileInfoDic;
    private System.Text.UTF8Encoding m_UTF8Encoding = new System.Text.UTF8Encoding();

    // packres ref info
    public static string cur_version = string.Empty;
    /// <summary>
    /// Static, so other code can read how far startup has got: UNZIP, then CHECKUPDATE, then
    /// ASSETBUNDLE.
    /// </summary>
    public static RES_STEP loadStep = RES_STEP.RES_STEP_NONE;

	void Awake ()
    {
        // Keeps this object alive across scene loads, so the unpack and hot-fix coroutines it
        // started keep running.
        DontDestroyOnLoad(this);
        Output.Log("PackRes Awake");
    }
	
    void Start()
    {
    }

    /// <summary>
    /// Returns true as soon as one suffix matches; an empty suffix array always gives false.
    /// </summary>
    private static bool checkFileType(string fileName, string[] typeArr)
    {
        foreach (string type in typeArr)
        {
            if (fileName.EndsWith(type))
            {
                return true;
            }
        }

        return false;
    }

    public static void makeClientVersion()
    {
        Debug.Log(" --------------- start client verison file ------------------ ");
        Debug.Log(" --------------- finish client verison file ------------------ ");
    }

    /// <summary>
    /// The editor packing entry point. The list is rebuilt from scratch in this order: AssetBundle
    /// files are only listed because they already live in StreamingAssets, while Lua and Configs
    /// are listed and copied. Every path in the list is relative to StreamingAssets.
    /// </summary>
    public static void CopyResFiles()
    {
        string tpath = Application.dataPath + "/StreamingAssets/";

        // create cfg
        string rpath = tpath + RES_LIST_NAME;
        if (File.Exists(rpath))
        {
            File.Delete(rpath);
        }
        using System.IO.FileStream fs = new System.IO.FileStream(rpath, System.IO.FileMode.Create);
        using StreamWriter sWriter = new StreamWriter(fs);

        // The argument has no trailing slash, so WriteDirFiles takes "AssetBundle" as the prefix
        // for each line.
        WriteDirFiles(sWriter, Application.dataPath + "/StreamingAssets/AssetBundle");
        copyDirRes(sWriter, "Lua");
        copyDirRes(sWriter, "Configs");
        // Overwrites any older copy; if Assets/client_version.txt is missing, File.Copy throws and
        // the list is left unfinished.
        File.Copy(Application.dataPath + "/" + CLIENT_VERSION_NAME, tpath + CLIENT_VERSION_NAME, true);

        // close cfg
        sWriter.Close();
        fs.Close(); 
    }

    /// <summary>
    /// Lists files without copying them, prefixing each with the last folder name. For example,
    /// dirpath ".../StreamingAssets/AssetBundle" and file
    /// ".../StreamingAssets/AssetBundle/ui/a.assetbundle" give the line
    /// "AssetBundle/ui/a.assetbundle|md5".
    /// </summary>
    public static void WriteDirFiles(StreamWriter sWriter, string dirpath)
    {
        Debug.Log(" --------------- start write dir files " + dirpath + " ------------------ ");
        if (!Directory.Exists(dirpath))
        {
            Debug.Log("not res dirpath: " + dirpath);
            return;
        }

        // The path must use '/' and have no trailing slash; with a trailing slash the last segment
        // would be empty and the prefix lost.
        string[] path_arr = dirpath.Split('/');
        string curdirName = path_arr[path_arr.Length - 1];
        List<string> resList = GetDirFiles(dirpath);
        foreach (string opath in resList)
        {
            if (!checkFileType(opath, resTypeList))
            {
                continue;
            }
            // GetDirFiles returns '/'-separated paths, so this strip only works when dirpath also
            // uses '/'. It leaves a leading '/', which joins the prefix.
            string ShortPath = opath.Replace(dirpath, string.Empty);
            string md5value = LuaHelp.md5file(opath);
            sWriter.WriteLine(curdirName + ShortPath + "|" + md5value);
        }
        Debug.Log(" --------------- finish write dir files  " + dirpath + " ------------------ ");
    }

    /// <summary>
    /// Mirrors Assets/&lt;dirName&gt; into StreamingAssets/&lt;dirName&gt; and lists each copied
    /// file. For example, Assets/Lua/game/main.lua becomes StreamingAssets/Lua/game/main.lua with
    /// the line "Lua/game/main.lua|md5". dataPath ends in '/', so ShortPath has no leading slash
    /// and the line adds one.
    /// </summary>
    public static void copyDirRes(StreamWriter sWriter, string dirName)
    {
        Debug.Log(" --------------- start copy dir " + dirName + " ------------------ ");
        string tpath = Application.dataPath + "/StreamingAssets/";
        string dataPath = Application.dataPath + "/" + dirName + "/";
        Debug.Log("tarPath...." + tpath);
        Debug.Log("dataPath...." + dataPath);

        // A missing source folder logs an error and adds nothing to the list; the rest of the
        // packing goes on.
        if (!Directory.Exists(dataPath))
        {
            Debug.LogError("Error dataPath: " + dataPath);
            return;
        }

        string tarPath = tpath + dirName + "/";
        // The old target tree is removed first, so files deleted from the source do not remain in
        // StreamingAssets.
        if (Directory.Exists(tarPath))
        {
            Directory.Delete(tarPath, true);
        }

        List<string> resList = GetDirFiles(dataPath);
        foreach (string opath in resList)
        {
            if (!checkFileType(opath, resTypeList))
            {
                continue;
            }
            string ShortPath = opath.Replace(dataPath, string.Empty);
            string outputpath = tarPath + ShortPath;
            string dirpath = Path.GetDirectoryName(outputpath);
            if (!Directory.Exists(dirpath))
            {
                Directory.CreateDirectory(dirpath);
            }
            // The hash is taken from the source file under Assets, before any encoding.
            string md5value = LuaHelp.md5file(opath);
            sWriter.WriteLine(dirName + "/" + ShortPath + "|" + md5value);
            if (checkFileType(opath, encodeTypeArr))
            {
                EncodeLuaFile(opath, outputpath, true);
            }
            else
            {
                File.Copy(opath, outputpath, true);
            }
        }

        Debug.Log(" --------------- finish copy dir " + dirName + " ------------------ ");
    }

    /// <summary>
    /// Runs an external Lua compiler on one file and blocks until it exits. In the Windows editor
    /// it runs "luajit.exe -b src out"; in the macOS editor it runs "./luac -o out src". Both tools
    /// are looked up in a LuaEncoder folder beside the project's Assets folder.
    /// </summary>
    private static void EncodeLuaFile(string srcFile, string outFile, bool isWin)
    {

        // The check lowercases the name, so ".LUA" files are also compiled; any other file is
        // copied as is.
        if (!srcFile.ToLower().EndsWith(".lua"))
        {
            File.Copy(srcFile, outFile, true);
            return;
        }

        string filename = string.Empty;
        string args = string.Empty;
        string exedir = string.Empty;
        string currDir = Directory.GetCurrentDirectory();
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            filename = "luajit.exe";
            args = "-b \"" + srcFile + "\" \"" + outFile + "\"";
            // For example, dataPath "C:/Proj/Assets" becomes "c:/proj/" and then
            // "c:/proj/LuaEncoder/luajit/".
            exedir = Application.dataPath.ToLower().Replace("assets", "") + "LuaEncoder/luajit/";
        }
        else if (Application.platform == RuntimePlatform.OSXEditor)
        {
            filename = "./luac";
            args = "-o \"" + outFile + "\" \"" + srcFile + "\"";
            exedir = Application.dataPath.ToLower().Replace("assets", "") + "LuaEncoder/luavm/";
        }
        // The tool name is relative, so the working directory is switched to the tool folder and
        // restored after the process exits.
        Directory.SetCurrentDirectory(exedir);

        System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
        info.FileName = filename;
        info.Arguments = args;
        info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
        // WorkingDirectory is left unset, so the process starts in the directory chosen above.
        info.UseShellExecute = isWin;
        info.ErrorDialog = true;

        System.Diagnostics.Process pro = System.Diagnostics.Process.Start(info);
        // Waiting ensures the output file exists before the caller moves on to the next file.
        pro.WaitForExit();
        Directory.SetCurrentDirectory(currDir);
    }

    /// <summary>
    /// Loads cur_version from client_version.txt in the run folder. File.ReadAllText throws if the
    /// file is absent, so this must run only after an unpack has written it.
    /// </summary>
    public void ReadCurVerion()
    {
        string runPath = LuaHelp.AppRunPath();
        string run_ver_file = runPath + CLIENT_VERSION_NAME;
        cur_version = File.ReadAllText(run_ver_file);
        Output.Log("ReadCurVerion cur_version:", cur_version);
    }

    public int VerionStr2Int(string version)
    {
        // Each part takes three digits, so 1.10.0 (1010000) is above 1.9.0 (1009000).
        string[] parts = version.Split('.');
        int number = 0;
        for (int i = 0; i < parts.Length; i++)
        {
            // int.Parse accepts surrounding whitespace, so a trailing newline in a downloaded
            // version still parses; an empty or non-numeric part throws FormatException.
            number = number * 1000 + int.Parse(parts[i]);
        }
        return number;
    }

    // check and update
    public bool CheckUpdateRes(OnPackageResHandle handle)
    {
        // if not has run res
        bool hasFile = Directory.Exists(LuaHelp.AppRunPath()) && PlayerPrefs.HasKey("UnPacked");
        // Extraction is needed when the run folder is missing or the "UnPacked" key was never
        // saved. Only its presence is tested, and it is saved only when ExtraUPK finishes, so an
        // interrupted extraction starts again on the next launch. The return value tells the
        // caller which route was taken: true for extraction, false for a direct hot fix.
        if (!hasFile)
        {
           StartCoroutine(UnPackLZMARes(handle));
           return true;
        }
        
        ReadCurVerion();
        StartCoroutine(CheckHotFix(handle));
        return false;
    }

    #region UnPackRes

    /// <summary>
    /// Copies every file named in file_list.txt from the resource path to the run folder, then
    /// continues with the hot fix.
    /// </summary>
    IEnumerator UnPackRes(OnPackageResHandle handle)
    {
        Output.Log("--------------- start unpack res  ------------------");
        loadStep = RES_STEP.RES_STEP_UNZIP;
        string resPath = LuaHelp.AppResPath();
        string runPath = LuaHelp.AppRunPath();
        Output.Log("resPath:", resPath);
        Output.Log("runPath:", runPath);

        // create dir
        if (Directory.Exists(runPath))
        {
            Directory.Delete(runPath, true);
        }
        // The run folder is deleted and rebuilt, so no earlier run files survive the unpack.
        Directory.CreateDirectory(runPath);
        // ready to unpack
        // load cfg
        string rescfg = resPath + RES_LIST_NAME;
        string runcfg = runPath + RES_LIST_NAME;

        string resver = resPath + CLIENT_VERSION_NAME;
        string runver = runPath + CLIENT_VERSION_NAME;
        Output.Log("rescfg:", rescfg);
        Output.Log("runcfg:", runcfg);
        Output.Log("resver:", resver);
        Output.Log("runver:", runver);
        if (File.Exists(runcfg))
        {
            File.Delete(runcfg);
        }
        // On Android the source is read through WWW and the bytes are written out; on other
        // platforms it is a plain File.Copy.
        if (Application.platform == RuntimePlatform.Android)
        {
            WWW www = new WWW(rescfg);
            yield return www;
            if (www.isDone)
            {
                File.WriteAllBytes(runcfg, www.bytes);
            }
            yield return 0;
        }
        else
        {
            File.Copy(rescfg, runcfg, true);
        }

        // load ver
        if (Application.platform == RuntimePlatform.Android)
        {
            WWW www = new WWW(resver);
            yield return www;
            if (www.isDone)
            {
                File.WriteAllBytes(runver, www.bytes);
            }
            yield return 0;
        }
        else
        {
            File.Copy(resver, runver, true);
        }


        // unpack to run path
        yield return new WaitForEndOfFrame();
        // Each line is split on '|'; a line without one makes tmp[1] throw
        // IndexOutOfRangeException.
        string[] linelist = File.ReadAllLines(runcfg);
        foreach (string linestr in linelist)
        {
            string[] tmp = linestr.Split('|');
            string filepath = tmp[0];
            string md5str = tmp[1];
            string resfile = resPath + filepath;
            string runfile = runPath + filepath;
            string rundir = Path.GetDirectoryName(runfile);
            if (!Directory.Exists(rundir))
            {
                Directory.CreateDirectory(rundir);
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(resfile);
                yield return www;
                if (www.isDone)
                {
                    File.WriteAllBytes(runfile, www.bytes);
                }
                yield return 0;
            }
            else
            {
                if (File.Exists(runfile))
                {
                    File.Delete(runfile);
                }
                File.Copy(resfile, runfile, true);
            }
            // Yields once per file, so a long copy is spread over frames.
            yield return new WaitForEndOfFrame();
        }

        ReadCurVerion();
        Output.Log("--------------- finish unpack res  ------------------");

        // hot fix
        StartCoroutine(CheckHotFix(handle));
    }

    #endregion UnPackRes

    /// <summary>
    /// First-run route: copies the .zupk archive into the run folder and hands it to
    /// LZMAHelper.DeCompress with .upk as the output path. ExtraUPK then unpacks the .upk into the
    /// same folder.
    /// </summary>
    IEnumerator UnPackLZMARes(OnPackageResHandle handle)
    {
        Output.Log("--------------- start unpack res  ------------------");
        loadStep = RES_STEP.RES_STEP_UNZIP;
        string resPath = LuaHelp.AppResPath();
        string runPath = LuaHelp.AppRunPath();
        // create dir
        if (Directory.Exists(runPath))
        {
            Directory.Delete(runPath, true);
        }
        Directory.CreateDirectory(runPath);

        if (Application.platform == RuntimePlatform.Android)
        {
            WWW www = new WWW(resPath + "StreamingAssets.zupk");
            yield return www;
            if (www.isDone)
            {
                File.WriteAllBytes(runPath + "StreamingAssets.zupk", www.bytes);
            }
            yield return 0;
        }
        else
        {
            File.Copy(resPath + "StreamingAssets.zupk", runPath + "StreamingAssets.zupk", true);
        }

        // The same CodeProgress object is passed to DeCompress and to ExtraUPK, which report
        // progress through it.
        CodeProgress m_CodeProgress = new CodeProgress(SetProgressPercent);
        LZMAHelper.DeCompress(runPath + "StreamingAssets.zupk", runPath + "StreamingAssets.upk", m_CodeProgress);
        StartCoroutine(ExtraUPK(runPath + "StreamingAssets.upk", runPath, m_CodeProgress, handle));
    }

    /// <summary>
    /// Reads an archive that starts with an int32 entry count. Each entry header holds int32 id,
    /// start position, size and name length, followed by the UTF-8 name; the data sits at the
    /// absolute start position. For example, with two entries where the first name is "Lua/a.lua"
    /// (9 bytes), the first header fields are at offsets 4, 8, 12 and 16, its name at 20, and the
    /// second header at 4 + 16 + 9 = 29.
    /// </summary>
    IEnumerator ExtraUPK(string upkfilepath, string outputpath, CodeProgress progress, OnPackageResHandle handle)
    {
        m_allFileInfoDic = new Dictionary<int, OneFileInfor>();
        outputpath += "/";

        int totalsize = 0;
        FileStream upkFilestream = new FileStream(upkfilepath, FileMode.Open);
        upkFilestream.Seek(0, SeekOrigin.Begin);

        int offset = 0;
        byte[] totaliddata = new byte[4];
        upkFilestream.Read(totaliddata, 0, 4);
        // BitConverter reads in the machine's byte order.
        int filecount = BitConverter.ToInt32(totaliddata, 0);
        offset += 4;

        for (int i = 0; i < filecount; i++)
        {
            //id
            byte[] iddata = new byte[4];
            upkFilestream.Seek(offset, SeekOrigin.Begin);
            upkFilestream.Read(iddata, 0, 4);
            int id = BitConverter.ToInt32(iddata, 0);
            offset += 4;
            //startpos
            byte[] startposdata = new byte[4];
            upkFilestream.Seek(offset, SeekOrigin.Begin);
            upkFilestream.Read(startposdata, 0, 4);
            int startpos = BitConverter.ToInt32(startposdata, 0);
            offset += 4;
            //size
            byte[] sizedata = new byte[4];
            upkFilestream.Seek(offset, SeekOrigin.Begin);
            upkFilestream.Read(sizedata, 0, 4);
            int size = BitConverter.ToInt32(sizedata, 0);
            offset += 4;
            //name length
            byte[] pathLengthdata = new byte[4];
            upkFilestream.Seek(offset, SeekOrigin.Begin);
            upkFilestream.Read(pathLengthdata, 0, 4);
            int pathLength = BitConverter.ToInt32(pathLengthdata, 0);
            offset += 4;
            //name
            byte[] pathdata = new byte[pathLength];
            upkFilestream.Seek(offset, SeekOrigin.Begin);
            upkFilestream.Read(pathdata, 0, pathLength);
            string path = m_UTF8Encoding.GetString(pathdata);
            offset += pathLength;

            OneFileInfor info = new OneFileInfor();
            info.m_id = id;
            info.m_Size = size;
            info.m_PathLength = pathLength;
            info.m_Path = path;
            info.m_StartPos = startpos;
            m_allFileInfoDic.Add(id, info);

            // The sum of every entry size, used as the total for progress reports.
            totalsize += size;
        }

        int totalprocesssize = 0;
        // The dictionary's order does not matter here, because each entry seeks to its own start
        // position.
        foreach (KeyValuePair<int, OneFileInfor> infopair in m_allFileInfoDic)
        {
            OneFileInfor info = infopair.Value;
            int startPos = info.m_StartPos;
            int size = info.m_Size;
            string path = info.m_Path;
            string dirpath = outputpath;
            // For example, "Lua/game/main.lua" creates outputpath + "Lua/game"; a name with no '/'
            // is written straight into outputpath.
            if (path.IndexOf('/') != -1)
            {
                dirpath += path.Substring(0, path.LastIndexOf('/'));
            }

            string filepath = outputpath + path;
            // Skips any entry whose resolved path leaves the output folder, such as "../x.txt".
            if (!IsPathUnderDir(outputpath, filepath))
            {
                Output.Error("Error ExtraUPK Path:", path);
                continue;
            }
            if (!Directory.Exists(dirpath))
            {
                Directory.CreateDirectory(dirpath);
            }
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
            FileStream fileStream = new FileStream(filepath, FileMode.Create);
            int processSize = 0;
            // Copies in chunks of at most 1024 bytes. For example, a size of 2500 gives chunks of
            // 1024, 1024 and 452; a size of 0 leaves an empty file.
            while (processSize < size)
            {
                byte[] tmpfiledata;
                if ((size - processSize) < 1024)
                {
                    tmpfiledata = new byte[size - processSize];
                }
                else
                {
                    tmpfiledata = new byte[1024];
                }
                upkFilestream.Seek(startPos + processSize, SeekOrigin.Begin);
                upkFilestream.Read(tmpfiledata, 0, tmpfiledata.Length);
                fileStream.Write(tmpfiledata, 0, tmpfiledata.Length);

                processSize += tmpfiledata.Length;
                totalprocesssize += tmpfiledata.Length;
                progress.SetProgressPercent(totalsize, totalprocesssize);
            }

            fileStream.Flush();
            fileStream.Close();

            // Yields once per extracted file.
            yield return 0;
        }
        upkFilestream.Close();

        yield return 0;

        // unpack to run path
        string runPath = LuaHelp.AppRunPath();
        // The archive files are deleted once every entry is written, leaving only the extracted
        // files.
        File.Delete(runPath + "/StreamingAssets.zupk");
        File.Delete(runPath + "/StreamingAssets.upk");

        ReadCurVerion();
        Output.Log("--------------- finish unpack res  ------------------");

        // hot fix
        StartCoroutine(CheckHotFix(handle));

        // StartCoroutine runs CheckHotFix up to its first yield and returns, so this key is saved
        // in the same call.
        PlayerPrefs.SetInt("UnPacked", 0);
        PlayerPrefs.Save();
    }

    private static void SetProgressPercent(long fileSize, long processSize)
    {
    }

    /// <summary>
    /// Resolves both paths to absolute form and checks the prefix. A separator is added to the root
    /// so that "/run/data" does not accept "/run/data2/x". The comparison is ordinal, so case must
    /// match exactly.
    /// </summary>
    private static bool IsPathUnderDir(string baseDir, string filePath)
    {
        string root = Path.GetFullPath(baseDir);
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
        {
            root += Path.DirectorySeparatorChar;
        }
        string target = Path.GetFullPath(filePath);
        return target.StartsWith(root, StringComparison.Ordinal);
    }

    // hot fix
    IEnumerator CheckHotFix(OnPackageResHandle handle)
    {
        Output.Log(" --------------- start hot fix  ------------------ ");
        // Downloads the server version first and stops when it is not higher. Otherwise it saves
        // the server list and, line by line, downloads each file that is missing locally or whose
        // MD5 differs. The new version is written only after every download succeeds.
        loadStep = RES_STEP.RES_STEP_CHECKUPDATE;
        
        string runPath = LuaHelp.AppRunPath();
        string run_res_list = runPath + RES_LIST_NAME;
        string run_ver_file = runPath + CLIENT_VERSION_NAME;

        // A time-based query value makes each request URL differ from earlier ones, so a cached
        // copy is not returned.
        string random = DateTime.Now.ToString("yyyymmddhhmmss");
        string url = GameDefine.WebUrl;
        string url_ver_file = url + CLIENT_VERSION_NAME + "?v=" + random;
        string url_res_list = url + RES_LIST_NAME + "?v=" + random;
        Output.Log("url_ver_file:", url_ver_file);
        Output.Log("url_res_list:", url_res_list);

        Output.Log("download:", url_ver_file);
        WWW www = new WWW(url_ver_file);
        yield return www;
        // A download error ends the check through OnUpdateFailed, and startup goes on with the
        // local files.
        if (www.error != null)
        {
            OnUpdateFailed(www.error, handle);
            yield break;
        }
        string web_ver = System.Text.Encoding.Default.GetString(www.bytes);
        Output.Error("cur_version:", cur_version);
        Output.Error("web_version:", web_ver);
        // For example, web "1.2.0" = 1002000 against current "1.1.9" = 1001009 starts an update;
        // an equal or lower web version downloads nothing.
        if (VerionStr2Int(web_ver) <= VerionStr2Int(cur_version))
        {
            Output.Error("version low ", cur_version, web_ver);
            OnUpdateEnd(handle);
            yield break;
        }

        Output.Log("download:", url_res_list);
        www = new WWW(url_res_list);
        yield return www;
        if (www.error != null)
        {
            OnUpdateFailed(www.error, handle);
            yield break;
        }
        if (File.Exists(run_res_list))
        {
            File.Delete(run_res_list);
        }
        File.WriteAllBytes(run_res_list, www.bytes);
        string filesText = www.text;
        // Splitting only on '\n' leaves a '\r' on Windows-style lines, which the Trim calls below
        // remove; blank lines, such as one after a final newline, are skipped.
        string[] files = filesText.Split('\n');
        for (int i = 0; i < files.Length; i++)
        {
            if (string.IsNullOrEmpty(files[i])) continue;
            string[] keyValue = files[i].Split('|');
            string shortpath = keyValue[0].Trim();
            string webmd5 = keyValue[1].Trim();
            // Lines whose resolved path falls outside the run folder are logged and skipped.
            string fullpath = (runPath + shortpath).Trim();
            if (!IsPathUnderDir(runPath, fullpath))
            {
                Output.Error("Error hotfix Path:", shortpath);
                continue;
            }
            string path = Path.GetDirectoryName(fullpath);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string fileurl = url + shortpath + "?v=" + random;
            // canUpdate holds whether the file is absent. An absent file is always downloaded; a
            // present one only when its MD5 differs. Local files not named in the list are left
            // untouched.
            bool canUpdate = !File.Exists(fullpath);
            bool isUpdate = false;
            if (!canUpdate)
            {
                string localmd5 = LuaHelp.md5file(fullpath);
                if (!webmd5.Equals(localmd5))
                {
                    isUpdate = true;
                    // The stale file is deleted before downloading. If that download then fails,
                    // the file stays missing, so the next launch downloads it again.
                    File.Delete(fullpath);
                }
            }
            else
            {
                isUpdate = true;
            }
            if (isUpdate)
            {
                Output.Log("hotfix file---->", fullpath);
                www = new WWW(fileurl);
                yield return www;
                if (www.error != null)
                {
                    OnUpdateFailed(www.error, handle);
                    yield break;
                }
                File.WriteAllBytes(fullpath, www.bytes);
            }
        }
        yield return new WaitForEndOfFrame();

        // Reached only when no download failed; any failure exits earlier, so cur_version keeps
        // its old value and the next start repeats the check.
        if (File.Exists(run_ver_file))
        {
            File.Delete(run_ver_file);
        }
        File.WriteAllText(run_ver_file, web_ver);
        Output.Error("version update.... ", cur_version, web_ver);
        ReadCurVerion();

        OnUpdateEnd(handle);

        yield return 0;
    }

    /// <summary>
    /// The shared ending for an update, no update and a failure: bundles are registered first, then
    /// the handle runs.
    /// </summary>
    private void OnUpdateEnd(OnPackageResHandle handle)
    {
        Output.Log(" --------------- end hot fix  ------------------ ");

        CheckLoadAssetBundle();

        handle();
    }

    // check and check asesst bundle 
    private void CheckLoadAssetBundle()
    {
        // On desktop without GameDefine.DebugHotFix it returns early after setting the step.
        // Otherwise each file under the run AssetBundle folder is passed to
        // ResMgr.InitAssetBundle, which keys it by file name.
        loadStep = RES_STEP.RES_STEP_ASSETBUNDLE;
        Output.Log(" ---------------start CheckLoadAssetBundle  ------------------ ");

        if (!Application.isMobilePlatform && !GameDefine.DebugHotFix)
        {
            return;
        }

        string runPath = LuaHelp.AppRunPath();
        if (!Directory.Exists(runPath + "AssetBundle/"))
        {
            Output.Log(" ---------------end CheckLoadAssetBundle  ------------------ ");
            return;
        }

        List<string> filesList = GetDirFiles(runPath + "AssetBundle/");
        foreach (string updatepath in filesList)
        {
            Output.Error(" LoadAssetBundle file:", updatepath);
            Utils.ResMgr.Instance.InitAssetBundle(updatepath);
        }

        Output.Log(" ---------------end CheckLoadAssetBundle  ------------------ ");
    }

    // The start goes on with the resources already in the run folder.
    private void OnUpdateFailed(string file, OnPackageResHandle handle)
    {
        string message = "更新失败!>" + file;
        Output.Error(message);
        OnUpdateEnd(handle);
    }

    //遍历目录及其子目录
    public static List<string> GetDirFiles(string pathname)
    {
        // Uses an explicit stack instead of recursion and returns every file in the whole tree,
        // unsorted, with '\' turned into '/' so callers can strip '/'-based prefixes. A missing
        // start folder makes Directory.GetDirectories throw.
        List<string> fileList = new List<string>();
        Stack<string> stack = new Stack<string>();
        stack.Push(pathname);
        while (stack.Count > 0)
        {
            pathname = stack.Pop();
            string[] dirs = Directory.GetDirectories(pathname);
            string[] files = Directory.GetFiles(pathname);
            if (dirs != null)
            {
                for (int i = 0; i < dirs.Length; i++)
                {
                    stack.Push(dirs[i].Replace('\\', '/'));
                }
            }
            if (files != null)
            {
                for (int i = 0; i < files.Length; i++)
                {
                    fileList.Add(files[i].Replace('\\', '/'));
                }
            }
        }
        return fileList;
    }
}
