using System.IO;
using System.Reflection;

namespace System.Reflection;

public static class AssemblyExtension
{
    /// <summary>
    /// Gets the contents of a manifest resource from the specified assembly
    /// </summary>
    /// <param name="assembly"></param>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static string GetEmbeddedResourceFileContent(this Assembly assembly, string filePath)
    {
        if (assembly == null)
        {
            throw new ArgumentNullException(nameof(assembly));
        }

        using (Stream? embeddedResourceStream = assembly.GetManifestResourceStream(filePath))
        {
            if (embeddedResourceStream != null)
            {
                // The reader closes the stream, and the outer using disposes it a second time.
                using (var reader = new StreamReader(embeddedResourceStream))
                {
                    return reader.ReadToEnd();
                }
            }
            return string.Empty;
        }
    }
}
