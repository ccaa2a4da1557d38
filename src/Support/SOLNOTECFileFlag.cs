/*
 * Tracks whether one file exists in a directory and raises onChanged when that changes. Start
 * ensures the directory, starts a SOLNOTECFileWatcher on the file, then reads the current state.
 * Creation and deletion events set the state directly, and a lost watcher re-reads existence.
 * setState filters repeats under sync, so onChanged fires only on a real change, and it stops once
 * Dispose has run.
 */
using System;
namespace SOLNOTEC.Support
{
    public class SOLNOTECFileFlag : IDisposable
    {
        public Action<string> onConsole;
        public Action<string, Exception> onException;
        public Action<bool> onChanged;

        bool isSet_;
        readonly string directory_;
        readonly string file_;
        SOLNOTECFileWatcher watcher;
        bool disposed;
        readonly object sync = new object();

        public SOLNOTECFileFlag(string directory, string fileName)
        {
            directory_ = directory;
            file_ = fileName;
        }

        private void setIsSet(bool value)
        {
            isSet_ = value;
        }

        public bool isSet
        {
            get { return isSet_; }
        }

        public void Dispose()
        {
            onConsole?.Invoke(str.ge(-111022118) + directory_ + file_);

            disposed = true;

            try
            {
                watcher?.Dispose();
                watcher = null;
            }
            catch (Exception e)
            {
                onException?.Invoke(str.ge(-111022089), e);
            }
        }

        public void Start()
        {
            onConsole?.Invoke(str.ge(-111022317) + directory_ + file_);

            try
            {
                SOLNOTECFile.EnsureDirectory(directory_);

                watcher = new SOLNOTECFileWatcher(directory_, file_, false);
                // Wrapped in delegates that read this object's fields at call time, so handlers
                // assigned here later are still used.
                watcher.onConsole = delegate (string message) { onConsole?.Invoke(message); };
                watcher.onException = delegate (string message, Exception e) { onException?.Invoke(message, e); };
                watcher.onCreated = delegate (SOLNOTECFileEvent args) { setState(true); };
                watcher.onDeleted = delegate (SOLNOTECFileEvent args) { setState(false); };
                watcher.onLost = delegate () { setState(SOLNOTECFile.Exists(directory_, file_)); };
                watcher.Start();

                // Read after the watcher starts, so a change in between is caught either by an
                // event or by this check. If the file is absent, isSet is already false and no
                // event fires.
                setState(SOLNOTECFile.Exists(directory_, file_));
            }
            catch (Exception e)
            {
                onException?.Invoke(str.ge(-111022322), e);
            }
        }

        void setState(bool on)
        {
            onConsole?.Invoke(string.Format(str.ge(-111022300), directory_, file_, on));

            // Events after Dispose are ignored, though they are still logged above.
            if (disposed)
                return;

            lock (sync)
            {
                // Comparison and update happen together under the lock, so two threads reporting
                // the same state raise only one change.
                if (on == isSet)
                    return;
                setIsSet(on);
            }

            try
            {
                // Raised outside the lock; a throwing handler is reported, not rethrown.
                onChanged?.Invoke(on);
            }
            catch (Exception e)
            {
                onException?.Invoke(str.ge(-111022263), e);
            }
        }
    }
}
