/*
 * Sets up a page whose scanner view decodes only QR codes, using ZXing's slower, more thorough
 * search.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Mobile;

namespace RentaVik.Views
{
    public partial class QRScanPage : ContentPage
    {
        public QRScanPage()
        {
            InitializeComponent();            
            // This must follow InitializeComponent, which creates ScannerView from the XAML.
            ScannerView.Options = new MobileBarcodeScanningOptions
            {
                PossibleFormats = new List<ZXing.BarcodeFormat> { ZXing.BarcodeFormat.QR_CODE },
                TryHarder = true
            };
        }
    }
}
