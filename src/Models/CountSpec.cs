/*
 * Rebuilds a specification from another's where filters only, so counts ignore its paging,
 * ordering and projection.
 */
using Ardalis.Specification;

namespace Core.Shared.Models;

public class CountSpec<T> : Specification<T> {
    public CountSpec(ISpecification<T> spec) {
        foreach (var whereExpression in spec.WhereExpressions) {
            Query.Where(whereExpression.Filter);
        }
    }
}
