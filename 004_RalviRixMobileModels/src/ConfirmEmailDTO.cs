/*
 * A model whose only member is one Code string.
 */
namespace RalviRix.Mobile.Models
{
    public class ConfirmEmailDTO
    {
        public string Code { get; set; }
    }
}
