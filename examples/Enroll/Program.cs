/*
 * Command-line example that uses one ProxyPasswordReset, disposed at the end, to print the licence
 * check and the user's enrollments, look up the user's SID, enroll the given PIN with it and try a
 * PIN login under the user's own verification policy.
 */
using System;
using PasswordReset.Controllers;

// Usage: Enroll.exe <user id> <PIN>. Needs the web API (or its stand-in) at webapibaseurl in App.config.
class Program
{
    static void Main(string[] args)
    {
        using (var proxy = new ProxyPasswordReset())
        {
            Console.WriteLine("Licensed: " + proxy.CheckLicense(1));
            foreach (var enrollment in proxy.CheckEnrollmentByUserID(args[0]))
            {
                Console.WriteLine("Enrolled: " + enrollment.UserID + " " + enrollment.UserPrincipalName);
            }
            // Indexing [0] throws when the lookup returns no account, so an unknown user id ends
            // the run here.
            var sid = proxy.GetUserAccountInfo(args[0])[0].SID;
            Console.WriteLine("PIN enrolled: " + proxy.UpdateEnrollmentStandardPIN(args[0], args[1], sid));
            var login = proxy.LoginPINNumber(args[0], args[1], proxy.QueryVerificationPolicyForUser(args[0]));
            Console.WriteLine("PIN login: " + login.Success + " " + login.Message);
        }
    }
}
