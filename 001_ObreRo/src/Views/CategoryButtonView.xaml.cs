/*
 * Shows a tappable tile with a title and an image, and runs a bound command when tapped. The Title
 * and ImageSource change callbacks copy each new value straight into the lblTitle and img
 * children. Command and CommandParameter have no callbacks and are read only when a tap arrives.
 */
using FFImageLoading.Forms;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryButtonView : RedCorners.Forms.ContentView2
    {
        /// <summary>
        /// Bindable change callbacks do not run for the default value, so the label keeps its XAML
        /// text until Title is first set.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title),
            typeof(string),
            typeof(CategoryButtonView),
            propertyChanged: (bindable, oldVal, newVal) =>
            {
                // The `as` cast yields null for any other bindable type, and the callback then
                // does nothing.
                var view = bindable as CategoryButtonView;
                if (view != null)
                    view.lblTitle.Text = (string)newVal;
            },
            defaultValue: "");

        /// <summary>
        /// With a null default, img keeps whatever source the XAML gave it until ImageSource is
        /// first assigned.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(
            nameof(ImageSource),
            typeof(ImageSource),
            typeof(CategoryButtonView),
            propertyChanged: (bindable, oldVal, newVal) =>
            {
                var view = bindable as CategoryButtonView;
                if (view != null)
                    view.img.Source = (ImageSource)newVal;
            },
            defaultValue: null);

        /// <summary>
        /// Since nothing reacts to a change here, rebinding Command simply takes effect on the next
        /// tap.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(
                nameof(Command),
                typeof(ICommand),
                typeof(CategoryButtonView));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(
                nameof(CommandParameter),
                typeof(object), 
                typeof(CategoryButtonView));

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public ImageSource ImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }

        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        public CategoryButtonView()
        {
            InitializeComponent();
        }

        void tap_Tapped(object sender, EventArgs e)
        {
            // A null Command makes the comparison null rather than true, so nothing runs. A
            // command whose CanExecute returns false for the current parameter is also skipped.
            if (Command?.CanExecute(CommandParameter) == true)
                Command.Execute(CommandParameter);
        }
    }
}
