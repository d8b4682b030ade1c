/*
 * Plain gearbox data: a config flag, a gear count, and the final drive and seven gear ratios, each
 * paired with a Max field.
 */
namespace DB.Cars
{
	// filled by CarPrefab from "transmission"; gear_0 is the reverse gear
	public struct TransmissionParams
	{
		public bool config;
		public int gearsCount;
		public float finalGear;
		public float finalGearMax;
		public float gear_0;
		public float gear_1;
		public float gear_2;
		public float gear_3;
		public float gear_4;
		public float gear_5;
		public float gear_6;
		public float gearMax_0;
		public float gearMax_1;
		public float gearMax_2;
		public float gearMax_3;
		public float gearMax_4;
		public float gearMax_5;
		public float gearMax_6;
	}
}
