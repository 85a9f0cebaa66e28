/*
 * Runs one store button: it shows its product's price and sends a purchase request for that
 * product up to a parent handler.
 */
using NativeComm.components.store;
using UnityEngine;
using UnityEngine.UI;

public class StoreButtonController : MonoBehaviour {
	//This prefab Indentifier
	public string productId;

	public Text priceLabel;
	private StoreProduct product;

	public void SetProduct(StoreProduct prod) {
		product = prod;
		priceLabel.text = product.price;
	}

	public void BuyProduct() {
		// SendMessageUpwards calls PurchaseProduct on this object and its ancestors, which reaches
		// StoreUI. SetProduct must have run first, or a null product is sent.
		transform.SendMessageUpwards("PurchaseProduct", product);
	}
}
