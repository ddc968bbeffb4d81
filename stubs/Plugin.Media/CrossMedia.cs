// Stand-in for Plugin.Media: both the camera and the photo album give the file named by RENTAVIK_CAMERA_IMAGE.
// There is no real camera or gallery, and the photo is not resized.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new CameraImageMedia();
    }

    internal sealed class CameraImageMedia : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options) => Task.FromResult(CameraImage());

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(CameraImage());

        // Null (cancelled) when the setting is unset or names no file.
        static MediaFile CameraImage()
        {
            var path = Environment.GetEnvironmentVariable("RENTAVIK_CAMERA_IMAGE");
            return string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new MediaFile(path);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options);

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public string Name { get; set; }
    }

    public enum PhotoSize
    {
        Medium
    }

    public class MediaFile
    {
        internal MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }
}
