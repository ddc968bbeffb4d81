/*
 * Supplies a fixed HTML document that the read-me page shows in a web view bound through Source.
 * The document is a list of links, each with a headline, an update note and a divider. It is
 * styled by a stylesheet and a script loaded from a public CDN.
 */
using Prism.Navigation;
using Xamarin.Forms;

namespace RentaVik.ViewModels
{
    public class ReadMePageViewModel : ViewModelBase
    {

        /// <summary>
        /// Backing field for the bound source. This class sets it once, in the constructor, and
        /// never changes it afterwards.
        /// </summary>
        private HtmlWebViewSource source;
        public HtmlWebViewSource Source
        {
            get => source;
            set => SetProperty(ref source, value);
        }

        /// <summary>
        /// Builds the whole page at construction and needs no navigation parameters or services to
        /// do so.
        /// </summary>
        public ReadMePageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            // Inside this verbatim string each quotation mark is doubled, so every attribute quote
            // is written as two. Headline texts are written as numeric character references, and
            // the viewport meta tag sizes the page to the device width. Changing a link means
            // editing this literal and rebuilding the app.
            Source = new HtmlWebViewSource
            {
                Html = @"<!DOCTYPE html>
<html lang=""zh-hant"">

<head>
	<meta charset=""utf-8"" />
	<meta name=""viewport"" content=""width=device-width, initial-scale=1.0"" />
	<title>ReadMe </title>
	<link href=""//cdn.muicss.com/mui-0.10.3/css/mui.min.css"" rel=""stylesheet"" type=""text/css"" />
</head>

<body>


	<a href=""https://www.ixvotia.example/HealthCircuit"">
		<div class=""mui--text-headline"">&#x74B0;&#x72C0;&#x904B;&#x52D5;&#x67E5;&#x8A62;&#x7DB2;&#x9801;</div>
	</a>
	<p class=""mui--text-subhead"">更新時間 : 2022/08/22</p>
	<div class=""mui-divider""></div>
	<a href=""https://app.ixvotia.example/manual/t-sox/index.html"">
		<div class=""mui--text-headline"">&#x8AAA;&#x660E;&#x66F8;</div>
	</a>
	<p class=""mui--text-subhead"">更新時間 : 2023/07/06</p>
	<div class=""mui-divider""></div>
	<a href=""https://app.ixvotia.example/manage/login"">
		<div class=""mui--text-headline"">&#x5F8C;&#x53F0;&#x67E5;&#x8A62;</div>
	</a>
	<p class=""mui--text-subhead"">更新時間 : 2023/02/14</p>
	<div class=""mui-divider""></div>
	<a href=""https://app.ixvotia.example/account/login"">
		<div class=""mui--text-headline"">aws &#x7DB2;&#x9801;&#x767B;&#x5165;</div>
	</a>
	<p class=""mui--text-subhead"">更新時間 : 2023/03/12</p>
	<div class=""mui-divider""></div>
	<a href=""https://app.ixvotia.example/eccentric/beta/com.valviNor.EcXApp_AWS-v01.01.16-release.apk"">
		<div class=""mui--text-headline"">aws &#x96E2;&#x5FC3;&#x8ECA; app</div>
	</a>
	<p class=""mui--text-subhead"">更新時間 : 2023/02/21</p>
	<div class=""mui-divider""></div>
	<a href=""https://app.ixvotia.example/eccentric/release/com.valviNor.EcXApp-v01.01.19-release.apk"">
		<div class=""mui--text-headline"">Contoso &#x96E2;&#x5FC3;&#x8ECA; app</div>
	</a>
	<p class=""mui--text-subhead"">更新時間 : 2023/07/19</p>
	<div class=""mui-divider""></div>
	<a href=""https://app.ixvotia.example/tsoxtv/com.valvinor.t_sox_tv.apk"">
		<div class=""mui--text-headline"">Contoso T-SoX TV app</div>
	</a>
	<p class=""mui--text-subhead"">更新時間 : 2023/07/18</p>
	<div class=""mui-divider""></div>
	<a href=""https://app.ixvotia.example/uwp/standard"">
		<div class=""mui--text-headline"">Contoso &#x74B0;&#x72C0; app (&#x6A19;&#x6E96;&#x7248;)</div>
	</a>
	<p class=""mui--text-subhead"">更新時間 : 2023/04/24</p>
	<div class=""mui-divider""></div>




	<script src=""//cdn.muicss.com/mui-0.10.3/js/mui.min.js""></script>

</body>

</html>"
            };
        }
    }
}
