/*
 * Pages results from Ardalis.Specification read repositories, with one overload projecting to
 * TDestination. Each overload validates its arguments, sets Skip and Take on the caller's spec and
 * counts all matches through a CountSpec. It then lists the page and returns it together with the
 * count.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ardalis.Specification;
using Core.Shared.Helpers;

namespace Core.Shared.Models;

public static class PaginationResponseExtensions {
    public static async Task<PaginationResponse<TDestination>> PaginatedListAsync<T, TDestination>(
        this IReadRepositoryBase<T> repository, ISpecification<T, TDestination> spec, int pageNumber, int pageSize,
        CancellationToken cancellationToken = default) where T : class where TDestination : class {
        // pageNumber is zero-based: zero is accepted and only negatives throw, as does a negative
        // pageSize.
        if (pageNumber < 0) {
            throw new ArgumentException("The pageNumber must be greater than zero.");
        }

        if (pageSize < 0) {
            throw new ArgumentException("The pageSize must be greater than zero.");
        }

        if (pageSize == 0) {
            pageSize = 20;
        }

        // Skip is computed once the page size is settled, so a zero size skips whole pages of 20.
        spec.Query.Skip((pageNumber) * pageSize);
        // Page 2 of size 10 skips 20 rows and takes 10; with size 0 it skips 40 and takes 20.
        spec.Query.Take(pageSize);
        // The count uses only the spec's filters, giving the total across all pages rather than
        // the page length.
        var count = await repository.CountAsync(new CountSpec<T>(spec), cancellationToken);

        var list = await repository.ListAsync(spec, cancellationToken);
        return new PaginationResponse<TDestination>(list, count, pageNumber, pageSize);
    }

    /// <summary>
    /// Same steps as above without projection; the spec is changed in place, so reusing it carries
    /// the Skip and Take already set.
    /// </summary>
    public static async Task<PaginationResponse<T>> PaginatedListAsync<T>(this IReadRepositoryBase<T> repository,
        ISpecification<T> spec, int pageNumber, int pageSize, CancellationToken cancellationToken = default)
        where T : class {
        if (pageNumber < 0) {
            throw new ArgumentException("The pageNumber must be greater than zero.");
        }

        if (pageSize < 0) {
            throw new ArgumentException("The pageSize must be greater than zero.");
        }

        if (pageSize == 0) {
            pageSize = 20;
        }

        // Skip is computed once the page size is settled, so a zero size skips whole pages of 20.
        spec.Query.Skip((pageNumber) * pageSize);
        spec.Query.Take(pageSize);
        var count = await repository.CountAsync(new CountSpec<T>(spec), cancellationToken);
        var list = await repository.ListAsync(spec, cancellationToken);
        return new PaginationResponse<T>(list, count, pageNumber, pageSize);
    }
}
