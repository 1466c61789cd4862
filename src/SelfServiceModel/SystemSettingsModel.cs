/*
 * Holds one name and value pair of the system settings table; the value stays text even when it is
 * a number, so MaxAttempts arrives as the string "5".
 */
namespace SelfServiceModel
{
    public class SystemSettingsModel
    {
        #region Private Fields

        private string m_SettingName;
        private string m_SettingValue;

        #endregion Private Fields

        #region Public Properties
        public string SettingName
        {
            get
            {
                return m_SettingName;
            }

            set
            {
                m_SettingName = value;
            }
        }
        public string SettingValue
        {
            get
            {
                return m_SettingValue;
            }

            set
            {
                m_SettingValue = value;
            }
        }

        #endregion Public Properties
    }
}
