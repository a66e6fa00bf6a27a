namespace SqlScripter.BusinessLogic
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Text;
    using System.Threading;

    using SqlScripter.BusinessEntity;

    /// <summary>File access of the merge, and a writer that carries out the file operations of one
    /// folder in order on a worker thread.</summary>
    internal class FolderManager : IDisposable
    {
        private readonly string folder;
        private readonly BlockingCollection<FileOperation> queue = new BlockingCollection<FileOperation>();
        private readonly Thread worker;
        private readonly object sync = new object();
        private int pending;
        private Exception error;

        /// <param name="folder">The folder written to.</param>
        /// <param name="loadFolderReader">Whether the folder's files are read in advance; the merge
        /// only writes and passes false.</param>
        public FolderManager(string folder, bool loadFolderReader)
        {
            this.folder = folder;
            this.worker = new Thread(this.Work) { IsBackground = true, Name = "FolderManager " + folder };
            this.worker.Start();
        }

        /// <summary>Gets the number of file operations not yet done on disk.</summary>
        public int FilesQueueLength
        {
            get { lock (this.sync) return this.pending; }
        }

        public static string[] GetFiles(string folder, string pattern, SearchOption searchOption)
        {
            return Directory.GetFiles(folder, pattern, searchOption);
        }

        /// <summary>Gets the length of a file, 0 where there is none.</summary>
        public static long GetSize(string path)
        {
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        public static string[] ReadAllLines(string path)
        {
            return File.ReadAllLines(path);
        }

        public static void WriteAllText(string path, string text)
        {
            File.WriteAllText(path, text);
        }

        /// <summary>Releases what is kept for the folder; nothing is kept.</summary>
        public static void UnloadFolderReader(string folder)
        {
        }

        /// <summary>Queues the text to be written as UTF-8; a null text writes nothing.</summary>
        public void WriteText(string subFolder, string fileName, string content)
        {
            if (content == null) return;
            this.Enqueue(new FileOperation() { Folder = this.folder, PartialFileName = subFolder + "\\" + fileName, Content = Encoding.UTF8.GetBytes(content) });
        }

        public void DeleteFile(string subFolder, string fileName)
        {
            this.Enqueue(new FileOperation() { Folder = this.folder, PartialFileName = subFolder + "\\" + fileName, DeleteFile = true });
        }

        /// <summary>Returns once every queued operation is done on disk.</summary>
        public void Flush()
        {
            lock (this.sync)
            {
                while (this.pending > 0) Monitor.Wait(this.sync);
                if (this.error != null) throw new IOException(this.error.Message, this.error);
            }
        }

        public void Dispose()
        {
            this.queue.CompleteAdding();
            this.worker.Join();
        }

        private void Enqueue(FileOperation operation)
        {
            lock (this.sync) this.pending++;
            this.queue.Add(operation);
        }

        private void Work()
        {
            foreach (FileOperation operation in this.queue.GetConsumingEnumerable())
            {
                try
                {
                    string path = operation.Folder + operation.PartialFileName;
                    if (operation.DeleteFile)
                    {
                        if (File.Exists(path)) File.Delete(path);
                    }
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        File.WriteAllBytes(path, operation.Content);
                    }
                }
                catch (Exception ex)
                {
                    this.error = this.error ?? ex;
                }
                finally
                {
                    lock (this.sync)
                    {
                        this.pending--;
                        Monitor.PulseAll(this.sync);
                    }
                }
            }
        }
    }
}
