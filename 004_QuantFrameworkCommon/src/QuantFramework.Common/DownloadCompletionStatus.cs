/*
 * Enumerates download outcomes; Success is zero, so an unset status reads Success.
 */
namespace QuantFramework.Common
{
	public enum DownloadCompletionStatus
	{
		Success,
		NoData,
		Unknown,
		Skipped,
		Started,
		Cancelled,
		Fail,
		Missing
	}
}
