/*
 * Holds one password string; the property only reads and writes its backing field with no checks,
 * so null and empty values pass through.
 */
namespace SelfServiceModel
{
    public class BadPasswords
    {
        #region Private Fields

        private string m_Password;

        #endregion Private Fields

        #region Public Properties
        public string Password
        {
            get
            {
                return m_Password;
            }

            set
            {
                m_Password = value;
            }
        }

        #endregion Public Properties
    }
}
