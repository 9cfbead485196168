/*
 * When Enable is true, this action convention removes the ModelStateInvalidFilterFactory filter
 * from an action, so invalid model state no longer triggers the automatic response.
 */
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using System;

namespace Core.Shared
{
public class SuppressValidationAttribute : Attribute, IActionModelConvention
{
private const string FilterName = "ModelStateInvalidFilterFactory";

    public bool Enable { get; set; } = true;

    public void Apply(ActionModel action)
    {
        if (!Enable) return;
    
        for (int i = 0; i < action.Filters.Count; i ++)
        {
            
            if (action.Filters[i].GetType().Name == FilterName)
            {
                action.Filters.RemoveAt(i);
                // Only the first matching filter is removed.
                return;
            }
        }
    }
}
}
