/*
 * Downloads TSV files one at a time through TSVManager, from a queue whose head is always the next
 * file. Update must be called every frame with the elapsed time. It counts down nextFileDelay and,
 * once the delay has run out and nothing is in flight, starts the head of the queue. The success
 * and failure callbacks clear the in-flight flag, set the pause before the next file, and move the
 * file into finishedFiles with a result string. A failure whose reason contains "429 unknown"
 * leaves the file at the head for a retry; any other failure stops the queue.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Text;

namespace MIVEFEN.GoogleDriveAccess
{
    public class AutoDownloader
    {
        public List<FinishedFile> finishedFiles = new List<FinishedFile>();
        public List<TSVFile> downloadQueue = new List<TSVFile>();
        /// <summary>
        /// Last file started, read only by GetDebugInfo.
        /// </summary>
        private TSVFile currentFile;
        /// <summary>
        /// True while the queue should keep feeding downloads; Update clears it once the queue is
        /// empty.
        /// </summary>
        private bool isDownloadingQueue;
        /// <summary>
        /// True between StartFileDownload and its success or failure callback, so only one request
        /// runs at a time.
        /// </summary>
        private bool isDownloadingFile;
        /// <summary>
        /// Seconds left before the next download may start. It begins at 0, and IsDelayActive
        /// counts 0 as still active, so the value must drop below zero.
        /// </summary>
        private float nextFileDelay;
        public int QueuedFileCount
        {
            get { return downloadQueue.Count; }
        }
        public float DownloadCooldownTime
        {
            get { return nextFileDelay; }
        }

        /// <summary>
        /// Only sets the flag; the download itself starts from Update.
        /// </summary>
        public void Resume()
        {
            if (!isDownloadingQueue)
            {
                isDownloadingQueue = true;
            }
        }

        public bool IsActive()
        {
            return isDownloadingQueue;
        }

        public bool HasFilesToDownload()
        {
            return downloadQueue.Count > 0;
        }

        /// <summary>
        /// Matches by internalName, while QueueFile and CancelFile(TSVFile) compare file
        /// references.
        /// </summary>
        public bool ContainsFile(string id)
        {
            return downloadQueue.FindIndex(f => f.internalName == id) != -1;
        }

        public int GetQueuePosition(string id)
        {
            return downloadQueue.FindIndex(f => f.internalName == id);
        }

        public void CancelFile(string id)
        {
            TSVFile file = MonoSingleton<TSVManager>.Instance.Files[id];
            if (file != null)
            {
                CancelFile(file);
            }
        }

        public void QueueFile(string id)
        {
            TSVFile file = MonoSingleton<TSVManager>.Instance.Files[id];
            if (file != null)
            {
                QueueFile(file);
            }
        }

        private void QueueFile(TSVFile file)
        {
            if (!downloadQueue.Contains(file))
            {
                downloadQueue.Add(file);
                // A file queued while a download or delay is active waits for Update. Because the
                // delay starts at 0 and counts as active, the first queued file is not started
                // here. Update only picks it up once isDownloadingQueue is set by Resume or an
                // earlier download.
                if (!isDownloadingFile && !IsDelayActive())
                {
                    StartFileDownload(file);
                }
            }
        }

        private void StartFileDownload(TSVFile file)
        {
            isDownloadingQueue = true;
            isDownloadingFile = true;
            currentFile = file;
            // The callbacks capture the internal name rather than the file object.
            MonoSingleton<TSVManager>.Instance.DownloadTSV(file.internalName, () => FileDownloadSuccess(file.internalName), reason => FileDownloadFailure(file.internalName, reason));
        }

        private void FileDownloadSuccess(string id)
        {
            isDownloadingFile = false;
            // The file is missing from the queue when it was cancelled during its download; the
            // queue then stops.
            int index = downloadQueue.FindIndex(f => f.internalName == id);
            if (index != -1)
            {
                // One-second pause before the next file. At 60 frames per second, Update takes
                // about 1/60 off per frame, so the next start comes after roughly 61 frames.
                nextFileDelay = 1f;
                MoveFileToFinished(id, "Success");
                if (!HasFilesToDownload())
                {
                    isDownloadingQueue = false;
                }
            }
            else
            {
                isDownloadingQueue = false;
            }
        }

        private void FileDownloadFailure(string id, string reason)
        {
            isDownloadingFile = false;
            // Rate limit: the file stays at the head and isDownloadingQueue stays true, so Update
            // restarts the same file after 10 seconds.
            if (reason.Contains("429 unknown"))
            {
                nextFileDelay = 10f;
            }
            else
            {
                // Any other error stops the whole queue; the remaining files wait until Resume.
                isDownloadingQueue = false;
                MoveFileToFinished(id, "Error - " + reason);
            }
        }

        private void CancelFile(TSVFile file)
        {
            // Does not stop a request already in flight. When that file finishes,
            // FileDownloadSuccess finds it gone and stops the queue.
            if (downloadQueue.Contains(file))
            {
                downloadQueue.Remove(file);
            }
        }

        public void Update(float deltaTime)
        {
            // The start check runs before the countdown, so a delay that drops below zero in this
            // frame is acted on in the next Update.
            if (isDownloadingQueue && !IsDelayActive() && !isDownloadingFile)
            {
                if (HasFilesToDownload())
                {
                    StartFileDownload(downloadQueue[0]);
                }
                else
                {
                    isDownloadingQueue = false;
                }
            }
            if (IsDelayActive())
            {
                nextFileDelay -= deltaTime;
            }
        }

        public bool IsDelayActive()
        {
            return nextFileDelay >= 0f;
        }

        public void QueueAll()
        {
            foreach (KeyValuePair<string, TSVFile> keyValuePair in MonoSingleton<TSVManager>.Instance.Files)
            {
                QueueFile(keyValuePair.Value);
            }
        }

        public void StopDownloadingAll()
        {
            // Copies the queue first, because CancelFile removes from the list being enumerated.
            foreach (TSVFile file in downloadQueue.ToArray())
            {
                CancelFile(file);
            }
        }

        public void ForceSkipDelay()
        {
            // Sets the delay to 0, which IsDelayActive still treats as active, so the next file
            // starts on the Update after one with a positive deltaTime.
            if (nextFileDelay > 0f)
            {
                nextFileDelay = 0f;
            }
        }

        private void MoveFileToFinished(string id, string result)
        {
            // Removes every queue entry with this name, not just the first.
            downloadQueue.RemoveAll(f => f.internalName == id);
            finishedFiles.Add(new FinishedFile(id, result));
        }

        public string GetDebugInfo()
        {
            string text = string.Empty;
            text += "Current file: " + currentFile;
            text += "\nTime until next dl: " + nextFileDelay;
            text += "\nIs queue downloading: " + isDownloadingQueue;
            text += "\nIs file downloading: " + isDownloadingFile;
            text += "\nQueue: " + GetPrintableString(downloadQueue, f => f.internalName + ",\n");
            return text + "\n\nFinished files: " + GetPrintableString(finishedFiles, f => f + ",\n");
        }

        /// <summary>
        /// Wraps items in brackets with ", " between them. GetDebugInfo's funcs also add ",\n" to
        /// each item, so queued files a and b print as "[a,\n, b,\n]". An empty list gives "[]".
        /// </summary>
        private string GetPrintableString<T, TOut>(List<T> list, Func<T, TOut> func)
        {
            if (list.Count > 0)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append('[').Append(func(list[0]));
                for (int i = 1; i < list.Count; i++)
                {
                    stringBuilder.Append(',').Append(' ').Append(func(list[i]));
                }
                stringBuilder.Append(']');
                return stringBuilder.ToString();
            }
            return "[]";
        }

        private string GetTag()
        {
            return "[AutoDownloader] ";
        }

        /// <summary>
        /// The result is "Success" or "Error - " followed by the failure reason.
        /// </summary>
        public class FinishedFile
        {
            public FinishedFile(string name, string result)
            {
                this.name = name;
                this.result = result;
            }

            public override string ToString()
            {
                return string.Format("[FinishedFile: name={0}, result={1}]", name, result);
            }

            public string name;
            public string result;
        }
    }
}
