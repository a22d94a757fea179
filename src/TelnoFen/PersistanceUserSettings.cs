/*
 * The user's settings kept between runs by PersistanceManager: the saved login (e-mail and
 * password, or a guest account), the session ids, the language and the SSAO switch.
 */
namespace TelnoFen
{
    public class PersistanceUserSettings
    {
        public bool guestUser;
        public bool guestPers;
        public bool remember;
        public bool useSSAO;
        public string login;
        public string password;
        public string lang;
        public string userId;
        public string sesstionId;
        public string persId;
        public string realmId;
    }
}
