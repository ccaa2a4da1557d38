/*
 * Wraps a System.Threading.Timer that is created stopped and armed only by Start; Start and
 * Dispose take the same lock, so a Start that races a Dispose either arms the timer first or
 * returns, and each firing checks the disposed flag before raising onTimedout on a thread-pool
 * thread.
 */
using System;
using System.Threading;
namespace SOLNOTEC.Support
{
    /// <summary>
    /// One-shot or repeating timer; the interval is in milliseconds. Once disposed, no further
    /// onTimedout is raised.
    /// </summary>
    public class SOLNOTECTimer : IDisposable
    {
        public delegate void onElapsed();

        public event onElapsed onTimedout;

        readonly double interval;
        readonly bool repeat;
        readonly object sync = new object();
        Timer timer;
        volatile bool disposed;

        public SOLNOTECTimer(SOLNOTECTimer.onElapsed callback, double interval, bool repeat, bool autoStart)
            : this(interval, repeat, false)
        {
            onTimedout += callback;
            if (autoStart)
                Start();
        }

        public SOLNOTECTimer(double interval, bool repeat, bool autoStart)
        {
            this.interval = interval;
            this.repeat = repeat;
            timer = new Timer(elapsed);
            if (autoStart)
                Start();
        }

        public void Start()
        {
            lock (sync)
            {
                if (disposed)
                    return;

                // The interval is truncated to whole milliseconds, so 250.7 gives 250, and calling
                // Start on a running timer restarts the countdown.
                long due = (long)interval;
                timer.Change(due, repeat ? due : Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                if (disposed)
                    return;

                disposed = true;
                timer.Dispose();
            }
        }

        void elapsed(object state)
        {
            if (disposed)
                return;

            onTimedout?.Invoke();
        }
    }
}
