namespace Host
{
	static class Level5Scene
	{
		public static void RegisterPrefabs()
		{
		}

		public static void Build()
		{
		}
	}
}
