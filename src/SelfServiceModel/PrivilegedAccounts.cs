/*
 * Holds one user id from the privileged-accounts table, as GetPrivilegedAccounts returns it for a
 * raw SQL query; the property has no checks.
 */
namespace SelfServiceModel
{
    public class PrivilegedAccounts
    {
        #region Private Fields

        private string m_UserID;

        #endregion Private Fields

        #region Public Properties
        public string UserID
        {
            get
            {
                return m_UserID;
            }

            set
            {
                m_UserID = value;
            }
        }

        #endregion Public Properties
    }
}
