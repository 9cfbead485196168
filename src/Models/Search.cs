/*
 * Keyword search over a list of field names, which starts empty rather than null.
 */
namespace Core.Shared.Models
{
    public class Search
    {
        public string? Keyword { get; set; }
        public List<string> Fields { get; set; } = new();
    }
}
