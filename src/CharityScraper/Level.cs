/*
 * Severity levels run from Critical at 0, the most severe, to Debug at 5.
 */
namespace CharityScraper {
	public enum Level : int {
		Critical = 0,
		Error = 1,
		Warning = 2,
		Info = 3,
		Verbose = 4,
		Debug = 5
	}
}
