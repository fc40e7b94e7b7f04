// Stand-in for AiForms.Layouts: LayoutsInit and RepeatableWrapLayout, a layout that builds one child
// per ItemsSource item from ItemTemplate and wraps them into rows (UniformColumns equal columns, or
// each child's own width when UniformColumns is 0), Spacing apart both ways.
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace AiForms.Layouts
{
    public static class LayoutsInit
    {
        /// <summary>Registers the layouts with the platform; pure Forms layouts need nothing.</summary>
        public static void Init()
        {
        }
    }

    public class RepeatableWrapLayout : Layout<View>
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeatableWrapLayout),
                propertyChanged: (b, o, n) => ((RepeatableWrapLayout)b).OnItemsSourceChanged(o as IEnumerable, n as IEnumerable));
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeatableWrapLayout),
                propertyChanged: (b, o, n) => ((RepeatableWrapLayout)b).Rebuild());
        public static readonly BindableProperty UniformColumnsProperty =
            BindableProperty.Create(nameof(UniformColumns), typeof(int), typeof(RepeatableWrapLayout), 0,
                propertyChanged: (b, o, n) => ((RepeatableWrapLayout)b).InvalidateLayout());
        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create(nameof(Spacing), typeof(double), typeof(RepeatableWrapLayout), 0d,
                propertyChanged: (b, o, n) => ((RepeatableWrapLayout)b).InvalidateLayout());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int UniformColumns
        {
            get => (int)GetValue(UniformColumnsProperty);
            set => SetValue(UniformColumnsProperty, value);
        }

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnCollectionChanged;
            if (newItems is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += OnCollectionChanged;
            Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        void Rebuild()
        {
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
            {
                var view = (View)ItemTemplate.CreateContent();
                view.BindingContext = item;
                Children.Add(view);
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var size = Arrange(0, 0, widthConstraint, false);
            return new SizeRequest(size);
        }

        protected override void LayoutChildren(double x, double y, double width, double height) =>
            Arrange(x, y, width, true);

        /// <summary>Places the visible children row by row and returns the size they take.</summary>
        Size Arrange(double x, double y, double width, bool place)
        {
            var spacing = Spacing;
            var columns = UniformColumns;
            var columnWidth = columns > 0 && !double.IsInfinity(width)
                ? Math.Max(0, (width - spacing * (columns - 1)) / columns) : -1;
            double left = 0, top = 0, rowHeight = 0, usedWidth = 0;
            int inRow = 0;
            foreach (var child in Children)
            {
                if (!child.IsVisible)
                    continue;
                var request = child.Measure(columnWidth >= 0 ? columnWidth : width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
                var childWidth = columnWidth >= 0 ? columnWidth : Math.Min(request.Width, width);
                var full = columns > 0 ? inRow == columns : left + childWidth > width;
                if (inRow > 0 && full)
                {
                    top += rowHeight + spacing;
                    left = 0;
                    rowHeight = 0;
                    inRow = 0;
                }
                if (place)
                    LayoutChildIntoBoundingRegion(child, new Rectangle(x + left, y + top, childWidth, request.Height));
                usedWidth = Math.Max(usedWidth, left + childWidth);
                rowHeight = Math.Max(rowHeight, request.Height);
                left += childWidth + spacing;
                inRow++;
            }
            return new Size(usedWidth, top + rowHeight);
        }
    }
}
