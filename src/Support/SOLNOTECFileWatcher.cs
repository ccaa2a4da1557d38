/*
 * Wraps a FileSystemWatcher for one directory and filter. Each raw event becomes a
 * SOLNOTECFileEvent that goes to onEvent and then to onCreated or onDeleted. Once Dispose has set
 * the disposed flag, any event that arrives afterwards on a watcher thread returns without calling
 * a handler. Handler exceptions and watcher errors go to onException, and an error also fires
 * onLost.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
namespace SOLNOTEC.Support
{
    /// <summary>
    /// Watches a directory (and its subdirectories when asked) for files matching filter. A rename
    /// is reported through onEvent, and as a deletion of the old name and a creation of the new
    /// name where each matches the filter. onLost fires when the watcher may have missed changes.
    /// </summary>
    public class SOLNOTECFileWatcher : IDisposable
    {
        public Action<string> onConsole;
        public Action<string, Exception> onException;
        public Action<SOLNOTECFileEvent> onEvent;
        public Action<SOLNOTECFileEvent> onCreated;
        public Action<SOLNOTECFileEvent> onDeleted;
        public Action onLost;

        readonly string directory_;
        readonly string filter_;
        readonly bool subdirectories_;
        readonly Regex match_;
        FileSystemWatcher watcher;
        /// <summary>
        /// volatile because events are raised on threads other than the one that calls Dispose.
        /// </summary>
        volatile bool disposed;

        public SOLNOTECFileWatcher(string directory, string filter, bool includeSubdirectories)
        {
            directory_ = directory;
            filter_ = filter;
            subdirectories_ = includeSubdirectories;
            // The wildcard filter as a regex, for example *.json gives ^.*\.json$; it decides
            // which halves of a rename match the filter.
            match_ = new Regex("^" + Regex.Escape(filter).Replace("\\*", ".*").Replace("\\?", ".") + "$");
        }

        public void Start()
        {
            onConsole?.Invoke(nameof(SOLNOTECFileWatcher) + '.' + nameof(Start) + ':' + directory_ + ':' + filter_);

            watcher = new FileSystemWatcher(directory_, filter_);
            watcher.IncludeSubdirectories = subdirectories_;
            watcher.Created += (sender, e) => raise(SOLNOTECFileChange.Created, e.FullPath, e.Name, null, null);
            watcher.Deleted += (sender, e) => raise(SOLNOTECFileChange.Deleted, e.FullPath, e.Name, null, null);
            watcher.Changed += (sender, e) => raise(SOLNOTECFileChange.Changed, e.FullPath, e.Name, null, null);
            watcher.Renamed += (sender, e) => raise(SOLNOTECFileChange.Renamed, e.FullPath, e.Name, e.OldFullPath, e.OldName);
            // Watcher errors, such as an overflowed internal buffer, are handled by lost.
            watcher.Error += (sender, e) => lost(e.GetException());
            watcher.EnableRaisingEvents = true;
        }

        public void Dispose()
        {
            onConsole?.Invoke(nameof(SOLNOTECFileWatcher) + '.' + nameof(Dispose) + ':' + directory_ + ':' + filter_);

            // The flag is set before the watcher is released, so events still in flight are
            // dropped.
            disposed = true;
            FileSystemWatcher w = watcher;
            watcher = null;
            w?.Dispose();
        }

        void raise(SOLNOTECFileChange change, string fullPath, string relativePath, string oldFullPath, string oldRelativePath)
        {
            if (disposed)
                return;

            SOLNOTECFileEvent args = new SOLNOTECFileEvent();
            args.change = change;
            args.fullPath = fullPath;
            args.relativePath = relativePath;
            args.folder = Path.GetDirectoryName(fullPath);
            args.name = Path.GetFileName(fullPath);
            // Checked when the event is handled, so a path that was deleted or already renamed
            // reports false.
            args.isDirectory = Directory.Exists(fullPath);
            if (change == SOLNOTECFileChange.Renamed)
            {
                args.oldFullPath = oldFullPath;
                args.oldRelativePath = oldRelativePath;
                args.oldName = Path.GetFileName(oldFullPath);
            }

            onConsole?.Invoke(nameof(SOLNOTECFileWatcher) + ':' + args);

            try
            {
                onEvent?.Invoke(args);

                if (change == SOLNOTECFileChange.Created)
                    onCreated?.Invoke(args);
                else if (change == SOLNOTECFileChange.Deleted)
                    onDeleted?.Invoke(args);
                else if (change == SOLNOTECFileChange.Renamed)
                {
                    // For example, renaming a.tmp to a.json under *.json calls only onCreated.
                    // Both handlers get the same args, so onDeleted finds the removed name in
                    // oldFullPath.
                    if (match_.IsMatch(args.oldName))
                        onDeleted?.Invoke(args);
                    if (match_.IsMatch(args.name))
                        onCreated?.Invoke(args);
                }
            }
            catch (Exception e)
            {
                // Handler exceptions are caught here so they stay off the watcher's thread.
                onException?.Invoke(nameof(SOLNOTECFileWatcher) + '.' + nameof(raise), e);
            }
        }

        void lost(Exception error)
        {
            if (disposed)
                return;

            // The watcher's error is reported before onLost runs, and an exception thrown by
            // onLost is reported too.
            onException?.Invoke(nameof(SOLNOTECFileWatcher) + '.' + nameof(lost), error);

            try
            {
                onLost?.Invoke();
            }
            catch (Exception e)
            {
                onException?.Invoke(nameof(SOLNOTECFileWatcher) + '.' + nameof(lost), e);
            }
        }
    }
}
