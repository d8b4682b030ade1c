/*
 * Describes one styling variant with its ID, silver and gold costs and tier, and maps a styling
 * slot index to its localization key. There are eight keys, matching the eight entries of
 * CarStyling.currentStyling.
 */
namespace DB.Cars
{
	public struct StylingVariantDescription
    {
        public int variantId;
        public int costSilver;
        public int costGold;
        public int tier;

        public static string GetSlotName(int index)
        {
            switch (index)
            {
                case 0:
                    return "bodyStyling.slot.frontBumber";
                case 1:
                    return "bodyStyling.slot.frontLight";
                case 2:
                    return "bodyStyling.slot.hood";
                case 3:
                    return "bodyStyling.slot.skirt";

                case 4:
                    return "bodyStyling.slot.backBumber";
                case 5:
                    return "bodyStyling.slot.backLight";
                case 6:
                    return "bodyStyling.slot.spoiler";
                case 7:
                    return "bodyStyling.slot.decor";

                // Indices outside 0 to 7 give an empty string.
                default: return string.Empty;
            }
        }
    }
}
