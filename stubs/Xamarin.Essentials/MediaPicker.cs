// Stand-in for Xamarin.Essentials MediaPicker and Share: the photo "picked" is the file named by RENTAVIK_CAMERA_IMAGE,
// and a share request is printed. There is no real gallery or share sheet.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        // Null (nothing picked) when the setting is unset or names no file.
        public static Task<FileResult> PickPhotoAsync()
        {
            var path = Environment.GetEnvironmentVariable("RENTAVIK_CAMERA_IMAGE");
            return Task.FromResult(string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new FileResult(path));
        }
    }

    public class FileResult
    {
        internal FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"[Share] {request.Title} {request.Uri}");
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Uri { get; set; }

        public string Title { get; set; }
    }
}
