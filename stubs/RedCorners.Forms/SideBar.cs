// Stand-in for the RedCorners.Forms library: the side bar (a panel sliding in from a side of the screen).
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace RedCorners.Forms
{
    [Flags]
    public enum SideBarSides { Left = 1, Right = 2, Bottom = 4 }

    /// <summary>
    /// Shows its Body on the given Side, over a shade, while it is open. It is open while its
    /// BindingContext's IsSideBarOpen is true; a side bar whose IsVisible the app sets (or binds)
    /// is opened by that instead. ContentSize is the body's size across the side (n* is n tenths).
    /// </summary>
    [ContentProperty(nameof(Body))]
    public class SideBar : ContentView
    {
        public static readonly BindableProperty BodyProperty = BindableProperty.Create(nameof(Body), typeof(View), typeof(SideBar),
            propertyChanged: (b, o, n) => ((SideBar)b).SetBody((View)o, (View)n));
        public static readonly BindableProperty SideProperty = BindableProperty.Create(nameof(Side), typeof(SideBarSides), typeof(SideBar), SideBarSides.Left,
            propertyChanged: (b, o, n) => ((SideBar)b).Arrange());
        public static readonly BindableProperty IsFullSizeProperty = BindableProperty.Create(nameof(IsFullSize), typeof(bool), typeof(SideBar), false,
            propertyChanged: (b, o, n) => ((SideBar)b).Arrange());
        public static readonly BindableProperty ContentSizeProperty = BindableProperty.Create(nameof(ContentSize), typeof(GridLength), typeof(SideBar), new GridLength(8, GridUnitType.Star),
            propertyChanged: (b, o, n) => ((SideBar)b).Arrange());
        /// <summary>This phone has no swipe gestures; the side bar opens and closes only through its model.</summary>
        public static readonly BindableProperty IsSwipeEnabledProperty = BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(SideBar), true);

        readonly Grid panel = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
        readonly BoxView shade = new BoxView { Color = Color.FromRgba(0, 0, 0, 0.4) };
        BindableModel model;

        public SideBar()
        {
            panel.Children.Add(shade);
            Content = panel;
            Arrange();
            UpdateOpen();
        }

        public View Body { get => (View)GetValue(BodyProperty); set => SetValue(BodyProperty, value); }
        public SideBarSides Side { get => (SideBarSides)GetValue(SideProperty); set => SetValue(SideProperty, value); }
        public bool IsFullSize { get => (bool)GetValue(IsFullSizeProperty); set => SetValue(IsFullSizeProperty, value); }
        public GridLength ContentSize { get => (GridLength)GetValue(ContentSizeProperty); set => SetValue(ContentSizeProperty, value); }
        public bool IsSwipeEnabled { get => (bool)GetValue(IsSwipeEnabledProperty); set => SetValue(IsSwipeEnabledProperty, value); }

        /// <summary>True while the body is shown.</summary>
        public bool IsOpen => IsSet(IsVisibleProperty) ? IsVisible : model?.IsSideBarOpen == true;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (model != null)
                model.PropertyChanged -= OnModelChanged;
            model = BindingContext as BindableModel;
            if (model != null)
                model.PropertyChanged += OnModelChanged;
            UpdateOpen();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsVisibleProperty.PropertyName)
                UpdateOpen();
        }

        void OnModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(BindableModel.IsSideBarOpen))
                UpdateOpen();
        }

        void UpdateOpen()
        {
            bool open = IsOpen;
            panel.IsVisible = open;
            InputTransparent = !open;
        }

        void SetBody(View oldBody, View newBody)
        {
            if (oldBody != null)
                panel.Children.Remove(oldBody);
            if (newBody != null)
                panel.Children.Add(newBody);
            Arrange();
        }

        /// <summary>Lays the body out on its side: ContentSize across, the rest of the panel is shade.</summary>
        void Arrange()
        {
            panel.RowDefinitions.Clear();
            panel.ColumnDefinitions.Clear();
            var body = Body;
            if (body != null && !IsFullSize)
            {
                var size = ContentSize;
                var rest = size.IsStar ? new GridLength(Math.Max(10 - size.Value, 0), GridUnitType.Star) : GridLength.Star;
                var side = Side;
                bool left = side.HasFlag(SideBarSides.Left), right = side.HasFlag(SideBarSides.Right);
                if (side.HasFlag(SideBarSides.Bottom))
                {
                    panel.RowDefinitions.Add(new RowDefinition { Height = rest });
                    panel.RowDefinitions.Add(new RowDefinition { Height = size });
                }
                else
                {
                    var edge = left && right && rest.IsStar ? new GridLength(rest.Value / 2, GridUnitType.Star) : rest;
                    if (right)
                        panel.ColumnDefinitions.Add(new ColumnDefinition { Width = edge });
                    panel.ColumnDefinitions.Add(new ColumnDefinition { Width = size });
                    if (left)
                        panel.ColumnDefinitions.Add(new ColumnDefinition { Width = edge });
                }
                Grid.SetRow(body, panel.RowDefinitions.Count > 1 ? 1 : 0);
                Grid.SetColumn(body, right ? 1 : 0);
            }
            else if (body != null)
            {
                Grid.SetRow(body, 0);
                Grid.SetColumn(body, 0);
            }
            Grid.SetRowSpan(shade, Math.Max(1, panel.RowDefinitions.Count));
            Grid.SetColumnSpan(shade, Math.Max(1, panel.ColumnDefinitions.Count));
        }
    }
}
