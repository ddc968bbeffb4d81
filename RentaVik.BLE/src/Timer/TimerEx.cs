/*
 * Reads a stopwatch's elapsed time on the thread pool and emits each reading. It polls back to
 * back, with no delay, for as long as the token is not cancelled.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RentaVik.BLE.Timer
{
    internal static class TimerEx
    {
        internal static IObservable<TimeSpan> TimeObservable(this Stopwatch watch,CancellationToken token)
        {
            return Observable.While(() => !token.IsCancellationRequested, Observable.FromAsync(() => Task.Run(()=> watch.Elapsed)));
        }
    }
}
