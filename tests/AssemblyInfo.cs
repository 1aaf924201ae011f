using Xunit;

// The library keeps the project being generated in static state (one generation at a time, as in the program)
[assembly: CollectionBehavior(DisableTestParallelization = true)]
