/*
 * A tappable checkbox-style view: tapping flips an inner radio control, and the view's opacity
 * shows whether it is enabled. The constructor makes this view the binding context of the button,
 * stack and radio declared in XAML, so their bindings can read IsChecked,
 * HorizontalContentAlignment and GroupName from here. Taps are ignored while the view is disabled,
 * and a PropertyChanged handler updates the opacity whenever IsEnabled changes.
 */
using System.ComponentModel;
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BigCheckBoxView : ContentView2
    {
        /// <summary>
        /// Binds two-way by default, so a change made through the view flows back to a bound
        /// source; "new" hides a base member with the same name.
        /// </summary>
        public new static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(BigCheckBoxView), defaultBindingMode: BindingMode.TwoWay);
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public new static readonly BindableProperty HorizontalContentAlignmentProperty = BindableProperty.Create(nameof(HorizontalContentAlignment), typeof(LayoutOptions), typeof(BigCheckBoxView), LayoutOptions.Fill, BindingMode.OneWay);
        public LayoutOptions HorizontalContentAlignment
        {
            get { return (LayoutOptions)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }

        public static readonly BindableProperty GroupNameProperty = BindableProperty.Create(nameof(GroupName), typeof(string), typeof(BigCheckBoxView), null, BindingMode.OneWay);
        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        public BigCheckBoxView()
        {
            InitializeComponent();
            button.BindingContext = this;
            stack.BindingContext = this;
            radio.BindingContext = this;

            tap.Tapped += (s, e) =>
            {
                if (!IsEnabled)
                    return;
                
                // Flips the radio's own IsChecked property, not this view's.
                radio.IsChecked = !radio.IsChecked;
            };
            // Runs once here so the opacity matches the starting IsEnabled value before any change
            // event arrives.
            UpdateEnabled();
            PropertyChanged += BigCheckBoxView_PropertyChanged;
        }

        void BigCheckBoxView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsEnabled))
            {
                UpdateEnabled();
            }
        }

        /// <summary>
        /// An enabled view shows at full opacity (1.0), and a disabled one is dimmed to 0.5.
        /// </summary>
        void UpdateEnabled()
        {
            if (IsEnabled == true)
                Opacity = 1.0;
            else
                Opacity = 0.5;
        }
    }
}
