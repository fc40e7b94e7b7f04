/*
 * Shows the first MaxVisibleItems images of a bindable list as a row and, when IsMoreVisible is
 * true and more remain, a "+N" label counting the overflow. Changes to ItemsSource, to
 * MaxVisibleItems, or to the contents of an observable list all go through UpdateUI. UpdateUI
 * rebinds a trimmed copy to viewItems and then calls UpdateMore. A change to IsMoreVisible calls
 * only UpdateMore. The constructor points viewMain's bindings at the control itself before the
 * first refresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PeopleStackView : RedCorners.Forms.ContentView2
    {
        public IList<ImageSource> ItemsSource
        {
            get { return (IList<ImageSource>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList<ImageSource>), typeof(PeopleStackView), new List<ImageSource>(), BindingMode.OneWay, null, (bindable, oldVal, newVal) => 
            {
                var control = bindable as PeopleStackView;
                if (control != null)
                {
                    // Subscribing to the new list and unsubscribing from the old one keeps
                    // in-place adds and removes refreshing the control, and stops a replaced list
                    // from still driving it.
                    if (newVal is INotifyCollectionChanged collection)
                        collection.CollectionChanged += control.CollectionChanged;
                    
                    if (oldVal is INotifyCollectionChanged oldCollection)
                        oldCollection.CollectionChanged -= control.CollectionChanged;
                    
                    control.UpdateUI();
                }
            });

        public int MaxVisibleItems
        {
            get { return (int) GetValue(MaxVisibleItemsProperty); }
            set { SetValue(MaxVisibleItemsProperty, value); }
        }

        public static readonly BindableProperty MaxVisibleItemsProperty =
            BindableProperty.Create(nameof(MaxVisibleItems), typeof(int), typeof(PeopleStackView), 4, BindingMode.OneWay, null, (bindable, oldVal, newVal) => 
            {
                var control = bindable as PeopleStackView;
                if (control != null)
                {
                    control.UpdateUI();
                }
            });

        public View TrailingView
        {
            get { return (View)GetValue(TrailingViewProperty); }
            set { SetValue(TrailingViewProperty, value); }
        }

        public static readonly BindableProperty TrailingViewProperty =
            BindableProperty.Create(nameof(TrailingView), typeof(View), typeof(PeopleStackView), null, BindingMode.OneWay);

        public bool IsMoreVisible
        {
            get { return (bool)GetValue(IsMoreVisibleProperty); }
            set { SetValue(IsMoreVisibleProperty, value); }
        }

        public static readonly BindableProperty IsMoreVisibleProperty =
            BindableProperty.Create(nameof(IsMoreVisible), typeof(bool), typeof(PeopleStackView), true, BindingMode.OneWay, null, (bindable, oldVal, newVal) => 
            {
                var control = bindable as PeopleStackView;
                if (control != null)
                {
                    control.UpdateMore();
                }
            });

        public PeopleStackView()
        {
            InitializeComponent();

            // Makes bindings inside viewMain resolve against this control's own properties instead
            // of an inherited context.
            viewMain.BindingContext = this;
            
            UpdateUI();
        }

        void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateUI();
        }

        void UpdateUI()
        {
            // A null list leaves the previously shown items and the more label as they were.
            if (ItemsSource == null)
                return;

            // ToList makes a new list each refresh, so BindableLayout sees a fresh reference; for
            // example, 6 items with MaxVisibleItems 4 yields the first 4.
            var data = ItemsSource.Take(MaxVisibleItems).ToList();
            viewItems.SetValue(BindableLayout.ItemsSourceProperty, data);
            
            UpdateMore();
        }

        private void UpdateMore()
        {
            if (ItemsSource == null)
                return;

            if(IsMoreVisible)
            {
                // For example, 7 items with a maximum of 4 gives 3 and the label "+3"; with 4 or
                // fewer items the result is zero or negative, so the code falls through and hides
                // the view.
                var left = ItemsSource.Count - MaxVisibleItems;
                if(left > 0)
                {
                    lblMore.Text = $"+{left}";
                    viewMore.IsVisible = true;
                    return;
                }
            }
            
            viewMore.IsVisible = false;
        }
    }
}
