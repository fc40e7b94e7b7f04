/*
 * Contract for showing a share sheet with a title, message and file.
 */
using System.Threading.Tasks;

namespace ObreRo.Interfaces
{
    public interface IShareService
    {
        Task ShowShareSheet(string title, string message, string filePath);
    }
}
