using System;
using System.Collections.Generic;
using System.Threading;
namespace SOLNOTEC.Support
{
    /// <summary>
    /// Producer/consumer queue of bounded capacity: one worker thread hands the items to onDequeued
    /// in the order they were enqueued. Dispose stops the worker and drops what is still queued.
    /// </summary>
    public class PCQueue<T> : IDisposable
    {
        public Action<T> onDequeued;
        public Action<string, Exception> onException;

        readonly string name;
        readonly int capacity;
        readonly Queue<T> items = new Queue<T>();
        readonly object sync = new object();
        readonly Thread worker;
        bool disposed;

        public PCQueue(string name, ThreadPriority priority, int capacity)
        {
            this.name = name;
            this.capacity = capacity;
            worker = new Thread(run) { Name = name, Priority = priority, IsBackground = true };
            worker.Start();
        }

        public bool TryEnqueue(T item)
        {
            lock (sync)
            {
                if (disposed || items.Count >= capacity)
                    return false;

                items.Enqueue(item);
                Monitor.Pulse(sync);
                return true;
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                if (disposed)
                    return;

                disposed = true;
                items.Clear();
                Monitor.PulseAll(sync);
            }

            // Waiting for the worker means no onDequeued runs once Dispose has returned; the
            // worker itself may dispose its own queue without waiting for itself.
            if (Thread.CurrentThread != worker)
                worker.Join();
        }

        void run()
        {
            while (true)
            {
                T item;
                lock (sync)
                {
                    while (!disposed && items.Count == 0)
                        Monitor.Wait(sync);

                    if (disposed)
                        return;

                    item = items.Dequeue();
                }

                try
                {
                    onDequeued?.Invoke(item);
                }
                catch (Exception e)
                {
                    onException?.Invoke(nameof(PCQueue<T>) + '.' + name, e);
                }
            }
        }
    }
}
