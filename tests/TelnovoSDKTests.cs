using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using alleto;
using Xunit;

// One class, so the tests of the static SDK run one after another.
public class TelnovoSDKTests
{
    /// <summary>
    /// Loaded from the same PFX file that KeyStore reads, so its base64 DER matches what SelectCert
    /// and GetDataInfo give back. PersonalDN is the subject in the comma-separated form that the
    /// SDK returns.
    /// </summary>
    private static readonly X509Certificate2 personal = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "keys", "personal.pfx"), "");
    private static readonly string personalBase64 = Convert.ToBase64String(personal.RawData);
    private const string PersonalDN = "C=CN, SN=110101199001011234, OU=Personal, CN=Zhang San";
    /// <summary>
    /// Used later only to switch the SDK's selected certificate to the enterprise one through
    /// setSelectedCert.
    /// </summary>
    private static readonly string enterpriseBase64 = Convert.ToBase64String(new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "keys", "enterprise.pfx"), "").RawData);
    /// <summary>
    /// A new GUID per test instance gives every test its own scratch folder for the file cases.
    /// </summary>
    private readonly string dir = Path.Combine(Path.GetTempPath(), "TelnovoSDKTests-" + Guid.NewGuid());

    static TelnovoSDKTests()
    {
        // The program starts behind the licence check; the stand-in refuses it and init goes on.
        TelnovoSDK.init("", "");
    }

    /// <summary>
    /// xUnit builds a new instance for each test. Reselecting here undoes any setSelectedCert made
    /// by an earlier test.
    /// </summary>
    public TelnovoSDKTests()
    {
        Directory.CreateDirectory(dir);
        string cert;
        TelnovoSDK.SelectCert("Personal", "", "", "", 0, out cert);
        // Reading the error also clears it, as GetCertInfoGivesEachTypeOfTheSelectedCert shows.
        // Each test therefore starts with no stale error.
        LastError();
    }

    private static string LastError()
    {
        string error;
        TelnovoSDK.GetLastErrorDesc(out error);
        return error;
    }

    /// <summary>
    /// The form that DecryptData gives back: the base64 of the UTF-8 bytes with its characters in
    /// reverse order. For example, "ab" gives base64 "YWI=", which becomes "=IWY".
    /// </summary>
    private static string Reversed(string text)
    {
        return new string(Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).Reverse().ToArray());
    }

    [Fact]
    public void SelectCertFiltersTheKeysCertificates()
    {
        string cert;
        TelnovoSDK.SelectCert("Personal", "", "", "", 0, out cert);
        Assert.Equal(personalBase64, cert);
        // With empty filters and 2 as the last argument, the result is still the personal
        // certificate.
        TelnovoSDK.SelectCert("", "", "", "", 2, out cert);
        Assert.Equal(personalBase64, cert);
        TelnovoSDK.SelectCert("", "", personal.SerialNumber, "", 0, out cert);
        Assert.Equal(personalBase64, cert);
        // No certificate whose subject holds "Nobody" exists, so the output is the empty string
        // rather than null.
        TelnovoSDK.SelectCert("Nobody", "", "", "", 0, out cert);
        Assert.Equal("", cert);

        // * stands for every certificate.
        TelnovoSDK.SelectCert("*", "*", "*", "", 2, out cert);
        Assert.Equal(personalBase64, cert);

        // A provider list keeps the certificates of the providers it names.
        string csp = ((PTALib.ICertificate)new PTALib.iTrusPTAExtClass().MyCertificates[2]).CSP;
        // The provider list is bar-delimited. A list naming only another provider filters the
        // personal certificate out; adding its own provider name brings it back.
        TelnovoSDK.SelectCert("Personal", "", "", "|Other CSP|", 0, out cert);
        Assert.Equal("", cert);
        TelnovoSDK.SelectCert("Personal", "", "", "|Other CSP|" + csp + "|", 0, out cert);
        Assert.Equal(personalBase64, cert);
    }

    [Fact]
    public void GetCertInfoGivesEachTypeOfTheSelectedCert()
    {
        // Parallel arrays, so types[i] must stay aligned with expected[i]. For a personal
        // certificate, OrganizationCode and PersonalIDNum both give the subject's SN value. The
        // dates are NotBefore and NotAfter in yyyy-MM-dd form.
        string[] types = { "SerialNumber", "SignAlgorithm", "CertTimeFrom", "CertTimeOut", "SubjectDN", "IssuerDN", "OrganizationCode", "PersonalIDNum", "PersonalName" };
        string[] expected =
        {
            personal.SerialNumber, "1.2.840.113549.1.1.11", personal.NotBefore.ToString("yyyy-MM-dd"), personal.NotAfter.ToString("yyyy-MM-dd"),
            PersonalDN, "C=CN, O=Security, CN=Security Test CA", "110101199001011234", "110101199001011234", "Zhang San",
        };
        string info;
        for (int i = 0; i < types.Length; i++)
        {
            TelnovoSDK.GetCertInfo(types[i], out info);
            Assert.Equal(expected[i], info);
        }

        // A personal certificate has no enterprise name. The call gives "" and sets an error, and
        // reading that error a second time gives "", so one read clears it.
        TelnovoSDK.GetCertInfo("EnterpriseName", out info);
        Assert.Equal("", info);
        Assert.Equal("当前证书非企业证书", LastError());
        Assert.Equal("", LastError());

        TelnovoSDK.GetCertInfo("Unknown", out info);
        Assert.Equal("", info);
        Assert.Equal("未设置有效的类型标识！", LastError());

        // An empty certificate clears the selection. Every certificate call after this fails until
        // one is selected again.
        TelnovoSDK.setSelectedCert("", 0);
        TelnovoSDK.GetCertInfo("SubjectDN", out info);
        Assert.Equal("", info);
        Assert.Equal("请先选择一个证书!", LastError());
    }

    [Fact]
    public void SignedDataVerifiesAndGivesItsInfo()
    {
        string signature, dn, info;
        // Mixed ASCII and Chinese text checks that the data round-trips as UTF-8 through the
        // signature.
        TelnovoSDK.SignData("hello 你好", out signature);
        TelnovoSDK.VerifySignData("hello 你好", signature, false, out dn);
        Assert.Equal(PersonalDN, dn);
        TelnovoSDK.VerifySignData("hello 你好", signature, true, out dn);
        Assert.Equal(PersonalDN, dn);
        // Data that differs from what was signed fails with either value of the flag, and each
        // failure gives "" plus the same error.
        TelnovoSDK.VerifySignData("other", signature, true, out dn);
        Assert.Equal("", dn);
        Assert.Equal("签名验证失败.", LastError());
        TelnovoSDK.VerifySignData("other", signature, false, out dn);
        Assert.Equal("", dn);
        Assert.Equal("签名验证失败.", LastError());

        // 1 gives the signed text and 2 the signer's certificate in base64. Any other type, such
        // as 3, gives "" and an error.
        TelnovoSDK.GetDataInfo(signature, 1, out info);
        Assert.Equal("hello 你好", info);
        TelnovoSDK.GetDataInfo(signature, 2, out info);
        Assert.Equal(personalBase64, info);
        TelnovoSDK.GetDataInfo(signature, 3, out info);
        Assert.Equal("", info);
        Assert.Equal("数据类型不匹配！", LastError());

        // A certificate set by the caller signs from then on.
        TelnovoSDK.setSelectedCert(enterpriseBase64, 0);
        TelnovoSDK.SignData("hello", out signature);
        TelnovoSDK.VerifySignData("hello", signature, false, out dn);
        Assert.Equal("C=CN, SN=91110000MA01234567, OU=Organizational, CN=Test Company Ltd", dn);
    }

    [Fact]
    public void EnvelopedDataDecryptsToTheReversedBase64()
    {
        string envelope, data;
        // A null certificate envelopes to the selected one, and passing the personal certificate
        // explicitly gives the same decrypted result.
        TelnovoSDK.EncryptData("secret 密文", null, out envelope);
        TelnovoSDK.DecryptData(envelope, out data);
        Assert.Equal(Reversed("secret 密文"), data);
        TelnovoSDK.EncryptData("secret 密文", personalBase64, out envelope);
        TelnovoSDK.DecryptData(envelope, out data);
        Assert.Equal(Reversed("secret 密文"), data);
    }

    [Fact]
    public void SignedFilesVerifyNestAndRestoreTheSource()
    {
        string source = Path.Combine(dir, "a.txt"), signed = source + ".sig", twice = source + ".sig2", restored = source + ".out";
        File.WriteAllText(source, "line one\r\nline two\r\n");
        bool ok;
        string dn;
        // The signed file must restore the source byte for byte. Signing the signed file again
        // nests the signatures, and the signers' DNs are then joined with "&&&".
        TelnovoSDK.SignFile(source, signed, out ok);
        Assert.True(ok);
        TelnovoSDK.VerifySignFile(signed, restored, out dn);
        Assert.Equal(PersonalDN, dn);
        Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(restored));

        TelnovoSDK.SignFile(signed, twice, out ok);
        TelnovoSDK.VerifySignFile(twice, restored, out dn);
        Assert.Equal(PersonalDN + "&&&" + PersonalDN, dn);
        Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(restored));

        // An outer signature that does not hold the signed file: no signer is given, not even the inner one.
        File.WriteAllText(twice, File.ReadLines(signed).First() + "\r\n" + File.ReadAllText(signed));
        // The inner signature is untouched, yet the whole check fails with "" and an error, so no
        // partial signer list is given.
        TelnovoSDK.VerifySignFile(twice, restored, out dn);
        Assert.Equal("", dn);
        Assert.Equal("文件签名验证失败！！！", LastError());

        // Any bytes appended after the signature make verification fail in the same way.
        File.AppendAllText(signed, "changed");
        TelnovoSDK.VerifySignFile(signed, restored, out dn);
        Assert.Equal("", dn);
        Assert.Equal("文件签名验证失败！！！", LastError());
    }

    [Fact]
    public void EncryptedFilesDecryptWithTheEnvelopedKey()
    {
        string source = Path.Combine(dir, "b.bin"), encrypted = source + ".enc", decrypted = source + ".dec";
        byte[] content = new byte[1000];
        // The seed fixes the 1000 random bytes, so any failure repeats on the next run.
        new Random(1).NextBytes(content);
        File.WriteAllBytes(source, content);
        string envelope, key;
        bool ok;
        TelnovoSDK.EncryptFile(source, encrypted, out envelope);
        // The envelope returned by EncryptFile holds the file's key. Opening it with DecryptData
        // yields the key string that DecryptFile takes with the flag set to false.
        TelnovoSDK.DecryptData(envelope, out key);
        TelnovoSDK.DecryptFile(encrypted, decrypted, key, false, out ok);
        Assert.True(ok);
        Assert.Equal(content, File.ReadAllBytes(decrypted));

        // An old file: DES under the key string, as the SECURETOOL stand-in reads it.
        byte[] desKey = Encoding.ASCII.GetBytes("8bytekey");
        using (DES des = DES.Create())
        {
            File.WriteAllBytes(encrypted, des.CreateEncryptor(desKey, desKey).TransformFinalBlock(content, 0, content.Length));
        }
        // With the flag set to true, the key is passed in the same reversed-base64 form that
        // DecryptData gives back.
        TelnovoSDK.DecryptFile(encrypted, decrypted, Reversed("8bytekey"), true, out ok);
        Assert.True(ok);
        Assert.Equal(content, File.ReadAllBytes(decrypted));
    }
}
