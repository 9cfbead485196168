/*
 * Paging and ordering options over BaseFilter; PageSize defaults to int.MaxValue, and HasOrderBy
 * is false when OrderBy is null or empty.
 */
namespace Core.Shared.Models
{
    public class PaginationFilter : BaseFilter
    {
        public string[] OrderBy { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; } = int.MaxValue;
    }

    public static class PaginationFilterExtensions
    {
        public static bool HasOrderBy(this PaginationFilter filter) => filter.OrderBy?.Any() == true;
    }
}
