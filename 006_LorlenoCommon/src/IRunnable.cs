namespace Lorleno.Common
{
	/// <summary>
	/// Something that runs in the background between Start and Stop.
	/// </summary>
	public interface IRunnable
	{
		bool IsRunning { get; }

		void Start();

		void Stop();
	}
}
