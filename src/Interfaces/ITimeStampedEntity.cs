/*
 * Gives entities a required creation time and an optional update time.
 */
namespace Core.Shared.Interfaces;

public interface ITimeStampedEntity
{
    public DateTime CreatedOn { get; set; }

    public DateTime? UpdatedOn { get; set; }
}
