/*
 * Request models derived from BaseModel; the generic one carries its payload in Data.
 */
namespace Core.Shared.Models;

public class BaseInputModel<T> : BaseModel {
    public T Data { get; set; }
}

public abstract class BaseInputModel : BaseModel {
}
