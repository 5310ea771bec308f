// The works, listers and dialog factory are static, shared by every test: run the tests one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
