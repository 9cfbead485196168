/*
 * String constants naming actions. Each value equals its identifier through nameof, so Create is
 * the string Create, and renaming a constant changes its value too.
 */
using Microsoft.AspNetCore.Authorization;

namespace Core.Shared.Authorization
{
    public static class AppAction
    {
        public const string Clean = nameof(Clean);
        public const string Create = nameof(Create);
        public const string Delete = nameof(Delete);
        public const string Export = nameof(Export);
        public const string Generate = nameof(Generate);
        public const string Search = nameof(Search);
        public const string Update = nameof(Update);
        public const string UpgradeSubscription = nameof(UpgradeSubscription);
        public const string View = nameof(View);
    }
}
