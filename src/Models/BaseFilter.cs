/*
 * Groups a free-text keyword with advanced filter and search criteria.
 */
using Core.Shared.Helpers;

namespace Core.Shared.Models;

public class BaseFilter {
    public Filter AdvancedFilter { get; set; }
    public Search AdvancedSearch { get; set; }
    public string Keyword { set; get; }
}
