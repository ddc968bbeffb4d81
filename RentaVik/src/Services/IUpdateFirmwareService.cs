/*
 * Contract that writes a stream under a given file name, returning a string.
 */
using System.IO;

namespace RentaVik.Services
{
    public interface IUpdateFirmwareService
    {
        string DownloadFile(Stream downloadStream, string Filename);
    }
}
