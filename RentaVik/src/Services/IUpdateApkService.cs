/*
 * Contract to save an APK from a stream and install it.
 */
using System.IO;

namespace RentaVik.Services
{
    public interface IUpdateApkService
    {
        void InstallAPK();
        void DownloadApk(Stream downloadStream);
    }
}
