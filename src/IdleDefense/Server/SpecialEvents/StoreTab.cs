/*
 * Gives the store's pack tab the same number as StorePanel's skin region.
 */
namespace IdleDefense.Server.SpecialEvents
{
    public enum StoreTab
    {
        /// <summary>
        /// Changing StorePanel.REGION_SKIN changes PACK too.
        /// </summary>
        PACK = StorePanel.REGION_SKIN
    }
}
