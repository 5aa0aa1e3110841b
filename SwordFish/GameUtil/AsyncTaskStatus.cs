namespace SwordFish.GameUtil
{
	// This status object is used to hold information about an async task in the AsyncTaskManager.
	public class AsyncTaskStatus
	{
	}
}
