/*
 * Lets assemblies the runtime cannot find be loaded from one directory: the constructor hooks the
 * current AppDomain's AssemblyResolve event, and disposing unhooks it. Each resolve request is
 * mapped to a .dll file in that directory, which is loaded only if its full assembly name matches
 * the requested one exactly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace NETExtnLoader
{
    public sealed class AssemblyResolveHelper : IDisposable
    {
        internal readonly String assemblySearchLocation;
        private Boolean disposedValue;

        public AssemblyResolveHelper(String location)
        {
            assemblySearchLocation = location;
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssemblyInSearchLocation;
        }

        private Assembly ResolveAssemblyInSearchLocation(Object sender, ResolveEventArgs args)
        {
            String assemblyFileName = args.Name.Split(',').First() + ".dll";
            String potentialAssemblyLocation = Path.Combine(assemblySearchLocation, assemblyFileName);
            if (File.Exists(potentialAssemblyLocation))
            {
                AssemblyName potentialAssemblyName = AssemblyName.GetAssemblyName(potentialAssemblyLocation);
                if (potentialAssemblyName.FullName == args.Name)
                {
                    return Assembly.LoadFile(potentialAssemblyLocation);
                }
            }
            // Null tells the runtime that this handler could not resolve the name.
            return null;
        }

        private void Dispose(Boolean disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    AppDomain.CurrentDomain.AssemblyResolve -= ResolveAssemblyInSearchLocation;
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
