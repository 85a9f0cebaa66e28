/*
 * Builds a product record from a dictionary of single-letter keys holding strings; only userData
 * stays writable, and the constructor leaves it null.
 */
using System.Collections.Generic;

namespace NativeComm.components.store
{
    public class StoreProduct
    {
        public readonly string productId;	// product id
        public readonly string price;
        public readonly string title;
        public readonly string desc;
        public object userData;

        public StoreProduct(Dictionary<string,object> d)
        {
            // Each key must be present and hold a string or null, or the lookup or cast throws.
            this.productId = (string)d["i"];	// id
            this.price = (string)d["p"];		// price
            this.title = (string)d["t"];		// title
            this.desc = (string)d["d"];		// description
        }
    }
}
