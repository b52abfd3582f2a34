/*
 * Compiles a small extension and its dependency into a temporary folder, then drives ExtnLoader
 * through its COM interface to check which inputs give an object and which give null. It also
 * checks that AssemblyResolveHelper answers from that folder only while undisposed and only for
 * the exact version.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using Microsoft.CSharp;
using Xunit;

namespace NETExtnLoader.Tests
{
    public class ExtnLoaderTests
    {
        // The extension and its dependency are built in a folder of their own, so that normal
        // probing from the tests' output folder cannot find the dependency.
        private static readonly String folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// Static fields initialize in textual order, so folder is set before Build writes into it;
        /// swapping these two lines would make the type initializer fail.
        /// </summary>
        private static readonly String extension = Build();
        // Loaded by the resolver test alone: a loaded assembly answers by name without the resolver.
        private const String libraryName = "Lib, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

        private static String Build()
        {
            Directory.CreateDirectory(folder);
            Compile("Dep.dll", "namespace Dep { public class Base { } }");
            // Lib carries only a version and is referenced by nothing, so nothing loads it except
            // the resolver test.
            Compile("Lib.dll", "[assembly: System.Reflection.AssemblyVersion(\"1.0.0.0\")]");
            // Ext references Dep so that creating ByGuid also needs Dep, and each class covers one
            // outcome.
            return Compile("Ext.dll", @"using System.Runtime.InteropServices;
namespace Ext
{
    [Guid(""11111111-2222-3333-4444-555555555555"")] public class ByGuid : Dep.Base { }
    [ProgId(""Ext.Named"")] public class WithProgId { }
    public class Plain { }
    [ComVisible(false)] public class Hidden { }
    public class Throws { public Throws() { throw new System.InvalidOperationException(); } }
}", Path.Combine(folder, "Dep.dll"));
        }

        private static String Compile(String name, String source, params String[] references)
        {
            CompilerParameters options = new CompilerParameters(references) { OutputAssembly = Path.Combine(folder, name) };
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            // A failed build throws inside the type initializer, which fails every test in this
            // class.
            Assert.False(results.Errors.HasErrors);
            return options.OutputAssembly;
        }

        private readonly IExtnLoader loader = new ExtnLoader();

        [Fact]
        public void InputsCheckedBeforeLoadingAnswerNull()
        {
            // The inputs are an empty path, a missing file and a malformed GUID.
            Assert.Null(loader.CreateObjectWithGuidInDLL("11111111-2222-3333-4444-555555555555", ""));
            Assert.Null(loader.CreateObjectWithProgIdInDLL("Ext.Plain", Path.Combine(folder, "Missing.dll")));
            Assert.Null(loader.CreateObjectWithGuidInDLL("not a guid", extension));
        }

        [Fact]
        public void CreatesClassByGuidWithBaseInDependency()
        {
            // The braced form must match the unbraced Guid attribute, and Dep must be found beside
            // the extension.
            Object created = loader.CreateObjectWithGuidInDLL("{11111111-2222-3333-4444-555555555555}", extension);
            Assert.Equal("Ext.ByGuid", created.GetType().FullName);
        }

        [Fact]
        public void CreatesClassByProgIdOrFullName()
        {
            Assert.Equal("Ext.WithProgId", loader.CreateObjectWithProgIdInDLL("Ext.Named", extension).GetType().FullName);
            // Plain has no ProgId, so the string falls back to matching the full type name.
            Assert.Equal("Ext.Plain", loader.CreateObjectWithProgIdInDLL("Ext.Plain", extension).GetType().FullName);
        }

        [Fact]
        public void NoMatchingHiddenOrThrowingClassAnswersNull()
        {
            // This GUID differs from ByGuid's only in the first group.
            Assert.Null(loader.CreateObjectWithGuidInDLL("99999999-2222-3333-4444-555555555555", extension));
            Assert.Null(loader.CreateObjectWithProgIdInDLL("Ext.Hidden", extension));
            Assert.Null(loader.CreateObjectWithProgIdInDLL("Ext.Throws", extension));
        }

        [Fact]
        public void ResolverFindsDependencyOnlyWhileAliveAndOfSameVersion()
        {
            // Once disposed, the helper no longer answers, so normal probing fails to find Lib.
            new AssemblyResolveHelper(folder).Dispose();
            Assert.Throws<FileNotFoundException>(() => Assembly.Load(libraryName));
            using (new AssemblyResolveHelper(folder))
            {
                Assert.Throws<FileNotFoundException>(() => Assembly.Load(libraryName.Replace("1.0.0.0", "2.0.0.0")));
                Assert.Equal(libraryName, Assembly.Load(libraryName).FullName);
            }
        }
    }
}
