/*
 * A reusable view showing a title and an image that runs a bound command when tapped. Changes to
 * Title and ImageSource are copied into the XAML elements lblTitle and img by property-changed
 * callbacks. Command and CommandParameter are only stored, then read by tap_Tapped at tap time.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryRootButtonView : RedCorners.Forms.ContentView2
    {
        /// <summary>
        /// The callback fires only when the value changes, so assigning the default "" again never
        /// overwrites lblTitle.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
             propertyName: "Title",
             returnType: typeof(string),
             declaringType: typeof(CategoryRootButtonView),
             defaultValue: "",
             defaultBindingMode: BindingMode.TwoWay,
             propertyChanged: (bindable, oldVal, newVal) =>
             {
                 // The pattern cast means the callback does nothing if the bindable is not this
                 // view type.
                 var x = bindable as CategoryRootButtonView;
                 if (x != null)
                     x.lblTitle.Text = (string)newVal;
             });

        /// <summary>
        /// There is no change callback; the command is looked up fresh on every tap.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            propertyName: "Command",
            returnType: typeof(ICommand),
            declaringType: typeof(CategoryRootButtonView),
            defaultValue: default(ICommand),
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            propertyName: "CommandParameter",
            returnType: typeof(object),
            declaringType: typeof(CategoryRootButtonView),
            defaultValue: default(object),
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The callback pushes each new source straight into img.Source.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(
             propertyName: "ImageSource",
             returnType: typeof(ImageSource),
             declaringType: typeof(CategoryRootButtonView),
             defaultValue: default(ImageSource),
             defaultBindingMode: BindingMode.TwoWay,
             propertyChanged: (bindable, oldVal, newVal) =>
             {
                 var x = bindable as CategoryRootButtonView;
                 if (x != null)
                     x.img.Source = (ImageSource)newVal;
             });

        /// <summary>
        /// The accessors go through SetValue, so bindings and the change callbacks fire as they do
        /// for XAML-set values.
        /// </summary>
        public string Title
        {
            set { SetValue(TitleProperty, value); }
            get { return (string)GetValue(TitleProperty); }
        }

        public ImageSource ImageSource
        {
            set { SetValue(ImageSourceProperty, value); }
            get { return (ImageSource)GetValue(ImageSourceProperty); }
        }

        public ICommand Command
        {
            set { SetValue(CommandProperty, value); }
            get { return (ICommand)GetValue(CommandProperty); }
        }

        public object CommandParameter
        {
            set { SetValue(CommandParameterProperty, value); }
            get { return GetValue(CommandParameterProperty); }
        }

        public CategoryRootButtonView()
        {
            // This creates lblTitle and img, which the change callbacks write to.
            InitializeComponent();
        }

        private void tap_Tapped(object sender, EventArgs e)
        {
            // With no Command the null-conditional yields null, and ?? false turns that into
            // "don't execute"; a command whose CanExecute returns false is skipped too.
            if (Command?.CanExecute(CommandParameter) ?? false)
                Command.Execute(CommandParameter);
        }
    }
}
