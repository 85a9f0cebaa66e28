/*
 * Holds one product request: a type code, a product id and optional caller data, all fixed once
 * constructed.
 */
namespace NativeComm.components.store
{
    public class StoreProductRequestInfo
    {
        public const int TYPE_NON_CONSUMABLE = 1;	// non consumable
        public const int TYPE_CONSUMABLE = 2;		// consumable
        public const int TYPE_SUBSCRIPTION = 3;		// subscription

        public readonly int type;
        public readonly string productId;
        public readonly object userData;

        /// <summary>
        /// The type is stored without checking it against the three constants, and userData is left
        /// null.
        /// </summary>
        public StoreProductRequestInfo(int type, string productId)
        {
            this.type = type;
            this.productId = productId;
        }

        /// <summary>
        /// Chains to the two-argument constructor, then adds the caller's data.
        /// </summary>
        public StoreProductRequestInfo(int type, string productId, object userData) : this(type, productId)
        {
            this.userData = userData;
        }
    }
}
