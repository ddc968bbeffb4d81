/*
 * Wraps one stopwatch and publishes its elapsed time as a stream. Start, Stop, Reset and Restart
 * all act on that same stopwatch, so every stream from GetTimeSpan sees their effect.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Reactive.Linq;

namespace RentaVik.BLE.Timer
{
    public class RxTimer
    {
        private readonly Stopwatch _watch;
        public RxTimer()
        {
            _watch = new Stopwatch();
        }

        public IObservable<TimeSpan> GetTimeSpan()
        {
            // This token is not cancelled here, so the stream lasts until its subscription is
            // disposed.
            var cancellationTokenSource = new CancellationTokenSource();
            return _watch.TimeObservable(cancellationTokenSource.Token);
        }

        public void Start()
        {
            _watch.Start();
        }

        public void Stop()
        {
            _watch.Stop();
        }

        public void Reset()
        {
            _watch.Reset();
        }

        public void Restart()
        {
            _watch.Restart();
        }
    }
}
