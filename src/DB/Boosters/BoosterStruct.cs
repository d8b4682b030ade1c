/*
 * Holds the result of Booster.IsAvailable: a flag and, when unavailable, a localized reason.
 */
namespace DB.Boosters
{
    public struct BoosterAvailable
    {
        public bool available;
        public string reason;

        public BoosterAvailable(bool available, string reason = null)
        {
            this.available = available;
            this.reason = reason;
        }
    }
}
