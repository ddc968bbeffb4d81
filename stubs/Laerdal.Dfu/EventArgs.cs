// Stand-in for Laerdal.Dfu: the event arguments of an installation. No real device is updated.
using Laerdal.Dfu.Enums;

namespace Laerdal.Dfu.EventArgs
{
    public class DfuProgressChangedEventArgs : System.EventArgs
    {
        public DfuProgressChangedEventArgs(double progress)
        {
            Progress = progress;
        }

        /// <summary>Share of the image sent, 0..1.</summary>
        public double Progress { get; }
    }

    public class DfuErrorEventArgs : System.EventArgs
    {
        public DfuErrorEventArgs(DfuError error, string message)
        {
            Error = error;
            Message = message;
        }

        public DfuError Error { get; }

        public string Message { get; }
    }
}
