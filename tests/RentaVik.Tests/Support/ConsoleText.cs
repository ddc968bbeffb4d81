using System;
using System.IO;

namespace RentaVik.Tests
{
    /// <summary>What the phone prints while it is in use (toasts and loading are printed, not drawn).</summary>
    public sealed class ConsoleText : IDisposable
    {
        private readonly TextWriter _old = Console.Out;
        private readonly StringWriter _text = new StringWriter();

        public ConsoleText()
        {
            Console.SetOut(TextWriter.Synchronized(_text));
        }

        public override string ToString() => _text.ToString();

        public void Dispose() => Console.SetOut(_old);
    }
}
