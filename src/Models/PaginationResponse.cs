/*
 * Page of results whose page counts are worked out in the constructor from the total item count
 * and the page size.
 */
namespace Core.Shared.Models
{
    public class PaginationResponse<T> : IPaginationResponse<T>
    {
        public PaginationResponse(List<T> data, int count, int page, int pageSize)
        {
            Data = data;
            CurrentPage = page;
            PageSize = pageSize;
            // The page count rounds up, so 25 items at 10 per page give Ceiling(2.5) = 3.
            TotalPages = (int)Math.Ceiling((double)count / pageSize);
            TotalCount = count;
        }

        public int CurrentPage { get; set; }
        public List<T> Data { get; set; }

        public bool HasNextPage => CurrentPage + 1 < TotalPages;

        public bool HasPreviousPage => CurrentPage > 0;
        public int PageSize { get; set; }

        public int TotalCount { get; set; }

        public int TotalPages { get; set; }
    }
}
