namespace Host
{
	static class Level6Scene
	{
		public static void RegisterPrefabs()
		{
		}

		public static void Build()
		{
		}
	}
}
