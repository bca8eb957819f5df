/*
 * Groups the VK model and the billing model that an authorization needs, creating both together.
 */
namespace Loto.Models
{
    public class AuthorizationModel
    {
        public VKModel VK { get; private set; }

        public BillingModel Billing { get; private set; }

        public AuthorizationModel()
        {
            VK = new VKModel();
            Billing = new BillingModel();
        }
    }
}
