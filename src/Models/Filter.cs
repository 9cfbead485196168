/*
 * Filter node that can hold further Filter nodes in Filters, so filters can form a tree; Logic and
 * Operator are plain strings that nothing here checks.
 */
namespace Core.Shared.Models
{
    public class Filter
    {
        public string? Field { get; set; }
        public IEnumerable<Filter>? Filters { get; set; }
        public string? Logic { get; set; }
        public string? Operator { get; set; }
        public object? Value { get; set; }
    }
}
