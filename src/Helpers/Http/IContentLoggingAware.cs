/*
 * Gives a type its own content logging mode and its own lists of properties to mask or to leave
 * unmasked.
 */
namespace Core.Shared.Helpers.Http;

public interface IContentLoggingAware
{
    public ContentLoggingType ContentLoggingType { get; set; }
    public List<string> MaskExcludeProperties { get; set; }
    public List<string> MaskProperties { get; set; }
}
