using System;
using System.IO;
using NETExtnLoader;

namespace Example
{
    /// <summary>
    /// Plays the native host, which creates ExtnLoader through COM: one call from the arguments
    /// `guid GUID DLL` or `progid PROGID DLL`, then the created object's type name or null.
    /// </summary>
    public static class Program
    {
        public static void Main(String[] args)
        {
            IExtnLoader loader = new ExtnLoader();
            // A native host passes the extension's full path.
            String path = Path.GetFullPath(args[2]);
            Object created = args[0] == "guid"
                ? loader.CreateObjectWithGuidInDLL(args[1], path)
                : loader.CreateObjectWithProgIdInDLL(args[1], path);
            Console.WriteLine(created == null ? "null" : created.GetType().FullName);
        }
    }
}
