using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RentaVik.Dialogs.ViewModels;
using RentaVik.Dialogs.Views;
using RentaVik.Host;
using SkiaSharp;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace RentaVik.Tests
{
    /// <summary>The Home drawer's shortcuts, the check-in dialog, and a coach's phone scanning the QR code it shows.</summary>
    public static class CheckInExtensions
    {
        /// <summary>Opens the drawer and taps the shortcut with this name.</summary>
        public static void OpenShortcut(this TestApp app, string name)
        {
            Phone.Tap("icon F0C9");
            Phone.WaitForText(name);
            Phone.Tap(name);
        }

        public static ImageDialogViewModel CheckInDialog(this TestApp app) =>
            TestApp.Find<ImageDialog>()?.BindingContext as ImageDialogViewModel;

        /// <summary>The text of the QR code the dialog shows, read as a camera would.</summary>
        public static string ShownCode(this TestApp app)
        {
            var source = (StreamImageSource)Phone.Loop.Invoke(() => app.CheckInDialog().ImageSource);
            using var stream = source.Stream(CancellationToken.None).Result;
            using var bitmap = SKBitmap.Decode(stream).Copy(SKColorType.Rgba8888);
            var luminance = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
            return new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(luminance)))?.Text;
        }

        /// <summary>A coach signs in on another phone and scans the member's check-in code.</summary>
        public static HttpResponseMessage CoachScans(this TestApp app, string code, string email = "coach@rentavik.test", string password = "Coach1234")
        {
            using var http = new HttpClient { BaseAddress = new Uri(app.Server.Url) };
            var login = http.PostAsync("/api/v4/account/jaltenex",
                new StringContent(JsonConvert.SerializeObject(new { account = email, password }), Encoding.UTF8, "application/json")).Result;
            var token = JObject.Parse(login.Content.ReadAsStringAsync().Result)["access_token"].ToString();
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return http.PostAsync("/api/v4/user/lessons/scan", new MultipartFormDataContent { { new StringContent(code), "code" } }).Result;
        }
    }
}
