using Xunit;

// The stand-in's scene, time and PlayerPrefs are global: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
