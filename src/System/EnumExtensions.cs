namespace System;

public static class EnumExtensions
{
    /// <summary>
    /// The member's name, e.g. HttpStatusCode.NotFound gives "NotFound".
    /// </summary>
    public static string GetName(this Enum value) => value.ToString();
}
