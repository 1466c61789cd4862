// Stand-in for the password-reset web API that ProxyPasswordReset calls, and for the directory, Duo,
// the token services and the mail server behind it; not the real API. Its data is SQLite in memory,
// seeded from seed.sql; mail and texts are appended to the outbox file named in appsettings.json.
using System.Security.Cryptography;
using System.Text;
using Microsoft.Data.Sqlite;
using OtpNet;

// Runs an ASP.NET minimal app that opens an in-memory SQLite database seeded from seed.sql and
// maps each /passwordreset/ name to one handler for GET and POST, which reads query-string
// parameters and returns JSON. A middleware runs first: it 3DES-decrypts the AuthKey header and
// answers 401 unless the result equals the configured key, an underscore and the local date in
// MM-dd-yyyy form. Handlers run one at a time under a lock on the connection. The Enroll helper
// copies a missing user row from Users into Enrollment before setting columns. Secrets are stored
// 3DES-encrypted and decrypted for the login checks, and OTP codes are verified with Otp.NET.
// Temporary PINs and Duo passcodes are generated and appended to the outbox file. A Duo push or
// call is approved as soon as the device belongs to the user.
var app = WebApplication.CreateBuilder(args).Build();
var config = app.Configuration;
var root = app.Environment.ContentRootPath;
var tdesKey = Encoding.UTF8.GetBytes(config["TripleDesKey"]!);
// OpenSSL takes 3DES keys of 24 bytes only; a 16-byte key K1K2 is the same cipher as K1K2K1.
tdesKey = tdesKey.Length == 16 ? tdesKey.Concat(tdesKey.Take(8)).ToArray() : tdesKey;
var outbox = Path.Combine(root, config["Outbox"]!);
var db = new SqliteConnection("Data Source=:memory:");
db.Open();
Exec(File.ReadAllText(Path.Combine(root, "seed.sql")));

// 3DES, ECB, PKCS7 with the proxy's key: its AuthKey token and the secrets stored here.
string Crypt(string input, bool encrypt)
{
    using var tdes = TripleDES.Create();
    tdes.Key = tdesKey;
    if (encrypt)
    {
        return Convert.ToBase64String(tdes.EncryptEcb(Encoding.UTF8.GetBytes(input), PaddingMode.PKCS7));
    }
    // a '+' of the base64 arrives as a space when a caller does not encode it
    return Encoding.UTF8.GetString(tdes.DecryptEcb(Convert.FromBase64String(input.Replace(' ', '+')), PaddingMode.PKCS7));
}

SqliteCommand Command(string sql, object?[] values)
{
    var command = db.CreateCommand();
    command.CommandText = sql;
    for (var i = 0; i < values.Length; i++)
    {
        command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
    }
    return command;
}

int Exec(string sql, params object?[] values) => Command(sql, values).ExecuteNonQuery();

object? Value(string sql, params object?[] values) => Command(sql, values).ExecuteScalar();

bool Any(string sql, params object?[] values) => Rows(sql, values).Count > 0;

List<Dictionary<string, object?>> Rows(string sql, params object?[] values)
{
    using var reader = Command(sql, values).ExecuteReader();
    var rows = new List<Dictionary<string, object?>>();
    while (reader.Read())
    {
        var row = new Dictionary<string, object?>();
        for (var i = 0; i < reader.FieldCount; i++)
        {
            row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
        }
        rows.Add(row);
    }
    return rows;
}

object Answer(bool success, string? message = null, string? returnFlag = null) =>
    new { Success = success, Message = message, ReturnFlag = returnFlag };

object Login(bool success) => Answer(success, success ? "Verified." : "The verification failed.");

string? Secret(string user, string column) =>
    Value($"SELECT {column} FROM Enrollment WHERE UserID = @p0", user) is string stored ? Crypt(stored, false) : null;

// Creates the user's enrollment row from the directory when it is missing, then sets the columns.
bool Enroll(string user, string assignments, params object?[] values)
{
    Exec("INSERT OR IGNORE INTO Enrollment (UserID, UserPrincipalName) SELECT UserID, UserPrincipalName FROM Users WHERE UserID = @p0", user);
    return Exec($"UPDATE Enrollment SET {assignments} WHERE UserID = @p0", values.Prepend(user).ToArray()) > 0;
}

string NewKey() => Base32Encoding.ToString(KeyGeneration.GenerateRandomKey(20));

string NewDigits(int length) => string.Concat(Enumerable.Range(0, length).Select(_ => RandomNumberGenerator.GetInt32(10)));

void Send(string to, string text) => File.AppendAllText(outbox, $"{to}: {text}{Environment.NewLine}");

// The user's enrolled OTP token: its row, its key and its digits; null when none is enrolled.
(Dictionary<string, object?> Row, byte[] Key, int Digits)? Token(string user)
{
    var row = Rows("SELECT * FROM Enrollment WHERE UserID = @p0", user).FirstOrDefault();
    if (row?["OTPSecretKey"] is not string stored)
    {
        return null;
    }
    return (row, Base32Encoding.ToBytes(Crypt(stored, false)), Convert.ToInt32(row["HOTPOTPDigits"]));
}

// TOTP within the clock drift either side, or HOTP at the counter, which then moves on.
bool CheckOtp(string user, string code)
{
    if (Token(user) is not var (row, key, digits))
    {
        return false;
    }
    if ((string?)row["OTPType"] == "HOTP")
    {
        var counter = Convert.ToInt64(row["HOTPUserCounter"]);
        return new Hotp(key, hotpSize: digits).VerifyHotp(code, counter)
            && Exec("UPDATE Enrollment SET HOTPUserCounter = @p1 WHERE UserID = @p0", user, counter + 1) > 0;
    }
    var drift = Convert.ToInt32(row["TOTPClockDrift"]);
    return new Totp(key, Convert.ToInt32(row["TOTPTimeStep"]), totpSize: digits)
        .VerifyTotp(code, out _, new VerificationWindow(drift, drift));
}

// Keeps a Duo transaction id or passcode on the user's own device; false when the device is not the user's.
bool OnOwnDevice(string user, string device, string column, string value) =>
    Exec($"UPDATE DuoDevices SET {column} = @p2 WHERE UserID = @p0 AND DeviceID = @p1", user, device, value) > 0;

object NotOwnDevice() => Answer(false, "The device is not one of the user's.");

// Duo push and call: the phone stand-in approves at once, so the new transaction id is approved.
object SendDuo(string user, string device)
{
    var transaction = Guid.NewGuid().ToString("N");
    return OnOwnDevice(user, device, "Txn", transaction) ? Answer(true, "Approved.", transaction) : NotOwnDevice();
}

void Route(string name, Func<Func<string, string>, object?> handle) =>
    app.MapMethods("/passwordreset/" + name, new[] { "GET", "POST" }, (HttpRequest request) =>
    {
        lock (db)
        {
            return Results.Json(handle(parameter => request.Query[parameter].ToString()));
        }
    });

app.Use(async (context, next) =>
{
    string? token;
    try
    {
        token = Crypt(context.Request.Headers["AuthKey"].ToString(), false);
    }
    catch (Exception exception) when (exception is FormatException or CryptographicException)
    {
        token = null;
    }
    if (token != config["AuthKey"] + "_" + DateTime.Now.ToString("MM-dd-yyyy"))
    {
        context.Response.StatusCode = 401;
        return;
    }
    await next();
});

Route("GetDataTable", q => Rows(q("query")));
Route("InsertRecordInDB", q => Exec(q("query")) > 0);

// The licence server stand-in always refuses.
Route("CheckLicense", q => false);
Route("RegistrationKeyNoLicenses", q => true);

const string enrollmentColumns = "UserID, UserPrincipalName, PINNumber, GoogleTFSecretKey, OTPSecretKey, TempEmailAddress";
Route("CheckEnrollmentByUserID", q => Rows($"SELECT {enrollmentColumns} FROM Enrollment WHERE UserID = @p0", q("enrollUserID")));
Route("CheckEnrollmentByUserIDAndUserPrincipalName", q => Rows($"SELECT {enrollmentColumns} FROM Enrollment WHERE UserID = @p0 AND UserPrincipalName = @p1", q("userid"), q("userPrincipalName")));
Route("CheckEnrollmentByUserPrincipalName", q => Rows($"SELECT {enrollmentColumns} FROM Enrollment WHERE UserPrincipalName = @p0", q("userPrincipalName")));

const string userDomain = "FROM Users u JOIN Domains d ON d.DomainName = u.DomainName WHERE u.UserID = @p0";
Route("IsAuthenticated", q => Any($"SELECT 1 {userDomain} AND u.Password = @p1 AND d.Path = @p2", q("usernameAuth"), q("pwd"), q("path")));
Route("IsAccountLocked", q => Any("SELECT 1 FROM Users WHERE UserID = @p0 AND Locked = 1", q("UserNameAccountLock")));
Route("UnlockUserAccount", q => Exec("UPDATE Users SET Locked = 0 WHERE UserID = @p0", q("UserNameUnlock")) > 0);
Route("GetUserAccountInfo", q => Rows("SELECT UserID AS Username, SID FROM Users WHERE UserID = @p0", q("accInfoUsername")));
Route("GetADDomainsByUserID", q => Rows($"SELECT d.DomainName, d.Path {userDomain}", q("adDomainsUserID")));
Route("GetPasswordPolicyByUserID", q => Rows($"SELECT u.UserID AS Username, d.MinPasswordLength {userDomain}", q("pwdpolicyUserID")));
Route("CheckPassword", q =>
{
    var password = q("newPwd");
    var minimum = Convert.ToInt32(Value($"SELECT d.MinPasswordLength {userDomain}", q("username")));
    if (password.Length < minimum)
    {
        return Answer(false, $"The password must have at least {minimum} characters.");
    }
    if (Any("SELECT 1 FROM BadPasswords WHERE Password = @p0", password))
    {
        return Answer(false, "The password is on the list of bad passwords.");
    }
    return Answer(true);
});

Route("QueryVerificationPolicyForUser", q => Convert.ToInt32(Value("SELECT PolicyID FROM Users WHERE UserID = @p0", q("UID"))));
Route("QueryVerificationPolicyForTempPinLength", q => Convert.ToInt32(Value("SELECT TempPinLength FROM Policies WHERE PolicyID = @p0", q("VerificationMethodTemp"))));
Route("GetTempPinCodeExpiryandLength", q => Value("SELECT ExpiryMinutes || ',' || TempPinLength FROM Policies WHERE PolicyID = @p0", q("verificationMethod")));

Route("UpdateEnrollmentStandardPIN", q => Enroll(q("username"), "PINNumber = @p1", Crypt(q("password"), true)));
Route("LoginPINNumber", q => Login(Secret(q("UserIDPIN"), "PINNumber") == q("Password")));

Route("UpdateQuestionAnswers", q => Enroll(q("username"), "Question1ID = @p1, Question2ID = @p2, Question3ID = @p3, Answer1 = @p4, Answer2 = @p5, Answer3 = @p6",
    q("question1Id"), q("question2Id"), q("question3Id"), q("answer1"), q("answer2"), q("answer3")));
Route("LoginQuestionAnswers", q => Login(Any("SELECT 1 FROM Enrollment WHERE UserID = @p0 AND Question1ID = @p1 AND Answer1 = @p2 AND Question2ID = @p3 AND Answer2 = @p4 AND Question3ID = @p5 AND Answer3 = @p6",
    q("username"), q("question1Id"), q("answer1"), q("question2Id"), q("answer2"), q("question3Id"), q("answer3"))));

Route("GetSecretKeyForOTP", q => NewKey());
Route("UpdateEnrollmentStatusOTP", q => Enroll(q("username"), "OTPType = @p1, TOTPTimeStep = @p2, TOTPClockDrift = @p3, HOTPUserCounter = @p4, HOTPOTPDigits = @p5, OTPSecretKey = @p6",
    q("OTPType"), q("TOTPTimeStep"), q("TOTPClockDrift"), q("HOTPUserCounter"), q("HOTPOTPDigits"), Crypt(q("secretKey"), true)));
Route("GenerateRandomForOTP", q =>
{
    if (Token(q("username")) is not var (row, key, digits))
    {
        return null;
    }
    if (q("otpType") == "HOTP")
    {
        return new Hotp(key, hotpSize: digits).ComputeHOTP(Convert.ToInt64(row["HOTPUserCounter"]));
    }
    return new Totp(key, int.Parse(q("TOTPTimeStep")), totpSize: digits).ComputeTotp();
});
// The token services' stand-in token is the user's enrolled OTP key.
foreach (var (name, user, code) in new[] { ("LoginOtp", "UserIDOTP", "OneTimePassword"), ("LoginAuthAnvil", "AuthUsername", "Passcode"),
    ("LoginSafeNet", "SafeNetUserName", "Passcode"), ("LoginRADIUS", "RadiusUserName", "Password"), ("LoginSecurID", "SecurIDUserID", "Passcode") })
{
    Route(name, q => Login(CheckOtp(q(user), q(code))));
}

Route("GetSecretKey", q => NewKey());
Route("UpdateEnrollmentGoogle", q => Enroll(q("username"), "GoogleTFSecretKey = @p1", Crypt(q("GoogleTFSecretKey"), true)));
Route("LoginGoogle", q => Login(Secret(q("UserIDGoogle"), "GoogleTFSecretKey") is string key
    && new Totp(Base32Encoding.ToBytes(key)).VerifyTotp(q("GoogleVerificationCode"), out _, VerificationWindow.RfcSpecifiedNetworkDelay)));

Route("UpdateEnrollmentTempPinCode", q => Enroll(q("username"), "TempEmailAddress = @p1", Crypt(q("setUserName"), true)));
Route("InitiateEmailPinCode", q =>
{
    var email = Secret(q("UserID"), "TempEmailAddress");
    var policy = Rows("SELECT TempPinLength, ExpiryMinutes FROM Policies WHERE PolicyID = @p0", q("verificationMethod")).FirstOrDefault();
    if (email == null || policy == null)
    {
        return Answer(false, "The user has no email address enrolled, or the policy is unknown.");
    }
    var pin = NewDigits(Convert.ToInt32(policy["TempPinLength"]));
    var expiry = DateTime.UtcNow.AddMinutes(Convert.ToInt32(policy["ExpiryMinutes"]));
    Exec("UPDATE Enrollment SET TempPin = @p1, TempPinExpiry = @p2 WHERE UserID = @p0", q("UserID"), pin, expiry.ToString("o"));
    Send(email, "Your temporary PIN is " + pin);
    return Answer(true, "The temporary PIN was mailed.");
});
Route("LoginTempPinCode", q => Login(Any("SELECT 1 FROM Enrollment WHERE UserID = @p0 AND TempPin = @p1 AND TempPinExpiry > @p2",
    q("UserID"), q("PinNumber"), DateTime.UtcNow.ToString("o"))));

Route("GetDuoPushDevices", q => Rows("SELECT DeviceID AS \"Key\", Name AS \"Value\" FROM DuoDevices WHERE UserID = @p0", q("Usernametest")));
Route("SendDuoPush", q => SendDuo(q("pushUsername"), q("psuhDeviceID")));
Route("SendDuoCall", q => SendDuo(q("callUsername"), q("callDeviceID")));
Route("SendDuoSMS", q =>
{
    var passcode = NewDigits(6);
    if (!OnOwnDevice(q("smsUsername"), q("smsDeviceID"), "Passcode", passcode))
    {
        return NotOwnDevice();
    }
    Send(q("smsDeviceID"), "Your passcode is " + passcode);
    return Answer(true, "The passcode was texted.");
});
foreach (var (name, user, sent, column) in new[] { ("LoginDuoPush", "Username", "pushtxnid", "Txn"), ("LoginDuoCall", "Username", "calltxnid", "Txn"),
    ("LoginDuoSMS", "Username", "Passcode", "Passcode"), ("DuoSendPasscode", "passUsername", "passPasscode", "Passcode") })
{
    Route(name, q => Login(Any($"SELECT 1 FROM DuoDevices WHERE UserID = @p0 AND {column} = @p1", q(user), q(sent))));
}

foreach (var (name, encrypted) in new[] { ("GetPINNumberDecrypted", "encryptedSecretKey"), ("GetOTPSecretKeyDecrypted", "encryptedSecretKey"),
    ("GetGoogleSecretKeyDecrypted", "uidnew"), ("GetTempEmailAddressDecrypted", "encryptedEmail"), ("GetPasswordDecrypted", "encryptedPwd") })
{
    Route(name, q => Crypt(q(encrypted), false));
}

Route("UpdateEnrollmentStatus", q => Exec($"UPDATE Enrollment SET \"{q("ColumnToUpdate").Replace("\"", "\"\"")}\" = @p1 WHERE UserID = @p0",
    q("username"), q("setusername")) > 0);

foreach (var name in new[] { "InsertAuditRecord", "InsertAuditRecordWithFirstAndSurname" })
{
    Route(name, q => Exec("INSERT INTO Audit VALUES (@p0, @p1, @p2, @p3, @p4, datetime('now'))",
        q("auditstring"), q("auditactivity"), q("userid"), q("firstname"), q("surname")) > 0);
}

app.Run();
