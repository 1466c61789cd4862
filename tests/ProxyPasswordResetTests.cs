using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Util;
using PasswordReset.Controllers;
using PasswordReset.Models;
using SelfService.APIWrapper;
using Xunit;

namespace Security.Tests
{
    // Calls the stand-in (stubs/PasswordResetApi) that test.sh starts at the address in App.config.
    public class ProxyPasswordResetTests
    {
        private readonly ProxyPasswordReset proxy = new ProxyPasswordReset();

        // Under Mono, HttpUtility's first look for a configured encoder swaps in the web configuration,
        // which outside a web host has no appSettings; a set encoder leaves the App.config in place.
        static ProxyPasswordResetTests()
        {
            HttpEncoder.Current = HttpEncoder.Default;
        }

        // A caller's own subclass of the wrapper.
        private class Caller : ProxyBaseWrapper
        {
            public List<Dictionary<string, string>> Rows(string query)
            {
                return (List<Dictionary<string, string>>)Send<List<Dictionary<string, string>>>("passwordreset/GetDataTable?query=" + Uri.EscapeDataString(query), null);
            }

            /// <summary>
            /// Suits any route whose answer is a bare number; the test puts the user id in the
            /// segment's query string.
            /// </summary>
            public int Number(string urlSegment, object obj)
            {
                return SendData<int>(urlSegment, obj);
            }
        }

        // The code in the last mail or text that the stand-in sent to an address.
        private static string LastSent(string to)
        {
            var outbox = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/PasswordResetApi/outbox.txt");
            // Each outbox line is "<to>: <text>", so the last line for the address and its last
            // word give the code: "<to>: Your temporary PIN is 123456" gives 123456. Last throws
            // when the address has no line yet.
            return File.ReadLines(outbox).Last(line => line.StartsWith(to + ":")).Split(' ').Last();
        }

        private ResetModel EnrollOtp(string user, string type, string key = null)
        {
            // Without a key, a fresh one comes from GetSecretKeyForOTP. HOTPUserCounter stays 0,
            // the drift of 1 lets a TOTP code pass one 30 s step early or late, and both token
            // types get 6 digits.
            var token = new ResetModel { Username = user, OTPType = type, TOTPTimeStep = 30, TOTPClockDrift = 1, HOTPOTPDigits = 6, Password = key ?? proxy.GetSecretKeyForOTP() };
            Assert.True(proxy.UpdateEnrollmentStatusOTP(token));
            return token;
        }

        [Fact]
        public void ReadsTablesBySql()
        {
            // The proxy hands these SQL strings to GetDataTable, which runs them as written; the
            // expected values come from the seeded tables.
            Assert.Equal("5", proxy.GetAllSystemSettings("SELECT * FROM SystemSettings WHERE SettingName = 'MaxAttempts'").Single().SettingValue);
            Assert.Equal("jdoe@corp.example.com", proxy.GetEnrollment("SELECT * FROM Enrollment WHERE UserID = 'jdoe'").Single().UserPrincipalName);
            Assert.Equal("LDAP://DC=lab,DC=example,DC=com", proxy.GetADDomains("SELECT * FROM Domains WHERE DomainName = 'LAB'").Single().Path);
            Assert.Contains(proxy.GetPrivilegedAccounts("SELECT * FROM PrivilegedAccounts"), account => account.UserID == "asmith");
            Assert.Contains(proxy.GetBadPasswords("SELECT * FROM BadPasswords"), bad => bad.Password == "Password123");
            Assert.Equal("City you were born in?", proxy.GetAllQuestions("SELECT * FROM Questions WHERE QuestionID = 2").Single().Question);
        }

        [Fact]
        public void WritesBySql()
        {
            Assert.True(proxy.InsertRecordInDB("INSERT INTO BadPasswords VALUES ('Letmein2026')"));
            Assert.Contains(proxy.GetBadPasswords("SELECT * FROM BadPasswords"), bad => bad.Password == "Letmein2026");
            Assert.False(proxy.InsertRecordInDB("DELETE FROM BadPasswords WHERE Password = 'never-there'"));
        }

        [Fact]
        public void LicenceIsRefused()
        {
            Assert.False(proxy.CheckLicense(1));
            Assert.True(proxy.RegistrationKeyNoLicenses(1));
        }

        [Fact]
        public void LooksUpEnrollment()
        {
            Assert.Equal("jdoe@corp.example.com", proxy.CheckEnrollmentByUserID("jdoe").Single().UserPrincipalName);
            Assert.Equal("jdoe", proxy.CheckEnrollmentByUserIDAndUserPrincipalName("jdoe", "jdoe@corp.example.com").Single().UserID);
            Assert.Equal("jdoe", proxy.CheckEnrollmentByUserPrincipalName("jdoe@corp.example.com").Single().UserID);
        }

        [Fact]
        public void SignsInAndUnlocksInTheDirectory()
        {
            // A sign-in needs both the password and the path of the user's own domain; the third
            // call fails on the path alone.
            Assert.True(proxy.IsAuthenticated("jdoe", "Summer&2026", "LDAP://DC=corp,DC=example,DC=com"));
            Assert.False(proxy.IsAuthenticated("jdoe", "Winter!2026", "LDAP://DC=corp,DC=example,DC=com"));
            Assert.False(proxy.IsAuthenticated("jdoe", "Summer&2026", "LDAP://DC=lab,DC=example,DC=com"));
            Assert.True(proxy.IsAccountLocked("asmith"));
            Assert.True(proxy.UnlockUserAccount("asmith"));
            Assert.False(proxy.IsAccountLocked("asmith"));
            Assert.False(proxy.UnlockUserAccount("nobody"));
        }

        [Fact]
        public void ReadsAccountInfo()
        {
            Assert.Equal("S-1-5-21-1003", proxy.GetUserAccountInfo("mlee").Single().SID);
            Assert.Equal("LAB", proxy.GetADDomainsByUserID("mlee").Single().DomainName);
            Assert.Equal(12, proxy.GetPasswordPolicyByUserID("mlee").Single().MinPasswordLength);
        }

        [Fact]
        public void ChecksNewPassword()
        {
            // This 11-character password passing shows that jdoe's minimum is at most 11.
            Assert.True(proxy.CheckPassword("Spring&2026", "jdoe").Success);
            // The 11 characters are one short of mlee's minimum of 12; the length check comes
            // before the bad-password list and names the minimum in its message.
            var tooShort = proxy.CheckPassword("Spring!2026", "mlee");
            Assert.False(tooShort.Success);
            Assert.Contains("12", tooShort.Message);
            // Password123 also has 11 characters, so it is the bad-password list, not the length,
            // that refuses it.
            var bad = proxy.CheckPassword("Password123", "jdoe");
            Assert.False(bad.Success);
            Assert.NotEmpty(bad.Message);
        }

        [Fact]
        public void ReadsVerificationPolicy()
        {
            Assert.Equal(2, proxy.QueryVerificationPolicyForUser("asmith"));
            Assert.Equal(8, proxy.QueryVerificationPolicyForTempPinLength(2));
            // "5,8" is policy 2's ExpiryMinutes and TempPinLength joined by a comma, the same 8 as
            // the call before.
            Assert.Equal("5,8", proxy.GetTempPinCodeExpiryandLength(2));
        }

        [Fact]
        public void LogsInWithPin()
        {
            Assert.True(proxy.UpdateEnrollmentStandardPIN("jdoe", "48+21", "S-1-5-21-1001"));
            Assert.True(proxy.LoginPINNumber("jdoe", "48+21", 1).Success);
        }

        [Fact]
        public void LogsInWithQuestionAnswers()
        {
            Assert.True(proxy.UpdateQuestionAnswers("jdoe", "S-1-5-21-1001", 1, 2, 3, "Rex & Max", "Leeds", "Hillside"));
            // The login matches all three question ids and answers in one query, exactly as
            // enrolled.
            Assert.True(proxy.LoginQuestionAnswers("jdoe", 1, "Rex & Max", 2, "Leeds", 3, "Hillside").Success);
        }

        [Fact]
        public void LogsInWithOtpToken()
        {
            var token = EnrollOtp("jdoe", "TOTP");
            Assert.True(proxy.LoginOtp("jdoe", proxy.GenerateRandomForOTP(token), 1).Success);
        }

        [Fact]
        public void HotpCodeCountsOnce()
        {
            var token = EnrollOtp("jdoe", "HOTP");
            // Trace: this code is for counter 0; the first login passes and moves the counter to
            // 1, so the same code then fails, and a code newly computed for counter 1 passes.
            var code = proxy.GenerateRandomForOTP(token);
            Assert.True(proxy.LoginOtp("jdoe", code, 1).Success);
            Assert.False(proxy.LoginOtp("jdoe", code, 1).Success);
            Assert.True(proxy.LoginOtp("jdoe", proxy.GenerateRandomForOTP(token), 1).Success);
        }

        [Fact]
        public void LogsInWithGoogleAuthenticator()
        {
            var key = proxy.GetSecretKey("jdoe");
            Assert.True(proxy.UpdateEnrollmentGoogle("jdoe", key, "S-1-5-21-1001"));
            // the same key as a 30 s, 6 digit OTP token gives the code an authenticator shows
            Assert.True(proxy.LoginGoogle("jdoe", proxy.GenerateRandomForOTP(EnrollOtp("jdoe", "TOTP", key))).Success);
        }

        [Fact]
        public void LogsInWithTokenServices()
        {
            // TOTP codes are not used up, and all four services are checked against the same
            // enrolled OTP token, so the one code passes each of them.
            var code = proxy.GenerateRandomForOTP(EnrollOtp("jdoe", "TOTP"));
            Assert.True(proxy.AuthAnvil("jdoe", code, 1).Success);
            Assert.True(proxy.LoginSafeNet("jdoe", code, 1).Success);
            Assert.True(proxy.LoginRadius("jdoe", code, 1).Success);
            Assert.True(proxy.LoginSecurID("jdoe", code, 1).Success);
        }

        [Fact]
        public void LogsInWithMailedTempPin()
        {
            Assert.True(proxy.UpdateEnrollmentTempPinCode(new ResetModel { Username = "jdoe", SID = "S-1-5-21-1001", SetUsername = "jdoe+pin@mail.example.com" }));
            Assert.True(proxy.InitiateEmailPinCode("jdoe", 1).Success);
            var pin = LastSent("jdoe+pin@mail.example.com");
            // Policy 1's TempPinLength sets this length; the login checks only user, PIN and
            // expiry, not its third argument.
            Assert.Equal(6, pin.Length);
            Assert.True(proxy.LoginTempPincode("jdoe", pin, "1").Success);
        }

        [Fact]
        public void LogsInWithDuo()
        {
            // A device's Key is its DeviceID. Push and call each store a new transaction id in the
            // device's Txn column and return it as ReturnFlag for the login to match. Each SMS
            // stores a new passcode and texts it to the device id, which is why LastSent(device)
            // reads it back.
            var device = proxy.GetDuoPushDevices("jdoe").Single().Key;
            Assert.True(proxy.LoginDuoPush(1, proxy.SendDuoPush("jdoe", device).ReturnFlag, "jdoe").Success);
            Assert.True(proxy.LoginDuoCall(1, proxy.SendDuoCall("jdoe", device).ReturnFlag, "jdoe").Success);
            Assert.True(proxy.SendDuoSMS("jdoe", device).Success);
            Assert.True(proxy.LoginDuoSMS("jdoe", LastSent(device)).Success);
            Assert.True(proxy.SendDuoSMS("jdoe", device).Success);
            Assert.True(proxy.DuoSendPasscode("jdoe", LastSent(device)).Success);
        }

        [Fact]
        public void WrongSecretsAreRefused()
        {
            // Each refusal follows a successful enrollment, so a wrong secret fails the login, not
            // a missing enrollment.
            Assert.True(proxy.UpdateEnrollmentStandardPIN("mlee", "1357", "S-1-5-21-1003"));
            Assert.False(proxy.LoginPINNumber("mlee", "7531", 1).Success);
            Assert.True(proxy.UpdateQuestionAnswers("mlee", "S-1-5-21-1003", 1, 2, 3, "Tom", "York", "Elm"));
            Assert.False(proxy.LoginQuestionAnswers("mlee", 1, "Tom", 2, "York", 3, "Oak").Success);
            var code = proxy.GenerateRandomForOTP(EnrollOtp("mlee", "TOTP"));
            // Taking whichever of the two fixed codes differs from the right one makes sure the
            // code sent is wrong.
            Assert.False(proxy.LoginOtp("mlee", code == "123456" ? "654321" : "123456", 1).Success);
            Assert.True(proxy.UpdateEnrollmentTempPinCode(new ResetModel { Username = "mlee", SetUsername = "mlee@mail.example.com" }));
            Assert.True(proxy.InitiateEmailPinCode("mlee", 3).Success);
            // policy 3 lets the PIN expire at once
            Assert.False(proxy.LoginTempPincode("mlee", LastSent("mlee@mail.example.com"), "").Success);
        }

        [Fact]
        public void DuoTakesOnlyTheUsersOwnDeviceAndCodes()
        {
            // DP1001 is not one of mlee's devices, so no transaction id or passcode is stored for
            // mlee.
            Assert.False(proxy.SendDuoPush("mlee", "DP1001").Success);
            Assert.False(proxy.SendDuoSMS("mlee", "DP1001").Success);
            // Duo logins match the UserID and the code together, so a transaction id issued to
            // jdoe does not log mlee in.
            Assert.False(proxy.LoginDuoCall(1, proxy.SendDuoCall("jdoe", "DP1001").ReturnFlag, "mlee").Success);
            Assert.True(proxy.SendDuoSMS("mlee", "DP1003").Success);
            // Appending a digit makes the six-digit passcode seven digits long, so it cannot equal
            // the stored one.
            Assert.False(proxy.LoginDuoSMS("mlee", LastSent("DP1003") + "0").Success);
        }

        [Fact]
        public void UnknownUserGetsNoRows()
        {
            // Unknown users give empty lists, not exceptions.
            Assert.Empty(proxy.CheckEnrollmentByUserID("nobody"));
            Assert.Empty(proxy.CheckEnrollmentByUserIDAndUserPrincipalName("jdoe", "mlee@lab.example.com"));
            Assert.Empty(proxy.GetUserAccountInfo("nobody"));
            Assert.Empty(proxy.GetDuoPushDevices("nobody"));
        }

        [Fact]
        public void DecryptsStoredSecrets()
        {
            Assert.True(proxy.UpdateEnrollmentStandardPIN("jdoe", "73+15", "S-1-5-21-1001"));
            Assert.True(proxy.UpdateEnrollmentGoogle("jdoe", "JBFHX9CSUMMI2IFV", "S-1-5-21-1001"));
            EnrollOtp("jdoe", "TOTP", "KRSXG5CTMVRXEZLU");
            Assert.True(proxy.UpdateEnrollmentTempPinCode(new ResetModel { Username = "jdoe", SetUsername = "john.doe@mail.example.com" }));
            var enrollment = proxy.CheckEnrollmentByUserID("jdoe").Single();
            Assert.NotEqual("73+15", enrollment.PINNumber);
            Assert.Equal("73+15", proxy.GetPINNumberDecrypted(enrollment.PINNumber));
            Assert.Equal("JBFHX9CSUMMI2IFV", proxy.GetGoogleSecretKeyDecrypted(enrollment.GoogleTFSecretKey));
            Assert.Equal("KRSXG5CTMVRXEZLU", proxy.GetOTPSecretKeyDecrypted(enrollment.OTPSecretKey));
            Assert.Equal("john.doe@mail.example.com", proxy.GetTempEmailAddressDecrypted(enrollment.TempEmailAddress));
            Assert.Equal("73+15", proxy.GetPasswordDecrypted(enrollment.PINNumber));
        }

        [Fact]
        public void UpdatesEnrollmentColumn()
        {
            // Enrolling a PIN first makes sure mlee has an enrollment row, which
            // UpdateEnrollmentStatus needs because it only updates rows; for nobody no row
            // changes, so it is false.
            Assert.True(proxy.UpdateEnrollmentStandardPIN("mlee", "2468", "S-1-5-21-1003"));
            Assert.True(proxy.UpdateEnrollmentStatus("mlee", "lee+m@lab.example.com", "UserPrincipalName"));
            Assert.Equal("mlee", proxy.CheckEnrollmentByUserPrincipalName("lee+m@lab.example.com").Single().UserID);
            Assert.False(proxy.UpdateEnrollmentStatus("nobody", "x", "UserPrincipalName"));
        }

        [Fact]
        public void InsertsAuditRecords()
        {
            Assert.True(proxy.InsertAuditRecord("Password reset", "Reset", "jdoe"));
            Assert.True(proxy.InsertAuditRecordWithFirstAndSurname("PIN enrolled", "Enroll", "jdoe", "John", "Doe"));
            using (var caller = new Caller())
            {
                // The Caller reads the Audit table with raw SQL, and the rows match on its column
                // names.
                var rows = caller.Rows("SELECT * FROM Audit WHERE UserID = 'jdoe'");
                Assert.Contains(rows, row => row["AuditString"] == "Password reset" && row["AuditActivity"] == "Reset");
                Assert.Contains(rows, row => row["AuditString"] == "PIN enrolled" && row["Surname"] == "Doe");
            }
        }

        [Fact]
        public void SubclassPostsAndIsDisposed()
        {
            // There is no using block here, so a call can still be tried after Dispose.
            var caller = new Caller();
            Assert.Equal("5", caller.Rows("SELECT SettingValue FROM SystemSettings WHERE SettingName = 'MaxAttempts'").Single()["SettingValue"]);
            Assert.Equal(2, caller.Number("passwordreset/QueryVerificationPolicyForUser?UID=asmith", new { }));
            caller.Dispose();
            Assert.Throws<ObjectDisposedException>(() => caller.Number("passwordreset/QueryVerificationPolicyForUser?UID=asmith", null));
        }
    }
}
