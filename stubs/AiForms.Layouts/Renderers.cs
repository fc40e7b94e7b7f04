// Stand-in for AiForms.Renderers (the app's home carousels) and the AiKit namespaces the app imports:
// CollectionView and HCollectionView are list views of cells built from ItemTemplate, ContentCell is
// the cell that holds one view.
using Xamarin.Forms;

namespace AiForms.Renderers
{
    public class CollectionView : ListView
    {
        public static readonly BindableProperty GroupFirstSpacingProperty =
            BindableProperty.Create("GroupFirstSpacing", typeof(double), typeof(CollectionView), 0d);
        public static readonly BindableProperty GroupLastSpacingProperty =
            BindableProperty.Create("GroupLastSpacing", typeof(double), typeof(CollectionView), 0d);
    }

    /// <summary>A one-row carousel: items ColumnWidth wide, Spacing apart.</summary>
    public class HCollectionView : CollectionView
    {
        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create("Spacing", typeof(double), typeof(HCollectionView), 0d);
        public static readonly BindableProperty ColumnWidthProperty =
            BindableProperty.Create("ColumnWidth", typeof(double), typeof(HCollectionView), 100d);
    }

    public class ContentCell : ViewCell
    {
    }
}

namespace AiKit.Components
{
    static class NamespaceMarker { }
}

namespace AiKit.Extensions
{
    static class NamespaceMarker { }
}
