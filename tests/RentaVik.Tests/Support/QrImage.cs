using System;
using System.IO;
using SkiaSharp;
using ZXing;
using ZXing.Common;

namespace RentaVik.Tests
{
    /// <summary>Writes a QR code PNG with ZXing.Net and points the phone's camera (RENTAVIK_CAMERA_IMAGE) at it.</summary>
    public static class QrImage
    {
        public static string ShowToCamera(string text)
        {
            var pixels = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 300, Height = 300, Margin = 2 } }.Write(text);
            // Kept beside the test app's data, in its fresh folder.
            var path = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME") ?? Path.GetTempPath(), "camera-" + Guid.NewGuid().ToString("N") + ".png");
            using (var bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888, SKAlphaType.Premul)))
            {
                System.Runtime.InteropServices.Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
                using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                using (var file = File.Create(path))
                {
                    data.SaveTo(file);
                }
            }
            Environment.SetEnvironmentVariable("RENTAVIK_CAMERA_IMAGE", path);
            return path;
        }
    }
}
