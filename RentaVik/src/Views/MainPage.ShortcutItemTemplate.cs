/*
 * Builds a list-row template in code. Each call to LoadDataTemplate returns a DataTemplate whose
 * factory creates a ViewCell holding a two-column grid. The grid shows an icon glyph bound to the
 * item's Icon and the item's Name. Sizes and margins switch between tablet and other idioms.
 */
using Xamarin.Forms;
using RentaVik.Resources;
using System.Windows.Input;
using Xamarin.Forms.Xaml;
using RentaVik.ViewModels;
using RentaVik.Models;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.UI.Views.Options;
using System.Security.Cryptography.X509Certificates;

namespace RentaVik.DataService
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class ShortcutItemTemplate
    {
        public Views.MainPage root;


        /// <summary>
        /// The factory lambda runs for each cell the list creates, so every row gets its own grid
        /// and labels rather than sharing views.
        /// </summary>
        public DataTemplate LoadDataTemplate()
        {
            DataTemplate dataTemplate = new DataTemplate(() =>
            {

                var nameLabel = new Label();
                var logoLabel = new Label();

                Grid grid = new Grid();
                grid.Margin = new OnIdiom<Thickness>()
                {
                    Tablet = new Thickness(20, 30, 0, 30),
                    Default = new Thickness(10, 15, 0, 15)
                };

                // Auto sizes the icon column to its content, and Star gives the remaining width to
                // the name.
                grid.ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition(){Width=GridLength.Auto},
                    new ColumnDefinition(){Width=GridLength.Star}
                };


                logoLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
                logoLabel.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
                // Icon text is drawn as a glyph from this font family, so Icon values must be
                // characters that exist in that font.
                logoLabel.SetValue(Label.FontFamilyProperty, "FontAwesome5Pro_Solid");
                // The cast resolves OnIdiom for the running device at this point, giving 60 on a
                // tablet and 30 elsewhere.
                logoLabel.SetValue(Label.WidthRequestProperty, (double)new OnIdiom<double>()
                {
                    Tablet = 60,
                    Default = 30
                });
                logoLabel.SetValue(Label.FontSizeProperty, (double)new OnIdiom<double>()
                {
                    Tablet = 32,
                    Default = 16
                });
                logoLabel.SetValue(Grid.ColumnProperty, 0);
                // A dynamic resource lets the colour follow later changes to the "WhiteDefault"
                // resource.
                logoLabel.SetDynamicResource(Label.TextColorProperty, "WhiteDefault");
                logoLabel.SetBinding(Label.TextProperty, new Binding() { Path = "Icon" });
                grid.Children.Add(logoLabel);

                nameLabel.HorizontalTextAlignment = TextAlignment.Start;
                nameLabel.VerticalTextAlignment = TextAlignment.Center;
                nameLabel.FontSize = new OnIdiom<double>() { Tablet = 32, Default = 16 };
                nameLabel.Margin = new OnIdiom<Thickness>()
                {
                    Tablet = new Thickness(30, 0, 0, 0),
                    Default = new Thickness(15, 0, 0, 0),
                };
                nameLabel.SetDynamicResource(Label.TextColorProperty, "WhiteDefault");
                nameLabel.SetValue(Grid.ColumnProperty, 1);
                nameLabel.SetBinding(Label.TextProperty, new Binding() { Path = "Name" });
                grid.Children.Add(nameLabel);

                var viewCell = new ViewCell();
                viewCell.View = grid;

                return viewCell;
            });
            return dataTemplate;
        }

    }
}
