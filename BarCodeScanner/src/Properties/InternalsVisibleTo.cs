// The tests derive a reader from BarCodeReader, whose constructor is internal.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
