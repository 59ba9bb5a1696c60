// Mono's loader races when several test collections load the same libraries at once (a test host
// crash, or "Method has zero rva" for every later call into the loaded class), so collections run
// one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
