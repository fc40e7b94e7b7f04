/*
 * Builds in code the row shown for one filter category: a tappable grid holding a title and an
 * HTML selection summary on the left and a chevron on the right, with a horizontal line under it.
 * The labels, the tap command and the row's visibility all bind to properties of the row's binding
 * context. Styles are found by key, first in this view's resources and then in the application's.
 */
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    public partial class OpportunityFilterContextMenuHomeView : ContentView2
    {

        /// <summary>
        /// Each call builds a new view tree, so rows never share controls.
        /// </summary>
        object CreateCategoryTemplate() => CreateFilterCategoryItem();

        private View CreateFilterCategoryItem()
        {
            var lblTitle = new Label
            {
                Style = FindStyle("StyleLabelFilterItemTitle")
            };
            lblTitle.SetBinding(Label.TextProperty, "Title");

            var lblValue = new Label
            {
                Style = FindStyle("StyleLabelFilterItemValue"),
                TextType = TextType.Html,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // The nested path reads SelectionText from the context's Question, and the label
            // renders it as HTML.
            lblValue.SetBinding(Label.TextProperty, "Question.SelectionText");

            var stackText = new StackLayout
            {
                Spacing = 2,
                Style = FindStyle("StyleStackFilterCategory"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Column 0 is star-sized and takes the width the auto-sized chevron column leaves.
            Grid.SetColumn(stackText, 0);
            stackText.Children.Add(lblTitle);
            stackText.Children.Add(lblValue);

            var imgChevron = new Image
            {
                Style = FindStyle("StyleImageFilterChevronRight")
            };
            Grid.SetColumn(imgChevron, 1);

            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                ColumnSpacing = 16,
                Style = FindStyle("StyleGridFilterCategory")
            };

            var tapQuestion = new TapGestureRecognizer();
            // The recognizer sits on the whole grid, so a tap anywhere on the row runs the
            // context's ShowQuestionCommand.
            tapQuestion.SetBinding(TapGestureRecognizer.CommandProperty, "ShowQuestionCommand");
            grid.GestureRecognizers.Add(tapQuestion);

            grid.Children.Add(stackText);
            grid.Children.Add(imgChevron);

            var container = new StackLayout();
            // Binding visibility on the outer container hides the separator line together with the
            // row.
            container.SetBinding(VisualElement.IsVisibleProperty, "IsEnabled");
            container.Children.Add(grid);
            container.Children.Add(new HorizontalLine());
            return container;
        }

        /// <summary>
        /// Local resources win over application ones. A missing key, or a value that is not a
        /// Style, gives null, and the element keeps its default look.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
