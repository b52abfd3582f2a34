// Stand-in for .NET Framework's Activator.CreateComInstanceFrom, which Mono leaves unimplemented
// (it throws NotImplementedException). Compiled in only off Windows, where ExtnLoader's call binds
// to this class instead of System.Activator.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;

namespace NETExtnLoader
{
    internal static class Activator
    {
        public static ObjectHandle CreateComInstanceFrom(String assemblyName, String typeName)
        {
            Assembly assembly = Assembly.LoadFrom(assemblyName);
            // A missing type throws TypeLoadException, as the framework's member does.
            Type type = assembly.GetType(typeName, true);
            ComVisibleAttribute visible = type.GetCustomAttribute<ComVisibleAttribute>();
            if (visible != null && !visible.Value)
            {
                throw new TypeLoadException(typeName + " is not visible to COM.");
            }
            return new ObjectHandle(System.Activator.CreateInstance(type));
        }
    }
}
