/*
 * Describes a crafting cost: an amount of silver plus a list of boosters, each with the count to
 * consume.
 */
namespace DB.Boosters
{
	public struct BoosterRecipeMaterial
	{
		public BoosterId id;
		public int count;

		public BoosterRecipeMaterial(BoosterId id, int count)
		{
			this.id = id;
			this.count = count;
		}
	}

	public struct BoosterRecipe
	{
		public bool available;
		public BoosterRecipeMaterial[] material;
		public int silver;

		public BoosterRecipe(int silver, params BoosterRecipeMaterial[] materials)
		{
			// A recipe built through this constructor counts as available; the default struct
			// value leaves available false.
			available = true;

			material = materials;
			this.silver = silver;
		}
	}
}
