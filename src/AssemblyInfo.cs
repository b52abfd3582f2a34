using System.Reflection;

[assembly: AssemblyVersion("38.0.0.0")]
