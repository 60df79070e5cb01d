/// <summary>
/// Counts recorded attempts. WaitBeforeRetry sleeps one second and returns true while attempts are
/// under 60 or the state is at least 5; otherwise it returns false at once.
/// </summary>
class RetryPolicy2
{
	private int attempts;
	internal void RecordAttempt()
	{
		attempts++;
	}
	internal bool WaitBeforeRetry(Protocol.ReceiveState state)
	{
		if (attempts < 60 || state >= (Protocol.ReceiveState)5)
		{
			System.Threading.Thread.Sleep(1000);
			return true;
		}
		return false;
	}
}
