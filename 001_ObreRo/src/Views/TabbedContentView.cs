/*
 * A deprecated subclass of TabGroup that adds no members or behavior.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;

namespace ObreRo.Views
{
    /// <summary>
    /// With only a message, uses of this type compile with a warning, not an error.
    /// </summary>
    [Obsolete("Use TabGroup instead")]
    public class TabbedContentView : TabGroup
    {
        public TabbedContentView() : base()
        {
        }
    }
}
