using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System.Linq;
using Xamarin.Forms;

namespace ObreRo.Views
{
    /// <summary>
    /// Edge of the view where the tab bar sits.
    /// </summary>
    public enum TabBarPositions
    {
        Bottom,
        Top,
        Left,
        Right
    }

    /// <summary>
    /// Animation used when changing tab content. None falls back to a slide chosen by the tab bar
    /// position.
    /// </summary>
    public enum TabbedContentTransitions
    {
        /// <summary>
        /// No transition defaults to SlideVertically with Bottom Position and SlideHorizontal for sides position
        /// </summary>
        None,

        /// <summary>
        /// Fades </summary>
        Crossfade,

        /// <summary>
        /// Moves the old content back while the new one appears over it.
        /// </summary>
        DipToBackground,

        /// <summary>
        /// Slides in the direction set by the tab bar position.
        /// </summary>
        Slide,

        /// <summary>
        /// Like Slide but in the opposite direction.
        /// </summary>
        SlideInverse,

        /// <summary>
        /// Moves to Left if animation type is inverse moves fro right
        /// </summary>
        SlideLeft,

        /// <summary>
        /// Moves to Right if animation type is inverse moves from left
        /// </summary>
        SlideRight,

        /// <summary>
        /// Moves Top/Down If animation type is inverse moves bottom/up - default for Bottom Position
        /// </summary>
        SlideVertically,

        /// <summary>
        /// Moves Bottom/Up If animation type is inverse moves bottom/up - default for Top Position
        /// </summary>
        SlideInverseVertically,

        /// <summary>
        /// Specific for moving down or up
        /// </summary>
        SlideUp,

        /// <summary>
        /// Specific for moving down or up
        /// </summary>
        SlideDown
    }
}
