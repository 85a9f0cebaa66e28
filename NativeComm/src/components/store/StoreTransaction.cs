/*
 * Turns a dictionary of transaction data into a read-only result whose state decides which other
 * fields must be present; error results may leave the id and container null.
 */
using System.Collections.Generic;

namespace NativeComm.components.store
{
    public class StoreTransaction
    {
        public const int STATE_OK = 1;
        public const int STATE_ERROR = 2;
        public const int STATE_RESTORED = 3;

        public readonly string productId;
        public readonly int state;
        public readonly string containerId;

        public StoreTransaction(Dictionary<string, object> data)
        {
            // The state is read first because it selects the branch below.
            this.state = BaseComp.getIntKey(data,"s");

            // Any state other than STATE_ERROR needs both keys, including values outside the three
            // constants; for example, state 3 with no "c" key throws KeyNotFoundException.
            if (this.state != STATE_ERROR)
            {
                this.productId = (string)data["i"];
                this.containerId = (string)data["c"];
            }
            else
            {
                // optional
                if(data.ContainsKey("i"))
                    this.productId = (string)data["i"];
                if(data.ContainsKey("c"))
                    this.containerId = (string)data["c"];
            }
        }
    }
}
