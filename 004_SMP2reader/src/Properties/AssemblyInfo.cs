// The csproj's InternalsVisibleTo item is not emitted while GenerateAssemblyInfo is off (Directory.Build.props).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SMP2reader.Tests")]
