/*
 * Backs a read-only questionnaire view with two bindable properties, ItemsSource and ItemStyle,
 * which its XAML-defined stack reads through bindings.
 */
using System.Collections;
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    /// <summary>
    /// Read-only twin of QuestionnaireView: one QuestionSummaryView per question.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionnaireSummaryView : ContentView2
    {
        /// <summary>
        /// Declared as a plain IEnumerable, so any sequence can be bound. There is no
        /// property-changed handler, so new values reach the screen only through the stack's
        /// bindings.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(QuestionnaireSummaryView));
        public static readonly BindableProperty ItemStyleProperty = BindableProperty.Create(nameof(ItemStyle), typeof(Style), typeof(QuestionnaireSummaryView));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public Style ItemStyle
        {
            get => (Style)GetValue(ItemStyleProperty);
            set => SetValue(ItemStyleProperty, value);
        }

        public QuestionnaireSummaryView()
        {
            // Must run first: it creates viewStack, which the next line uses.
            InitializeComponent();
            // As in QuestionnaireView, only the stack reads this view's properties.
            viewStack.BindingContext = this;
        }
    }
}
