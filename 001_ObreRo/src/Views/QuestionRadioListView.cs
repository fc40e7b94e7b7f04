/*
 * Code-behind for a XAML view derived from RedCorners.Forms.ContentView2; constructing it builds
 * the controls its paired markup declares.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using ObreRo.Interfaces;
using ObreRo.Models;
using ObreRo.Services;
using RedCorners.Forms;
using RalviRix.Models.Api;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class QuestionRadioListView : RedCorners.Forms.ContentView2
    {
        public QuestionRadioListView ()
        {
            // Creates the markup's controls, compiled at build time per the attribute, so named
            // elements exist only after this call.
            InitializeComponent ();
        }
    }
}
