/*
 * Holds a domain name and a path string; both properties only read and write their backing fields
 * with no checks, so null, empty or duplicate values pass through unchanged.
 */
namespace SelfServiceModel
{
    public class ADDomains
    {
        #region Private Fields

        private string m_DomainName;
        private string m_Path;

        #endregion Private Fields

        #region Public Properties
        public string DomainName
        {
            get
            {
                return m_DomainName;
            }

            set
            {
                m_DomainName = value;
            }
        }
        public string Path
        {
            get
            {
                return m_Path;
            }

            set
            {
                m_Path = value;
            }
        }

        #endregion Public Properties
    }
}
