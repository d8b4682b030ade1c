/*
 * Immutable value holding a paint partition together with a collection count and silver and gold
 * amounts, all set once by the constructor.
 */
namespace DB.Cars
{
    public struct PaintOpeningData
    {
        public readonly int collectionCount;
        public readonly PaintPartition partition;
        public readonly int silver;
        public readonly int gold;

        public PaintOpeningData(PaintPartition partition, int count, int silver, int gold)
        {
            this.partition = partition;
            collectionCount = count;
            this.silver = silver;
            this.gold = gold;
        }
    }
}
