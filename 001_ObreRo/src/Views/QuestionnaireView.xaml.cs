/*
 * Presents a questionnaire list as a reusable view with three bindable properties: ItemsSource,
 * ItemStyle and Compact. Child elements declared in the XAML take this view as their binding
 * context, so they read these properties directly. Whenever ItemsSource changes, the scroll area
 * jumps back to the top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalviRix.Interfaces;
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionnaireView : ContentView2
    {
        /// <summary>
        /// The scroll is reset without animation, so a newly bound set of items opens at its first
        /// entry instead of keeping the previous list's offset.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(propertyName: "ItemsSource", returnType: typeof(IEnumerable), declaringType: typeof(QuestionnaireView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: async (bindable, oldVal, newVal) =>
        {
            var view = bindable as QuestionnaireView;
            if (view != null) {
                await view.viewScroll.ScrollToAsync(0, 0, false);
            }
        });

        public static readonly BindableProperty ItemStyleProperty = BindableProperty.Create(propertyName: "ItemStyle", returnType: typeof(Style), declaringType: typeof(QuestionnaireView), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty CompactProperty = BindableProperty.Create(propertyName: "Compact", returnType: typeof(bool), declaringType: typeof(QuestionnaireView), defaultBindingMode: BindingMode.TwoWay);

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

        public bool Compact
        {
            get => (bool)GetValue(CompactProperty);
            set => SetValue(CompactProperty, value);
        }

        public QuestionnaireView()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates viewStack. Setting its binding
            // context to this view makes its bindings resolve against these properties rather than
            // against the page's inherited context.
            viewStack.BindingContext = this;
        }
    }
}
