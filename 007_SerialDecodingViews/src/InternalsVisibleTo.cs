// Lets the tests register the views' request registers, which are internal.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo ("Velbebex.Tests")]
