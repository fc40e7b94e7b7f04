/*
 * Describes one toast: title, description, icon, two button texts with their commands, a toast
 * type and a cancellation token.
 */
using System.Threading;
using System.Windows.Input;
using ObreRo.Enums;

namespace ObreRo.Models
{
    public class ToastEventModel
    {
        public string Title { get; set; }
        
        public string Description { get; set; }
        
        public string Icon { get; set; }
        
        public string LeftButtonText { get; set; }
        
        public string RightButtonText { get; set; }
        
        public ICommand LeftButtonCommand  { get; set; }
        
        public ICommand RightButtonCommand { get; set; }
        
        public ToastType Type { get; set; }

        public CancellationToken Token { get; set; }
    }
}
