using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.Collections;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xml;

namespace MidBoss.Environments
{
    public class SavingFilesCollection : Dictionary<string, XElement>
    {
        private string filename;
        private volatile bool done;
        private Action onFinish;
        private Exception exception;
        private string trace;
        private string saveFile;

        public void SaveToZip(string filename, string saveFile, Action onFinish = null)
        {
            if (!saveQueue.IsEmpty) throw new Exception("Cannot save " + this.GetType().Name + ": already saving");
            this.filename = filename;
            this.saveFile = saveFile;
            this.onFinish = onFinish;
            exception = null;
            done = false;
            saveQueue.Enqueue(this);
        }

        private void Save()
        {
            ZipStorer zip = null;
            try
            {
                //loop until successful. this does block the thread but it's necessary, as there's no real info on whether exceptions could be retried. Generally, it should succeed. Except when it doesn't.
                int retry = 0;
                while (zip == null)
                {
                    try
                    {
                        zip = ZipStorer.Open(filename, FileAccess.ReadWrite);
                    }
                    catch (Exception e)
                    {
                        //Try up to 20 times - we don't want it to get stuck, even if it usually won't fix it.
                        if ((++retry) > 20) throw new RetryCountExceededException(e);

                        Thread.Sleep(100);
                    }
                }

                var filenames = new HashSet<string>(Keys.Select(k => GetFullFilename(k, false)));
                var expiredFiles = new List<ZipStorer.ZipFileEntry>();
                foreach (var entry in zip.ReadCentralDir())
                    if (filenames.Contains(entry.FilenameInZip))
						expiredFiles.Add(entry);
                //Remove the expired files - they will be replaced.
                ZipStorer.RemoveEntries(ref zip, expiredFiles);

                //Save the xml streams to entries
                foreach (var pair in this)
                {
                    byte[] dataBytes = pair.Value.GetXDocumentBytes();
                    MemoryStream mem = new MemoryStream(dataBytes);

                    try
                    {
                        zip.AddStream(ZipStorer.Compression.Deflate, GetFullFilename(pair.Key, false), mem, DateTime.Now,
                            "");
                    }
                    finally
                    {
                        mem.Dispose(); //always dispose
                    }
                }

                //save the file
                try
                {
                    zip.Dispose();
                }
                catch
                {
                    zip = null;
                    throw;
                }

                zip = null;

                //We need to try multiple times here too in the case of file sharing violation
                //We may be unable to move the file, but all the save data should still be inside the new file.
                string tempPath = Engine.GetSavePath(true);
                string tempSaveName = Path.Combine(tempPath,
                    Path.GetFileNameWithoutExtension(saveFile) + Guid.NewGuid().ToStringInvariant().Replace("-", "") + "old" + Path.GetExtension(saveFile)
                ); //prevent the aggregate guid string length from causing issues. this was a problem on OSX 10.9

                int retryOld = 0, retryNew = 0;

                bool retryMove = true;
                while (retryMove)
                {
                    retryMove = false;
                    try
                    {
                        if (File.Exists(saveFile))
                            File.Move(saveFile, tempSaveName);
                    }
                    catch (Exception e)
                    {
                        retryMove = true;
                        retryOld++;
                        Log.WriteLine(LogType.UnhandledException, "Cannot move old save file, retry #" + retryOld + "...");
                        if (retryOld > 30)
                            throw new RetryCountExceededException(e);
                        Thread.Sleep(160);
                    }
                }

                SaveFile.AddTemporaryFile(tempSaveName);

                retryMove = true;
                while (retryMove)
                {
                    retryMove = false;
                    try
                    {
                        if (File.Exists(filename))
                            File.Move(filename, saveFile);
                    }
                    catch (Exception e)
                    {
                        retryMove = true;
                        retryNew++;
                        Log.WriteLine(LogType.UnhandledException, "Cannot move new save file, retry #" + retryNew + "...");
                        if (retryNew > 30)
                            throw new RetryCountExceededException(e);
                        Thread.Sleep(160);
                    }
                }

                //These files should be deleted when saving to a new file so that we can save to a new entity every time.
                SaveFile.ClearTempFiles();
            }
            catch (Exception e)
            {
                exception = e;
                trace = e.StackTrace;
            }
            finally
            {
                if (zip != null)
                    try
                    {
                        zip.Dispose();
                    }
                    catch
                    {
                    }
            }

            done = true;
            Action action = onFinish;
            onFinish = null;
            action?.Invoke();
        }

        private string GetFullFilename(string file, bool includeTmp = true)
        {
            return includeTmp ? Path.Combine(Engine.GetSavePath(true), file + ".xml") : file + ".xml";
        }

        /// <summary>
        /// Return if the save completed
        /// </summary>
        public bool Done => done;

        /// <summary>
        /// Get the save exception if the file failed to save.
        /// </summary>
        public Exception Exception => exception;

        /// <summary>
        /// Get the stack trace if the file failed to save.
        /// </summary>
        public string Trace => trace;

        /// <summary>
        /// Get the filename of the resulting save.
        /// </summary>
        public string Filename => filename;

        #region Background Saving

        private static Thread thread;
        private static volatile bool exitThread;
        private static LockFreeQueue<SavingFilesCollection> saveQueue;

        static SavingFilesCollection()
        {
            saveQueue = new LockFreeQueue<SavingFilesCollection>();
            thread = new Thread(BackgroundSave);
            thread.CurrentCulture = CultureInfo.InvariantCulture;
            thread.Start();
        }
        public static void Stop()
        {
            exitThread = true;
            thread.Join();
        }

        private static void BackgroundSave()
        {
            while (!exitThread)
            {
                if (!saveQueue.IsEmpty)
                {
                    var savingFiles = saveQueue.Dequeue();
                    savingFiles?.Save();
                }
                else Thread.Sleep(10);
            }
        }

        #endregion
    }
}
