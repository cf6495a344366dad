/*
 * Drives Google Play in-app billing through one persistent Unity object. It gathers coin and lives
 * store ids from GameController, initializes billing, queries inventory, and attaches the returned
 * product info to matching extras. It then flags itself synchronized and raises onSyncronized. A
 * product that is still owned is consumed before it is bought, and the consume callback starts the
 * actual purchase. Each successful purchase is sent to ServerController for verification, and a
 * positive reply refreshes the profile. Handlers are attached to GoogleIABManager events only
 * while the component is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreController : MonoBehaviour
{
	public delegate void OnSyncronizedDelegate();
	public event OnSyncronizedDelegate onSyncronized;

	#region Singleton
	private static StoreController _instance;
	/// <summary>
	/// Lazily creates the controller on its own GameObject, which is kept across scene loads and
	/// parented under the common controller holder. The first access also sets the key later passed
	/// to GoogleIAB.init.
	/// </summary>
	public static StoreController Instance
	{
		get
		{
			if (_instance == null)
			{
				var controller = new GameObject("StoreController");
				DontDestroyOnLoad(controller);
				_instance = controller.AddComponent<StoreController>();
				controller.transform.parent = Common.GetControllerHolder();
				
				_instance.googlePlayPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Clears the singleton reference only when this object is the current instance, so the next
	/// Instance access builds a fresh controller.
	/// </summary>
	private void OnDestroy()
	{
		_skus = null;
		_purchases = null;
		_purchasedProducts = null;
		if (_instance == this) {
			_instance = null;
		}
	}
	#endregion
	
	#region Google Implementation
	private string googlePlayPublicKey;
	
	/// <summary>
	/// Each subscription here is removed one for one in OnDisable, so the static manager events do
	/// not keep calling this object after it is disabled or destroyed.
	/// </summary>
	private void OnEnable()
	{
		GoogleIABManager.billingSupportedEvent       += OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent    += OnBillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent        += OnQueryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent           += OnQueryInventoryFailed;
		GoogleIABManager.purchaseSucceededEvent              += OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent                 += OnPurchaseFailed;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent   += OnPurchaseCompleteAwaitingVerification;
		GoogleIABManager.consumePurchaseSucceededEvent               += OnConsumePurchaseSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent                  += OnConsumePurchaseFailed;
	}
	
	
	private void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent                      -= OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent                   -= OnBillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent               -= OnQueryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent                  -= OnQueryInventoryFailed;
		GoogleIABManager.purchaseSucceededEvent                     -= OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent                        -= OnPurchaseFailed;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent  -= OnPurchaseCompleteAwaitingVerification;
		GoogleIABManager.consumePurchaseSucceededEvent              -= OnConsumePurchaseSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent                 -= OnConsumePurchaseFailed;
	}

	#endregion


	#region public
	private bool _isSyncronized;
	public bool IsSyncronized
	{
		get { return _isSyncronized;}
		set { _isSyncronized = value;}
	}

	/// <summary>
	/// Store ids waiting to be queried; OnBillingSupported drains them from the front.
	/// </summary>
	private List<string> _skus = new List<string>();

	/// <summary>
	/// Purchases still owned, as reported by the inventory query. This is null until the query
	/// succeeds, then kept in step by the purchase and consume callbacks.
	/// </summary>
	private List<GooglePurchase> _purchases;
	/// <summary>
	/// Product ids sent for server verification; each positive verification removes the oldest
	/// entry.
	/// </summary>
	private List<string> _purchasedProducts = new List<string>();

	private bool _isBillingSupported = true;
	
	/// <summary>
	/// Does nothing once synchronized. The id list is rebuilt only when empty, from coins1 to
	/// coins5 and lives11 to lives14, which gives nine ids when both dictionaries exist.
	/// </summary>
	public void RequestProductList()
	{
		if (_isSyncronized)
			return;

		if (_skus.Count == 0)
		{
			if (GameController.Instance.extraCoins != null)
			{
				for (int i=1; i<=5; i++) {
					_skus.Add(GameController.Instance.extraCoins["coins"+i].IdForStore);
				}
			}
			else
				Debug.LogError("[StoreController] [RequestProductList] GameController.Instance.extraCoins is NULL");


			if (GameController.Instance.extraLives != null)
			{
				for (int i=11; i<=14; i++) {
					_skus.Add(GameController.Instance.extraLives["lives"+i].IdForStore);
				}
			}
			else
				Debug.LogError("[StoreController] [RequestProductList] GameController.Instance.extraLives is NULL");
		}
		
		// Initializes the billing system.
		GoogleIAB.init( googlePlayPublicKey );
	}

	/// <summary>
	/// Set by PurchaseProduct and cleared by the first PurchaseProductInternal run, so consumes
	/// started by the inventory query never trigger a purchase.
	/// </summary>
	private bool allowPurchaseInternal;
	public void PurchaseProduct(string sku, int quantity)
	{
		allowPurchaseInternal = true;
		// quantity is only checked to be positive; each call buys one product.
		if (CanMakePayments() && quantity > 0) {
			if (_purchases != null && _purchases.Count>0)
			{
				for (int i=0; i<_purchases.Count; i++)
				{
					// An owned copy must be consumed before it can be bought again.
					// OnConsumePurchaseSucceeded then calls PurchaseProductInternal, which the
					// flag set above lets through.
					if (_purchases[i].productId == sku)
					{
						GoogleIAB.consumeProduct(sku);
						return;
					}
				}
				PurchaseProductInternal(sku);
			}
			else
				PurchaseProductInternal(sku);
		}
	}

	private void PurchaseProductInternal(string sku)
	{
		if (!allowPurchaseInternal)
			return;
		
		allowPurchaseInternal = false;
		GoogleIAB.purchaseProduct(sku, "payload that gets stored and returned");
	}
	
	
	public bool CanMakePayments()
	{
		return _isBillingSupported;
	}
	
	#endregion
	
	#region Google IAB Event Listeners
	
	private void OnBillingSupported()
	{
		_isBillingSupported = true;

		// At most 20 ids are queried per call. For example, with 25 pending ids the first 20 are
		// sent and removed, and 5 stay in the list.
		int count = _skus.Count > 20 ? 20 : _skus.Count;
		string[] skuArr = new string[count];
		for (int i=0; i<count; i++) {
			skuArr[i] = _skus[i];
		}
		GoogleIAB.queryInventory(skuArr);

		for (int i=0; i<count; i++)
		{
			_skus.RemoveAt(0);
		}
	}
	
	
	private void OnBillingNotSupported( string error )
	{
		_isBillingSupported = false;
	}
	
	
	private void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		// Every owned purchase is consumed at once. Unless a purchase is pending,
		// allowPurchaseInternal is false, so these consume callbacks start no purchase.
		_purchases = purchases;
		if (_purchases != null && _purchases.Count > 0)
		{
			for (int i=0; i<_purchases.Count; i++)
			{
				GoogleIAB.consumeProduct(_purchases[i].productId);
			}
		}

		foreach (var sku in skus)
		{
			// The last dot-separated segment of the product id is the key. It is looked up in
			// extraCoins, then extraCash, then extraLives, and the first match wins.
			string[] array = sku.productId.Split('.');
			if (array.Length > 0)
			{
				string key = array[array.Length - 1];
				bool isFound = false;
				if (GameController.Instance.extraCoins.ContainsKey(key))
				{
					GameController.Instance.extraCoins [key].storeProduct = sku;
					isFound = true;
				}

				if (!isFound && GameController.Instance.extraCash.ContainsKey(key))
				{
					GameController.Instance.extraCash [key].storeProduct = sku;
					isFound = true;
				}

				if (!isFound && GameController.Instance.extraLives.ContainsKey(key))
				{
					GameController.Instance.extraLives [key].storeProduct = sku;
					isFound = true;
				}
				
				if (!isFound)
				{
					Debug.LogWarning("[StoreController] [OnQueryInventorySucceeded] cannot find extra by key ["+key+"]");
				}
			}
		}
		
		_isSyncronized = true;
		if (onSyncronized != null)
			onSyncronized();
	}
	
	private void OnQueryInventoryFailed(string error)
	{
		// On failure the controller is still marked synchronized and the event still raised, so
		// RequestProductList stops re-initializing and listeners are notified.
		_isSyncronized = true;
		if (onSyncronized != null)
			onSyncronized();
	}
	
	
	private void OnPurchaseSucceeded(GooglePurchase response)
	{
		if (_purchases != null)
			_purchases.Add(response);
		_purchasedProducts.Add(response.productId);

		string[] array = response.productId.Split('.');
		if (array.Length > 0)
		{
			string key = array[array.Length - 1];
			// Strips the category word from the key before it goes to the server with the order
			// id, receipt json and signature. For example, key coins3 gives extraKey 3.
			string extraKey = key.Replace("coins", string.Empty);
			extraKey = extraKey.Replace("cash", string.Empty);
			extraKey = extraKey.Replace("lives", string.Empty);

			// OnVerifyPaymentResponse removes this subscription when the reply arrives.
			ServerController.Instance.OnPurchaseVerified += OnVerifyPaymentResponse;
			ServerController.Instance.SendVerifyAndroidPaymentRequest(response.orderId, extraKey, response.originalJson, response.signature);
		}
	}
	
	private void OnPurchaseFailed(string error, int responce)
	{
		Debug.LogError("[StoreController] [OnPurchaseFailed] Message = "+error);

		var dialog = DialogsController.Instance.GetSimpleMessageDialog();
		dialog.title = "payment_error_title";
		dialog.message = "payment_error_description";
		dialog.messageDetails = error;
		DialogsController.Instance.Show(dialog.gameObject, true, true);
		DialogsController.Instance.HideLoading();
	}
	
	
	private void OnPurchaseCompleteAwaitingVerification(string purchaseData, string signature)
	{
	}
	
	
	private void OnConsumePurchaseSucceeded(GooglePurchase response)
	{
		if (_purchases != null)
		{
			for (int i=0; i<_purchases.Count; i++)
			{
				if(_purchases[i].productId == response.productId)
				{
					_purchases.RemoveAt(i);
					break;
				}
			}
		}
		// Resumes a purchase deferred by PurchaseProduct; this does nothing when no purchase is
		// pending.
		PurchaseProductInternal(response.productId);
	}
	
	private void OnConsumePurchaseFailed(string error)
	{
		var dialog = DialogsController.Instance.GetSimpleMessageDialog();
		dialog.title = "payment_error_title";
		dialog.message = "payment_error_description";
		dialog.messageDetails = error;
		DialogsController.Instance.Show(dialog.gameObject, false, true);
		DialogsController.Instance.HideLoading();
	}
	#endregion

	#region PaymentsVerification
	
	private void OnVerifyPaymentResponse(string result)
	{
		ServerController.Instance.OnPurchaseVerified -= OnVerifyPaymentResponse;
		// Any reply other than "0" counts as verified. On "0" the product stays in the pending
		// list and the loading indicator is not hidden here.
		if (result != "0")
		{
			if (_purchasedProducts.Count > 0)
				_purchasedProducts.RemoveAt(0);
			
			ServerController.Instance.UpdateProfile();

			DialogsController.Instance.HideLoading();
		}
	}
	#endregion

}
