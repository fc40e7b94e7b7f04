/*
 * Code-behind for a compiled XAML view that exposes one bindable ICommand for a parent page to
 * supply through data binding.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewStoryTipsView
    {
        /// <summary>
        /// Defaults to two-way binding, so a command set on the view also flows back to its bound
        /// source.
        /// </summary>
        public static readonly BindableProperty CloseTipsCommandProperty =
            BindableProperty.Create(nameof(CloseTipsCommand), typeof(ICommand), typeof(OpportunityPickerView), defaultBindingMode: BindingMode.TwoWay);

        public ICommand CloseTipsCommand
        {
            get => (ICommand) GetValue(CloseTipsCommandProperty);
            set => SetValue(CloseTipsCommandProperty, value);
        }

        public NewStoryTipsView()
        {
            // Loads the XAML-defined content.
            InitializeComponent();
        }
    }
}
