// Stand-in for Laerdal.Dfu: the installation states and errors. No real device is updated.
namespace Laerdal.Dfu.Enums
{
    public enum DfuState
    {
        None,
        Connecting,
        Starting,
        Uploading,
        Validating,
        Disconnecting,
        Completed,
        Aborted,
    }

    public enum DfuError
    {
        None,
        FileInvalid,
        DeviceNotFound,
        DeviceDisconnected,
        RemoteOperationFailed,
    }
}
