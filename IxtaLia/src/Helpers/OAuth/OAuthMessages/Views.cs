/*
 * Parameter objects for requests about back-in-stock alerts, favourites, baskets and membership
 * updates. All of them are internal except GetBasketParms, which is public, and none holds any
 * logic.
 */
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Members;

namespace IxtaLia.Helpers.OAuth.OAuthMessages
{
    /// <summary>
    /// Count appears here but not in FavouriteBoxesParams. The two classes otherwise carry the same
    /// fields.
    /// </summary>
    internal class BackInStockParams
    {

        public string BoxId { get; set; }
        public int ToBeSynced { get; set; }
        public int UserId { get; set; }
        public int FirstRecord { get; set; }
        public int Count { get; set; }
        public int BoxCount { get; set; }
    }

    internal class BackInStockDeleteParams
    {
        public int UserId { get; set; }
        public int StockAlertId { get; set; }
    }


    internal class FavouriteBoxesParams
    {

        public string BoxId { get; set; }
        public int ToBeSynced { get; set; }
        public int UserId { get; set; }
        public int FirstRecord { get; set; }
        public int BoxCount { get; set; }
    }

    public class GetBasketParms
    {
        /// <summary>
        /// Mode comes from the namespace RalriLin.Entities, not from the imported
        /// RalriLin.EntitiesV1, so the fully qualified name is needed.
        /// </summary>
        public RalriLin.Entities.Mode Mode { get; set; }
        public int MemberId { get; set; }
        public int DeliveryMethodId { get; set; }
        public int Quantity { get; set; }
        public string BoxId { get; set; }
        /// <summary>
        /// BasketData is typed as object, so a value of any type can be assigned. The shape it
        /// takes when serialized depends on its runtime type.
        /// </summary>
        public object BasketData { get; set; }
        public string BulkItemData { get; set; }
        public bool IsBulk { get; set; }
        public int StoreId { get; set; }
    }

    internal class UpdateMemberShipParams
    {
        /// <summary>
        /// The membership is held twice: as an InStoreMemberShip object and as the separate string
        /// instoreMembershipNotxt.
        /// </summary>
        public InStoreMemberShip instoreMembershipNo { get; set; }
        public string instoreMembershipNotxt { get; set; }
        public int userId { get; set; }
        public bool accExist { get; set; }
    }

}
