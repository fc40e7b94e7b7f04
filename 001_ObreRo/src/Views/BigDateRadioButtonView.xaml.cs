/*
 * Shows a date as a tappable, checkable card. The bindable Date fills three labels, a tap toggles
 * the inner radio control while the view is enabled, and IsEnabled changes dim parts of the view.
 * The constructor makes the view itself the binding context of its XAML children, attaches shared
 * data triggers from the button's resources, renders once, and then subscribes to property
 * changes.
 */
using System;
using System.Collections.Generic;
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BigDateRadioButtonView : ContentView2
{
	/// <summary>
	/// Changing Date refreshes the labels through UpdateDate. The default MinValue raises no change
	/// callback, so the constructor calls UpdateDate itself.
	/// </summary>
	public static readonly BindableProperty DateProperty =
				BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(BigDateRadioButtonView), DateTime.MinValue, defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindable, oldVal, newVal) =>
                {
                    if (bindable is BigDateRadioButtonView view)
                    {
                        view.UpdateDate();
                    }
                });

    /// <summary>
    /// TwoWay lets a change to the checked state made inside the view flow back to a bound source.
    /// </summary>
    public static readonly BindableProperty IsCheckedProperty =
				BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(BigDateRadioButtonView), defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty IsFullProperty =
                BindableProperty.Create(nameof(IsFull), typeof(bool), typeof(BigDateRadioButtonView), defaultBindingMode: BindingMode.OneWay);

    public static readonly BindableProperty GroupNameProperty =
				BindableProperty.Create(nameof(GroupName), typeof(string), typeof(BigDateRadioButtonView), defaultBindingMode: BindingMode.OneWay);

    public bool IsChecked
	{
		get => (bool)GetValue(IsCheckedProperty);
		set => SetValue(IsCheckedProperty, value);
	}

	public string GroupName
	{
		get => (string)GetValue(GroupNameProperty);
		set => SetValue(GroupNameProperty, value);
	}


	public DateTime Date
	{
		get => (DateTime)GetValue(DateProperty);
		set => SetValue(DateProperty, value);
	}

    public bool IsFull
    {
        get => (bool)GetValue(IsFullProperty);
        set => SetValue(IsFullProperty, value);
    }

    public BigDateRadioButtonView()
	{
		InitializeComponent();
		button.BindingContext = this;
		stack.BindingContext = this;
		radio.BindingContext = this;

        // Taps are ignored while disabled. Otherwise the radio state flips, so a second tap
        // unchecks it.
        tap.Tapped += (s, e) =>
        {
            if (!IsEnabled)
                return;

            radio.IsChecked = !radio.IsChecked;
		};

		// Add the label triggers defined in the button's resources
        lblMonth.Triggers.Add(button.Resources["TriggerLabelSecondaryOn"] as DataTrigger);
        // Both the On and Off triggers are added, and the same secondary trigger instance is
        // shared by lblMonth and lblTime.
        lblDay.Triggers.Add(button.Resources["TriggerLabelOn"] as DataTrigger);
        lblTime.Triggers.Add(button.Resources["TriggerLabelSecondaryOn"] as DataTrigger);

        lblMonth.Triggers.Add(button.Resources["TriggerLabelSecondaryOff"] as DataTrigger);
        lblDay.Triggers.Add(button.Resources["TriggerLabelOff"] as DataTrigger);
        lblTime.Triggers.Add(button.Resources["TriggerLabelSecondaryOff"] as DataTrigger);

        UpdateDate();
        UpdateEnabled();

        // IsEnabled has no change callback in this class, so this handler is what keeps the
        // opacity in step after construction.
        this.PropertyChanged += BigDateRadioButtonView_PropertyChanged;
    }

    private void BigDateRadioButtonView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if(e.PropertyName == nameof(IsEnabled))
        {
            UpdateEnabled();
        }
    }

    private void UpdateDate()
	{
		// The month name is upper-cased, and the time uses a 12-hour clock, so 14:30 shows as 2:30
		// PM in an English culture.
		lblMonth.Text = Date.ToString("MMMM").ToUpper();
		lblDay.Text = Date.ToString("ddd d");
		lblTime.Text = Date.ToString("h:mm tt");
	}

    private void UpdateEnabled()
    {
		var views = new List<VisualElement>{ button.Outline, lblDay, lblMonth, lblTime };

		// Disabled views drop to half opacity; enabled views are fully opaque.
		var value = IsEnabled ? 1 : 0.5;

		views.ForEach(x => 
		{
			x.Opacity = value;
		});
    }
}
