/*
 * Lets a user pick a date or leave it empty by pairing a picker with a label. Date is a nullable
 * DateTime that binds two-way by default. When the user selects a date, Picker_DateSelected writes
 * it to Date. Date's change handler then pushes the value back into the picker and calls UpdateUI.
 * UpdateUI shows either the placeholder text in PlaceholderColor or the formatted date in
 * TextColor. Tapping the view focuses the picker, and setting container's BindingContext to the
 * view lets the XAML inside bind to this view's own properties.
 */
using RedCorners.Forms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NullableDatePickerView : ContentView2
    {
        /// <summary>
        /// DateTime.MinValue here and DateTime.MaxValue for MaxDate set no practical bounds until a
        /// caller provides real limits.
        /// </summary>
        public static readonly BindableProperty MinDateProperty = BindableProperty.Create("MinDate", typeof(DateTime), typeof(NullableDatePickerView), DateTime.MinValue, defaultBindingMode: BindingMode.OneWay);
        public DateTime MinDate
        {
            get { return (DateTime)GetValue(MinDateProperty); }

            set { SetValue(MinDateProperty, value); }
        }

        public static readonly BindableProperty MaxDateProperty = BindableProperty.Create("MaxDate", typeof(DateTime), typeof(NullableDatePickerView), DateTime.MaxValue, defaultBindingMode: BindingMode.OneWay);
        public DateTime MaxDate
        {
            get { return (DateTime)GetValue(MaxDateProperty); }

            set { SetValue(MaxDateProperty, value); }
        }

        public static readonly BindableProperty DateProperty = BindableProperty.Create("Date", typeof(DateTime?), typeof(NullableDatePickerView), null, propertyChanged: (bindable, oldVal, newVal) =>
        {
            if (bindable is NullableDatePickerView view)
            {
                if (oldVal != newVal)
                {
                    // A null Date leaves picker.Date unchanged, so the picker keeps the last date
                    // it held while the label switches to the placeholder.
                    if (newVal != null)
                    {
                        view.picker.Date = (DateTime)newVal;
                    }

                    // Runs for both null and non-null values, so clearing Date from a view model
                    // restores the placeholder.
                    view.UpdateUI();
                }
            }
        }, defaultBindingMode: BindingMode.TwoWay);

        public DateTime? Date
        {
            get { return (DateTime?)GetValue(DateProperty); }

            set { SetValue(DateProperty, value); }
        }

        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create("HorizontalTextAlignment", typeof(TextAlignment), typeof(NullableDatePickerView), null, BindingMode.OneWay);
        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        /// <summary>
        /// The default placeholder mirrors the date format that UpdateUI writes, so an empty field
        /// previews the shape of a real value.
        /// </summary>
        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create("PlaceholderText", typeof(string), typeof(NullableDatePickerView), "MM / DD / YYYY", propertyChanged: (bindable, oldVal, newVal) =>
        {
            if (bindable is NullableDatePickerView view)
            {
                view.UpdateUI();
            }
        });
        public string PlaceholderText
        {
            get { return (string)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }

        /// <summary>
        /// The label's color is assigned in code rather than bound, so a change to either color
        /// must re-run UpdateUI to become visible.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(NullableDatePickerView), Color.Black, propertyChanged: (bindable, oldVal, newVal) =>
        {
            if (bindable is NullableDatePickerView view)
            {
                view.UpdateUI();
            }
        });
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
        /// <summary>
        /// The hex is ARGB, so 80 is the alpha: black at about half opacity.
        /// </summary>
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create("PlaceholderColor", typeof(Color), typeof(NullableDatePickerView), Color.FromHex("#80000000"), propertyChanged: (bindable, oldVal, newVal) =>
        {
            if (bindable is NullableDatePickerView view)
            {
                view.UpdateUI();
            }
        });
        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
        }

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(NullableDatePickerView), 16.0);
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(NullableDatePickerView), null);
        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }

        /// <summary>
        /// InitializeComponent must run first because container, tap, picker and label come from
        /// the XAML. UpdateUI runs last so the label shows the placeholder, since Date starts out
        /// null.
        /// </summary>
        public NullableDatePickerView()
        {
            InitializeComponent();
            container.BindingContext = this;

            tap.Tapped += Tap_Tapped;
            picker.DateSelected += Picker_DateSelected;

            UpdateUI();
        }

        /// <summary>
        /// Copies the picker's date into Date only when the two differ. Example: if Date is null,
        /// any pick makes them differ, so Date is set; the property handler then assigns the same
        /// value back to the picker and the label shows the formatted date.
        /// </summary>
        private void Picker_DateSelected(object sender, DateChangedEventArgs e)
        {
            if(Date != picker.Date)
            {
                Date = picker.Date;
            }
        }

        /// <summary>
        /// Refreshes only the label's text and color; picker state is handled by the Date change
        /// handler.
        /// </summary>
        void UpdateUI()
        {
            if (this.Date == null)
            {
                label.TextColor = this.PlaceholderColor;
                label.Text = this.PlaceholderText;
                return;
            }

            label.TextColor = this.TextColor;
            // InvariantCulture keeps the output fixed across device cultures: two-digit month and
            // day and a four-digit year, separated by spaced slashes.
            label.Text = this.Date.Value.ToString("MM / dd / yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Focusing the picker opens its date selection, so a tap on tap's element starts picking
        /// even though the label is what the user sees.
        /// </summary>
        private void Tap_Tapped(object sender, EventArgs e)
        {
            picker.Focus();
        }
    }
}
