/*
 * The game keeps its state in statics (singletons, the engine stand-in's scene), so tests run one at a time.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
