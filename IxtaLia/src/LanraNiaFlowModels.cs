using System;
using System.Collections.Generic;
using IxtaLia.Helpers.Models;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.BankDetail;
using RalriLin.EntitiesV1.Members;
using RalriLin.Messages.Stores;
using Newtonsoft.Json;
using Org.Json;

namespace IxtaLia
{
	public class SpinnerValue
	{
		public int Id { get; set; }
		public String Name { get; set; }
		public int isAddressPresent { get; set; }
		public int isNamePresent { get; set; }
		public int isSignPresent { get; set; }
		public int isPhotoPresent { get; set; }
		public int isGovernmentIssued { get; set; }
		public bool DisplayExpiryDate { get; set; }
	}


	/// <summary>
	/// Holds everything one checkout carries between screens; WeSellData and LanraNiaData are
	/// public fields, not properties, so serializers and binders that only look at properties skip
	/// them.
	/// </summary>
	public class CheckoutData
	{

		public WeSellData WeSellData;
		public LanraNiaData LanraNiaData;

		/// <summary>
		/// Decides which of WeSellData or LanraNiaData the flow reads; the other may be left null.
		/// </summary>
		public EnumOrderType OrderType { get; set; }

		public BasketData Basket { get; set; }


		public int PaymentId { get; set; }

		public int UserId { get; set; }


		public Address Address { get; set; }


		public bool OrderProcessed { get; set; }

		public BitcoinInfo BitcoinInfo{ get; set; }

		public int DropStoreId { get; set; }
		public bool PriceVarianceConsent { get; set; }
		    public StoreDetailsData storeDetails { get; set; }
		public StoreDetailsData ClicknCollectStoreDetails { get; set; }
	
	    
		/// <summary>
		/// Works with ClicknCollectDeliveryFallbackMethodId; the method id only means something
		/// when this flag is true.
		/// </summary>
		public bool ClicknCollectDeliveryFallbackSelected { get; set; }
  public int ClicknCollectDeliveryFallbackMethodId { get; set; }
		public MembersIdentityData IdentityData { get; set; }
	}

	/// <summary>
	/// Payment and basket state for an order where the customer buys goods.
	/// </summary>
	public class WeSellData
	{
		public List<Models.Voucher> Vouchers { get; set; }

		public string BarclaysSkinCode { get; set; }

		public string BarclaysData { get; set; }

		public string WorldpayData { get; set; }

		public string PspReference { get; set; }

		/// <summary>
		/// Set when the balance is split across payment methods; BalanceAmount holds the part still
		/// owed.
		/// </summary>
		public PaymentType PartialPaymentMethod { get; set; }

		public PaypalInfo PaypalInfo { get; set; }

		public ThirdPartyPaymentStatus ThirdPartyPaymentStatus { get; set; }

		public int WebOrderNumber { get; set; }

		public int BarclaysPaymentId { get; set; }

		public int SubpaymentId { get; set; }

		public string WebOrderExpiry { get; set; }

		public List<PaymentType> RequiredPaymentMethodList { get; set; }

		public decimal BalanceAmount { get; set; }

		public decimal BitcoinValue { get; set; }

		/// <summary>
		/// Stores Collectionbox available in users current store
		/// </summary>
		public JSONArray ClicknCollectCollectionboxList { get; set; }

		/// <summary>
		/// Stores All boxes
		/// </summary>
		public JSONArray ClicknCollectAllboxList { get; set; }  
        
		public List<BasketItem> weSellBasketItems { get; set; }
	}


	/// <summary>
	/// Checkout state for an order where the customer sells goods to the shop, including payout
	/// bank details and an optional donation.
	/// </summary>
	public class LanraNiaData
	{
		/// <summary>
		/// Amount that the user willing to donate
		/// </summary>
		public decimal DonateAmount { get; set; }

		/// <summary>
		/// Whether the user wants to donate money or not
		/// </summary>
		public bool Donate { get; set; }

		/// <summary>
		/// Charity ID to be selected by the user for donation
		/// </summary>
		public int CharityId { get; set; }


		/// <summary>
		/// Only relevant when Donate is true.
		/// </summary>
		public bool GiftAid { get; set; }

		public BankDetails BankDetails { get; set; }

		public int RecycleId { get; set; }

		public decimal BitcoinValue { get; set; }

		public bool IsAddressRequired { get; set; }

		public bool LanraNiaDeclarationConfirmed { get; set; }

		public PaypalInfo PaypalInfo { get; set; }

		 /// <summary>
		 /// Separate from CheckoutData.DropStoreId; keep the two in step if both are read.
		 /// </summary>
		 public int DropnGoStoreId { get; set; }
	}
}
