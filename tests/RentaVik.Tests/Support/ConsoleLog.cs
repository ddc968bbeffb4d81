/*
 * Copies everything written to the console into one shared buffer while still passing it on to the
 * original writer. Tests take a mark, then read only what was written after it. Writes and reads
 * lock the same buffer.
 */
using System;
using System.IO;
using System.Text;

namespace RentaVik.Tests
{
    /// <summary>Keeps a copy of what the phone wrote to the console (toasts, loading), for tests to read.</summary>
    public static class ConsoleLog
    {
        static readonly StringBuilder text = new StringBuilder();

        sealed class Tee : TextWriter
        {
            readonly TextWriter inner;

            public Tee(TextWriter inner) => this.inner = inner;

            public override Encoding Encoding => inner.Encoding;

            public override void Write(char value)
            {
                lock (text) { text.Append(value); }
                inner.Write(value);
            }

            public override void Write(string value)
            {
                lock (text) { text.Append(value); }
                inner.Write(value);
            }
        }

        /// <summary>
        /// Runs on first use of the class, so console output written before the first Mark is not
        /// captured.
        /// </summary>
        static ConsoleLog() => Console.SetOut(TextWriter.Synchronized(new Tee(Console.Out)));

        /// <summary>The position to read from later.</summary>
        public static int Mark()
        {
            lock (text) { return text.Length; }
        }

        public static string Since(int mark)
        {
            // For example, mark 5 with 12 characters held returns the last 7.
            lock (text) { return text.ToString(mark, text.Length - mark); }
        }
    }
}
