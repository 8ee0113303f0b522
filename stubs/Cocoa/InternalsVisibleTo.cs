// Stand-in assembly for the macOS frameworks, headless: lets the tests drive the text host's typing.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo ("Velbebex.Tests")]
