// Assembly attributes are written here: GenerateAssemblyInfo is off (Directory.Build.props).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SMP2reader.Tests")]
