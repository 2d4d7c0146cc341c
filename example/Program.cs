using System;
using alleto;

// Selects the key's certificate whose subject holds the first argument, then signs and envelopes
// the second argument with it.
class Program
{
    static void Main(string[] args)
    {
        TelnovoSDK.init("", "");
        string cert, subject, signature, dn, envelope, data;
        TelnovoSDK.SelectCert(args[0], "", "", "", 0, out cert);
        TelnovoSDK.GetCertInfo("SubjectDN", out subject);
        Print("Subject: ", subject);
        TelnovoSDK.SignData(args[1], out signature);
        TelnovoSDK.VerifySignData(args[1], signature, false, out dn);
        Print("Signed by: ", dn);
        TelnovoSDK.EncryptData(args[1], null, out envelope);
        TelnovoSDK.DecryptData(envelope, out data);
        Print("Decrypted (reversed base64): ", data);
    }

    static void Print(string label, string value)
    {
        if (value == "")
        {
            TelnovoSDK.GetLastErrorDesc(out value);
        }
        Console.WriteLine(label + value);
    }
}
