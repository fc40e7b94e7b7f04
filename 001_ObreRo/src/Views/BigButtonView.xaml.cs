/*
 * Defines a large button control whose many bindable properties supply text, colours, images,
 * command and loading state to the elements built by its XAML half. The constructor gives `view`
 * and `tap` the control itself as binding context, so their bindings read these properties. It
 * gives `viewContent` the caller's binding context, so a custom view placed inside binds to
 * outside data. Whatever is assigned to `CustomView` is copied into `viewContent.Content` by a
 * property-changed callback. A binding-context override keeps `viewContent` in step whenever the
 * outer context changes.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile), ContentProperty(nameof(CustomView))]
    public partial class BigButtonView
    {
        /// <summary>
        /// The callback runs on each change of `CustomView`, including changes made by bindings.
        /// The `as` cast with `?.` makes it do nothing for any bindable object that is not a
        /// BigButtonView.
        /// </summary>
        public static readonly BindableProperty CustomViewProperty = BindableProperty.Create(nameof(CustomView), typeof(View), typeof(BigButtonView), propertyChanged: (bindable, oldVal, newVal) => (bindable as BigButtonView)?.UpdateCustomView());
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(BigButtonView), "");
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(BigButtonView), 20.0);
        public static readonly BindableProperty ContentHeightRequestProperty = BindableProperty.Create(nameof(ContentHeightRequest), typeof(double), typeof(BigButtonView), 60.0);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(BigButtonView));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(BigButtonView));
        public static readonly BindableProperty BeforeImageSourceProperty = BindableProperty.Create(nameof(BeforeImageSource), typeof(ImageSource), typeof(BigButtonView));
        public static readonly BindableProperty AfterImageSourceProperty = BindableProperty.Create(nameof(AfterImageSource), typeof(ImageSource), typeof(BigButtonView));

        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(BigButtonView), Color.White);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(BigButtonView), Color.Black);
        public static readonly BindableProperty ContentInputTransparentProperty = BindableProperty.Create(nameof(ContentInputTransparent), typeof(bool), typeof(BigButtonView), true);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(BigButtonView), Color.Transparent);
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(BigButtonView), false);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public ImageSource BeforeImageSource { get { return (ImageSource)GetValue(BeforeImageSourceProperty); } set { SetValue(BeforeImageSourceProperty, value); } }
        public ImageSource AfterImageSource { get { return (ImageSource)GetValue(AfterImageSourceProperty); } set { SetValue(AfterImageSourceProperty, value); } }

        public Color BackgroundColor { get { return (Color)GetValue(BackgroundColorProperty); } set { SetValue(BackgroundColorProperty, value); } }
		public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
		public Color BorderColor { get { return (Color)GetValue(BorderColorProperty); } set { SetValue(BorderColorProperty, value); } }
		public bool ContentInputTransparent { get { return (bool)GetValue(ContentInputTransparentProperty); } set { SetValue(ContentInputTransparentProperty, value); } }
        public View CustomView { get { return (View)GetValue(CustomViewProperty); } set { SetValue(CustomViewProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public double ContentHeightRequest { get { return (double)GetValue(ContentHeightRequestProperty); } set { SetValue(ContentHeightRequestProperty, value); } }
        public bool IsLoading { get { return (bool)GetValue(IsLoadingProperty); } set { SetValue(IsLoadingProperty, value); } }

        public BigButtonView()
        {
            // This must run first, because `view`, `tap` and `viewContent` only exist after the
            // XAML is loaded, and the lines below would otherwise touch null fields.
            InitializeComponent();

            // Pointing these elements at the control itself lets XAML bindings such as Text or
            // Command resolve against this object rather than the page's data.
            view.BindingContext = this;
            tap.BindingContext = this;
            // At construction the outer BindingContext is usually still unset. The override below
            // re-applies it once a context arrives from the parent.
            viewContent.BindingContext = BindingContext;
            // Here `CustomView` still holds its default of null, so this sets
            // `viewContent.Content` to null. Later assignments reach `viewContent` through the
            // property-changed callback.
            UpdateCustomView();
        }

        void UpdateCustomView()
        {
            // A null `CustomView` clears any content shown before.
            viewContent.Content = CustomView;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Without this, `viewContent` would keep its stale context after the page's context
            // changes, and bindings inside the custom view would show old data.
            viewContent.BindingContext = BindingContext;
        }
    }
}
