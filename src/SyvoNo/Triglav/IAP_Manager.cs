/*
 * Sells a fixed set of consumable in-app products through Unity IAP and passes each purchase
 * result to the game screen that handles it. Awake stores the singleton and registers every
 * catalog product with a ConfigurationBuilder. Unity IAP then calls back OnInitialized or
 * OnInitializeFailed, and the store controller and extension provider are kept in static fields
 * that the initialized property checks. The do...Purchase methods start a purchase only after the
 * controller is set, and Unity IAP later answers with ProcessPurchase or OnPurchaseFailed.
 * ProcessPurchase validates the receipt, matches the product id, asks the matching UI controller
 * or Universe to grant it, and returns Pending when that grant fails.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace SyvoNo.Triglav
{
	/// <summary>
	/// Implements IStoreListener, so Unity IAP calls OnInitialized, OnInitializeFailed,
	/// ProcessPurchase and OnPurchaseFailed on this component once it is passed as this to
	/// UnityPurchasing.Initialize.
	/// </summary>
	public class IAP_Manager : MonoBehaviour, IStoreListener {

		/// <summary>
		/// Serializable record of one closed transaction, built in PurchaseProcessComplete and
		/// handed to Gatekeeper.addPurchaseComplete; the parameterless constructor leaves both
		/// fields null.
		/// </summary>
		[System.Serializable]
		public class PurchaseCompleteDataSet{
			public string transactionId;
			public string productID;

			public PurchaseCompleteDataSet()
			{

			}
			public PurchaseCompleteDataSet(string transactionId,string productID)
			{
				this.transactionId = transactionId;
				this.productID = productID;
			}
		}

		/// <summary>
		/// Catalog entry: id is the store-side product id passed to AddProduct and
		/// InitiatePurchase, and productType is what the builder registers for it.
		/// </summary>
		private class ProductDataSet{
			public string id;
			public string name;
			public ProductType productType;

			public ProductDataSet(string id,string name,ProductType productType)
			{
				this.id = id;
				this.name = name;
				this.productType = productType;
			}
		}


		public static bool debugBypassMode = false;

		//유효성 검사용 클래스. 유니티에서 만들어 준 예제 참조
		private CrossPlatformValidator validator;

		//초기화에 실패 했을경우 초기화를 한번 더 할 수 있게함.
		public bool initFaild = false;

		/// <summary>
		/// These fields are static, so they are shared by every IAP_Manager instance, and a later
		/// InitializePurchasing returns early while both references are set.
		/// </summary>
		private static IStoreController m_StoreController; // The Unity Purchasing system.
		private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
		/// <summary>
		/// Kept so retryInitializePurchasing can hand the same product set to Initialize again.
		/// </summary>
		private static ConfigurationBuilder _builder;
		//상품 아이디. 웹 개발도구에서 작성한 아이템의 아이디와 일치해야 한다.
		private static Dictionary<string,ProductDataSet> productIDs = new Dictionary<string, ProductDataSet>()
		{
			{"character_slot"	,new ProductDataSet("com.syvono.triglav.character_slot"	,"Add one character slot"	,ProductType.Consumable)},
			{"reset_boost"		,new ProductDataSet("com.syvono.triglav.reset_boost"		,"Reset Boost Ups"			,ProductType.Consumable)},
			{"resurrection"		,new ProductDataSet("com.syvono.triglav.resurrection"		,"Resurrection"				,ProductType.Consumable)},
			{"storage_slot05"	,new ProductDataSet("com.syvono.triglav.storage_slot05"	,"Storage Add 5 Slots"		,ProductType.Consumable)},
			{"storage_slot10"	,new ProductDataSet("com.syvono.triglav.storage_slot10"	,"Storage Add 10 Slots"		,ProductType.Consumable)},
			{"storage_slot20"	,new ProductDataSet("com.syvono.triglav.storage_slot20"	,"Storage Add 20 Slots"		,ProductType.Consumable)},
			{"storage_slot30"	,new ProductDataSet("com.syvono.triglav.storage_slot30"	,"Storage Add 30 Slots"		,ProductType.Consumable)},
			{"storage_slot50"	,new ProductDataSet("com.syvono.triglav.storage_slot50"	,"Storage Add 50 Slots"		,ProductType.Consumable)},
			{"storage_slot100"	,new ProductDataSet("com.syvono.triglav.storage_slot100"	,"Storage Add 100 Slots"	,ProductType.Consumable)}
		};

		//싱글톤 인스턴스
		private static IAP_Manager _instance = null;

		/// <summary>
		/// Both references are assigned together in OnInitialized, so true means Unity IAP has
		/// finished initializing.
		/// </summary>
		public bool initialized
		{
			get{
				// Only say we are initialized if both the Purchasing references are set.
				return m_StoreController != null && m_StoreExtensionProvider != null;
			}
		}

		/// <summary>
		/// Returns the IAP_Manager whose Awake ran last, and null before any Awake has run.
		/// </summary>
		public static IAP_Manager instance
		{
			get{
				return _instance;
			}
		}

		/// <summary>
		/// Registers as the singleton before initialization starts; a second instance replaces
		/// _instance, but its InitializePurchasing returns early if the static controller is
		/// already set.
		/// </summary>
		void Awake()
		{
			_instance = this;
			InitializePurchasing ();
		}

		// Use this for initialization
		void Start () {

		}
		
		/// <summary>
		/// Builds the configuration and the validator, then asks Unity IAP to initialize; the
		/// result arrives later through OnInitialized or OnInitializeFailed, not when this method
		/// returns.
		/// </summary>
		public void InitializePurchasing() {
			// If we have already connected to Purchasing ...
			if (initialized) {
				// ... we are done here.
				return;
			}
			StandardPurchasingModule module = StandardPurchasingModule.Instance();

			// Create a builder, first passing in a suite of Unity provided stores.
			_builder = ConfigurationBuilder.Instance(module);

			_builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");


			// ProcessPurchase uses this validator on every purchase, checking receipts against the
			// Google Play and Apple tangle data and this app's identifier.
			validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

			// Add a product to sell / restore by way of its identifier, associating the general identifier
			// with its store-specific identifiers.
			_builder.AddProduct(productIDs["character_slot"].id	,productIDs["character_slot"].productType);
			// Each catalog entry is registered by its store id and type; a key missing from
			// productIDs would throw KeyNotFoundException here.
			_builder.AddProduct(productIDs["reset_boost"].id		,productIDs["reset_boost"].productType);
			_builder.AddProduct(productIDs["resurrection"].id	,productIDs["resurrection"].productType);
			_builder.AddProduct(productIDs["storage_slot05"].id	,productIDs["storage_slot05"].productType);
			_builder.AddProduct(productIDs["storage_slot10"].id	,productIDs["storage_slot10"].productType);
			_builder.AddProduct(productIDs["storage_slot20"].id	,productIDs["storage_slot20"].productType);
			_builder.AddProduct(productIDs["storage_slot30"].id	,productIDs["storage_slot30"].productType);
			_builder.AddProduct(productIDs["storage_slot50"].id	,productIDs["storage_slot50"].productType);
			_builder.AddProduct(productIDs["storage_slot100"].id	,productIDs["storage_slot100"].productType);


			// Initialization is asynchronous; the purchase methods check m_StoreController and do
			// nothing until OnInitialized has set it.
			UnityPurchasing.Initialize (this, _builder);

		}

		/// <summary>
		/// Initializes again with the saved builder only after OnInitializeFailed has set the flag;
		/// the flag is cleared first, so further calls start nothing new until the next failure.
		/// </summary>
		public void retryInitializePurchasing()
		{
			if (initFaild) {
				initFaild = false;
				UnityPurchasing.Initialize (this, _builder);
			}

		}
	

		// 초기화 성공
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
			// 초기화시 자동으로 호출된다.
			// Purchasing has succeeded initializing. Collect our Purchasing references.

			// Overall Purchasing system, configured with products for this application.
			m_StoreController = controller;
			// Store specific subsystem, for accessing device-specific store features.
			m_StoreExtensionProvider = extensions;
		}

		// 초기화 실패
		public void OnInitializeFailed(InitializationFailureReason error) {
			// 초기화시 자동으로 호출된다.
			Debug.Log ("IAP - Initialization Failed : " + error);

			// Allows retryInitializePurchasing to start a new attempt.
			initFaild = true;

		}
			


		//캐릭터 슬롯 추가 비용 구매
		public void doAddCharacterSlotPurchase(){
			// Before initialization finishes this call does nothing, and the screen receives no
			// cancel either.
			if (m_StoreController != null) {
				
				// The character-slot screen decides whether another slot may be added; if not, the
				// purchase is cancelled on that screen without reaching the store.
				if (UICharacterSlotAddController.instance.checkCanAddCharacterSlot()) {
					m_StoreController.InitiatePurchase (productIDs["character_slot"].id);
				} else {
					UICharacterSlotAddController.instance.cancelPurchaseByError ();
				}

			}
		}

		/// <summary>
		/// No pre-check is made here; the grant itself happens later in ProcessPurchase.
		/// </summary>
		public void doResetBoostPurchase(){
			if (m_StoreController != null) {
				m_StoreController.InitiatePurchase (productIDs["reset_boost"].id);
			}
		}

		public void doResurrectPurchase(){
			if (m_StoreController != null) {
				m_StoreController.InitiatePurchase (productIDs["resurrection"].id);
			}
		}

		//창고 슬롯 추가 구매
		public void doStorageAddSlotPurchase(int addSlotCount){
			if (m_StoreController != null) {
				bool isPossibleToPurchase = false;
				// Builds the catalog key with at least two digits, so 5 gives storage_slot05, 10
				// gives storage_slot10 and 100 gives storage_slot100.
				string productKey = "storage_slot" + addSlotCount.ToString ("D2");
				// Only the six catalog counts ask the storage screen. Any other count leaves
				// isPossibleToPurchase false, so the screen is told to cancel and productIDs is
				// never indexed with that key.
				switch (addSlotCount) {
				case 05:
					isPossibleToPurchase = UIStorageExpansionPanelController.instance.checkCanAddStorageSlot (addSlotCount);
					break;
				case 10:
					isPossibleToPurchase = UIStorageExpansionPanelController.instance.checkCanAddStorageSlot (addSlotCount);
					break;
				case 20:
					isPossibleToPurchase = UIStorageExpansionPanelController.instance.checkCanAddStorageSlot (addSlotCount);
					break;
				case 30:
					isPossibleToPurchase = UIStorageExpansionPanelController.instance.checkCanAddStorageSlot (addSlotCount);
					break;
				case 50:
					isPossibleToPurchase = UIStorageExpansionPanelController.instance.checkCanAddStorageSlot (addSlotCount);
					break;
				case 100:
					isPossibleToPurchase = UIStorageExpansionPanelController.instance.checkCanAddStorageSlot (addSlotCount);
					break;

				}
				if (isPossibleToPurchase) {
					m_StoreController.InitiatePurchase (productIDs[productKey].id);
				} else {
					UIStorageExpansionPanelController.instance.cancelPurchaseByError ();
				}
			}
		}

		/// <summary>
		/// Confirms a purchase that was earlier left Pending, then opens the pending dialog for it;
		/// returns false and does nothing when Unity IAP is not initialized or product is null.
		/// </summary>
		public bool ConfirmPendingPurchase(Product product){
			if (!initialized || product == null) {
				return false;
			}

			m_StoreController.ConfirmPendingPurchase(product);
			openUIPendingProced (product);

			return true;
		}

		/// <summary>
		/// Maps the store id to a dialog status and slot count. For example, the storage_slot20 id
		/// gives storageSlotAdd with 20, and character_slot gives characterSlotAdd with 1. Reset
		/// boost, resurrection and unknown ids return before the dialog opens, and nothing happens
		/// while the dialog controller has no instance.
		/// </summary>
		public void openUIPendingProced(Product product){
			if(UIIAPPendindDialogController.instance != null)
			{
				// These defaults are always overwritten by a matching branch, or the method
				// returns before they are used.
				int addSlotCount = 0;
				UIIAPPendindDialogController.UIIAPPendingStatus pendingStatus = UIIAPPendindDialogController.UIIAPPendingStatus.characterSlotAdd;
				if (string.Equals (product.definition.id, productIDs["character_slot"].id, StringComparison.Ordinal)) {
					addSlotCount = 1;
					pendingStatus = UIIAPPendindDialogController.UIIAPPendingStatus.characterSlotAdd;
				} else if (string.Equals (product.definition.id, productIDs["storage_slot05"].id, StringComparison.Ordinal)) {
					addSlotCount = 5;
					pendingStatus = UIIAPPendindDialogController.UIIAPPendingStatus.storageSlotAdd;
				} else if (string.Equals (product.definition.id, productIDs["storage_slot10"].id, StringComparison.Ordinal)) {
					addSlotCount = 10;
					pendingStatus = UIIAPPendindDialogController.UIIAPPendingStatus.storageSlotAdd;
				} else if (string.Equals (product.definition.id, productIDs["storage_slot20"].id, StringComparison.Ordinal)) {
					addSlotCount = 20;
					pendingStatus = UIIAPPendindDialogController.UIIAPPendingStatus.storageSlotAdd;
				} else if (string.Equals (product.definition.id, productIDs["storage_slot30"].id, StringComparison.Ordinal)) {
					addSlotCount = 30;
					pendingStatus = UIIAPPendindDialogController.UIIAPPendingStatus.storageSlotAdd;
				} else if (string.Equals (product.definition.id, productIDs["storage_slot50"].id, StringComparison.Ordinal)) {
					addSlotCount = 50;
					pendingStatus = UIIAPPendindDialogController.UIIAPPendingStatus.storageSlotAdd;
				} else if (string.Equals (product.definition.id, productIDs["storage_slot100"].id, StringComparison.Ordinal)) {
					addSlotCount = 100;
					pendingStatus = UIIAPPendindDialogController.UIIAPPendingStatus.storageSlotAdd;
				}
				else
				{
					return;
				}
				UIIAPPendindDialogController.instance.doOpen (pendingStatus,addSlotCount);

			}
		}

		/// <summary>
		/// Takes the catalog key, such as "reset_boost", not the store id. Returns an empty string
		/// before initialization, and an unknown key throws KeyNotFoundException from the
		/// dictionary.
		/// </summary>
		public string getLocalizedPriceString(string id){
			string result = string.Empty;
			if (initialized) {
				result = m_StoreController.products.WithID (productIDs[id].id).metadata.localizedPriceString;
			}
			return result;
		}


		// 인앱결제 완료 프로세스(구매가 완료되면 자동으로 실행된다.)
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
			// Starts true, so a receipt passes unless Validate throws IAPSecurityException; other
			// exception types are not caught here.
			bool validPurchase = true;
			try {
				//유효성 검사
				validator.Validate(args.purchasedProduct.receipt);
			} catch (IAPSecurityException) {
				validPurchase = false;
			}

			if (validPurchase) {
				// Each branch returns Pending as soon as its grant method reports failure, which
				// skips PurchaseProcessComplete for that purchase.
				if (string.Equals (args.purchasedProduct.definition.id, productIDs["character_slot"].id, StringComparison.Ordinal)) {
					if (!characterSlotAddPurchased()) {
						return PurchaseProcessingResult.Pending;
					}
				} else if (string.Equals (args.purchasedProduct.definition.id, productIDs["reset_boost"].id, StringComparison.Ordinal)) {
					if (!resetBoostByMoneyPurchased ()) {
						return PurchaseProcessingResult.Pending;
					}
				} else if (string.Equals (args.purchasedProduct.definition.id, productIDs["resurrection"].id, StringComparison.Ordinal)) {
					if (!resurrectionByMoneyPurchased ()) {
						return PurchaseProcessingResult.Pending;
					}
				} else if (string.Equals (args.purchasedProduct.definition.id, productIDs["storage_slot05"].id, StringComparison.Ordinal)) {
					if (!storgeAddSlotPurchased (5)) {
						return PurchaseProcessingResult.Pending;
					}
				} else if (string.Equals(args.purchasedProduct.definition.id, productIDs["storage_slot10"].id, StringComparison.Ordinal)) {
					if (!storgeAddSlotPurchased (10)) {
						return PurchaseProcessingResult.Pending;
					}
				} else if (string.Equals(args.purchasedProduct.definition.id, productIDs["storage_slot20"].id, StringComparison.Ordinal)) {
					if (!storgeAddSlotPurchased (20)) {
						return PurchaseProcessingResult.Pending;
					}
				} else if (string.Equals(args.purchasedProduct.definition.id, productIDs["storage_slot30"].id, StringComparison.Ordinal)) {
					if (!storgeAddSlotPurchased (30)) {
						return PurchaseProcessingResult.Pending;
					}
				} else if (string.Equals(args.purchasedProduct.definition.id, productIDs["storage_slot50"].id, StringComparison.Ordinal)) {
					if (!storgeAddSlotPurchased (50)) {
						return PurchaseProcessingResult.Pending;
					}
				} else if (string.Equals (args.purchasedProduct.definition.id, productIDs["storage_slot100"].id, StringComparison.Ordinal)) {
					if (!storgeAddSlotPurchased (100)) {
						return PurchaseProcessingResult.Pending;
					}
				} else {
					Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
				}


				// A grant that fails leaves the purchase Pending, so the store delivers it again.
				// Every other validated purchase, including an unrecognized product, is recorded
				// and then closed with Complete.
				PurchaseProcessComplete (args.purchasedProduct);

			} else {
				// Failures for resurrection and reset boost go straight to their screens. Every
				// other product goes through OnPurchaseFailed with SignatureInvalid, which also
				// writes the failure log line.
				if (string.Equals (args.purchasedProduct.definition.id, productIDs["resurrection"].id, StringComparison.Ordinal)) {
					resurrectionByMoneyPurchaseFaild (PurchaseFailureReason.SignatureInvalid);
				}else if (string.Equals (args.purchasedProduct.definition.id, productIDs["reset_boost"].id, StringComparison.Ordinal)) {
					resetBoostByMoneyPurchaseFaild (PurchaseFailureReason.SignatureInvalid);
				}else {
					OnPurchaseFailed (args.purchasedProduct, PurchaseFailureReason.SignatureInvalid);
				}
				// Pending leaves the transaction open in Unity IAP, so the store delivers it again
				// later instead of closing it. Every screen is told about the invalid signature.
				return PurchaseProcessingResult.Pending;
			}
			

			//We return Complete, informing IAP that the processing on our side is done and the transaction can be closed
			return PurchaseProcessingResult.Complete;
		}

		// 인앱결제 실패(실패시 자동으로 실행된다.)
		public void OnPurchaseFailed(Product product, PurchaseFailureReason purchaseFailureReason) {

			// Store ids are compared ordinally. Any id other than character slot, reset boost or
			// resurrection falls to the storage handler, so every storage size shares one failure
			// path.
			if (string.Equals (product.definition.id, productIDs["character_slot"].id, StringComparison.Ordinal)) {
				characterSlotAddPurchaseFaild (purchaseFailureReason);
			} else if (string.Equals (product.definition.id, productIDs["reset_boost"].id, StringComparison.Ordinal)) {
				resetBoostByMoneyPurchaseFaild (purchaseFailureReason);
			} else if (string.Equals (product.definition.id, productIDs["resurrection"].id, StringComparison.Ordinal)) {
				resurrectionByMoneyPurchaseFaild (purchaseFailureReason);
			} else {
				storgeAddSlotPurchaseFaild (purchaseFailureReason);
			}

			Debug.Log("IAP - Purchase Failed : " + product + " / " + purchaseFailureReason );
		}

		/// <summary>
		/// Records the transaction with Gatekeeper only when there is a receipt, a non-empty
		/// transaction id and a non-empty product id; otherwise nothing is recorded, but
		/// ProcessPurchase still returns Complete.
		/// </summary>
		private void PurchaseProcessComplete(Product product)
		{
			if (product.hasReceipt && !string.IsNullOrEmpty (product.transactionID) && !string.IsNullOrEmpty (product.definition.id)) {
				PurchaseCompleteDataSet purchaseComplete = new PurchaseCompleteDataSet (product.transactionID, product.definition.id);
				Gatekeeper.addPurchaseComplete (purchaseComplete);
			}
		}

		//캐릭터 슬롯 추가
		private bool characterSlotAddPurchased()
		{
			// With the character-slot screen present, the screen performs the grant; otherwise
			// Universe adds the slot directly, so the grant does not depend on that screen
			// existing.
			if (UICharacterSlotAddController.instance != null) {
				return UICharacterSlotAddController.instance.onCharacterSlotAddPurchased ();
			} else {
				return Universe.doAddCharacterSlot ();
			}
		}


		private void characterSlotAddPurchaseFaild(PurchaseFailureReason purchaseFailureReason)
		{
			// Failure notices are dropped when the screen has no instance.
			if (UICharacterSlotAddController.instance != null) {
				UICharacterSlotAddController.instance.onCharacterSlotAddPurchaseFaild (purchaseFailureReason);
			}
		}

		//창고 슬롯 추가
		private bool storgeAddSlotPurchased(int addSlotCount)
		{
			// Same pattern as the character slot: the storage screen grants when it exists,
			// otherwise Universe adds addSlotCount slots directly.
			if (UIStorageExpansionPanelController.instance != null) {
				return UIStorageExpansionPanelController.instance.onStorageAddSlotPurchased (addSlotCount);
			} else {
				return Universe.doStorageAddSlot(addSlotCount);
			}
		}


		private void storgeAddSlotPurchaseFaild(PurchaseFailureReason purchaseFailureReason)
		{
			if (UIStorageExpansionPanelController.instance != null) {
				UIStorageExpansionPanelController.instance.onStorageAddSlotPurchaseFaild (purchaseFailureReason);
			}
		}

		//리져렉션 api 구매성공
		private bool resurrectionByMoneyPurchased()
		{
			// Unlike the slot grants there is no fallback here. Without the resurrection screen
			// this returns false, so ProcessPurchase leaves the purchase Pending.
			if (UICharacterDeleteResurrectController.instance != null) {
				return UICharacterDeleteResurrectController.instance.purchasedResurrectByMoney ();
			}
			return false;
		}

		//리져렉션 api 구매실패
		private void resurrectionByMoneyPurchaseFaild(PurchaseFailureReason purchaseFailureReason)
		{
			if (UICharacterDeleteResurrectController.instance != null) {
				UICharacterDeleteResurrectController.instance.purchaseFaildResurrectByMoney (purchaseFailureReason);
			}
		}

		//리셋 부스트 api 구매성공
		private bool resetBoostByMoneyPurchased()
		{
			// Also has no fallback: without the reset-boost screen this returns false, and the
			// purchase stays Pending.
			if (UIResetBoostController.instance != null) {
				return UIResetBoostController.instance.purchasedResetBoostByMoney ();
			}
			return false;
		}

		//리셋 부스트 api 구매실패
		private void resetBoostByMoneyPurchaseFaild(PurchaseFailureReason purchaseFailureReason)
		{
			if (UIResetBoostController.instance != null) {
				UIResetBoostController.instance.purchaseFaildResetBoostByMoney (purchaseFailureReason);
			}
		}
			

	}
}
