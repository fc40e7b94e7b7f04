/*
 * Shows a date as a two-digit day with an upper-case abbreviated month, and for a range adds a
 * hyphen and a second date. Each of the three bindable properties calls UpdateUI from its change
 * callback, and the constructor calls it once after InitializeComponent so the named labels exist
 * before they are written.
 */
using System;
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BigDateView : Grid
    {
        public static readonly BindableProperty DateProperty =
                                                                           BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(BigDateView), propertyChanged: (bindable, oldVal, newVal) =>
                                                                           {
                                                                               // The callback is static, so it casts the bindable
                                                                               // back to this view and does nothing if the cast
                                                                               // fails.
                                                                               var obj = bindable as BigDateView;
                                                                               if (obj != null)
                                                                                   obj.UpdateUI();
                                                                           });
        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        public static readonly BindableProperty DateEndProperty =
                                                                        BindableProperty.Create(nameof(DateEnd), typeof(DateTime), typeof(BigDateView), propertyChanged: (bindable, oldVal, newVal) =>
                                                                        {
                                                                            var obj = bindable as BigDateView;
                                                                            if (obj != null)
                                                                                obj.UpdateUI();
                                                                        });
        public DateTime DateEnd
        {
            get { return (DateTime)GetValue(DateEndProperty); }
            set { SetValue(DateEndProperty, value); }
        }

        /// <summary>
        /// Defaults to false, so only the start date shows until a range is requested.
        /// </summary>
        public static readonly BindableProperty IsRangeProperty =
                                                               BindableProperty.Create(nameof(IsRange), typeof(bool), typeof(BigDateView), false, propertyChanged: (bindable, oldVal, newVal) =>
                                                               {
                                                                   var obj = bindable as BigDateView;
                                                                   if (obj != null)
                                                                       obj.UpdateUI();
                                                               });
        public bool IsRange
        {
            get { return (bool)GetValue(IsRangeProperty); }
            set { SetValue(IsRangeProperty, value); }
        }

        public BigDateView()
        {
            InitializeComponent();

            // Change callbacks fire only when a value changes, so without this call the labels
            // would stay empty until a property is set.
            UpdateUI();
        }

        void UpdateUI()
        {
            // Only the end block's visibility depends on IsRange; both dates are still written, so
            // a hidden end date keeps its last text.
            viewHyphen.IsVisible = viewDate2.IsVisible = IsRange;

            // The "D2" format pads single-digit days, so the 5th shows as "05".
            lblDay1.Text = Date.Day.ToString("D2");
            lblDay2.Text = DateEnd.Day.ToString("D2");
            // "MMM" gives the current culture's abbreviated month name, so in English March shows
            // as "MAR".
            lblMonth1.Text = Date.ToString("MMM").ToUpper();
            lblMonth2.Text = DateEnd.ToString("MMM").ToUpper();
        }
    }
}
