/*
 * Lets the tests call the game's internal members (the session's character requests, for one).
 */
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MagicCraft.Tests")]
