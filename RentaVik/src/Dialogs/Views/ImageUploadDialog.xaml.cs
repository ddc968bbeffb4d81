/*
 * A Frame whose layout is defined in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageUploadDialog : Frame
    {
        public ImageUploadDialog()
        {
            // Named XAML elements stay null until this call loads the markup.
            InitializeComponent();
        }
    }
}
