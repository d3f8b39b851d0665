// The tests reach Program.Trace, cIni and the browser classes, which are internal.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
