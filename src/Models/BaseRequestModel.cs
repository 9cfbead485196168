/*
 * Request base class that derives from BaseModel and adds no members.
 */
using Microsoft.AspNetCore.Mvc;

namespace Core.Shared.Models;

public class BaseRequestModel : BaseModel
{

}
