namespace RentaVik.Views
{
    public partial class DevicesSEPage : Xamarin.Forms.ContentPage
    {
        private void __InitComponentRuntime ()
		{
			Xamarin.Forms.Xaml.Extensions.LoadFromXaml<DevicesSEPage>(this, typeof(DevicesSEPage));
			infoFrame = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Frame>((Xamarin.Forms.Element)this, "infoFrame");
			list = Xamarin.Forms.NameScopeExtensions.FindByName<Telerik.XamarinForms.DataControls.RadListView>((Xamarin.Forms.Element)this, "list");
		}
        [System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Frame infoFrame;
        [System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Telerik.XamarinForms.DataControls.RadListView list;
	}
}
