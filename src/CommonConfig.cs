/*
 * Holds shared constants: hex color strings, chest names, the button style enum and a store region
 * alias. ButtonExtensions reads the outline colors through ralderix.Utils.hexToColor.
 */
namespace IdleDefense
{

    public class CommonConfig
    {
        public const string COLOR_OUT_LINE_GREEN = "10581DFF";
        public const string COLOR_OUT_LINE_PURPLE = "6A1370FF";
        public const string COLOR_OUT_LINE_GREY = "363636FF";
        public const string COLOR_OUT_LINE_PINK = "6F152AFF";
        public const string COLOR_OUT_LINE_BLUE = "1A3D69FF";
        public const string COLOR_OUT_LINE_BROWN = "3F1800FF";

        /// <summary>
        /// PurpleButtonM is 0 and PurpleButtonB is 1; GreenButtonM and GreenButtonB take 2 and 3
        /// implicitly, so reordering the members changes their integer values.
        /// </summary>
        public enum ButtonType { PurpleButtonM = 0, PurpleButtonB = 1, GreenButtonM, GreenButtonB }

        public class StoreType
        {
            /// <summary>
            /// Takes its value from StorePanel.REGION_GEM, so the two always agree.
            /// </summary>
            public const int BUY_CRYSTAL = StorePanel.REGION_GEM;
        }

        public const string NAME_CHEST_WOODEN = "Wooden";
        public const string NAME_CHEST_SILVER = "Silver";
        public const string NAME_CHEST_GOLDEN = "Golden";
        public const string NAME_CHEST_ITEM = "Item";

        public const string COLOR_BAR_RARITY_NORMAL = "57D2FFFF";
        public const string COLOR_BAR_RARITY_RARE = "E84FFFFF";
        public const string COLOR_BAR_RARITY_EPIC = "F6C547FF";

        // Text in game
        public const string COLOR_TEXT_GOLD = "FFB800FF";
        public const string COLOR_TEXT_GEM = "E880FFFF";
        public const string COLOR_TEXT_RUNE = "67E8FBFF";
        public const string COLOR_TEXT_CRYSTAL = "33FF00FF";
    }
}
