using System.Collections.Generic;
using System.Linq;
using RedCorners.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace ObreRo.Views
{
    public enum TabStyles
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// The app's tab group: when more tabs are visible than TabBarMaxItemCount, the bar keeps the
    /// first TabBarMaxItemCount - 1 of them and a "More" item that lists the rest in
    /// TabBarMoreMenuView.
    /// </summary>
    public class TabGroup : RedCorners.Forms.TabGroup
    {
        public static readonly BindableProperty TabBarMaxItemCountProperty = BindableProperty.Create(nameof(TabBarMaxItemCount), typeof(int), typeof(TabGroup), 0,
            propertyChanged: (b, o, n) => ((TabGroup)b).UpdateTabBar());

        /// <summary>0 means no limit.</summary>
        public int TabBarMaxItemCount
        {
            get => (int)GetValue(TabBarMaxItemCountProperty);
            set => SetValue(TabBarMaxItemCountProperty, value);
        }

        public double TabBarSizeRequest
        {
            get => TabBar.HeightRequest;
            set => TabBar.HeightRequest = value;
        }

        public Color TabBarBackgroundColor
        {
            get => TabBar.BackgroundColor;
            set => TabBar.BackgroundColor = value;
        }

        // The tab bar shows text items only, so these keep the look MainPage asks for.
        public TabStyles TabStyle { get; set; }
        public Thickness ImageMargin { get; set; }
        public bool HasShadow { get; set; }

        protected override void UpdateTabBar()
        {
            var tabs = Enumerable.Range(0, Children.Count).Where(i => Children[i].IsVisibleAsTab).ToList();
            if (TabBarMaxItemCount <= 0 || tabs.Count <= TabBarMaxItemCount)
            {
                base.UpdateTabBar();
                return;
            }

            TabBar.Children.Clear();
            foreach (var i in tabs.Take(TabBarMaxItemCount - 1))
                TabBar.Children.Add(CreateTabBarItem(Children[i], i));
            var more = tabs.Skip(TabBarMaxItemCount - 1).ToList();
            TabBar.Children.Add(new TabBarItem { Text = "More", IsSelected = more.Contains(SelectedIndex), Command = new Command(() => ShowMoreMenu(more)) });
        }

        async void ShowMoreMenu(List<int> tabs)
        {
            var menu = new TabBarMoreMenuView();
            menu.ShowMoreMenu(tabs.Select(i => new CustomTabBarItem
            {
                Text = Children[i].Title,
                MenuImage = (Children[i] as TabContentView)?.MenuIcon ?? Children[i].Icon,
            }).ToList(), tabs.IndexOf(SelectedIndex));

            // A background tap may already have closed the popup before Dismiss arrives.
            async void Close()
            {
                if (PopupNavigation.Instance.PopupStack.Contains(menu))
                    await PopupNavigation.Instance.RemovePageAsync(menu);
            }
            menu.SelectItem += (s, item) =>
            {
                Close();
                SelectTab(tabs[item]);
            };
            menu.Dismiss += (s, e) => Close();
            await PopupNavigation.Instance.PushAsync(menu);
        }
    }
}
