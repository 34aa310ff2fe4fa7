/*
 * Holds relative request paths and a product value as string constants; QUERY_MESSAGE_STATUS has a
 * {0} slot, so it must go through string.Format or similar before use.
 */
namespace serwis {
    internal class Constants {
        
        public const string REGISTER_PATH_INDIVIDUAL_USER = "/customers/new/individual/users.xml";
        
        public const string REGISTER_PATH_COMPANY_USER = "/customers/new/company/users.xml";
        
        public const string ACCOUNT_CREDITS = "/account/credits";
        
        public const string SEND_SMS = "/dispositions.xml";
        
        public const string QUERY_MESSAGE_STATUS = "/dispositions/{0}.xml";
        
        public const string PRODUCT = "YOUR_PRODUCT_ID";
    }
}
