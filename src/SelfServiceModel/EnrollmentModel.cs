namespace SelfServiceModel
{
    public class EnrollmentModel
    {
        #region Private Fields

        private string m_UserID;
        /// <summary>
        /// This can differ from the directory's name once UpdateEnrollmentStatus has changed it.
        /// </summary>
        private string m_UserPrincipalName;
        /// <summary>
        /// PINNumber, GoogleTFSecretKey, OTPSecretKey and TempEmailAddress hold the encrypted
        /// base64 text as it is stored, not the plain values; the proxy's matching Get...Decrypted
        /// calls turn them back.
        /// </summary>
        private string m_PINNumber;
        private string m_GoogleTFSecretKey;
        private string m_OTPSecretKey;
        private string m_TempEmailAddress;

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
        public string UserPrincipalName
        {
            get
            {
                return m_UserPrincipalName;
            }

            set
            {
                m_UserPrincipalName = value;
            }
        }
        public string PINNumber
        {
            get
            {
                return m_PINNumber;
            }

            set
            {
                m_PINNumber = value;
            }
        }
        public string GoogleTFSecretKey
        {
            get
            {
                return m_GoogleTFSecretKey;
            }

            set
            {
                m_GoogleTFSecretKey = value;
            }
        }
        public string OTPSecretKey
        {
            get
            {
                return m_OTPSecretKey;
            }

            set
            {
                m_OTPSecretKey = value;
            }
        }
        public string TempEmailAddress
        {
            get
            {
                return m_TempEmailAddress;
            }

            set
            {
                m_TempEmailAddress = value;
            }
        }

        #endregion Public Properties
    }
}
