// The program's start: the phone stand-in with the backend stand-in, running the app until stopped.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RentaVik.Host
{
    public static class Program
    {
        public static async Task Main()
        {
            var server = await Server.ServerHost.StartAsync();
            Environment.SetEnvironmentVariable("RENTAVIK_SERVER", server.Url);
            Phone.Print($"[Host] backend stand-in at {server.Url}; app data in {Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}");
            Phone.Start();
            Peripherals.Peripherals.AddAll();
            Phone.StartApp();
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            new Thread(() => ReadCommands(stop)) { IsBackground = true }.Start();
            stop.Wait();
            await server.StopAsync();
            // The app's workout threads are not background threads: the phone ends the whole process.
            Environment.Exit(0);
        }

        /// <summary>
        /// What a person does on the phone, one line each: "tap TEXT", "type PLACEHOLDER=TEXT", "answer TEXT"
        /// (next dialog answer), "back", "scroll" (lists on screen to their end), "swipe TEXT" (the list row showing TEXT),
        /// "drag TEXT onto TEXT" (list rows), "date yyyy-MM-dd" (the calendar's day), "time N=mm:ss", "slide N=VALUE" (the
        /// N-th slider), "pedal KMH" (ride the simulated bikes), "belt KMH" (the simulated treadmill's belt, set on the
        /// machine), "pulse BPM" (the wearer's heart rate on the strap), "screen", "wait SECONDS", "quit". End of input leaves
        /// the app running.
        /// </summary>
        static void ReadCommands(ManualResetEventSlim stop)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Thread.Sleep(500);
                var space = line.IndexOf(' ');
                var verb = space < 0 ? line.Trim() : line.Substring(0, space);
                var arg = space < 0 ? "" : line.Substring(space + 1).Trim();
                switch (verb)
                {
                    case "tap": Phone.Print($"> tap {arg}: {(Phone.Tap(arg) ? "ok" : "not on screen")}"); break;
                    case "type":
                        var parts = arg.Split('=', 2);
                        Phone.Print($"> type {parts[0]}: {(parts.Length == 2 && Phone.Type(parts[0], parts[1]) ? "ok" : "no such field")}");
                        break;
                    case "answer": Phone.Answers.Enqueue(arg); break;
                    case "back": Phone.Back(); break;
                    case "scroll": Phone.Scroll(); break;
                    case "swipe": Phone.Print($"> swipe {arg}: {(Phone.Swipe(arg) ? "ok" : "not on screen")}"); break;
                    case "drag":
                        var rows = arg.Split(" onto ", 2);
                        Phone.Print($"> drag {arg}: {(rows.Length == 2 && Phone.Drag(rows[0], rows[1]) ? "ok" : "not on screen")}");
                        break;
                    case "date": Phone.Print($"> date {arg}: {(Phone.PickDate(DateTime.Parse(arg)) ? "ok" : "no calendar on screen")}"); break;
                    case "time":
                        var pick = arg.Split('=', 2);
                        Phone.Print($"> time {arg}: {(pick.Length == 2 && Phone.PickTime(int.Parse(pick[0]), TimeSpan.ParseExact(pick[1], @"mm\:ss", null)) ? "ok" : "no such time picker")}");
                        break;
                    case "slide":
                        var move = arg.Split('=', 2);
                        Phone.Print($"> slide {arg}: {(move.Length == 2 && Phone.Slide(int.Parse(move[0]), double.Parse(move[1])) ? "ok" : "no such slider")}");
                        break;
                    case "screen": Console.WriteLine(Phone.Screen); break;
                    case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arg))); break;
                    case "pedal":
                        var speed = double.Parse(arg);
                        Peripherals.Peripherals.IndoorBike.Pedal(speed);
                        Peripherals.Peripherals.VendorMachine.Pedal(speed);
                        Phone.Print($"> pedal the bikes at {arg} km/h");
                        break;
                    case "belt":
                        Peripherals.Peripherals.Treadmill.Belt(double.Parse(arg));
                        Phone.Print($"> set the treadmill's belt to {arg} km/h");
                        break;
                    case "pulse":
                        Peripherals.Peripherals.HeartRate.BeatsPerMinute = int.Parse(arg);
                        Phone.Print($"> the heart rate is {arg} bpm");
                        break;
                    case "quit": stop.Set(); return;
                    case "": break;
                    default: Console.WriteLine("commands: tap TEXT | type PLACEHOLDER=TEXT | answer TEXT | back | scroll | swipe TEXT | drag TEXT onto TEXT | date yyyy-MM-dd | time N=mm:ss | slide N=VALUE | pedal KMH | belt KMH | pulse BPM | screen | wait SECONDS | quit"); break;
                }
            }
        }
    }
}
