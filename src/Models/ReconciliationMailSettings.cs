/*
 * Mail settings that hold a template and a recipient list, which starts empty rather than null.
 */
namespace Core.Shared.Models
{
    public class ReconciliationMailSettings
    {
        public string? Template { get; set; }

        public List<string> ToMailList { get; set; } = new();
    }
}
