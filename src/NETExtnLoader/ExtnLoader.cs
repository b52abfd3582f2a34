/*
 * Exposes to COM two ways to create an object from a .NET assembly file, by class GUID or by
 * ProgId. Both return null for empty arguments or a missing or extensionless path. Otherwise they
 * load the file and scan its exported types in order, creating the first match with
 * Activator.CreateComInstanceFrom and unwrapping it. An AssemblyResolveHelper on the file's
 * directory lets dependencies next to the file resolve during loading and creation, and it is
 * disposed before returning. A failed creation, or no matching type, yields null.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;

namespace NETExtnLoader
{
    [Guid("6F08E9B6-1436-49E6-A1E5-756EB0D00360")]
    [ComVisible(true)]
    public class ExtnLoader : IExtnLoader
    {
        [return: MarshalAs(UnmanagedType.IUnknown)]
        public Object CreateObjectWithGuidInDLL(
            [In, MarshalAs(UnmanagedType.BStr)] String guid,
            [In, MarshalAs(UnmanagedType.BStr)] String path)
        {
            if (String.IsNullOrEmpty(path) || String.IsNullOrEmpty(guid))
            {
                return null;
            }

            if (!Path.HasExtension(path) || !File.Exists(path))
            {
                return null;
            }

            Guid parsed;
            if (!Guid.TryParse(guid, out parsed))
            {
                return null;
            }
            
            using (AssemblyResolveHelper resolver = new AssemblyResolveHelper(Path.GetDirectoryName(path)))
            {
                Assembly assembly = Assembly.LoadFile(path);
                Type[] classes = assembly.GetExportedTypes();
                foreach (var c in classes)
                {
                    // Type.GUID is the GuidAttribute value when present, otherwise a GUID the
                    // runtime generates for the type.
                    if (parsed != c.GUID)
                    {
                        continue;
                    }
                    try
                    {
                        // Only the first matching type is tried; if creating it throws, null is
                        // returned without trying later types.
                        ObjectHandle handle = Activator.CreateComInstanceFrom(path, c.FullName);
                        return handle.Unwrap();
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
            return null;
        }


        [return: MarshalAs(UnmanagedType.IUnknown)]
        public Object CreateObjectWithProgIdInDLL(
            [In, MarshalAs(UnmanagedType.BStr)] String progId,
            [In, MarshalAs(UnmanagedType.BStr)] String path)
        {
            if (String.IsNullOrEmpty(path) || String.IsNullOrEmpty(progId))
            {
                return null;
            }

            if (!Path.HasExtension(path) || !File.Exists(path))
            {
                return null;
            }

            using (AssemblyResolveHelper resolver = new AssemblyResolveHelper(Path.GetDirectoryName(path)))
            {
                Assembly assembly = Assembly.LoadFile(path);
                Type[] classes = assembly.GetExportedTypes();
                foreach (var c in classes)
                {
                    String classProgId;

                    // A class without ProgIdAttribute is matched by its full name, so progId
                    // "MyLib.Widget" matches class Widget in namespace MyLib.
                    var attributes = c.GetCustomAttributes(typeof(ProgIdAttribute));
                    if (attributes.Any())
                    {
                        classProgId = (attributes.First() as ProgIdAttribute).Value;
                    }
                    else
                    {
                        classProgId = c.FullName;
                    }

                    // The comparison is case-sensitive, so "mylib.widget" would not match.
                    if (classProgId != progId)
                    {
                        continue;
                    }
                    try
                    {
                        ObjectHandle handle = Activator.CreateComInstanceFrom(path, c.FullName);
                        return handle.Unwrap();
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
            return null;
        }
    }
}
