/*
 * The products that the game sells through the store (PluginDatabase gives their store ids).
 */
public static class IAPKeys
{
    public enum ProductKeys
    {
        spareChange,
        piggyBank,
        pocketMoney,
        stackOfCash,
        bagOfCash,
        briefcase,
        bankVault,
        millionaire,
        full_version_upgrade,
        doublecash_item,
        quadcash_item,
        unlimitedcash_item,
        unlocktracks_item,
        unlockcars_item,
        maxout_item
    }
}
