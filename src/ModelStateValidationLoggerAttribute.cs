using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Primitives;
using System.Linq;
using Core.Shared.Logger;

namespace Core.Shared
{
    /// <summary>
    /// This ModelStateValidationLoggerAttribute defines a guard clause triggered each time prior to
    /// invoking a controller method. The guard checks if Json model validation has failed.
    /// Decorated classes or methods will automatically log model state errors.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ModelStateValidationLoggerAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Only logs and never sets a result, so the action still runs with an invalid model.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var validationErrorMessage = new List<string>();
            if (!context.ModelState.IsValid)
            {
                // Errors from every key are flattened into one list, losing which key each message
                // came from.
                foreach (var modelState in context.ModelState)
                {
                    foreach (var error in modelState.Value.Errors)
                    {
                        validationErrorMessage.Add(error.ErrorMessage);
                    }
                }

                // The messages are joined by newlines and wrapped in an Exception so they reach
                // the logger as one error.
                StaticAppLogger.Error(

                    $"Model state is invalid. Action: {context.ActionDescriptor.DisplayName}, Controller: {context.Controller.GetType().Name}",
                    new Exception(string.Join(Environment.NewLine, validationErrorMessage))
                );
            }
        }
    }
}
