namespace ObreRo.Views;

/// <remarks>XAML file for creating the SmallButtonView view.</remarks>
[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
public partial class SmallButtonView : global::RedCorners.Forms.ContentView2
{
    /// <summary>Backing field for Bindable Property <see cref="TextProperty" /> /// </summary>
    public static readonly global::Xamarin.Forms.BindableProperty TextProperty = global::Xamarin.Forms.BindableProperty.Create(nameof(Text), typeof(string), typeof(SmallButtonView), "", global::Xamarin.Forms.BindingMode.TwoWay);

    /// <summary>Backing field for Bindable Property <see cref="CommandProperty" /> /// </summary>
    public static readonly global::Xamarin.Forms.BindableProperty CommandProperty = global::Xamarin.Forms.BindableProperty.Create(nameof(Command), typeof(global::System.Windows.Input.ICommand), typeof(SmallButtonView), default(global::System.Windows.Input.ICommand), global::Xamarin.Forms.BindingMode.TwoWay);

    /// <summary>Backing field for Bindable Property <see cref="CommandParameterProperty" /> /// </summary>
    public static readonly global::Xamarin.Forms.BindableProperty CommandParameterProperty = global::Xamarin.Forms.BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SmallButtonView), default(object), global::Xamarin.Forms.BindingMode.TwoWay);

    /// <summary>Backing field for Bindable Property <see cref="BackgroundColorProperty" /> /// </summary>
    public static readonly global::Xamarin.Forms.BindableProperty BackgroundColorProperty = global::Xamarin.Forms.BindableProperty.Create(nameof(BackgroundColor), typeof(global::Xamarin.Forms.Color), typeof(SmallButtonView), global::Xamarin.Forms.Color.White, global::Xamarin.Forms.BindingMode.TwoWay);

    /// <summary>Backing field for Bindable Property <see cref="TextColorProperty" /> /// </summary>
    public static readonly global::Xamarin.Forms.BindableProperty TextColorProperty = global::Xamarin.Forms.BindableProperty.Create(nameof(TextColor), typeof(global::Xamarin.Forms.Color), typeof(SmallButtonView), global::Xamarin.Forms.Color.Black, global::Xamarin.Forms.BindingMode.TwoWay);

    /// <summary>Gets or sets the Text</summary>
    public string Text
    {
        // Text defaults to an empty string, and all five properties bind two-way by default, so a
        // parent binding without an explicit mode also writes back.
        get { return (string)GetValue(TextProperty); }
        set { SetValue(TextProperty, value); }
    }

    /// <summary>Gets or sets the Command</summary>
    public global::System.Windows.Input.ICommand Command
    {
        get { return (global::System.Windows.Input.ICommand)GetValue(CommandProperty); }
        set { SetValue(CommandProperty, value); }
    }

    /// <summary>Gets or sets the CommandParameter</summary>
    public object CommandParameter
    {
        get { return GetValue(CommandParameterProperty); }
        set { SetValue(CommandParameterProperty, value); }
    }

    /// <summary>Gets or sets the BackgroundColor</summary>
    public global::Xamarin.Forms.Color BackgroundColor
    {
        // Defaults to white, with TextColor black, so an unstyled button stays readable.
        get { return (global::Xamarin.Forms.Color)GetValue(BackgroundColorProperty); }
        set { SetValue(BackgroundColorProperty, value); }
    }

    /// <summary>Gets or sets the TextColor</summary>
    public global::Xamarin.Forms.Color TextColor
    {
        get { return (global::Xamarin.Forms.Color)GetValue(TextColorProperty); }
        set { SetValue(TextColorProperty, value); }
    }

    public SmallButtonView()
    {
        // This must run first: it creates the view and tap fields, which are null before it.
        InitializeComponent();
        // Only the Frame gets this control as its context, so its Text and colour bindings read
        // this control's own properties. The control itself keeps the context inherited from its
        // parent, so a page can still bind Text, the colours and Command from its own view model.
        view.BindingContext = this;
        // The tap recognizer is attached to the control itself, so it needs its own context to
        // read Command and CommandParameter from this instance. The Frame is input-transparent, so
        // taps anywhere on it reach this recognizer.
        tap.BindingContext = this;
    }
}
