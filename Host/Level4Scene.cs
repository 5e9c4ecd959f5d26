namespace Host
{
	static class Level4Scene
	{
		public static void Build()
		{
		}
	}
}
