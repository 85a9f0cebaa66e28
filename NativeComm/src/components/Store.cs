/*
 * Bridges in-app store operations to a native side through the base component's send and
 * handleCommand channel. Outgoing calls pack arguments into integer arguments and a string-keyed
 * dictionary. Where a reply is expected, they register callbacks with addCallbacks to get a
 * request id. handleCommand routes each reply by its command code and fetches the callback by
 * request id and slot: 0 for success, 1 for error. Transaction updates instead go to the single
 * listener set by initListener, which onUpdatedTransactionsState invokes directly, so it must be
 * set before any R_TR_STATE reply arrives.
 */
using NativeComm.components.store;
using System;
using System.Collections.Generic;
namespace NativeComm.components {
    public class Store : BaseComp {
        /// <summary>
        /// Codes for commands sent to the native side; replies use the separate R_ numbering below.
        /// </summary>
        private const int STORE_PAGE = 1, STORE_INIT = 2, STORE_FINISH_TR = 3, STORE_GET_PRODUCT = 4, STORE_PAY = 5, STORE_RESTORE = 6, STORE_AVAILABLE = 7, STORE_API_AVAILABLE = 8, STORE_GET_PRODUCTS = 9;
        private const int R_TR_STATE = 2, R_STORE_GET_PRODUCT = 3, R_STORE_AVAILABLE = 4, R_STORE_API_AVAILABLE = 5, R_STORE_GET_PRODUCTS = 6;
        private const int RESULT_SUCCESS = 1;
        private const int PRODUCT_TYPE_CONSUMABLE = 2;
        private System.Action<StoreTransaction> onListener;
        public Store(int commId, NComm nComm) : base(commId, nComm) { }
        public void openStorePage(NativeComm.util.MarketInfo info, bool openInEmbeddedWindow, bool openAppIfInstalled) {
            var data = new Dictionary<string, object>();
            info.export(data);
            // Booleans travel as 1 or 0, with openAppIfInstalled as the first integer argument and
            // openInEmbeddedWindow as the second.
            send(STORE_PAGE, 0, openAppIfInstalled ? 1 : 0, openInEmbeddedWindow ? 1 : 0, data);
        }
        public void initListener(System.Action<StoreTransaction> onl) {
            // Only one listener per Store: a second call throws before STORE_INIT is sent again.
            if(onListener != null) throw new Exception("Store listener already initialized");
            this.onListener = onl;
            send(STORE_INIT, 0);
        }
        public void finishTransaction(StoreTransaction tr) {
            var data = new Dictionary<string, object>();
            // The transaction is identified to the native side by its container id under "i" and
            // its product id under "p".
            data["i"] = tr.containerId;
            data["p"] = tr.productId;
            send(STORE_FINISH_TR, 0, 0, 0, data);
        }
        public void getProduct(StoreProductRequestInfo sp, System.Action<StoreProduct> onSuccess, System.Action onError) {
            var data = new Dictionary<string, object>();
            data["p"] = sp.productId;
            // The array order fixes the slots that onGetProduct reads back: onSuccess is slot 0
            // and onError is slot 1.
            var reqId = addCallbacks(new object[] {onSuccess, onError});
            send(STORE_GET_PRODUCT, reqId, sp.type, 0, data);
        }
        public void pay(StoreProduct product) {
            var data = new Dictionary<string, object>();
            data["p"] = product.productId;
            // No request id is registered here; the outcome arrives later as transaction updates
            // to the listener.
            send(STORE_PAY, 0, data);
        }
        public void restore(StoreProductRequestInfo[] consumableProducts) {
            if(consumableProducts != null && consumableProducts.Length > 0) {
                var data = new Dictionary<string, object>();
                var list = new List<object>();
                data["l"] = list;
                // Only entries whose type is consumable (2) are listed. Three entries with two
                // consumables send a two-element "l". If none is consumable, an empty list is
                // still sent, unlike a null or empty array, which sends no data at all.
                foreach(var c in consumableProducts)
                    if(c.type == PRODUCT_TYPE_CONSUMABLE)
                        list.Add(c.productId);
                send(STORE_RESTORE, 0, data);
            } else
                send(STORE_RESTORE, 0);
        }
        public void getStoreAvailability(System.Action<bool> av) {
            int reqId = addCallbacks(new object[] {av});
            send(STORE_AVAILABLE, reqId);
        }
        public void getAPIAvailability(System.Action<bool> av) {
            int reqId = addCallbacks(new object[] {av});
            send(STORE_API_AVAILABLE, reqId);
        }
        public void getProducts(StoreProductRequestInfo [] sp, System.Action<List<StoreProduct>> onSuccess, System.Action onError) {
            var data = new Dictionary<string, object>();
            var list = new List<object>();
            data["l"] = list;
            // Each entry becomes {"i": id, "t": type}; an empty array sends an empty list.
            foreach(var spi in sp) {
                var dic = new Dictionary<string, object>();
                dic["i"] = spi.productId;
                dic["t"] = spi.type;
                list.Add(dic);
            }
            var reqId = addCallbacks(new object[] {onSuccess, onError});
            send(STORE_GET_PRODUCTS, reqId, 0, 0, data);
        }
        /// <summary>
        /// A command code not matched below is ignored.
        /// </summary>
        public override void handleCommand(int command, int reqId, int arg1, int arg2, Dictionary<string, object> data) {
            switch(command) {
                case R_TR_STATE:
                    onUpdatedTransactionsState(data);
                    break;
                case R_STORE_GET_PRODUCT:
                    onGetProduct(reqId, arg1, data);
                    break;
                case R_STORE_AVAILABLE:
                    onStoreAvailable(arg1 == RESULT_SUCCESS, reqId);
                    break;
                case R_STORE_API_AVAILABLE:
                    // RESULT_SUCCESS means available. Any other value means not available.
                    getCallback<System.Action<bool>>(reqId, 0)(arg1 == RESULT_SUCCESS);
                    break;
                case R_STORE_GET_PRODUCTS:
                    onGetProducts(reqId, arg1 == RESULT_SUCCESS, data);
                    break;
            }
        }
        private void onUpdatedTransactionsState(Dictionary<string, object> data) {
            // The reply carries the transactions under "a"; each one is delivered to the listener
            // separately, in list order.
            var list = (List<object>)data["a"];
            foreach(var o in list) {
                var tr = new StoreTransaction((Dictionary<string, object>)o);
                onListener(tr);
            }
        }
        private void onGetProduct(int reqId, int type, Dictionary<string, object> data) {
            // The reply's arg1 holds the result. On success, the whole reply dictionary is parsed
            // as the product.
            if(type == RESULT_SUCCESS)
                getCallback<System.Action<StoreProduct>>(reqId, 0)(new StoreProduct(data));
            else
                getCallback<System.Action>(reqId, 1)();
        }
        private void onGetProducts(int reqId, bool state, Dictionary<string, object> data) {
            if(state) {
                var list = (List<object>)data["l"];
                // Sized to the reply's count; products keep the order the native side sent them
                // in.
                List<StoreProduct> listTemp = new List<StoreProduct>(list.Count);
                StoreProduct sp;
                foreach(var o in list) {
                    sp = new StoreProduct((Dictionary<string, object>)o);
                    listTemp.Add(sp);
                }
                getCallback<System.Action<List<StoreProduct>>>(reqId, 0)(listTemp);
            } else {
                getCallback<System.Action>(reqId, 1)();
            }
        }
        private void onStoreAvailable(bool state, int reqId) {
            // Same pattern as the API availability reply: slot 0 gets true only when arg1 equals
            // RESULT_SUCCESS.
            var cb = getCallback<System.Action<bool>>(reqId, 0);
            cb(state);
        }
    }
}
