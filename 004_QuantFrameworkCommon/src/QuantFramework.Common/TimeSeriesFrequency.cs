/*
 * Lists frequencies, Realtime to Weekly; Realtime is zero, the default.
 */
namespace QuantFramework.Common
{
	public enum TimeSeriesFrequency
	{
		Realtime,
		Minute,
		Daily,
		Weekly
	}
}
