// Stand-in for the phone's UI thread: one thread that runs posted work in order, with its own SynchronizationContext.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace RentaVik.Host
{
    public sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();

        public Thread Thread { get; }

        public MainLoop()
        {
            Thread = new Thread(Run) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                // An exception from posted work is only written to the error stream and the loop
                // goes on, where an unhandled exception on a phone's UI thread ends the app.
                try
                {
                    callback(state);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("[Unhandled] " + ex);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs f on the main loop and waits for its result; exceptions come back to the caller.</summary>
        public T Invoke<T>(Func<T> f)
        {
            if (Thread.CurrentThread == Thread)
            {
                return f();
            }
            T result = default;
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { result = f(); }
                    catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex); }
                    finally { done.Set(); }
                }, null);
                done.Wait();
            }
            error?.Throw();
            return result;
        }

        public void Invoke(Action a) => Invoke(() => { a(); return 0; });
    }
}
