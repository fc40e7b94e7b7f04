/*
 * Builds one registration card's visual tree in code and resolves every style, color, font size
 * and converter through a local lookup that walks a chain of parent elements before trying the
 * application resources. LoadDataTemplate nests a card frame around a grid that layers a content
 * panel over an activity indicator. Almost every part of the panel sets its visibility from a
 * boolean on the bound item, often paired with the "Not" converter so that two alternatives trade
 * places in the same slot. The schedule list gets its own template loader, handed a resource chain
 * that puts this card's new elements ahead of the chain this loader inherited.
 */
#pragma warning disable CS1591

using System.Linq;
using Xamarin.Forms;

namespace ObreRo.Views {
    public partial class MyRegistrationsForOpportunityView : global::RedCorners.Forms.ContentView2 {
        private sealed partial class RegistrationCardTemplateLoader {
            /// <summary>
            /// Builds a fresh element tree on each call and returns it, so a DataTemplate wrapping
            /// this method yields separate elements for every item. Every resource lookup below
            /// happens here, at build time, so a missing key throws while the template is being
            /// realized.
            /// </summary>
            internal object LoadDataTemplate() {
                // Both converters are looked up once and reused by every binding in this card that
                // names them.
                var not = (IValueConverter)StaticResource("Not");
                var hasValue = (IValueConverter)StaticResource("HasValue");

                var card = new global::RedCorners.Forms.Frame2 {
                    Style = (Style)StaticResource("StyleCardFrame"),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Padding = new Thickness(0),
                };
                card.SetValue(global::RedCorners.Forms.Frame2.HasShadowProperty, true);
                // The binding path is resolved against the inherited BindingContext, so the whole
                // card stays hidden while the bound item's HasContent is false.
                card.SetBinding(VisualElement.IsVisibleProperty, "HasContent");

                var body = new Grid();
                // The indicator and the content panel below share row 0 and column 0 of this grid,
                // so the content is drawn over the indicator.
                body.Children.Add(new ActivityIndicator { Margin = new Thickness(20) });

                var content = new StackLayout();
                // The content panel stays hidden until IsFinished is true, which leaves only the
                // indicator in the card's body.
                content.SetBinding(VisualElement.IsVisibleProperty, "IsFinished");

                // Header: owner, title and cancel actions
                var header = new Grid {
                    Padding = new Thickness(20, 18, 20, 10),
                    ColumnSpacing = 10,
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                    },
                };

                var ownerIcon = new Image {
                    Source = "identification",
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 18,
                    WidthRequest = 18,
                };
                // The icon and the avatar both sit in column 0 and bind to IsOwnerMe, one directly
                // and one through "Not", so they swap. For example, IsOwnerMe true shows this icon
                // and hides the avatar.
                ownerIcon.SetBinding(VisualElement.IsVisibleProperty, "IsOwnerMe");
                header.Children.Add(ownerIcon);

                var avatar = new CircleImageView {
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 24,
                    WidthRequest = 24,
                };
                avatar.SetBinding(CircleImageView.ImageSourceProperty, "Avatar");
                avatar.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOwnerMe", converter: not));
                header.Children.Add(avatar);

                var nameLabel = new Label {
                    FontSize = (double)StaticResource("FontSizeL"),
                    TextColor = (Color)StaticResource("Accent4"),
                    FontAttributes = FontAttributes.Bold,
                };
                // The name label and the titles stack share column 1 and swap on IsOwnerMe the
                // same way the icon and the avatar do.
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOwnerMe", converter: not));
                nameLabel.SetBinding(Label.TextProperty, "Name");
                header.Children.Add(nameLabel);

                var titles = new StackLayout { VerticalOptions = LayoutOptions.Center };
                Grid.SetColumn(titles, 1);
                titles.SetBinding(VisualElement.IsVisibleProperty, "IsOwnerMe");

                var pluralTitle = new Label {
                    FontSize = (double)StaticResource("FontSizeL"),
                    TextColor = (Color)StaticResource("Accent4"),
                    FontAttributes = FontAttributes.Bold,
                    Text = "My Registrations",
                };
                // The plural and singular titles bind IsRepeating directly and through "Not", so
                // the header wording follows whether the registration repeats.
                pluralTitle.SetBinding(VisualElement.IsVisibleProperty, "IsRepeating");
                titles.Children.Add(pluralTitle);

                var singleTitle = new Label {
                    FontSize = (double)StaticResource("FontSizeL"),
                    TextColor = (Color)StaticResource("Accent4"),
                    FontAttributes = FontAttributes.Bold,
                    Text = "My Registration",
                };
                singleTitle.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRepeating", converter: not));
                titles.Children.Add(singleTitle);
                header.Children.Add(titles);

                var cancelButton = new Frame {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill,
                    Padding = new Thickness(8, 5),
                    BackgroundColor = (Color)StaticResource("Accent25"),
                };
                Grid.SetColumn(cancelButton, 2);
                // Visibility comes from the converter keyed "And", which receives IsIdle, the
                // negated IsCancelingAll and CanCancel. While IsCancelingAll is true, the second
                // input is false.
                cancelButton.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding {
                    Converter = (IMultiValueConverter)StaticResource("And"),
                    Bindings = {
                        new Binding("IsIdle"),
                        new Binding("IsCancelingAll", converter: not),
                        new Binding("CanCancel"),
                    },
                });
                // The tap recognizer sits on the frame. The frame is a Frame and not a Button, so
                // its only action is the bound CancelAllCommand.
                var cancelTap = new TapGestureRecognizer();
                cancelTap.SetBinding(TapGestureRecognizer.CommandProperty, "CancelAllCommand");
                cancelButton.GestureRecognizers.Add(cancelTap);

                // InputTransparent lets taps on the labels reach the frame's recognizer instead of
                // stopping at the labels.
                var cancelLabels = new StackLayout { InputTransparent = true };

                var cancelAllLabel = new Label {
                    Text = "Cancel All",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = (double)StaticResource("FontSizeM"),
                    TextColor = (Color)StaticResource("Accent12"),
                };
                cancelAllLabel.SetBinding(VisualElement.IsVisibleProperty, "IsRepeating");
                cancelLabels.Children.Add(cancelAllLabel);

                var cancelLabel = new Label {
                    Text = "Cancel",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = (double)StaticResource("FontSizeM"),
                    TextColor = (Color)StaticResource("Accent12"),
                };
                cancelLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRepeating", converter: not));
                cancelLabels.Children.Add(cancelLabel);

                cancelButton.Content = cancelLabels;
                header.Children.Add(cancelButton);

                var cancelingIndicator = new ActivityIndicator {
                    Color = (Color)StaticResource("Accent25"),
                    HeightRequest = 18,
                    WidthRequest = 18,
                };
                // The indicator shares column 2 with the cancel frame and shows while
                // IsCancelingAll is true, the same flag the frame's multi-binding feeds through
                // "Not".
                Grid.SetColumn(cancelingIndicator, 2);
                cancelingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsCancelingAll");
                header.Children.Add(cancelingIndicator);

                content.Children.Add(header);

                // Virtual session
                var virtualSection = new StackLayout {
                    Margin = new Thickness(20, 0, 20, 10),
                    Spacing = 10,
                };
                // The whole virtual block is shown only when ShowVirtualInstructions is true. The
                // two children below also carry their own visibility rules.
                virtualSection.SetBinding(VisualElement.IsVisibleProperty, "ShowVirtualInstructions");

                var instructions = new Label {
                    TextType = TextType.Html,
                    FontFamily = Vars.RegularFont,
                };
                // This label's BindingContext is rebound to the item's Opportunity, so its Text
                // and IsVisible paths are read from the opportunity and not from the registration
                // item.
                instructions.SetBinding(BindableObject.BindingContextProperty, "Opportunity");
                instructions.SetBinding(Label.TextProperty, "VirtualInstructions");
                // The instructions are rendered as HTML, and visibility depends on
                // VirtualInstructions passing the "HasValue" converter.
                instructions.SetBinding(VisualElement.IsVisibleProperty, new Binding("VirtualInstructions", converter: hasValue));
                virtualSection.Children.Add(instructions);

                // A Style with no key placed in a view's Resources applies implicitly to Labels
                // inside that view. This gives only the join button's labels the semibold font.
                var joinStyle = new Style(typeof(Label));
                joinStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = Vars.SemiBoldFont });
                var joinButton = new BigButtonView {
                    Resources = new ResourceDictionary { joinStyle },
                    AfterImageSource = null,
                    BeforeImageSource = null,
                };
                // Like the instructions, the button rebinds to Opportunity, so VirtualLink and
                // JoinVirtualCommand come from the opportunity.
                joinButton.SetBinding(BindableObject.BindingContextProperty, "Opportunity");
                // The button text is a fixed value set directly, not bound.
                joinButton.SetValue(BigButtonView.TextProperty, "Join Opportunity");
                joinButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("VirtualLink", converter: hasValue));
                joinButton.SetBinding(BigButtonView.CommandProperty, "JoinVirtualCommand");
                virtualSection.Children.Add(joinButton);

                content.Children.Add(virtualSection);

                var separator = new global::RedCorners.Forms.HorizontalLine();
                // The separator and the spacer below appear only for non-repeating registrations.
                separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRepeating", converter: not));
                content.Children.Add(separator);

                var spacer = new Grid { HeightRequest = 10 };
                spacer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRepeating", converter: not));
                content.Children.Add(spacer);

                // Registration status
                var status = new Frame {
                    Margin = new Thickness(20, 0),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill,
                    Padding = new Thickness(8, 6),
                    CornerRadius = 8f,
                };
                // The status frame's background color, the label's text and the label's text color
                // are all bound to item properties, so the item decides how each status looks.
                status.SetBinding(VisualElement.BackgroundColorProperty, "RegistrationStatusBackgroundColor");

                var statusLabel = new Label {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = (double)StaticResource("FontSizeL"),
                    FontAttributes = FontAttributes.Bold,
                };
                statusLabel.SetBinding(Label.TextProperty, "RegistrationStatusText");
                statusLabel.SetBinding(Label.TextColorProperty, "RegistrationStatusTextColor");
                status.Content = statusLabel;
                content.Children.Add(status);

                // Schedules
                var schedules = new StackLayout { Margin = new Thickness(0, 10, 0, 0) };
                // The list's children are generated from VisibleSchedules and shown only for
                // repeating registrations.
                schedules.SetBinding(BindableLayout.ItemsSourceProperty, "VisibleSchedules");
                schedules.SetBinding(VisualElement.IsVisibleProperty, "IsRepeating");
                // Each schedule row is built by a separate loader that shares this loader's root.
                var scheduleLoader = new ScheduleTemplateLoader { root = root };
                var scheduleTemplate = new DataTemplate(scheduleLoader.LoadDataTemplate);
                // The chain is ordered from the nearest element outward: template, schedules,
                // content, body and card, followed by this loader's own chain. A lookup through it
                // therefore checks inner elements before outer ones. In this class's
                // StaticResource, entries that are not VisualElements, such as the DataTemplate,
                // are skipped.
                scheduleLoader.parentValues = new object[] { scheduleTemplate, schedules, content, body, card }
                    .Concat(parentValues).ToArray();
                // The template is attached after parentValues is assigned, so the chain is already
                // in place when rows are built from it.
                BindableLayout.SetItemTemplate(schedules, scheduleTemplate);
                content.Children.Add(schedules);

                // Expand / collapse
                var collapse = new Grid();
                // The expand/collapse strip exists only when CanCollapse is true, with a thin line
                // along its top edge.
                collapse.SetBinding(VisualElement.IsVisibleProperty, "CanCollapse");
                collapse.Children.Add(new global::RedCorners.Forms.HorizontalLine { VerticalOptions = LayoutOptions.Start });

                var seeAll = new StackLayout {
                    Padding = new Thickness(10),
                    HorizontalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                };
                // "See All" and "Hide" share one grid cell and swap on IsCollapsed. Both tap
                // recognizers bind the same ToggleCollapseCommand.
                seeAll.SetBinding(VisualElement.IsVisibleProperty, "IsCollapsed");
                var seeAllTap = new TapGestureRecognizer();
                seeAllTap.SetBinding(TapGestureRecognizer.CommandProperty, "ToggleCollapseCommand");
                seeAll.GestureRecognizers.Add(seeAllTap);
                seeAll.Children.Add(new Label {
                    Text = "See All",
                    FontFamily = Vars.SemiBoldFont,
                    FontSize = (double)StaticResource("FontSizeL"),
                    TextColor = (Color)StaticResource("LinkAccent1"),
                    VerticalOptions = LayoutOptions.Center,
                });
                // The icon is InputTransparent, so a tap on the chevron still reaches the
                // recognizer on its stack.
                var seeAllIcon = new IconView {
                    VerticalOptions = LayoutOptions.Center,
                    Foreground = (Color)StaticResource("LinkAccent1"),
                    HeightRequest = 18,
                    WidthRequest = 18,
                    InputTransparent = true,
                };
                seeAllIcon.SetValue(IconView.SourceProperty, "chevrondown_list");
                seeAll.Children.Add(seeAllIcon);
                collapse.Children.Add(seeAll);

                var hide = new StackLayout {
                    Padding = new Thickness(10),
                    HorizontalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                };
                // "Hide" uses the negated IsCollapsed, so exactly one of the two toggles is
                // visible whenever the strip is shown.
                hide.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCollapsed", converter: not));
                var hideTap = new TapGestureRecognizer();
                hideTap.SetBinding(TapGestureRecognizer.CommandProperty, "ToggleCollapseCommand");
                hide.GestureRecognizers.Add(hideTap);
                hide.Children.Add(new Label {
                    Text = "Hide",
                    FontFamily = Vars.SemiBoldFont,
                    FontSize = (double)StaticResource("FontSizeL"),
                    TextColor = (Color)StaticResource("LinkAccent1"),
                    VerticalOptions = LayoutOptions.Center,
                });
                // The hide icon is InputTransparent for the same reason as the see-all chevron,
                // and it uses the upward chevron.
                var hideIcon = new IconView {
                    VerticalOptions = LayoutOptions.Center,
                    Foreground = (Color)StaticResource("LinkAccent1"),
                    HeightRequest = 18,
                    WidthRequest = 18,
                    InputTransparent = true,
                };
                hideIcon.SetValue(IconView.SourceProperty, "chevronup_list");
                hide.Children.Add(hideIcon);
                collapse.Children.Add(hide);

                content.Children.Add(collapse);

                // Register for more
                var registerMore = new Grid {
                    Margin = new Thickness(0, 6, 0, 0),
                    BackgroundColor = (Color)StaticResource("Accent1"),
                    HeightRequest = 58,
                };
                // The register bar is shown only when CanRegisterForMore is true. Its 58-unit
                // height is fixed.
                registerMore.SetBinding(VisualElement.IsVisibleProperty, "CanRegisterForMore");
                var registerMoreTap = new TapGestureRecognizer();
                registerMoreTap.SetBinding(TapGestureRecognizer.CommandProperty, "RegisterForMoreCommand");
                registerMore.GestureRecognizers.Add(registerMoreTap);

                // The inner stack is InputTransparent, so taps on the icon or the text fall
                // through to the grid's recognizer.
                var registerMoreContent = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 10,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    InputTransparent = true,
                };
                registerMoreContent.Children.Add(new Image {
                    HeightRequest = 20,
                    WidthRequest = 20,
                    VerticalOptions = LayoutOptions.Center,
                    Source = "pluscirclew",
                });
                registerMoreContent.Children.Add(new Label {
                    Text = "Register For More",
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = (double)StaticResource("FontSizeL"),
                    FontFamily = Vars.SemiBoldFont,
                    TextColor = (Color)StaticResource("Accent2"),
                });
                registerMore.Children.Add(registerMoreContent);
                content.Children.Add(registerMore);

                var bottomSpacer = new Grid { HeightRequest = 15 };
                // The bottom spacer shows only when the register bar is hidden. The card's bottom
                // is therefore either the bar or 15 units of padding, never both.
                bottomSpacer.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanRegisterForMore", converter: not));
                content.Children.Add(bottomSpacer);

                // The content goes into the body grid after the indicator, which is what places it
                // above the indicator.
                body.Children.Add(content);
                card.Content = body;
                return card;
            }

            /// <summary>
            /// Walks parentValues in order and returns the value from the first VisualElement whose
            /// non-null Resources contains the key. An earlier entry therefore shadows a later one
            /// that has the same key. If no element in the chain has the key, Application.Current's
            /// resources are tried, and otherwise a KeyNotFoundException naming the key is thrown.
            /// parentValues must be assigned before this method runs because the loop enumerates
            /// it. Callers cast the returned object, so its type must match:
            /// (double)StaticResource("FontSizeL") fails if the stored value is a boxed int rather
            /// than a double.
            /// </summary>
            private object StaticResource(string key) {
                foreach (var parent in parentValues) {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
                // The application may be absent or may have no resources. The null checks let that
                // case fall through to the exception.
                var application = Application.Current;
                if (application?.Resources != null && application.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;
                throw new System.Collections.Generic.KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
