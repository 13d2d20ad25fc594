/*
 * The plugins' settings for this build: the ad networks' keys, the mediation server, which social
 * services the game offers, the Twitter app keys, the crash-report project id, and each product's
 * store id and price. Keys are placeholders; the one URL points at this machine.
 */
using System.Collections;
using System.Collections.Generic;

namespace RRPlugin
{
    /// <summary>
    /// Used through the static Instance. Every field is readonly and set by its initializer, so the
    /// settings stay fixed for the run, and another instance made with new holds the same values.
    /// </summary>
    public class PluginDatabase
    {
        /// <summary>
        /// Pairs a product's store id with its price; both are set once in the constructor.
        /// </summary>
        public class ProductDefinition
        {
            public readonly string ProductKey;
            /// <summary>
            /// decimal keeps prices such as 0.99m exact, which float would not.
            /// </summary>
            public readonly decimal Price;

            public ProductDefinition(string aProductKey, decimal aPrice)
            {
                ProductKey = aProductKey;
                Price = aPrice;
            }
        }

        /// <summary>
        /// Both keys are fixed field initializers; each PluginDatabase creates one TwitterKeys.
        /// </summary>
        public class TwitterKeys
        {
            public readonly string ConsumerKey = "TWITTER_CONSUMER_KEY";
            public readonly string ConsumerSecret = "TWITTER_CONSUMER_SECRET";
        }

        public static readonly PluginDatabase Instance = new PluginDatabase();

        /// <summary>
        /// Each ad network's settings sit in an untyped Hashtable under a single string key, so a
        /// reader must use that exact key and cast the value to string.
        /// </summary>
        public readonly Hashtable AdMobDataHashtable = new Hashtable() { { "AppId", "ADMOB_APP_ID" } };
        public readonly Hashtable FyberDataHashtable = new Hashtable() { { "AppId", "FYBER_APP_ID" } };
        public readonly Hashtable MoPubDataHashtable = new Hashtable() { { "AdUnitId", "MOPUB_AD_UNIT_ID" } };
        public readonly string MediationURL = "http://localhost/mediation";

        public readonly bool FacebookEnabled = true;
        public readonly bool TwitterEnabled = true;
        public readonly bool MailEnabled = true;
        public readonly TwitterKeys Twitter = new TwitterKeys();

        public readonly string UnityCrashPUID = "UNITY_CRASH_PUID";

        /// <summary>
        /// One entry per product key. The store id is a shared prefix plus the product's name, so
        /// doublecash_item maps to driftgame.doublecash at 1.99.
        /// </summary>
        private readonly Dictionary<IAPKeys.ProductKeys, ProductDefinition> m_products = new Dictionary<IAPKeys.ProductKeys, ProductDefinition>()
        {
            { IAPKeys.ProductKeys.spareChange, new ProductDefinition("driftgame.sparechange", 0.99m) },
            { IAPKeys.ProductKeys.piggyBank, new ProductDefinition("driftgame.piggybank", 1.99m) },
            { IAPKeys.ProductKeys.pocketMoney, new ProductDefinition("driftgame.pocketmoney", 2.99m) },
            { IAPKeys.ProductKeys.stackOfCash, new ProductDefinition("driftgame.stackofcash", 3.99m) },
            { IAPKeys.ProductKeys.bagOfCash, new ProductDefinition("driftgame.bagofcash", 4.99m) },
            { IAPKeys.ProductKeys.briefcase, new ProductDefinition("driftgame.briefcase", 9.99m) },
            { IAPKeys.ProductKeys.bankVault, new ProductDefinition("driftgame.bankvault", 19.99m) },
            { IAPKeys.ProductKeys.millionaire, new ProductDefinition("driftgame.millionaire", 49.99m) },
            { IAPKeys.ProductKeys.full_version_upgrade, new ProductDefinition("driftgame.full_version_upgrade", 2.99m) },
            { IAPKeys.ProductKeys.doublecash_item, new ProductDefinition("driftgame.doublecash", 1.99m) },
            { IAPKeys.ProductKeys.quadcash_item, new ProductDefinition("driftgame.quadcash", 3.99m) },
            { IAPKeys.ProductKeys.unlimitedcash_item, new ProductDefinition("driftgame.unlimitedcash", 9.99m) },
            { IAPKeys.ProductKeys.unlocktracks_item, new ProductDefinition("driftgame.unlocktracks", 2.99m) },
            { IAPKeys.ProductKeys.unlockcars_item, new ProductDefinition("driftgame.unlockcars", 4.99m) },
            { IAPKeys.ProductKeys.maxout_item, new ProductDefinition("driftgame.maxout", 4.99m) }
        };

        public ProductDefinition GetProductDefinition(IAPKeys.ProductKeys aProductKey)
        {
            // The dictionary indexer throws KeyNotFoundException for a ProductKeys value without
            // an entry, so every new product key needs a line in m_products. Each call returns the
            // same ProductDefinition object.
            return m_products[aProductKey];
        }
    }
}
