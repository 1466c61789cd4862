/*
 * Carries one user's reset and enrollment settings between callers and the proxy; every property
 * only reads or writes its own private field, with no checks, so unset strings stay null and unset
 * numbers stay 0.
 */
namespace PasswordReset.Models
{
    public class ResetModel
    {
        #region Private Fields

        private string m_Username;
        private string m_SID;
        private string m_OTPType;
        /// <summary>
        /// The tests put the OTP secret key here for UpdateEnrollmentStatusOTP, not a password.
        /// </summary>
        private string m_Password;
        /// <summary>
        /// The tests put the mail address for UpdateEnrollmentTempPinCode here.
        /// </summary>
        private string m_SetUsername;
        private int m_TOTPTimeStep;
        private int m_TOTPClockDrift;
        /// <summary>
        /// The tests leave this at 0, so the first valid code of an HOTP token is the one for
        /// counter 0.
        /// </summary>
        private int m_HOTPUserCounter;
        private int m_HOTPOTPDigits;
        private int m_MinPasswordLength;

        #endregion Private Fields

        #region Public Properties
        public string Username
        {
            get
            {
                return m_Username;
            }

            set
            {
                m_Username = value;
            }
        }
        public string SID
        {
            get
            {
                return m_SID;
            }

            set
            {
                m_SID = value;
            }
        }
        public string OTPType
        {
            get
            {
                return m_OTPType;
            }

            set
            {
                m_OTPType = value;
            }
        }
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
        public string SetUsername
        {
            get
            {
                return m_SetUsername;
            }

            set
            {
                m_SetUsername = value;
            }
        }
        public int TOTPTimeStep
        {
            get
            {
                return m_TOTPTimeStep;
            }

            set
            {
                m_TOTPTimeStep = value;
            }
        }
        public int TOTPClockDrift
        {
            get
            {
                return m_TOTPClockDrift;
            }

            set
            {
                m_TOTPClockDrift = value;
            }
        }
        public int HOTPUserCounter
        {
            get
            {
                return m_HOTPUserCounter;
            }

            set
            {
                m_HOTPUserCounter = value;
            }
        }
        public int HOTPOTPDigits
        {
            get
            {
                return m_HOTPOTPDigits;
            }

            set
            {
                m_HOTPOTPDigits = value;
            }
        }
        public int MinPasswordLength
        {
            get
            {
                return m_MinPasswordLength;
            }

            set
            {
                m_MinPasswordLength = value;
            }
        }

        #endregion Public Properties
    }
}
