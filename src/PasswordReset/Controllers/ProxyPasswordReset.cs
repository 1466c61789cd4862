/*
 * Maps each password-reset operation onto one request against the service's passwordreset routes,
 * and leaves the AuthKey header, URL joining and JSON decoding to the base class. Every method
 * builds a relative URL with its arguments in the query string. It passes that URL to Execute,
 * which issues a GET and decodes the body as the requested type, or to Save, which POSTs a JSON
 * null body and decodes the reply as a bool. Methods keep no state of their own, but all calls on
 * one instance share a single WebClient, which does not accept overlapping requests.
 */
using System.Collections.Generic;
using SelfService.APIWrapper;
using System.Web;
using Newtonsoft.Json;
using SelfServiceModel;
using PasswordReset.Models;

namespace PasswordReset.Controllers
{
    public class ProxyPasswordReset : ProxyBaseWrapper
    {
        /// <summary>
        /// Chains to the parameterless base constructor, so the webapibaseurl, authkey and
        /// encryptionkey settings must exist before an instance is created; a missing webapibaseurl
        /// fails on Trim with a NullReferenceException.
        /// </summary>
        public ProxyPasswordReset() : base()
        { }

        /// <summary>
        /// Sends the caller's text to the shared GetDataTable route; GetEnrollment, GetADDomains,
        /// GetPrivilegedAccounts, GetBadPasswords and GetAllQuestions use the same route and differ
        /// only in the element type used for decoding, so the reply's property names must match
        /// that model.
        /// </summary>
        public List<SystemSettingsModel> GetAllSystemSettings(string query)
        {
            var urlSegment = "passwordreset/GetDataTable?query=" + HttpUtility.UrlEncode(query);
            return Execute<List<SystemSettingsModel>>(urlSegment);
        }

        /// <summary>
        /// Goes through Save, so the request is a POST with a JSON null body and the reply must be
        /// a JSON boolean.
        /// </summary>
        public bool CheckLicense(int q)
        {
            q = 1;
            var urlSegment = "passwordreset/CheckLicense?q=" + q;
            return Save<bool>(urlSegment, null);
        }

        /// <summary>
        /// Same POST-and-bool pattern as CheckLicense, against the RegistrationKeyNoLicenses route.
        /// </summary>
        public bool RegistrationKeyNoLicenses(int qr)
        {
            qr = 1;
            var urlSegment = "passwordreset/RegistrationKeyNoLicenses?qr=" + qr;
            return Save<bool>(urlSegment, null);
        }

        /// <summary>
        /// HttpUtility.UrlEncode turns spaces into '+' and escapes separators, so an ID like 'a
        /// b&amp;c' travels as 'a+b%26c' and cannot add a parameter of its own.
        /// </summary>
        public List<EnrollmentModel> CheckEnrollmentByUserID(string UserID)
        {
            var urlSegment = "passwordreset/CheckEnrollmentByUserID?enrollUserID=" + HttpUtility.UrlEncode(UserID);
            return Execute<List<EnrollmentModel>>(urlSegment);
        }

        /// <summary>
        /// Each value is encoded on its own; UrlEncode returns null for a null argument, which
        /// concatenates as nothing, so null and empty both arrive as an empty value.
        /// </summary>
        public List<EnrollmentModel> CheckEnrollmentByUserIDAndUserPrincipalName(string UserID,string UserPrincipalName)
        {
            var urlSegment = "passwordreset/CheckEnrollmentByUserIDAndUserPrincipalName?userid="+ HttpUtility.UrlEncode(UserID)+"&userPrincipalName="+ HttpUtility.UrlEncode(UserPrincipalName);
            return Execute<List<EnrollmentModel>>(urlSegment);
        }

        public List<EnrollmentModel> CheckEnrollmentByUserPrincipalName(string UserPrincipalName)
        {
            var urlSegment = "passwordreset/CheckEnrollmentByUserPrincipalName?userPrincipalName=" + HttpUtility.UrlEncode(UserPrincipalName);
            return Execute<List<EnrollmentModel>>(urlSegment);
        }

        /// <summary>
        /// The text travels in the query string; the POST body is only the JSON null that Save
        /// produces for a null object.
        /// </summary>
        public bool InsertRecordInDB(string query)
        {
            var urlSegment = "passwordreset/InsertRecordInDB?query=" + HttpUtility.UrlEncode(query);
            return Save<bool>(urlSegment, null);
        }

        /// <summary>
        /// VerificationMethod is an int, so it is appended as plain decimal digits; the service's
        /// verdict comes back as a JsonResponse rather than a bool.
        /// </summary>
        public JsonResponse LoginPINNumber(string UserID, string Password, int VerificationMethod)
        {
            var urlSegment = "passwordreset/LoginPINNumber?UserIDPIN=" + HttpUtility.UrlEncode(UserID) + "&Password=" + HttpUtility.UrlEncode(Password) + "&VerificationMethod=" + VerificationMethod ;
            return Execute<JsonResponse>(urlSegment);
        }

        /// <summary>
        /// Same GetDataTable route as GetAllSystemSettings, decoded as enrollment rows.
        /// </summary>
        public List<EnrollmentModel> GetEnrollment(string query)
        {
            var urlSegment = "passwordreset/GetDataTable?query=" + HttpUtility.UrlEncode(query);
            return Execute<List<EnrollmentModel>>(urlSegment);
        }

        public List<ADDomains> GetADDomains(string query)
        {
            var urlSegment = "passwordreset/GetDataTable?query=" + HttpUtility.UrlEncode(query);
            return Execute<List<ADDomains>>(urlSegment);
        }

        /// <summary>
        /// Unlike GetADDomains, this uses a dedicated route keyed by user ID, which is sent as
        /// adDomainsUserID.
        /// </summary>
        public List<ADDomains> GetADDomainsByUserID(string UserID)
        {
            var urlSegment = "passwordreset/GetADDomainsByUserID?adDomainsUserID=" + HttpUtility.UrlEncode(UserID);
            return Execute<List<ADDomains>>(urlSegment);
        }

        public List<PrivilegedAccounts> GetPrivilegedAccounts(string query)
        {
            var urlSegment = "passwordreset/GetDataTable?query=" + HttpUtility.UrlEncode(query);
            return Execute<List<PrivilegedAccounts>>(urlSegment);
        }

        /// <summary>
        /// Calls the LoginAuthAnvil route; UserID is sent as AuthUsername and Password as Passcode.
        /// </summary>
        public JsonResponse AuthAnvil(string UserID, string Password, int VerificationMethod)
        {
            var urlSegment = "passwordreset/LoginAuthAnvil?AuthUsername=" + HttpUtility.UrlEncode(UserID) + "&Passcode=" + HttpUtility.UrlEncode(Password) + "&VerificationMethod=" + VerificationMethod;
            return Execute<JsonResponse>(urlSegment);
        }

        /// <summary>
        /// Password carries the verification code and is sent as GoogleVerificationCode; no
        /// VerificationMethod is passed on this route.
        /// </summary>
        public JsonResponse LoginGoogle(string UserID, string Password)
        {
            var urlSegment = "passwordreset/LoginGoogle?UserIDGoogle=" + HttpUtility.UrlEncode(UserID) + "&GoogleVerificationCode=" + HttpUtility.UrlEncode(Password);
            return Execute<JsonResponse>(urlSegment);
        }

        /// <summary>
        /// SendDuoPush, SendDuoCall and SendDuoSMS share one shape: the encoded user name and
        /// device go to separate routes whose parameter names start with push, call or sms, and the
        /// reply is a JsonResponse.
        /// </summary>
        public JsonResponse SendDuoPush(string UserID, string DeviceName)
        {
            var urlSegment = "passwordreset/SendDuoPush?pushUsername=" + HttpUtility.UrlEncode(UserID) + "&psuhDeviceID=" + HttpUtility.UrlEncode(DeviceName);
            return Execute<JsonResponse>(urlSegment);
        }

        public JsonResponse SendDuoCall(string UserID, string DeviceName)
        {
            var urlSegment = "passwordreset/SendDuoCall?callUsername=" + HttpUtility.UrlEncode(UserID) + "&callDeviceID=" + HttpUtility.UrlEncode(DeviceName);
            return Execute<JsonResponse>(urlSegment);
        }
        public JsonResponse SendDuoSMS(string UserID, string DeviceName)
        {
            var urlSegment = "passwordreset/SendDuoSMS?smsUsername=" + HttpUtility.UrlEncode(UserID) + "&smsDeviceID=" + HttpUtility.UrlEncode(DeviceName);
            return Execute<JsonResponse>(urlSegment);
        }
        /// <summary>
        /// Sends a passcode for the user as passUsername and passPasscode, both encoded.
        /// </summary>
        public JsonResponse DuoSendPasscode(string duoUsername, string duoPasscode)
        {
            var urlSegment = "passwordreset/DuoSendPasscode?passUsername=" + HttpUtility.UrlEncode(duoUsername) + "&passPasscode=" + HttpUtility.UrlEncode(duoPasscode);
            return Execute<JsonResponse>(urlSegment);
        }

        /// <summary>
        /// Username leads the query and pushtxnid comes last; both are encoded before joining.
        /// </summary>
        public JsonResponse LoginDuoPush(int q, string pushtxnid, string Username)
        {
            var urlSegment = "passwordreset/LoginDuoPush?Username=" + HttpUtility.UrlEncode(Username) + "&q=1&pushtxnid=" + HttpUtility.UrlEncode(pushtxnid);
            return Execute<JsonResponse>(urlSegment);
        }

        public JsonResponse LoginDuoCall(int q, string calltxnid, string Username)
        {
            var urlSegment = "passwordreset/LoginDuoCall?Username=" + HttpUtility.UrlEncode(Username) + "&q=1&calltxnid=" + HttpUtility.UrlEncode(calltxnid);
            return Execute<JsonResponse>(urlSegment);
        }

        /// <summary>
        /// Unlike the push and call logins, this one sends a passcode instead of a transaction ID.
        /// </summary>
        public JsonResponse LoginDuoSMS(string Username, string Passcode)
        {
            var urlSegment = "passwordreset/LoginDuoSMS?Username=" + HttpUtility.UrlEncode(Username) + "&Passcode=" + HttpUtility.UrlEncode(Passcode) ;
            return Execute<JsonResponse>(urlSegment);
        }

        /// <summary>
        /// LoginSafeNet, LoginOtp, LoginRadius and LoginSecurID follow the LoginPINNumber pattern:
        /// an encoded user name and passcode plus the VerificationMethod digits, each under its
        /// route's own parameter names.
        /// </summary>
        public JsonResponse LoginSafeNet(string SafeNetUserName, string Password, int VerificationMethod)
        {
            var urlSegment = "passwordreset/LoginSafeNet?SafeNetUserName=" + HttpUtility.UrlEncode(SafeNetUserName) + "&Passcode=" + HttpUtility.UrlEncode(Password) + "&VerificationMethod=" + VerificationMethod;
            return Execute<JsonResponse>(urlSegment);
        }

        public JsonResponse LoginOtp(string UserID, string Password, int VerificationMethod)
        {
            var urlSegment = "passwordreset/LoginOtp?UserIDOTP=" + HttpUtility.UrlEncode(UserID) + "&OneTimePassword=" + HttpUtility.UrlEncode(Password) + "&VerificationMethod=" + VerificationMethod;
            return Execute<JsonResponse>(urlSegment);
        }

        /// <summary>
        /// The route segment is written LoginRADIUS, in upper case, unlike the method name.
        /// </summary>
        public JsonResponse LoginRadius(string RadiusUserName, string Password, int VerificationMethod)
        {
            var urlSegment = "passwordreset/LoginRADIUS?RadiusUserName=" + HttpUtility.UrlEncode(RadiusUserName) + "&Password=" + HttpUtility.UrlEncode(Password) + "&VerificationMethod=" + VerificationMethod;
            return Execute<JsonResponse>(urlSegment);
        }

        /// <summary>
        /// Sends no secret, only the user ID and method; the parameter is named verificationMethod
        /// with a lower-case v here.
        /// </summary>
        public JsonResponse InitiateEmailPinCode(string UserID, int VerificationMethod)
        {
            var urlSegment = "passwordreset/InitiateEmailPinCode?UserID=" + HttpUtility.UrlEncode(UserID) + "&verificationMethod=" + VerificationMethod;
            return Execute<JsonResponse>(urlSegment);
        }

        /// <summary>
        /// Password is sent as PinNumber, and setPin follows as its own parameter.
        /// </summary>
        public JsonResponse LoginTempPincode(string UserID, string Password, string setPin)
        {
            var urlSegment = "passwordreset/LoginTempPinCode?UserID=" + HttpUtility.UrlEncode(UserID) + "&PinNumber=" + HttpUtility.UrlEncode(Password) + "&setPin=" + setPin;
            return Execute<JsonResponse>(urlSegment);
        }

        /// <summary>
        /// The result is the service's bool reply; the ColumntoUpdate argument travels as
        /// ColumnToUpdate.
        /// </summary>
        public bool UpdateEnrollmentStatus(string username, string setusername, string ColumntoUpdate)
        {
            var urlSegment = "passwordreset/UpdateEnrollmentStatus?username=" + HttpUtility.UrlEncode(username) + "&setusername=" + HttpUtility.UrlEncode(setusername) + "&ColumnToUpdate=" + ColumntoUpdate;

            return Save<bool>(urlSegment, null);
        }

        /// <summary>
        /// The three values go out encoded as username, password and sid, and the POST reply is
        /// read as a bool.
        /// </summary>
        public bool UpdateEnrollmentStandardPIN(string username, string password, string sid)
        {
            var urlSegment = "passwordreset/UpdateEnrollmentStandardPIN?username=" + HttpUtility.UrlEncode(username) + "&password=" + HttpUtility.UrlEncode(password) + "&sid=" + HttpUtility.UrlEncode(sid);
            return Save<bool>(urlSegment, null);
        }

        /// <summary>
        /// secretKey is sent as GoogleTFSecretKey alongside the encoded user name and objectSID.
        /// </summary>
        public bool UpdateEnrollmentGoogle(string username, string secretKey, string objectSID)
        {
            var urlSegment = "passwordreset/UpdateEnrollmentGoogle?username=" + HttpUtility.UrlEncode(username) + "&GoogleTFSecretKey=" + HttpUtility.UrlEncode(secretKey) + "&objectSID=" + HttpUtility.UrlEncode(objectSID);
            return Save<bool>(urlSegment, null);
        }

        /// <summary>
        /// Execute&lt;string&gt; expects a JSON string literal, so a quoted body "ABC" yields ABC,
        /// while bare unquoted text makes Json.NET throw a JsonReaderException.
        /// </summary>
        public string GetSecretKey(string username)
        {
            var urlSegment = "passwordreset/GetSecretKey?usernameGoogle=" + HttpUtility.UrlEncode(username);
            return Execute<string>(urlSegment);
        }

        /// <summary>
        /// obj must not be null, as its members are read directly. Username, SID and Password (sent
        /// as secretKey) are encoded, while OTPType, TOTPTimeStep, TOTPClockDrift, HOTPUserCounter
        /// and HOTPOTPDigits are appended through their ToString text.
        /// </summary>
        public bool UpdateEnrollmentStatusOTP(ResetModel obj)
        {
            var urlSegment = "passwordreset/UpdateEnrollmentStatusOTP?username=" + HttpUtility.UrlEncode(obj.Username) + "&objectSID=" + HttpUtility.UrlEncode(obj.SID) + "&OTPType=" +
                obj.OTPType + "&TOTPTimeStep=" + obj.TOTPTimeStep + "&TOTPClockDrift=" + obj.TOTPClockDrift + "&HOTPUserCounter=" + obj.HOTPUserCounter
                + "&HOTPOTPDigits=" + obj.HOTPOTPDigits + "&secretKey=" + HttpUtility.UrlEncode(obj.Password);

            return Save<bool>(urlSegment, null);
        }

        /// <summary>
        /// Decodes the reply as a list of ResetModel rows for the user, who is sent as
        /// accInfoUsername.
        /// </summary>
        public List<ResetModel> GetUserAccountInfo(string Username)
        {
            var urlSegment = "passwordreset/GetUserAccountInfo?accInfoUsername=" + HttpUtility.UrlEncode(Username);
            return Execute<List<ResetModel>>(urlSegment);

        }
        /// <summary>
        /// Takes no arguments; a GET on the fixed route returns the key as a JSON string.
        /// </summary>
        public string GetSecretKeyForOTP()
        {
            var urlSegment = "passwordreset/GetSecretKeyForOTP";
            return Execute<string>(urlSegment);
        }

        /// <summary>
        /// Execute&lt;int&gt; needs a JSON number, so a body of 3 yields 3, while text such as
        /// "three" throws during decoding.
        /// </summary>
        public int QueryVerificationPolicyForUser(string UserID)
        {
            var urlSegment = "passwordreset/QueryVerificationPolicyForUser?UID=" + HttpUtility.UrlEncode(UserID);
            return Execute<int>(urlSegment);
        }

        /// <summary>
        /// Sends the encoded Username, SID and SetUsername from obj, the last as setUserName; obj
        /// must not be null.
        /// </summary>
        public bool UpdateEnrollmentTempPinCode(ResetModel obj)
        {
            var urlSegment = "passwordreset/UpdateEnrollmentTempPinCode?username=" + HttpUtility.UrlEncode(obj.Username) + "&objectSID=" + HttpUtility.UrlEncode(obj.SID)
                + "&setUserName=" + HttpUtility.UrlEncode(obj.SetUsername);

            return Save<bool>(urlSegment, null);
        }

        /// <summary>
        /// The decrypted text comes back as a JSON string; the argument is placed in the query as
        /// encryptedEmail.
        /// </summary>
        public string GetTempEmailAddressDecrypted(string encryptedEmailAddress)
        {
            var urlSegment = "passwordreset/GetTempEmailAddressDecrypted?encryptedEmail=" + encryptedEmailAddress;
            return Execute<string>(urlSegment);
        }

        /// <summary>
        /// Builds the query from obj's OTPType, encoded Username and TOTPTimeStep, and decodes the
        /// reply as a string.
        /// </summary>
        public string GenerateRandomForOTP(ResetModel obj)
        {
            var urlSegment = "passwordreset/GenerateRandomForOTP?otpType=" + obj.OTPType + "&username=" + HttpUtility.UrlEncode(obj.Username) + "&TOTPTimeStep=" + obj.TOTPTimeStep;
            return Execute<string>(urlSegment);
        }

        /// <summary>
        /// GetOTPSecretKeyDecrypted, GetGoogleSecretKeyDecrypted, GetPINNumberDecrypted and
        /// GetPasswordDecrypted each send one value to their own route and read a string back.
        /// </summary>
        public string GetOTPSecretKeyDecrypted(string encryptedSecretKey)
        {
            var urlSegment = "passwordreset/GetOTPSecretKeyDecrypted?encryptedSecretKey=" + encryptedSecretKey;
            return Execute<string>(urlSegment);
        }

        /// <summary>
        /// The value is sent under the name uidnew.
        /// </summary>
        public string GetGoogleSecretKeyDecrypted(string encryptedSecretKeyNew)
        {
            var urlSegment = "passwordreset/GetGoogleSecretKeyDecrypted?uidnew=" + encryptedSecretKeyNew;
            return Execute<string>(urlSegment);
        }

        public string GetPINNumberDecrypted(string encryptedSecretKey)
        {
            var urlSegment = "passwordreset/GetPINNumberDecrypted?encryptedSecretKey=" + encryptedSecretKey;
            return Execute<string>(urlSegment);
        }

        public string GetPasswordDecrypted(string encryptedPwd)
        {
            var urlSegment = "passwordreset/GetPasswordDecrypted?encryptedPwd=" + encryptedPwd;
            return Execute<string>(urlSegment);
        }

        /// <summary>
        /// Returns a single string for the given method, decoded from a JSON string literal.
        /// </summary>
        public string GetTempPinCodeExpiryandLength(int verificationMethod)
        {
            var urlSegment = "passwordreset/GetTempPinCodeExpiryandLength?verificationMethod=" + verificationMethod;
            return Execute<string>(urlSegment);
        }

        /// <summary>
        /// Same shape as LoginSafeNet, with the user sent as SecurIDUserID.
        /// </summary>
        public JsonResponse LoginSecurID(string SecurIDUserID, string Password, int VerificationMethod)
        {
            var urlSegment = "passwordreset/LoginSecurID?SecurIDUserID=" + HttpUtility.UrlEncode(SecurIDUserID) + "&Passcode=" + HttpUtility.UrlEncode(Password) +
                "&VerificationMethod=" + VerificationMethod;
            return Execute<JsonResponse>(urlSegment);
        }

        /// <summary>
        /// Sends the candidate password and the user name, both encoded; the JsonResponse carries
        /// the service's verdict.
        /// </summary>
        public JsonResponse CheckPassword(string NewPwd, string Username)
        {
            var urlSegment = "passwordreset/CheckPassword?newPwd=" + HttpUtility.UrlEncode(NewPwd) + "&username=" + HttpUtility.UrlEncode(Username);
            return Execute<JsonResponse>(urlSegment);
        }

        /// <summary>
        /// Json.NET reads each KeyValuePair from an object with Key and Value properties, so the
        /// reply must be an array of such objects; the user goes out as Usernametest.
        /// </summary>
        public List<KeyValuePair<string,string>> GetDuoPushDevices(string Username)
        {
            var urlSegment = "passwordreset/GetDuoPushDevices?Usernametest=" + HttpUtility.UrlEncode(Username);
            return Execute<List<KeyValuePair<string, string>>>(urlSegment);
        }

        /// <summary>
        /// All three values, including path, are encoded; the POST reply is read as a bool.
        /// </summary>
        public bool IsAuthenticated(string username, string pwd, string path)
        {
            var urlSegment = "passwordreset/IsAuthenticated?usernameAuth=" + HttpUtility.UrlEncode(username) + "&pwd=" + HttpUtility.UrlEncode(pwd) + "&path=" + HttpUtility.UrlEncode(path);
            return Save<bool>(urlSegment, null);
        }

        /// <summary>
        /// Unlocks through a POST; the user name travels as UserNameUnlock.
        /// </summary>
        public bool UnlockUserAccount(string username)
        {
            var urlSegment = "passwordreset/UnlockUserAccount?UserNameUnlock=" + HttpUtility.UrlEncode(username);
            return Save<bool>(urlSegment, null);
        }

        /// <summary>
        /// Goes through Save, so even this lookup is a POST, and it returns the bool reply.
        /// </summary>
        public bool IsAccountLocked(string username)
        {
            var urlSegment = "passwordreset/IsAccountLocked?UserNameAccountLock=" + HttpUtility.UrlEncode(username);
            return Save<bool>(urlSegment, null);
        }

        /// <summary>
        /// Reads a JSON number; the method goes out as VerificationMethodTemp.
        /// </summary>
        public int QueryVerificationPolicyForTempPinLength(int VerificationMethod)
        {
            var urlSegment = "passwordreset/QueryVerificationPolicyForTempPinLength?VerificationMethodTemp=" + VerificationMethod;
            return Execute<int>(urlSegment);
        }

        /// <summary>
        /// Decodes the policy rows as ResetModel entries for the user, who is sent as
        /// pwdpolicyUserID.
        /// </summary>
        public List<ResetModel> GetPasswordPolicyByUserID(string UserID)
        {
            var urlSegment = "passwordreset/GetPasswordPolicyByUserID?pwdpolicyUserID=" + HttpUtility.UrlEncode(UserID);
            return Execute<List<ResetModel>>(urlSegment);
        }


        /// <summary>
        /// Same GetDataTable route, decoded as BadPasswords rows.
        /// </summary>
        public List<BadPasswords> GetBadPasswords(string query)
        {
            var urlSegment = "passwordreset/GetDataTable?query=" + HttpUtility.UrlEncode(query);
            return Execute<List<BadPasswords>>(urlSegment);
        }

        /// <summary>
        /// Same GetDataTable route, decoded as Questions rows.
        /// </summary>
        public List<Questions> GetAllQuestions(string query)
        {
            var urlSegment = "passwordreset/GetDataTable?query=" + HttpUtility.UrlEncode(query);
            return Execute<List<Questions>>(urlSegment);
        }

        /// <summary>
        /// Question IDs are ints appended as digits and answers are encoded; the query lists all
        /// three IDs before the three answers, e.g.
        /// question1Id=4&amp;question2Id=7&amp;question3Id=9&amp;answer1=...
        /// </summary>
        public bool UpdateQuestionAnswers(string username, string sid, int question1Id, int question2Id, int question3Id, string answer1, string answer2, string answer3)
        {
            var urlSegment = "passwordreset/UpdateQuestionAnswers?username=" + HttpUtility.UrlEncode(username) + "&sid=" + HttpUtility.UrlEncode(sid) + "&question1Id=" + question1Id + "&question2Id=" + question2Id + "&question3Id=" + question3Id + "&answer1=" + HttpUtility.UrlEncode(answer1) + "&answer2=" + HttpUtility.UrlEncode(answer2) + "&answer3=" + HttpUtility.UrlEncode(answer3);
            return Save<bool>(urlSegment, null);
        }

        /// <summary>
        /// Unlike UpdateQuestionAnswers, each ID is followed by its answer, e.g.
        /// question1Id=4&amp;answer1=blue&amp;question2Id=7, and the verdict comes back as a
        /// JsonResponse.
        /// </summary>
        public JsonResponse LoginQuestionAnswers(string username, int question1Id, string answer1, int question2Id, string answer2, int question3Id, string answer3)
        {
            var urlSegment = "passwordreset/LoginQuestionAnswers?username=" + HttpUtility.UrlEncode(username) + "&question1Id=" + question1Id + "&answer1=" + HttpUtility.UrlEncode(answer1) + "&question2Id=" + question2Id + "&answer2=" + HttpUtility.UrlEncode(answer2) + "&question3Id=" + question3Id + "&answer3=" + HttpUtility.UrlEncode(answer3);
            return Execute<JsonResponse>(urlSegment);
        }

        /// <summary>
        /// Every value is encoded, and the reply is the service's bool.
        /// </summary>
        public bool InsertAuditRecord(string auditstring, string auditactivity, string userid)
        {
            var urlSegment = "passwordreset/InsertAuditRecord?auditstring=" + HttpUtility.UrlEncode(auditstring) + "&auditactivity=" + HttpUtility.UrlEncode(auditactivity) + "&userid=" + HttpUtility.UrlEncode(userid);
            return Save<bool>(urlSegment, null);
        }

        /// <summary>
        /// Extends InsertAuditRecord with firstname and surname parameters, both encoded, on a
        /// separate route.
        /// </summary>
        public bool InsertAuditRecordWithFirstAndSurname(string auditstring, string auditactivity, string userid, string firstname, string surname)
        {
            var urlSegment = "passwordreset/InsertAuditRecordWithFirstAndSurname?auditstring=" + HttpUtility.UrlEncode(auditstring) + "&auditactivity=" + HttpUtility.UrlEncode(auditactivity) + "&userid=" + HttpUtility.UrlEncode(userid)
                + "&firstname=" + HttpUtility.UrlEncode(firstname) + "&surname=" + HttpUtility.UrlEncode(surname);
            return Save<bool>(urlSegment, null);
        }

    }
}
