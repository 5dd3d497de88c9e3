using System.Net.Mail;

namespace EvbeVo.v2.Client.ViewModels.ServiceOrder
{
    /// <summary>
    /// Checks the form of an email address before a service order is signed off.
    /// </summary>
    public static class EmailValidator
    {
        /// <summary>
        /// True when the whole text is one address (name@domain); an empty text is not valid.
        /// </summary>
        public static bool Validate(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;

            return MailAddress.TryCreate(email.Trim(), out var address) && address.Address == email.Trim();
        }
    }
}
