using Nacktmull;
namespace Nacktmull
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main(string[] args)
		{
			// Disposing the game after Run returns releases graphics and content resources.
			using (var game = new NacktmullGame())
				game.Run ();

		}
	}
}
