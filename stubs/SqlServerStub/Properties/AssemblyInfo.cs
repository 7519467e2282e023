// A stand-in for SQL Server for this project's programs and tests: assembly attributes (the test
// project starts StubServer in-process).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]
