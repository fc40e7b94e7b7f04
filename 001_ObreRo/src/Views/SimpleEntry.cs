/*
 * Declares an Entry subclass that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace ObreRo.Views
{
    public class SimpleEntry : Entry
    {
        public SimpleEntry()
        {
        }
    }
}
