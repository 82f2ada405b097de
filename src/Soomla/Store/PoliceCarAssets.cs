/*
 * Defines the store catalogue handed to Soomla through IStoreAssets: four one-time market
 * purchases, no virtual currencies or currency packs, and a single category grouping the goods.
 * The goods and the category are static fields, so every call to the getters returns a new array
 * holding the same shared objects.
 */
using System.Collections.Generic;

namespace Soomla.Store {

    /// <summary>
    /// This class defines our game's economy, which includes virtual goods, virtual currency,
    /// and currency packs.
    /// </summary>
    public class PoliceCarAssets : IStoreAssets {

        /// <summary>
        /// see parent
        /// </summary>
        public int GetVersion() {
            // Raise this number whenever the goods, prices or category below change.
            return 4;
        }

        /// <summary>
        /// see parent
        /// </summary>
        public VirtualCurrency[] GetCurrencies() {
            return new VirtualCurrency[]{};
        }

        /// <summary>
        /// see parent
        /// </summary>
        public VirtualGood[] GetGoods() {
            // Each entry here must also have its item id listed in GENERAL_CATEGORY.
            return new VirtualGood[] { unlock_car1, unlock_car2, unlock_car3, unlockallsupercars };
        }

        /// <summary>
        /// see parent
        /// </summary>
        public VirtualCurrencyPack[] GetCurrencyPacks() {
            return new VirtualCurrencyPack[] { };
        }

        /// <summary>
        /// see parent
        /// </summary>
        public VirtualCategory[] GetCategories() {
            return new VirtualCategory[]{GENERAL_CATEGORY};
        }

        /// <summary>
        /// These strings must match the item ids of the goods, which are the third LifetimeVG
        /// argument.
        /// </summary>
        public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory("General", new List<string> {"unlock_car1", "unlock_car2", "unlock_car3", "unlockallsupercars"});

        /// <summary>
        /// The market product id is the same as the item id here, and each single-car unlock is
        /// priced 0.99.
        /// </summary>
        public static VirtualGood unlock_car1 = new LifetimeVG(
            "Unlock car 1",
            "Unlock the first car and remove ads.",
            "unlock_car1",
            new PurchaseWithMarket("unlock_car1", 0.99));

        public static VirtualGood unlock_car2 = new LifetimeVG(
            "Unlock car 2",
            "Unlock the second car and remove ads.",
            "unlock_car2",
            new PurchaseWithMarket("unlock_car2", 0.99));

        public static VirtualGood unlock_car3 = new LifetimeVG(
            "Unlock car 3",
            "Unlock the third car and remove ads.",
            "unlock_car3",
            new PurchaseWithMarket("unlock_car3", 0.99));

        /// <summary>
        /// The bundle of all three costs 1.99, less than the 2.97 of buying each car on its own.
        /// </summary>
        public static VirtualGood unlockallsupercars = new LifetimeVG(
            "Unlock all supercars",
            "Unlock all three cars and remove ads.",
            "unlockallsupercars",
            new PurchaseWithMarket("unlockallsupercars", 1.99));
    }
}
