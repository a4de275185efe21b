// Stand-in for the assertion library Ixvera.Proglibs.Dus, which is not available here.
// Only the members this module calls: a failed assertion throws, carrying its message.
namespace Ixvera.Proglibs.Dus
{

	public static class Dus
	{
		public static void Assert(bool condition, string message, string category)
		{
			if (!condition)
			{
				Fatal(message, category);
			}
		}

		public static void Fatal(string message, string category)
		{
			throw new System.InvalidOperationException(category + ": " + message);
		}
	}
}
