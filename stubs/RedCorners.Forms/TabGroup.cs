// Stand-in for the RedCorners.Forms library: tab groups (views shown one at a time, with a tab bar).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace RedCorners.Forms
{
    public enum TabTransitions { None, Slide }

    /// <summary>One tab in a tab bar: a label with the tab's Text; tapping the label runs Command.</summary>
    public class TabBarItem : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TabBarItem));
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabBarItem), false,
            propertyChanged: (b, o, n) => ((TabBarItem)b).label.FontAttributes = (bool)n ? FontAttributes.Bold : FontAttributes.None);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TabBarItem));

        readonly Label label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

        public TabBarItem()
        {
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Command?.Execute(null)) });
            HorizontalOptions = LayoutOptions.FillAndExpand;
            Content = label;
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    }

    /// <summary>
    /// Holds its Children (ContentView2 tabs) and shows only the one at SelectedIndex; the tab bar
    /// under them has a TabBarItem for every child whose IsVisibleAsTab is true. All children stay
    /// in the tree (hidden ones invisible), so their bindings keep working.
    /// </summary>
    [ContentProperty(nameof(Children))]
    public class TabGroup : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabGroup), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((TabGroup)b).UpdateSelection());
        public static readonly BindableProperty IsTabBarVisibleProperty = BindableProperty.Create(nameof(IsTabBarVisible), typeof(bool), typeof(TabGroup), true,
            propertyChanged: (b, o, n) => ((TabGroup)b).TabBar.IsVisible = (bool)n);
        public static readonly BindableProperty FixTabBarPaddingProperty = BindableProperty.Create(nameof(FixTabBarPadding), typeof(bool), typeof(TabGroup), false,
            propertyChanged: (b, o, n) => ((TabGroup)b).TabBar.Padding = new Thickness(0, 0, 0, Insets.Bottom((bool)n)));
        /// <summary>
        /// Transition is stored but never read in this stub, so Slide changes tabs without any
        /// animation.
        /// </summary>
        public static readonly BindableProperty TransitionProperty = BindableProperty.Create(nameof(Transition), typeof(TabTransitions), typeof(TabGroup), TabTransitions.None);

        readonly ObservableCollection<ContentView2> children = new ObservableCollection<ContentView2>();
        readonly List<ContentView> hosts = new List<ContentView>();
        readonly Grid body = new Grid();

        public TabGroup()
        {
            children.CollectionChanged += OnChildrenChanged;
            var root = new Grid { RowSpacing = 0, RowDefinitions = { new RowDefinition { Height = GridLength.Star }, new RowDefinition { Height = GridLength.Auto } } };
            root.Children.Add(body, 0, 0);
            root.Children.Add(TabBar, 0, 1);
            Content = root;
        }

        /// <summary>The tabs, in order; SelectedIndex indexes this list.</summary>
        public IList<ContentView2> Children => children;

        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public bool IsTabBarVisible { get => (bool)GetValue(IsTabBarVisibleProperty); set => SetValue(IsTabBarVisibleProperty, value); }
        public bool FixTabBarPadding { get => (bool)GetValue(FixTabBarPaddingProperty); set => SetValue(FixTabBarPaddingProperty, value); }
        public TabTransitions Transition { get => (TabTransitions)GetValue(TransitionProperty); set => SetValue(TransitionProperty, value); }

        /// <summary>The tab bar's row of items, rebuilt by UpdateTabBar.</summary>
        protected StackLayout TabBar { get; } = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };

        /// <summary>
        /// What a tap on a tab does: the tab's ShowTabCommand must allow it (CanExecute), then the
        /// tab is selected and ShowTabCommand runs.
        /// </summary>
        public virtual void SelectTab(int index)
        {
            if (index < 0 || index >= children.Count)
                return;
            var command = children[index].ShowTabCommand;
            if (command != null && !command.CanExecute(null))
                return;
            SelectedIndex = index;
            command?.Execute(null);
        }

        /// <summary>Refills the tab bar with an item for every child shown as a tab.</summary>
        protected virtual void UpdateTabBar()
        {
            TabBar.Children.Clear();
            for (int i = 0; i < children.Count; i++)
                if (children[i].IsVisibleAsTab)
                    TabBar.Children.Add(CreateTabBarItem(children[i], i));
        }

        protected virtual TabBarItem CreateTabBarItem(ContentView2 tab, int index) =>
            new TabBarItem { Text = tab.Title, IsSelected = index == SelectedIndex, Command = new Command(() => SelectTab(index)) };

        void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            for (int i = hosts.Count - 1; i >= 0; i--)
            {
                var child = (ContentView2)hosts[i].Content;
                if (children.Contains(child))
                    continue;
                child.PropertyChanged -= OnChildPropertyChanged;
                hosts[i].Content = null;
                body.Children.Remove(hosts[i]);
                hosts.RemoveAt(i);
            }
            foreach (var child in children)
            {
                if (hosts.Exists(h => h.Content == child))
                    continue;
                var host = new ContentView { Content = child, IsVisible = false };
                child.PropertyChanged += OnChildPropertyChanged;
                hosts.Add(host);
                body.Children.Add(host);
            }
            hosts.Sort((a, b) => children.IndexOf((ContentView2)a.Content).CompareTo(children.IndexOf((ContentView2)b.Content)));
            UpdateSelection();
        }

        void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ContentView2.TitleProperty.PropertyName || e.PropertyName == ContentView2.IsVisibleAsTabProperty.PropertyName)
                UpdateTabBar();
        }

        void UpdateSelection()
        {
            for (int i = 0; i < hosts.Count; i++)
                hosts[i].IsVisible = i == SelectedIndex;
            UpdateTabBar();
        }
    }

    public class TabbedContentView : TabGroup { }
}
