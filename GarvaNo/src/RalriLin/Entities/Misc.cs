namespace RalriLin
{
    /// <summary>
    /// A member's new password, as the password screen hands it on.
    /// </summary>
    public class UserDetail
    {
        public int ID { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// The basket as the server answered it before the checkout changed it.
    /// </summary>
    public class BasketResponse
    {
    }
}

namespace RalriLin.EntitiesV1.Members
{
    /// <summary>
    /// A member's in-store membership (card) as the contact details step keeps it.
    /// </summary>
    public class InStoreMemberShip
    {
    }
}

namespace RalriLin.EntitiesV1.Commerce
{
    /// <summary>
    /// The product a review page is about.
    /// </summary>
    public class Product
    {
    }
}
