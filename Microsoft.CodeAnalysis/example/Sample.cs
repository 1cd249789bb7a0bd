using System.Collections.Generic;

namespace Example
{
    /// <summary>
    /// Members whose compiled metadata takes the attributes declared in ../src/global.cs.
    /// </summary>
    public class Sample
    {
        public string? Name;

        public List<string?> Names = new();

        public nint Handle;

        public static string Join(string first, string second, List<string> rest) =>
            first + second + string.Concat(rest);

        public static T Copy<T>(in T value) where T : unmanaged => value;
    }
}
