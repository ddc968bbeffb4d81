// Stand-in for the ZXing.Net.Mobile Forms scanner: no camera. Each time scanning and analysing are
// both switched on, the image file named by RENTAVIK_CAMERA_IMAGE is read once as the camera frame and
// decoded with ZXing.Net; a found code is delivered on the main thread. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using SkiaSharp;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    /// <summary>
    /// UpdateScanning runs on each change of IsScanning or IsAnalyzing, and the active flag lets it
    /// queue Scan only when the two go from not both on to both on. Scan decodes on the thread pool
    /// with Options, or empty defaults when Options is null. A missing, undecodable or codeless
    /// image gives nothing. Deliver drops a found code if either switch went off meanwhile;
    /// otherwise it sets Result, then runs ScanResultCommand when that can execute.
    /// </summary>
    public class MobileBarcodeScanningOptions
    {
        /// <summary>Formats to look for; null means all.</summary>
        public List<BarcodeFormat> PossibleFormats { get; set; }

        public bool? TryHarder { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        /// <summary>Environment variable naming the image file that stands for the camera's view.</summary>
        public const string CameraImageVariable = "RENTAVIK_CAMERA_IMAGE";

        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false,
            propertyChanged: (b, o, n) => ((ZXingScannerView)b).UpdateScanning());

        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true,
            propertyChanged: (b, o, n) => ((ZXingScannerView)b).UpdateScanning());

        public static readonly BindableProperty ResultProperty = BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView));

        public static readonly BindableProperty ScanResultCommandProperty = BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView));

        private bool active;

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public Result Result
        {
            get => (Result)GetValue(ResultProperty);
            set => SetValue(ResultProperty, value);
        }

        public ICommand ScanResultCommand
        {
            get => (ICommand)GetValue(ScanResultCommandProperty);
            set => SetValue(ScanResultCommandProperty, value);
        }

        public MobileBarcodeScanningOptions Options { get; set; }

        private void UpdateScanning()
        {
            bool now = IsScanning && IsAnalyzing;
            if (now && !active)
            {
                // Queued, so options set right after the page's InitializeComponent are used.
                Device.BeginInvokeOnMainThread(Scan);
            }
            active = now;
        }

        private void Scan()
        {
            string path = Environment.GetEnvironmentVariable(CameraImageVariable);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return;
            }
            MobileBarcodeScanningOptions options = Options ?? new MobileBarcodeScanningOptions();
            Task.Run(() => Decode(path, options)).ContinueWith(t =>
            {
                if (t.Status == TaskStatus.RanToCompletion && t.Result != null)
                {
                    Device.BeginInvokeOnMainThread(() => Deliver(t.Result));
                }
            });
        }

        private void Deliver(Result result)
        {
            if (!(IsScanning && IsAnalyzing))
            {
                return;
            }
            Result = result;
            if (ScanResultCommand?.CanExecute(result) == true)
            {
                ScanResultCommand.Execute(result);
            }
        }

        private static Result Decode(string path, MobileBarcodeScanningOptions options)
        {
            using (SKCodec codec = SKCodec.Create(path))
            {
                if (codec == null)
                {
                    return null;
                }
                var info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
                using (SKBitmap bitmap = SKBitmap.Decode(codec, info))
                {
                    if (bitmap == null)
                    {
                        return null;
                    }
                    var reader = new BarcodeReaderGeneric();
                    reader.Options.PossibleFormats = options.PossibleFormats;
                    reader.Options.TryHarder = options.TryHarder ?? false;
                    var source = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
                    return reader.Decode(source);
                }
            }
        }
    }

    /// <summary>The scanner's overlay (frame and flash button); it holds its settings only.</summary>
    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty ShowFlashButtonProperty = BindableProperty.Create(nameof(ShowFlashButton), typeof(bool), typeof(ZXingDefaultOverlay), false);

        public bool ShowFlashButton
        {
            get => (bool)GetValue(ShowFlashButtonProperty);
            set => SetValue(ShowFlashButtonProperty, value);
        }
    }
}
