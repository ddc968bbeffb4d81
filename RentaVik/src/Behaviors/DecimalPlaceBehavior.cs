/*
 * Restricts what an Entry accepts by comparing each new text with MaxLength and the first decimal
 * point, and puts back the previous text when a rule fails. Attaching subscribes to TextChanged
 * and detaching unsubscribes, so the handler runs only while the behavior is attached.
 */
using Xamarin.Forms;

namespace RentaVik.Behaviors
{
    public class DecimalPlaceBehavior : Behavior<Entry>
    {
        /// <summary>
        /// Bindable so XAML can set or bind it; it defaults to 5.
        /// </summary>
        public static BindableProperty MaxLengthProperty = BindableProperty.Create(
                                                                nameof(MaxLength),
                                                                typeof(int),
                                                                typeof(DecimalPlaceBehavior),
                                                                5, propertyChanged: null);

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            Entry entry = sender as Entry;

            if (entry != null && args.NewTextValue != null)
            {
                // Text shorter than MaxLength that holds a dot is rejected: with MaxLength 5,
                // typing "12.5" (length 4) restores the old text.
                if (args.NewTextValue.Length < this.MaxLength && args.NewTextValue.Contains("."))
                {
                    entry.Text = args.OldTextValue;
                }

                // Text exactly MaxLength long passes both checks unchanged.
                if (args.NewTextValue.Length > this.MaxLength)
                {
                    if (!args.NewTextValue.Contains("."))
                    {
                        entry.Text = args.OldTextValue;

                        return;
                    }

                    var indexNum = args.NewTextValue.IndexOf(".");

                    // The substring starts at the first dot, so it counts the dot itself: with
                    // MaxLength 5, "1234.5" gives ".5" (2) and stays, while "1234.56" gives ".56"
                    // (3) and is reverted.
                    if (args.NewTextValue.Substring(indexNum).Length > 2)
                    {
                        entry.Text = args.OldTextValue;
                    }
                }
            }
        }
    }
}
