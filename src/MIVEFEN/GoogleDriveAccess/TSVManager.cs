/*
 * Keeps a table of spreadsheet files read from a bundled resource, downloads each one as TSV into
 * a folder under persistent data, and reads the saved copies back as TSVData. Init fills Files,
 * which DownloadTSV looks up by name. Downloads run as coroutines on this singleton and report
 * through the success or failure callback. LoadTSV reads only the local copy, so it returns null
 * until a download for that name has succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace MIVEFEN.GoogleDriveAccess
{
    public class TSVManager : MonoSingleton<TSVManager>
    {
        private const string FileListResource = "GoogleDriveAccess/tsv_files";
        private const string ExportUrl = "https://docs.google.com/spreadsheets/d/{0}/export?format=tsv";

        public FileList Files { get; private set; }

        // The downloader looks files up by id and checks for null, so an unknown id gives null.
        public class FileList : Dictionary<string, TSVFile>
        {
            public new TSVFile this[string id]
            {
                get { TSVFile file; return TryGetValue(id, out file) ? file : null; }
                set { base[id] = value; }
            }
        }

        private static string Folder
        {
            get { return Path.Combine(Application.persistentDataPath, "TSV"); }
        }

        protected override void Init()
        {
            Files = new FileList();
            TextAsset list = Resources.Load<TextAsset>(FileListResource);
            if (list == null)
                return;

            foreach (string line in list.text.Split('\n'))
            {
                // Each line is name, tab, file id. Lines with fewer than two cells, blank ones
                // included, are skipped, and a repeated name keeps the last id.
                string[] parts = line.TrimEnd('\r').Split('\t');
                if (parts.Length >= 2)
                    Files[parts[0]] = new TSVFile(parts[0], parts[1]);
            }
        }

        public void DownloadTSV(string id, Action onSuccess, Action<string> onFailure)
        {
            StartCoroutine(Download(Files[id], onSuccess, onFailure));
        }

        private IEnumerator Download(TSVFile file, Action onSuccess, Action<string> onFailure)
        {
            string url = string.Format(ExportUrl, file.fileId);
            // When a saved access token exists, it is escaped and added to the query string.
            AccessTokenInfo token = AccessTokenInfo.GetFromPrefs();
            if (token != null)
                url += "&access_token=" + Uri.EscapeDataString(token.Token);

            WWW request = new WWW(url);
            yield return request;

            // On error, the failure callback gets the message and nothing is written, so any
            // earlier copy stays in place.
            if (!string.IsNullOrEmpty(request.error))
            {
                onFailure(request.error);
                yield break;
            }

            // Creating the folder first lets the first download be written; the call does nothing
            // if the folder already exists.
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(GetPath(file.internalName), request.bytes);
            // Records the local time of this download on the file's metadata.
            file.metadata.updatedTime = DateTime.Now;
            onSuccess();
        }

        public TSVData LoadTSV(string id)
        {
            string path = GetPath(id);
            // A missing file gives null rather than an empty TSVData.
            return File.Exists(path) ? new TSVData(File.ReadAllText(path)) : null;
        }

        private static string GetPath(string id)
        {
            return Path.Combine(Folder, id + ".tsv");
        }
    }
}
