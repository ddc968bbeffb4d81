/*
 * Builds the list cell for one schedule item in code: a rounded frame holding a coloured banner
 * with icon and machine name, above a four-column, two-row grid of bound values.
 * CreateScheduleItemCell composes the views, and CreateCenteredLabel places each label in a grid
 * cell. CreateValueLabel adds the overlapping value labels, FindResource looks up converters on
 * the page first and then on the application, and ByIdiom picks phone or tablet sizes. Every value
 * comes from a binding path on the item the cell is bound to.
 */
using System;

using Telerik.XamarinForms.DataControls.ListView;
using RentaVik.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    public partial class HCSchedulePage : ContentPage
    {
        private ListViewTemplateCell CreateScheduleItemCell()
        {
            var frame = new Frame
            {
                IsClippedToBounds = true,
                CornerRadius = 5f,
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(0),
                HasShadow = Device.RuntimePlatform == Device.Android
            };
            // A dynamic resource, unlike a fixed colour, follows later changes to the
            // "WhiteDefault" entry at runtime.
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");

            var content = new StackLayout { Orientation = StackOrientation.Vertical };
            content.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");

            var banner = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 10, 10, 10)
            };
            // The banner colour comes from each item's BannerColor, and the white machine label
            // below is drawn on top of it.
            banner.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BannerColor"));

            var icon = new Image
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = ByIdiom(20d, 40d)
            };
            icon.SetBinding(Image.SourceProperty, new Binding("IconUrl"));
            banner.Children.Add(icon);

            var machineLabel = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = ByIdiom(12d, 24d)
            };
            machineLabel.SetBinding(Label.TextProperty, new Binding("Machine"));
            machineLabel.SetDynamicResource(Label.TextColorProperty, "WhiteDefault");
            banner.Children.Add(machineLabel);

            content.Children.Add(banner);

            var grid = new Grid { Margin = new Thickness(0, 5, 0, 5) };
            // Star widths 4:3:3:3 give the first column 4/13 of the width and each other column
            // 3/13.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Column 0 holds a fixed "METs" heading in row 0 and the bound value in row 1, and
            // column 1 repeats that pattern for time.
            var metsTitle = CreateCenteredLabel(0, 0, 1);
            metsTitle.Text = "METs";
            metsTitle.SetDynamicResource(Label.TextColorProperty, "BlackDefault");
            metsTitle.FontAttributes = FontAttributes.Bold;
            metsTitle.FontSize = ByIdiom(20d, 40d);
            grid.Children.Add(metsTitle);

            var metsValue = CreateCenteredLabel(0, 1, 1);
            metsValue.SetBinding(Label.TextProperty, new Binding("METs"));
            metsValue.SetDynamicResource(Label.TextColorProperty, "BlackDefault");
            metsValue.FontAttributes = FontAttributes.Bold;
            metsValue.FontSize = ByIdiom(20d, 40d);
            grid.Children.Add(metsValue);

            var timeTitle = CreateCenteredLabel(1, 0, 1);
            timeTitle.Text = AppResources.Time;
            timeTitle.TextColor = Color.DimGray;
            timeTitle.FontSize = ByIdiom(12d, 24d);
            grid.Children.Add(timeTitle);

            var timeValue = CreateCenteredLabel(1, 1, 1);
            // The raw TargetSeconds value is shown through the "minuteConverter" resource.
            timeValue.SetBinding(Label.TextProperty, new Binding("TargetSeconds", converter: (IValueConverter)FindResource("minuteConverter")));
            timeValue.TextColor = Color.DimGray;
            timeValue.FontSize = ByIdiom(12d, 24d);
            grid.Children.Add(timeValue);

            // The four value labels share columns 2 and 3, so each pair sits in the same cells.
            // The margins push them apart: a 72-unit right margin (144 on tablets) moves Value1
            // toward the left, and the matching left margin moves Value2 toward the right.
            var leftMargin = ByIdiom(new Thickness(0, 0, 72, 0), new Thickness(0, 0, 144, 0));
            var rightMargin = ByIdiom(new Thickness(72, 0, 0, 0), new Thickness(144, 0, 0, 0));

            grid.Children.Add(CreateValueLabel("Value1T", 0, leftMargin));
            grid.Children.Add(CreateValueLabel("Value1", 1, leftMargin));
            grid.Children.Add(CreateValueLabel("Value2T", 0, rightMargin));
            grid.Children.Add(CreateValueLabel("Value2", 1, rightMargin));

            // The template labels sit in column 2 under the value labels and show only when
            // IsTemplate is true. The value labels bind the same IsTemplate through
            // "booleanConverter", so which set shows depends on that converter.
            var templateTitle = CreateCenteredLabel(2, 0, 1);
            templateTitle.SetBinding(Label.TextProperty, new Binding("TemplateTitle"));
            templateTitle.TextColor = Color.Green;
            templateTitle.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTemplate"));
            templateTitle.FontSize = ByIdiom(12d, 24d);
            grid.Children.Add(templateTitle);

            var templateName = CreateCenteredLabel(2, 1, 1);
            templateName.SetBinding(Label.TextProperty, new Binding("TemplateName"));
            templateName.TextColor = Color.Green;
            templateName.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTemplate"));
            templateName.FontSize = ByIdiom(12d, 24d);
            grid.Children.Add(templateName);

            content.Children.Add(grid);
            frame.Content = content;

            // The frame built above is the cell's whole view.
            return new ListViewTemplateCell { View = frame };
        }

        private Label CreateValueLabel(string path, int row, Thickness margin)
        {
            // Spanning from column 2 across two columns covers the last 6/13 of the grid width.
            var label = CreateCenteredLabel(2, row, 2);
            label.SetBinding(Label.TextProperty, new Binding(path));
            label.TextColor = Color.DimGray;
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTemplate", converter: (IValueConverter)FindResource("booleanConverter")));
            label.FontSize = ByIdiom(12d, 24d);
            label.Margin = margin;
            return label;
        }

        private static Label CreateCenteredLabel(int column, int row, int columnSpan)
        {
            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(label, column);
            Grid.SetRow(label, row);
            // A span is set only when it is above 1, so a span of 1 leaves the grid's default in
            // place.
            if (columnSpan > 1)
                Grid.SetColumnSpan(label, columnSpan);
            return label;
        }

        private object FindResource(string key)
        {
            // Page resources are checked first so a page-level entry overrides an application
            // entry with the same key, and a null page dictionary falls through to the
            // application.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private static T ByIdiom<T>(T defaultValue, T tabletValue)
        {
            // Any idiom other than Tablet, such as Phone or Desktop, gets the default value.
            return Device.Idiom == TargetIdiom.Tablet ? tabletValue : defaultValue;
        }
    }
}
