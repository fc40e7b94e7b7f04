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
    public partial class QuestionSectionBreakView : RedCorners.Forms.ContentView2
    {
        public QuestionSectionBreakView ()
        {
            // Builds the precompiled markup's controls; any constructor logic touching named
            // elements must come after this call.
            InitializeComponent ();
        }
    }
}
