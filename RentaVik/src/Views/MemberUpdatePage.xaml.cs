/*
 * Builds a member profile form entirely in code and binds each control by property path to the
 * page's BindingContext, which the constructor leaves unset. Two flags on that context steer the
 * layout. Available enables the Save button and the form together. IsMemberUpdate unlocks the
 * member ID entry and reveals the IdNumber, HrRest, MoC and WeekMets rows. Pickers draw their
 * lists, selected item and index from the context, and Save runs UpdateMemberCommand.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RentaVik.Resources;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberUpdatePage : ContentPage
    {
        /// <summary>
        /// Held in fields, unlike the other inputs, which live only as locals inside BuildLayout.
        /// </summary>
        private Entry entryHeight;
        private Entry entryWeight;

        public MemberUpdatePage()
        {
            // No XAML is loaded here; the view tree comes only from BuildLayout, so controls stay
            // empty until a context with the named properties is assigned.
            BuildLayout();
        }

        private void BuildLayout()
        {
            // The page title follows the context's Title, so it can differ between creating and
            // editing a member.
            this.SetBinding(TitleProperty, "Title");

            var optionsItem = new ToolbarItem { IconImageSource = "menu" };
            // The toolbar icon only forwards taps to the context's command; the page itself
            // handles nothing.
            optionsItem.SetBinding(MenuItem.CommandProperty, "ShowMemberOptionListCmd");
            ToolbarItems.Add(optionsItem);

            var updateButton = new Button { Text = AppResources.Save };
            // The button saves both a new profile (IsMemberUpdate false) and an edited one;
            // Available controls whether it is enabled.
            updateButton.SetBinding(IsEnabledProperty, "Available");
            updateButton.SetBinding(Button.CommandProperty, "UpdateMemberCommand");

            var form = new StackLayout();
            form.SetBinding(IsEnabledProperty, "Available");

            var entryName = new Entry { Placeholder = AppResources.Name };
            entryName.SetBinding(Entry.TextProperty, "Member.Name");

            var entryMemberId = new Entry();
            entryMemberId.SetBinding(Entry.TextProperty, "Member.MemberID");
            // The member ID can be edited only while IsMemberUpdate is true, but it stays visible
            // either way.
            entryMemberId.SetBinding(IsEnabledProperty, "IsMemberUpdate");

            var birthPicker = new DatePicker();
            birthPicker.SetBinding(DatePicker.DateProperty, "Member.Birth");

            // ItemDisplayBinding shows each list item's Name. SelectedItem and SelectedIndex are
            // both bound, so the context may set either and the picker keeps the other in step.
            var genderPicker = new Picker { Title = AppResources.Gender, ItemDisplayBinding = new Binding("Name") };
            genderPicker.SetBinding(Picker.ItemsSourceProperty, "GenderList");
            genderPicker.SetBinding(Picker.SelectedItemProperty, "SelectedGender");
            genderPicker.SetBinding(Picker.SelectedIndexProperty, "GenderIndex");

            var exTypePicker = new Picker { Title = AppResources.ExType, ItemDisplayBinding = new Binding("Name") };
            exTypePicker.SetBinding(Picker.ItemsSourceProperty, "EXTypeList");
            exTypePicker.SetBinding(Picker.SelectedItemProperty, "SelectedEXType");
            exTypePicker.SetBinding(Picker.SelectedIndexProperty, "EXTypeIndex");

            // Keyboard.Numeric only picks the on-screen keyboard and does not check the text.
            // Typed text reaches Member.Height only if the binding can convert it to the
            // property's type.
            entryHeight = new Entry { Keyboard = Keyboard.Numeric, Placeholder = AppResources.Height };
            entryHeight.SetBinding(Entry.TextProperty, "Member.Height");

            entryWeight = new Entry { Keyboard = Keyboard.Numeric, Placeholder = AppResources.Weight };
            entryWeight.SetBinding(Entry.TextProperty, "Member.Weight");

            var idNumberRow = new StackLayout();
            // The rows below are shown only when IsMemberUpdate is true; a new member sees just
            // the basic fields above.
            idNumberRow.SetBinding(IsVisibleProperty, "IsMemberUpdate");
            var entryIdNumber = new Entry();
            entryIdNumber.SetBinding(Entry.TextProperty, "Member.IdNumber");
            idNumberRow.Children.Add(entryIdNumber);

            var hrRestRow = new StackLayout();
            // Outer and inner layouts follow the same flag, so the row is hidden if either binding
            // resolves to false.
            hrRestRow.SetBinding(IsVisibleProperty, "IsMemberUpdate");
            var hrRestInner = new StackLayout();
            hrRestInner.SetBinding(IsVisibleProperty, "IsMemberUpdate");
            var entryHrRest = new Entry { Keyboard = Keyboard.Numeric };
            entryHrRest.SetBinding(Entry.TextProperty, "Member.HrRest");
            hrRestInner.Children.Add(entryHrRest);
            hrRestRow.Children.Add(hrRestInner);

            var mocRow = new StackLayout();
            mocRow.SetBinding(IsVisibleProperty, "IsMemberUpdate");
            var mocInner = new StackLayout();
            mocInner.SetBinding(IsVisibleProperty, "IsMemberUpdate");
            var entryMoC = new Entry { Keyboard = Keyboard.Numeric };
            entryMoC.SetBinding(Entry.TextProperty, "Member.MoC");
            mocInner.Children.Add(entryMoC);
            mocRow.Children.Add(mocInner);

            var weekMetsRow = new StackLayout();
            weekMetsRow.SetBinding(IsVisibleProperty, "IsMemberUpdate");
            var weekMetsMiddle = new StackLayout();
            weekMetsMiddle.SetBinding(IsVisibleProperty, "IsMemberUpdate");
            var weekMetsInner = new StackLayout();
            weekMetsInner.SetBinding(IsVisibleProperty, "IsMemberUpdate");
            var entryWeekMets = new Entry { Keyboard = Keyboard.Numeric };
            entryWeekMets.SetBinding(Entry.TextProperty, "Member.WeekMets");
            weekMetsInner.Children.Add(entryWeekMets);
            // The METs reset date picker sits in the same row as WeekMets and is shown or hidden
            // with it.
            var perDatePicker = new Picker { Title = AppResources.METsResetDate, ItemDisplayBinding = new Binding("Name") };
            perDatePicker.SetBinding(Picker.ItemsSourceProperty, "PerDateList");
            perDatePicker.SetBinding(Picker.SelectedItemProperty, "SelectedPerDate");
            perDatePicker.SetBinding(Picker.SelectedIndexProperty, "PerDateIndex");
            weekMetsInner.Children.Add(perDatePicker);
            weekMetsMiddle.Children.Add(weekMetsInner);
            weekMetsRow.Children.Add(weekMetsMiddle);

            var footer = new StackLayout();
            footer.SetBinding(IsVisibleProperty, "IsMemberUpdate");
            var footerInner = new StackLayout();
            footerInner.SetBinding(IsVisibleProperty, "IsMemberUpdate");
            footer.Children.Add(footerInner);

            // Children are added in this order, which is the top-to-bottom order on screen.
            form.Children.Add(entryName);
            form.Children.Add(entryMemberId);
            form.Children.Add(birthPicker);
            form.Children.Add(genderPicker);
            form.Children.Add(exTypePicker);
            form.Children.Add(entryHeight);
            form.Children.Add(entryWeight);
            form.Children.Add(idNumberRow);
            form.Children.Add(hrRestRow);
            form.Children.Add(mocRow);
            form.Children.Add(weekMetsRow);
            form.Children.Add(footer);

            var root = new StackLayout();
            // The Save button sits above the form, not inside it, but shares the same Available
            // flag.
            root.Children.Add(updateButton);
            root.Children.Add(form);

            // Wrapped in a ScrollView so the longer update form stays reachable on short screens;
            // the button scrolls with it.
            Content = new ScrollView { Content = root };
        }
    }
}
