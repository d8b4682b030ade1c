namespace DB.Physic.Car
{
	// model id of a car prefab (CarPrefab.model): class A from 1, class B from 20, class C from 40
	public static class ModelsID
	{
		/// <summary>
		/// Values must stay fixed and unique. Ranges start at 1, 20 and 40 per class.
		/// </summary>
		public const int CHEVY_COBALT = 1;
		public const int NISSAN_240SX = 2;
		public const int BMW_M3E30 = 3;
		public const int TOYOTA_CELICA = 4;
		public const int TOYOTA_GT86 = 5;

		public const int TOYOTA_ALLTEZA = 20;
		public const int HYUNDAI_GENESIS = 21;
		public const int NISSAN_SILVIA = 22;
		public const int HONDA_INTEGRA = 23;
		public const int MAZDA_RX7 = 24;

		public const int BMW_M3 = 40;
		public const int TOYOTA_SUPRA = 41;
		public const int __USELESS__NISSAN_SKYLINE_R34_PREMIUM = 42;
		public const int __USELESS__NISSAN_350 = 43;
	}
}
