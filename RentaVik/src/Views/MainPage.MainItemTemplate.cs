/*
 * Builds in code the cell used as a list item template: a two-row grid with a full-size image
 * bound to Icon, a translucent button laid over it, and two centred labels bound to Name and
 * SubName. The button takes its binding context from the BindingContext of root.list, so its
 * command comes from the list's context, while its parameter is the row's own item. root must be
 * set before LoadDataTemplate runs, because the button binding reads root.list. The grid is
 * returned inside a ViewCell that carries its own name scope.
 */
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using RentaVik.Models;
using RentaVik.Resources;
using RentaVik.ViewModels;

namespace RentaVik.DataService
{
    public class MainItemTemplate
    {
        public Views.MainPage root;

        public object LoadDataTemplate()
        {

            var grid = new Grid { StyleId = "listGrid" };
            grid.Margin = new Thickness(0, 10, 0, 0);
            // Height follows the device idiom: 280 on tablets, 140 on phones and other devices.
            grid.HeightRequest = new OnIdiom<double> { Default = 140, Tablet = 280, TV = 140 };
            // Two equal star rows: the image and button span both, and each label takes one row.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });


            var Icon = new Image();
            Icon.SetValue(Grid.RowSpanProperty, 2);
            Icon.SetBinding(Image.SourceProperty, new Binding { Path = "Icon" });
            Icon.SetValue(Image.AspectProperty, Aspect.AspectFill);
            grid.Children.Add(Icon);


            var button = new Button();
            button.SetValue(Grid.RowSpanProperty, 2);
            // Black at about 30% alpha darkens the image under the text.
            button.SetValue(Button.BackgroundColorProperty, new Xamarin.Forms.Color(0, 0, 0, 0.3019607961177826));
            // Replacing this button's context means the Command binding below finds
            // MPItemTappedCMD on the list's context, not on the item.
            button.SetBinding(BindableObject.BindingContextProperty, new Binding()
            {
                Source = root.list,
                Path = "BindingContext",
            });
            // The grid keeps the cell's item context, so the tapped item is passed as the
            // parameter.
            button.SetBinding(Button.CommandParameterProperty, new Binding()
            {
                Source = grid,
                Path = "BindingContext",
            });
            button.SetBinding(Button.CommandProperty, new Binding() { Path = "MPItemTappedCMD" });
            grid.Children.Add(button);

            var PickerName = new Label();

            PickerName.SetValue(Grid.RowProperty, 0);
            PickerName.SetBinding(Label.TextProperty, new Binding { Path = "Name" });
            PickerName.SetDynamicResource(Label.TextColorProperty, "WhiteDefault");
            // End in row 0 and Start in row 1 pull both labels toward the grid's middle line.
            PickerName.VerticalOptions = LayoutOptions.EndAndExpand;
            PickerName.HorizontalOptions = LayoutOptions.CenterAndExpand;
            PickerName.FontSize = new OnIdiom<double> { Default = 24, Tablet = 48 };
            grid.Children.Add(PickerName);
            var PickerNameSub = new Label();
            PickerNameSub.SetValue(Grid.RowProperty, 1);
            PickerNameSub.SetBinding(Label.TextProperty, new Binding { Path = "SubName" });
            PickerNameSub.SetDynamicResource(Label.TextColorProperty, "WhiteDefault");
            PickerNameSub.VerticalOptions = LayoutOptions.StartAndExpand;
            PickerNameSub.HorizontalOptions = LayoutOptions.CenterAndExpand;
            PickerNameSub.FontSize = new OnIdiom<double> { Default = 12, Tablet = 24 };
            grid.Children.Add(PickerNameSub);

            var viewcell = new ViewCell();
            viewcell.View = grid;
            // The name scope lets the grid be looked up by its StyleId "listGrid" within this
            // cell.
            var nameScope = new NameScope();
            NameScope.SetNameScope(viewcell, nameScope);
            ((INameScope)nameScope).RegisterName(grid.StyleId, grid);

            return viewcell;

        }
    }
}
