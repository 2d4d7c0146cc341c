/*
 * Offers a static certificate toolkit: pick a certificate from the user's store, read its fields,
 * sign and verify strings and files, build and open envelopes, and encrypt files with SM4 under a
 * random key. SelectCert, or setSelectedCert, must run first; it fills the shared static selection
 * that GetCertInfo, SignFile, SignData, EncryptData and EncryptFile read. File signing and
 * old-style verification go through the PTALib component, while data signing, envelopes and
 * new-style verification go through topesa. Nearly every method catches its own exceptions and
 * stores the message in errorMsg, which GetLastErrorDesc hands out once and clears; SelectCert
 * alone also rethrows.
 */
using PTALib;
using SECURETOOLLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using topesa.topesa;

namespace alleto
{
    public class TelnovoSDK
    {
        /// <summary>
        /// Base64 body of the selected certificate. An empty value means nothing is selected, and
        /// the signing, info and encryption methods check for that first.
        /// </summary>
        private static string selectedCertBase64 = "";
        /// <summary>
        /// Position of the selected certificate in list. SignFile signs with list[selectIndex], so
        /// this index only has meaning for the list from the latest SelectCert.
        /// </summary>
        private static int selectIndex = 0;

        /// <summary>
        /// Last error text, shared by all methods. Success paths never clear it, so only
        /// GetLastErrorDesc resets it.
        /// </summary>
        private static string errorMsg = "";
        /// <summary>
        /// One PTA component instance shared by every call. It provides the certificate store, file
        /// signing and old-style verification.
        /// </summary>
        private static PTALib.iTrusPTAExtClass iTrusPTA = new PTALib.iTrusPTAExtClass();
        private static CCertificateClass cCertificateClass = new SECURETOOLLib.CCertificateClass();
        private static CertFilterClass certFilter;
        private static CertificatesClass icerts;
        /// <summary>
        /// topesa certificate built from the selection. SignData uses it, and so does EncryptData
        /// when no certificate is passed in.
        /// </summary>
        private static topesa.topesa.Certificate topCert;
        /// <summary>
        /// PTA certificates that passed SelectCert's filters, in store order. It is rebuilt on
        /// every SelectCert call.
        /// </summary>
        private static List<ICertificate> list;
        private static List<string> certBase64List;


        public static void init(string caCertPath, string crlUrl)
        {
            string license = "TOPESA_LICENSE_PLACEHOLDER";
            // The settings text is built by plain concatenation, so caCertPath and crlUrl appear
            // verbatim inside single-quoted values.
            string initStr = "{ 'license' : '" + license + "', 'trustCa' : { 'caCertPath' : '" + caCertPath + "', 'checkMode' : true, 'crlUrl' : '" + crlUrl + "', 'retryPolicy' : [5, 10, 15] } }";
            try
            {
                topesa.topesa.TCA.config(initStr);
            }
            catch (Exception e)
            {
                // Failures only reach the console. errorMsg is not set, and callers get no sign
                // that configuration failed.
                Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// 获取安全SDK的版本
        /// </summary>
        /// <param name="pstrVersion">返回字符串</param>
        public static void GetVersion(out string pstrVersion)
        {
            pstrVersion = iTrusPTA.Version + "";
        }

        /// <summary>
        /// 用户选择证书
        /// </summary>
        /// <param name="bstrSubjectDNFilter">符合条件的证书主题( * 可代表所有证书，模糊比较)</param>
        /// <param name="bstrIssuerDNFilter">符合条件的证书颁发者( * 可代表所有证书，模糊比较 )</param>
        /// <param name="bstrSerialNumFilter">符合条件的证书序列号( * 可代表所有证书，模糊比较 )</param>
        /// <param name="bstrCSPName">符合条件的CSP厂商（格式：”|厂商1|厂商2|”）</param>
        /// <param name="lCertType">符合条件的证书用途(1 签名 , 2 加密, 4加签验签,8数字信封,16通用,32SSL )0 表示不区分</param>
        /// <param name="pbstrBase64CertContent">如果只有一张证书符合条件，直接返回Base64编码的证书</param>
        public static void SelectCert(string bstrSubjectDNFilter, string bstrIssuerDNFilter, string bstrSerialNumFilter, string bstrCSPName, long lCertType, out string pbstrBase64CertContent)
        {
            Log.WriteLog("--> 进入选择证书....");
            // 证书选择UI
            CertListSelectForm selectWindow = new CertListSelectForm();
                    // The Base64 selection and the result lists are reset first, so a call that
                    // finds nothing or fails leaves no earlier Base64 selection behind.
                    selectedCertBase64 = "";
            pbstrBase64CertContent = "";
            list = new List<ICertificate>();
            certBase64List = new List<string>();
            try
            {
                Log.WriteLog("--> 调用PTA.Filter");
                // The shared component's filter is cleared before MyCertificates is read. All
                // matching below is done in this loop.
                certFilter = iTrusPTA.Filter as CertFilterClass;
                certFilter.Clear();
                Log.WriteLog("--> PTA获取证书");
                icerts = iTrusPTA.MyCertificates as CertificatesClass;
                Log.WriteLog("--> 证书数量:" + icerts.Count);
                // The PTA collection is indexed from 1, so the loop runs from 1 to Count
                // inclusive.
                for (int i = 1; i <= icerts.Count; i++)
                {
                    ICertificate iCert = icerts[i] as ICertificate;
                    Log.WriteLog("主题:" + iCert.Subject);
                    Log.WriteLog("序列号:" + iCert.SerialNumber);
                    Log.WriteLog("=============================");
                    string subject = iCert.Subject;

                    // A filter passes when it is null, empty or "*". Subject and issuer pass on a
                    // case-sensitive substring match, and the serial number only on an exact
                    // match.
                    if (string.IsNullOrEmpty(bstrSubjectDNFilter) || bstrSubjectDNFilter.Equals("*") || subject.Contains(bstrSubjectDNFilter))
                    {
                        string issuer = iCert.Issuer;
                        if (string.IsNullOrEmpty(bstrIssuerDNFilter) || bstrIssuerDNFilter.Equals("*") || issuer.Contains(bstrIssuerDNFilter))
                        {
                            string serialNumber = iCert.SerialNumber;
                            if (string.IsNullOrEmpty(bstrSerialNumFilter) || bstrSerialNumFilter.Equals("*") || serialNumber.Equals(bstrSerialNumFilter))
                            {
                                string csp = iCert.CSP;

                                // Names are split on '|' and empty pieces are skipped, so "|A|B|"
                                // tests A, then B. cspFound starts true, so a list with no names
                                // accepts any CSP; otherwise only an exact CSP match is kept. A
                                // null bstrCSPName throws here, and the exception is rethrown to
                                // the caller.
                                string[] providerArr = bstrCSPName.Split('|');
                                bool cspFound = true;
                                foreach (var provider in providerArr)
                                {
                                    if (!string.IsNullOrEmpty(provider))
                                    {
                                        cspFound = provider.Equals(csp);
                                        if (cspFound)
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (!cspFound)
                                {
                                    continue;
                                }

                                // Type 1 keeps only certificates with the digital-signature key
                                // usage, and type 2 keeps those with data or key encipherment.
                                // Every other value, 0 included, applies no usage filter.
                                if (lCertType == 1)
                                {
                                    if (((X509KeyUsageFlags)iCert.KeyUsage & X509KeyUsageFlags.DigitalSignature) != X509KeyUsageFlags.DigitalSignature)
                                    {
                                        continue;
                                    }
                                }
                                else if (lCertType == 2)
                                {
                                    bool noDataEncipherment = false, noKeyEncipherment = false;
                                    if (((X509KeyUsageFlags)iCert.KeyUsage & X509KeyUsageFlags.DataEncipherment) != X509KeyUsageFlags.DataEncipherment)
                                    {
                                        noDataEncipherment = true;
                                    }
                                    if (((X509KeyUsageFlags)iCert.KeyUsage & X509KeyUsageFlags.KeyEncipherment) != X509KeyUsageFlags.KeyEncipherment)
                                    {
                                        noKeyEncipherment = true;
                                    }
                                    if (noDataEncipherment && noKeyEncipherment)
                                    {
                                        continue;
                                    }
                                }
                                list.Add(iCert);
                                certBase64List.Add(iCert.GetEncodedCert(CERT_ENCODING.CERT_ENCODING_PEM).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", ""));

                            }
                        }
                    }
                }
                foreach (var item in list)
                {
                    Log.WriteLog("过滤证书信息:" + item.Subject);
                }
                selectedCertBase64 = "";
                // When nothing matches, the method returns empty output without setting errorMsg;
                // topCert and selectIndex keep their earlier values.
                if (list.Count == 0)
                {
                    return;
                }
                else if (list.Count == 1)
                {
                    // A single match is taken without any dialog. The PEM markers are stripped
                    // together with their adjoining newlines, which leaves the Base64 body for
                    // both the out value and the stored selection.
                    pbstrBase64CertContent = list[0].GetEncodedCert(CERT_ENCODING.CERT_ENCODING_PEM).Replace("-----BEGIN CERTIFICATE-----\n", "").Replace("\n-----END CERTIFICATE-----", "");
                    selectedCertBase64 = list[0].GetEncodedCert(CERT_ENCODING.CERT_ENCODING_PEM).Replace("-----BEGIN CERTIFICATE-----\n", "").Replace("\n-----END CERTIFICATE-----", "");
                    selectIndex = 0;
                }
                else
                {
                    Log.WriteLog("--> windows 多证书选择开始....");
                    // With several matches, each PEM is decoded into an X509Certificate2 so the
                    // standard Windows selection dialog can list them.
                    X509Certificate2Collection certCollection = new X509Certificate2Collection();
                    foreach (var item in list)
                    {
                        byte[] bytes = Convert.FromBase64String(item.GetEncodedCert(CERT_ENCODING.CERT_ENCODING_PEM).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", ""));
                        X509Certificate2 x509Cert = new X509Certificate2(bytes);
                        certCollection.Add(x509Cert);
                    }
                    Log.WriteLog("--> 准备windows证书选择UI");
                    // SingleSelection means the result holds one certificate, or none when the
                    // user cancels.
                    X509Certificate2Collection selectedCollection = X509Certificate2UI.SelectFromCollection(certCollection, "证书选择", "请选择需要的数字证书", X509SelectionFlag.SingleSelection);
                    Log.WriteLog("--> 选择证书成功.");
                    if (selectedCollection.Count == 1)
                    {
                        Log.WriteLog("--> 处理选择的证书(.NET).");
                        X509Certificate2 cert = selectedCollection[0];
                        // In this branch the stored value is the Base64 of the raw certificate
                        // bytes rather than the PEM body, so its text can differ from the
                        // single-match case.
                        selectedCertBase64 = Convert.ToBase64String(cert.RawData);
                        pbstrBase64CertContent = selectedCertBase64;

                        Log.WriteLog("选择的证书base64数据：" + pbstrBase64CertContent);
                        for (int i = 0; i < list.Count; i++)
                        {
                            // The chosen certificate is mapped back to its PTA object by comparing
                            // serial numbers case-insensitively, because SignFile needs that
                            // object. If no serial matches, selectIndex keeps its previous value.
                            if (cert.SerialNumber.ToUpper().Equals(list[i].SerialNumber.ToUpper()))
                            {
                                Log.WriteLog("已经匹配到选择的证书!!!!!");
                                selectIndex = i;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Cancelling leaves the selection empty and records the error, so later
                        // calls report that no certificate is selected.
                        errorMsg = "请至少选择一个证书!";
                        Log.WriteLog("当前没有选择任何证书，请检查!");
                        return;
                    }
                }
                if (selectedCertBase64 != null)
                {
                    // topCert is rebuilt from the chosen Base64 for SignData and EncryptData.
                    topCert = new topesa.topesa.Certificate(selectedCertBase64);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and recorded, then rethrown, unlike the other public methods,
                // which only record them.
                Log.WriteLog("--> 发生错误；" + e);
                Log.WriteLog(e.Message);
                errorMsg = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// 取证书信息
        /// 可取证书包括：
        /// 证书序列号:SerialNumber
        /// 签名算法:SignAlgorithm
        /// 有效期起始时间:CertTimeFrom
        /// 有效期截至时间: CertTimeOut
        /// 使用者DN:SubjectDN
        /// 颁发者DN:IssuerDN
        /// 证书持有者组织机构代码:OrganizationCode
        /// 证书持有者企业名称:EnterpriseName
        /// 证书持有者个人身份证号: PersonalIDNum
        /// 证书持有者个人姓名:PersonalName
        /// 若该证书非企业证书或个人证书,获取组织机构下载或个人身份证号时,返回为空,错误消息为“当前证书非企业证书”或“当前证书非个人证书”
        /// 算法名称数值为 RSA
        /// 算法名称数值为 SM2加密算法
        /// </summary>
        /// <param name="bstrInfoType">类型标识</param>
        /// <param name="pbstrInfoContent">返回证书信息</param>
        public static void GetCertInfo(string bstrInfoType, out string pbstrInfoContent)
        {
            pbstrInfoContent = "";
            // Only the stored Base64 is needed, not list, so a selection made through
            // setSelectedCert is enough.
            if (string.IsNullOrEmpty(selectedCertBase64))
            {
                errorMsg = "请先选择一个证书!";
                pbstrInfoContent = "";
                return;
            }
            // The certificate is parsed twice: the PTA object supplies the serial, dates and DNs,
            // and the .NET object supplies the signature algorithm. There is no catch here, so
            // parse errors and a null bstrInfoType propagate to the caller.
            CertificateClass cert = new CertificateClass();
            cert.CreateFromStream(selectedCertBase64);
            X509Certificate2 x509Cert = new X509Certificate2(Convert.FromBase64String(selectedCertBase64));
            if (bstrInfoType.Equals("SerialNumber"))
            {
                pbstrInfoContent = cert.SerialNumber;
            }
            else if (bstrInfoType.Equals("SignAlgorithm"))
            {
                // Returns the algorithm's dotted OID string, not a friendly name.
                pbstrInfoContent = x509Cert.SignatureAlgorithm.Value;
            }
            else if (bstrInfoType.Equals("CertTimeFrom"))
            {
                // Dates are formatted as yyyy-MM-dd, which drops the time of day.
                pbstrInfoContent = cert.ValidFrom.ToString("yyyy-MM-dd");
            }
            else if (bstrInfoType.Equals("CertTimeOut"))
            {
                pbstrInfoContent = cert.ValidTo.ToString("yyyy-MM-dd");
            }
            else if (bstrInfoType.Equals("SubjectDN"))
            {
                pbstrInfoContent = cert.Subject;
            }
            else if (bstrInfoType.Equals("IssuerDN"))
            {
                pbstrInfoContent = cert.Issuer;
            }
            else if (bstrInfoType.Equals("OrganizationCode"))
            {
                string subject = cert.Subject;
                // The certificate kind is decided by case-sensitive substring tests on the whole
                // subject: "OU" for the organization code, "Organizational" for the enterprise
                // name and "Personal" for the two personal fields.
                if (subject.Contains("OU"))
                {
                    // A comma is appended so the lazy pattern, which stops at the first comma, can
                    // also capture an attribute placed last. For example, "CN=Acme,
                    // OU=Organizational, SN=9131" becomes "...SN=9131," and yields "9131". If
                    // there is no SN= the group value is empty, and no error is set.
                    string subjectNew = subject + ",";
                    Regex regex = new Regex("SN=(.+?),");
                    Match match = regex.Match(subjectNew);
                    pbstrInfoContent = match.Groups[1].Value;
                }
                else
                {
                    errorMsg = "当前证书非企业证书";
                    pbstrInfoContent = "";
                }
            }
            else if (bstrInfoType.Equals("EnterpriseName"))
            {
                string subject = cert.Subject;
                if (subject.Contains("Organizational"))
                {
                    string subjectNew = subject + ",";
                    // Captures from the first "CN=" up to the next comma. For example, "CN=Acme
                    // Ltd, OU=Organizational" gives "Acme Ltd".
                    Regex regex = new Regex("CN=(.+?),");
                    Match match = regex.Match(subjectNew);
                    pbstrInfoContent = match.Groups[1].Value;
                }
                else
                {
                    errorMsg = "当前证书非企业证书";
                    pbstrInfoContent = "";
                }
            }
            else if (bstrInfoType.Equals("PersonalIDNum"))
            {
                string subject = cert.Subject;
                if (subject.Contains("Personal"))
                {
                    // The same comma trick applies. "CN=Li Lei, OU=Personal, SN=1101" yields
                    // "1101" here and "Li Lei" for PersonalName.
                    string subjectNew = subject + ",";
                    Regex regex = new Regex("SN=(.+?),");
                    Match match = regex.Match(subjectNew);
                    pbstrInfoContent = match.Groups[1].Value;
                }
                else
                {
                    errorMsg = "当前证书非个人证书";
                    pbstrInfoContent = "";
                }
            }
            else if (bstrInfoType.Equals("PersonalName"))
            {
                string subject = cert.Subject;
                if (subject.Contains("Personal"))
                {
                    string subjectNew = subject + ",";
                    Regex regex = new Regex("CN=(.+?),");
                    Match match = regex.Match(subjectNew);
                    pbstrInfoContent = match.Groups[1].Value;
                }
                else
                {
                    errorMsg = "当前证书非个人证书";
                    pbstrInfoContent = "";
                }
            }
            else
            {
                // Type names are compared case-sensitively, so any other spelling gives empty
                // output and this error.
                errorMsg = "未设置有效的类型标识！";
                pbstrInfoContent = "";
            }
        }
        /// <summary>
        /// 文件原文签名
        /// </summary>
        /// <param name="bstrSourceFilePath">源文件路径</param>
        /// <param name="bstrSignedFilePath">签名后文件路径</param>
        public static void SignFile(string bstrSourceFilePath, string bstrSignedFilePath, out bool pbSuccess)
        {
            pbSuccess = false;
            try
            {
                // A selection is required. The error is recorded and pbSuccess stays false.
                if (string.IsNullOrEmpty(selectedCertBase64))
                {
                    errorMsg = "请先选择一个证书!";
                    return;
                }
                // Signs with the PTA object at selectIndex, using the attached-signature option,
                // so list must have been filled by SelectCert in this process.
                string signed = list[selectIndex].SignFile(bstrSourceFilePath, OPTION.OPT_ATTACHED_SIG);
                Log.WriteLog("对文件[" + bstrSourceFilePath + "]进行签名，签名结果:" + signed);
                // The signature becomes one header line in front of a copy of the source. Signing
                // an already signed file puts another line on top, and VerifySignFile unwinds
                // these layers.
                addSignToFile(bstrSourceFilePath, bstrSignedFilePath, signed);
                pbSuccess = true;
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
                Log.WriteLog("对文件进行签名出现错误:" + e.Message);
            }
        }
        /// <summary>
        /// 文件验签
        /// </summary>
        /// <param name="bstrSignedFile">签名后文件路径</param>
        /// <param name="bstrSourceFile">原文件路径</param>
        public static void VerifySignFile(string bstrSignedFile, string bstrSourceFile, out string pbstrCertDN)
        {
            pbstrCertDN = "";
            try
            {
                //待验证的签名值
                List<string> signedList = getSignature(bstrSignedFile);
                Log.WriteLog("从文件中获取签名个数:" + signedList.Count);
                // No header lines means the file has no signature in SignFile's format, so the DN
                // stays empty and an error is recorded.
                if (signedList.Count == 0)
                {
                    errorMsg = "签名文件中没有找到对应的签名信息，请检查！";
                    return;
                }
                // Writes the content below all signature lines to bstrSourceFile, overwriting it,
                // so here that path is an output, not an input.
                restoreSignFile(bstrSignedFile, signedList, bstrSourceFile);
                string tempFile = bstrSignedFile + "_temp1";
                string tempFile2 = bstrSignedFile + "_temp2";
                // temp1 starts as the bare content and is rebuilt one layer at a time. Both temp
                // files sit beside the signed file and are overwritten on each call.
                File.Copy(bstrSourceFile, tempFile, true);

                // The last header line in the list is the innermost signature, made over the bare
                // content, so the loop walks backwards. For lines [L2, L1], L1 is checked against
                // the content, temp1 becomes L1 plus the content, and then L2 is checked against
                // that.
                for (int i = signedList.Count; i > 0; i--)
                {
                    string signed = signedList[i - 1];
                    // The markers are removed for verification, and addSignToFile puts them back
                    // when rebuilding the layer.
                    signed = signed.Replace("-----BEGIN SIGNATURE-----", "").Replace("-----END SIGNATURE-----", "");

                    Log.WriteLog("第" + i + "次待验证签名:" + signed);
                    bool ret = iTrusPTA.VerifySignatureEx(tempFile, 4096, signed, 8193, 2);
                    Log.WriteLog("文件签名验证结果:" + ret.ToString());

                    if (ret)
                    {
                        // The signer is taken as the first certificate carried in the signature;
                        // PTA collections are indexed from 1.
                        PTALib.Certificates certList = iTrusPTA.GetCertsFromSignStr(signed, 1);
                        Log.WriteLog("从文件签名中获取的证书个数:" + certList.Count);
                        PTALib.Certificate signerCert = (PTALib.Certificate)certList[1];
                        Log.WriteLog("文件签名中获取证书DN:" + signerCert.Subject);
                        // DNs are joined innermost first with "&&&" between them, so two layers
                        // give "DN of L1&&&DN of L2", with no separator after the last.
                        pbstrCertDN = pbstrCertDN + signerCert.Subject;
                        if (i > 1)
                        {
                            pbstrCertDN = pbstrCertDN + "&&&";
                        }
                        // Rebuilds the layer exactly as SignFile wrote it, so the next, outer
                        // signature is checked over the same bytes it signed.
                        addSignToFile(tempFile, tempFile2, signed);
                        File.Copy(tempFile2, tempFile, true);
                    }
                    else
                    {
                        // One failed layer discards every DN gathered so far and stops the loop.
                        errorMsg = "文件签名验证失败！！！";
                        pbstrCertDN = "";
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
                Log.WriteLog("文件签名验证:" + e.Message);
            }
        }

        /// <summary>
        /// Writes one line, "-----BEGIN SIGNATURE-----" + data + "-----END SIGNATURE-----" + CRLF,
        /// to destFilePath, replacing it, then appends oriFilePath's bytes. getSignature and
        /// restoreSignFile rely on that single line and its two-byte ending.
        /// </summary>
        private static void addSignToFile(string oriFilePath, string destFilePath, string signedData)
        {
            //添加到对应的附件后
            StreamWriter sw = System.IO.File.CreateText(destFilePath);
            sw.Write("-----BEGIN SIGNATURE-----");
            sw.Write(signedData);
            sw.Write("-----END SIGNATURE-----\r\n");
            sw.Flush();
            sw.Close();
            // The header writer is closed first so the destination can be reopened in append mode
            // for the content.
            using (FileStream fsr = new FileStream(oriFilePath, FileMode.Open))
            using (FileStream fsw = File.Open(destFilePath, FileMode.Append))
            {
                // The content is copied in chunks of 1024000 bytes so large files need not fit in
                // memory, and a Read returning 0 ends the copy.
                byte[] bytes = new byte[1024000];
                while (true)
                {
                    int retRead = fsr.Read(bytes, 0, bytes.Length);
                    if (retRead <= 0)
                    {
                        break;
                    }
                    fsw.Write(bytes, 0, retRead);
                }
                fsw.Flush();
                fsw.Close();
                fsr.Close();
            }
        }

        //还原最原始的附件文件
        private static void restoreSignFile(string bstrSignedFile, List<string> signedList, string bstrSourceFile)
        {
            // Counts the bytes to skip: each signature line's UTF-8 length plus 2 for the CRLF
            // that ReadLine dropped. For example, lines of 300 and 280 bytes give 584. This holds
            // only while every header line ends in CRLF, as addSignToFile writes it.
            int signSize = 0;
            foreach (var sg in signedList)
            {
                signSize += Encoding.UTF8.GetBytes(sg).Length;
                signSize += 2;
            }
            using (FileStream fs = new FileStream(bstrSignedFile, FileMode.Open))
            using (FileStream fsWrite = System.IO.File.Open(bstrSourceFile, FileMode.Create))
            {
                // The header bytes are read into a throwaway buffer just to move past them. The
                // rest is copied to bstrSourceFile, which FileMode.Create truncates first.
                if (signSize > 0)
                {
                    byte[] buffer = new byte[signSize];
                    fs.Read(buffer, 0, signSize);
                }
                byte[] bytes = new byte[1024000];
                while (true)
                {
                    int retRead = fs.Read(bytes, 0, bytes.Length);
                    if (retRead <= 0)
                    {
                        break;
                    }
                    fsWrite.Write(bytes, 0, retRead);
                    fsWrite.Flush();
                }
                fs.Close();
                fsWrite.Close();
            }
        }

        //还原附件文件（移除最后一可签名）
        private static string restoreLastSignFile(string bstrSignedFile, int signSize)
        {
            string targetFile = bstrSignedFile + "_temp";
            int onceRead = 1024000;
            FileStream fsRead = new FileStream(bstrSignedFile, FileMode.Open);
            FileStream fsWrite = System.IO.File.Open(targetFile, FileMode.Create);
            long fileLength = fsRead.Length;
            long times = (fileLength % onceRead) != 0 ? (fileLength / onceRead) + 1 : fileLength / onceRead;
            Log.WriteLog("文件总大小:" + fileLength);
            Log.WriteLog("分页大小:" + times);
            for (int i = 0; i < times; i++)
            {
                if (i == times - 1)//剩下的即为要特殊处理的部分
                {
                    int retRead = (int)(fileLength - onceRead * i);
                    Log.WriteLog("最后一次读取大小:" + retRead);
                    Log.WriteLog("移除的签名大小:" + signSize);
                    int otherSize = 0;
                    if (i == 0)
                    {
                        byte[] otherData = new byte[signSize + 2];
                        fsRead.Read(otherData, 0, signSize + 2);
                        otherSize = signSize + 2;
                    }
                    byte[] retData = new byte[retRead - otherSize];
                    Log.WriteLog("start:" + 0);
                    fsRead.Read(retData, 0, retRead - otherSize);
                    Log.WriteLog("实际文件大小:" + retData.Length);
                    fsWrite.Write(retData, 0, retRead - otherSize);
                }
                else
                {
                    Log.WriteLog("文件复制中，第[" + i + "]次大小为:" + onceRead);
                    Log.WriteLog("签名第一次读取大小:" + signSize);
                    int otherSize = 0;
                    if (i == 0)
                    {
                        byte[] otherData = new byte[signSize + 2];
                        fsRead.Read(otherData, 0, signSize + 2);
                        otherSize = signSize + 2;
                    }
                    byte[] bytes = new byte[onceRead - otherSize];
                    fsRead.Read(bytes, 0, onceRead - otherSize);
                    fsWrite.Write(bytes, 0, bytes.Length);
                }
            }
            fsRead.Close();
            fsWrite.Close();
            return targetFile;
        }

        /// <summary>
        /// 从签名文件中获取签名值
        /// </summary>
        private static List<string> getSignature(string bstrSignedFile)
        {
            List<string> signedList = new List<string>();
            FileStream fsRead = new FileStream(bstrSignedFile, FileMode.Open, FileAccess.Read);
            StreamReader reader = new StreamReader(fsRead);
            string tmpLine = "";
            // Collects lines from the top while each holds both markers, and stops at the first
            // other line. The list therefore runs from the outermost signature down, and the
            // content itself is never scanned.
            while ((tmpLine = reader.ReadLine()) != null)
            {
                if (tmpLine.Contains("-----BEGIN SIGNATURE-----") && tmpLine.Contains("-----END SIGNATURE-----"))
                {
                    Log.WriteLog("已经找到对应的签名值!");
                    signedList.Add(tmpLine);
                }
                else
                {
                    break;
                }
            }
            fsRead.Close();
            return signedList;
        }
        /// <summary>
        /// 待签名数据的数字签名
        /// </summary>
        public static void SignData(string bstrSourceData, out string pbstrSignature)
        {
            pbstrSignature = "";
            try
            {
                // Without a selection, topCert cannot be relied on, so the call stops with an
                // error and empty output.
                if (string.IsNullOrEmpty(selectedCertBase64))
                {
                    errorMsg = "请先选择一个证书!";
                    Log.WriteLog("未选择证书");
                    return;
                }
                // Signs the text's UTF-8 bytes with topCert and returns the result as Base64.
                // Errors only set errorMsg and leave the output empty.
                byte[] p7 = topCert.signP7(Encoding.UTF8.GetBytes(bstrSourceData));
                pbstrSignature = Convert.ToBase64String(p7);
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
            }
        }

        /// <summary>
        /// 验证待签名数据的数字签名
        /// </summary>
        public static void VerifySignData(string msg, string bstrSignature, bool isOld, out string pbstrCertDN)
        {
            // isOld routes to VerifyOldSignData, which uses the PTA verifier; otherwise topesa
            // parses and checks the signature.
            if (isOld)
            {
                VerifyOldSignData(msg, bstrSignature, out pbstrCertDN);
                return;
            }
            pbstrCertDN = "";
            try
            {
                Pkcs7 pkcs7 = new Pkcs7(bstrSignature);
                topesa.topesa.Certificate signer = pkcs7.verify();
                // A valid signature alone does not tie it to msg. The content embedded in the
                // signature, read from the private contentMsg field, must also equal msg in an
                // ordinal, case-sensitive comparison.
                if (msg.Equals(GetInstanceField(typeof(Pkcs7), pkcs7, "contentMsg")))
                {
                    pbstrCertDN = signer.subject();
                }
                else
                {
                    errorMsg = "签名验证失败.";
                }
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
            }
        }

        /// <summary>
        /// 用于处理老的数据
        /// </summary>
        private static void VerifyOldSignData(string msg, string p7, out string dn)
        {
            dn = "";
            try
            {
                // PTA checks the Base64 signature against msg and returns the signer certificate.
                // A null result, or one of another type, counts as failure.
                CertificateClass cert = iTrusPTA.VerifySignature(msg, p7, OPTION.OPT_BASE64) as CertificateClass;
                if (cert != null)
                {
                    dn = cert.Subject;
                }
                else
                {
                    errorMsg = "签名验证失败.";
                }
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
            }
        }

        /// <summary>
        /// 取数字信封数据信息
        /// </summary>
        /// <param name="nDataType">1->原文 2->数字签名</param>
        public static void GetDataInfo(string bstrSignature, int nDataType, out string pbstInfoContent)
        {
            pbstInfoContent = "";
            try
            {
                Pkcs7 pkcs7 = new Pkcs7(bstrSignature);
                // Type 1 returns the embedded content from the private contentMsg field, and type
                // 2 verifies the signature and returns the signer certificate's Base64. Any other
                // value only sets an error.
                if (nDataType == 1)
                {
                    pbstInfoContent = (string)GetInstanceField(typeof(Pkcs7), pkcs7, "contentMsg");
                }
                else if (nDataType == 2)
                {

                    pbstInfoContent = pkcs7.verify().toBase64();
                }
                else
                {
                    errorMsg = "数据类型不匹配！";
                    Log.WriteLog(errorMsg);
                }
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
                Log.WriteLog("从签名中获取数据异常:" + e.Message);
            }
        }

        /// <summary>
        /// Reads a field by name, public or not, instance or static. If the name does not exist,
        /// GetField returns null and GetValue throws, and the callers' catch blocks turn that into
        /// errorMsg.
        /// </summary>
        private static object GetInstanceField(Type type, object instance, string fieldName)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo field = type.GetField(fieldName, flags);
            return field.GetValue(instance);
        }

        /// <summary>
        /// 待加密数据的数字信封
        /// </summary>
        public static void EncryptData(string bstrData, string bstrBase64Cert, out string pbstrEnvelope)
        {
            
            pbstrEnvelope = "";
            try
            {
                byte[] p7;
                byte[] binData = System.Text.Encoding.UTF8.GetBytes(bstrData);
                // An explicit certificate, even an empty string, takes precedence. Only null falls
                // back to the selected certificate, and only that path needs a selection.
                if (bstrBase64Cert != null)
                {
                    p7 = new topesa.topesa.Certificate(bstrBase64Cert).encryptP7(binData);
                }
                else
                {
                    if (string.IsNullOrEmpty(selectedCertBase64))
                    {
                        errorMsg = "请先选择一个证书!";
                        Log.WriteLog(errorMsg);
                        return;
                    }
                    p7 = topCert.encryptP7(binData);
                }
                // A null or empty envelope is reported as an error rather than returned.
                if (p7 != null && p7.Length > 0)
                {
                    pbstrEnvelope = Convert.ToBase64String(p7);
                }
                else
                {
                    errorMsg = "数据加密失败, 返回结果为空!";
                    Log.WriteLog(errorMsg);
                }
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
            }
        }
        /// <summary>
        /// 解密数据
        /// </summary>
        public static void DecryptData(string bstrEnvelope, out string pbstrEncryptedData)
        {
            pbstrEncryptedData = "";
            try
            {
                // The decrypted bytes are Base64-encoded and the string is reversed; for example,
                // bytes "ABC" give "QUJD" and then "DJUQ". DecryptFile and DecryptOldFile undo
                // exactly this by reversing, Base64-decoding and reading the result as UTF-8.
                byte[] data = new Pkcs7(bstrEnvelope).decrypt();
                
                string text = Convert.ToBase64String(data);
                
                char[] rText = text.ToCharArray();
                Array.Reverse(rText);
                pbstrEncryptedData = new string(rText);
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
                Log.WriteLog("字符串解密异常:" + e.Message);
            }
        }
        /// <summary>
        /// 文件数字信封 SM4的方式
        /// </summary>
        /// <param name="bstrSourceFilePath">原文件路径</param>
        /// <param name="bstrEncryptedFilePath">加密文件路径</param>
        /// <param name="pstrEnvelope">加密的key</param>
        public static void EncryptFile(string bstrSourceFilePath, string bstrEncryptedFilePath, out string pstrEnvelope)
        {
            pstrEnvelope = "";
            try
            {
                // Without a selection, no output file is created and the envelope stays empty.
                if (string.IsNullOrEmpty(selectedCertBase64))
                {
                    errorMsg = "请先选择一个证书!";
                    Log.WriteLog(errorMsg);
                }
                else
                {
                    // 20 random bytes form the file key. Its 28-character Base64 is what gets
                    // enveloped, while SM4 uses only the first 16 bytes once the 40-digit hex form
                    // is decoded.
                    byte[] keyBytes = new byte[20];
                    using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(keyBytes);
                    }
                    string fileKey = Convert.ToBase64String(keyBytes);
                    Log.WriteLog("已生成文件密钥");
                    //加密
                    string hexKey = BitConverter.ToString(keyBytes).Replace("-", "");
                    SM4Utils sm4 = new SM4Utils();
                    sm4.secretKey = hexKey;
                    sm4.hexString = true;
                    sm4.iv = hexKey;//测试选用ECB就不用这个了


                    Log.WriteLog("开始使用SM4对文件[" + bstrSourceFilePath + "]进行加密");
                    using (FileStream fsWrite = File.Create(bstrEncryptedFilePath))
                    {
                        // The whole source is read into memory and encrypted in one call. PKCS7
                        // padding always adds 1 to 16 bytes, so 100 bytes become 112 and 32 bytes
                        // become 48.
                        byte[] sourceBytes = System.IO.File.ReadAllBytes(bstrSourceFilePath);

                        Log.WriteLog("文件读取大小:" + sourceBytes.Length);

                        byte[] destBytes = sm4.Encrypt_ECB(sourceBytes);
                        Log.WriteLog("文件加密成功:" + destBytes.Length);
                        fsWrite.Write(destBytes, 0, destBytes.Length);

                        // The file key is enveloped for the selected certificate. The ciphertext
                        // is already written by then, so if enveloping fails the encrypted file
                        // exists while pstrEnvelope stays empty and errorMsg is set.
                        EncryptData(fileKey, selectedCertBase64, out pstrEnvelope);
                        Log.WriteLog("文件SM4加密成功!!!");
                        fsWrite.Close();
                    }
                }
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
                Log.WriteLog("文件加密出现异常!!");
            }
        }
        /// <summary>
        /// 解密加密文件
        /// </summary>
        public static void DecryptFile(string bstrEncryptFilePath, string bstrSourceFilePath, string bstrEncryptedKey, bool isOld, out bool pbSuccess)
        {
            // Old-format files go to DecryptOldFile, which sets pbSuccess itself.
            if (isOld)
            {
                DecryptOldFile(bstrEncryptFilePath, bstrSourceFilePath, bstrEncryptedKey, out pbSuccess);
                return;
            }
            pbSuccess = false;
            try
            {
                //还原收到的key
                char[] rText = bstrEncryptedKey.ToCharArray();
                // The key is expected in DecryptData's output form. Reversing restores the Base64
                // of the envelope's plaintext, which decodes to the UTF-8 text of the Base64 file
                // key made by EncryptFile.
                Array.Reverse(rText);
                byte[] keyBase64 = Convert.FromBase64String(new string(rText));
                string key = System.Text.Encoding.UTF8.GetString(keyBase64);

                Log.WriteLog("已还原解密的key");

                // Decodes the file key to its 20 bytes and writes them as 40 hex digits, as
                // EncryptFile did, so SM4Utils derives the same 16-byte key.
                string hexKey = BitConverter.ToString(Convert.FromBase64String(key)).Replace("-", "");
                Log.WriteLog("开始对文件进行解密");
                SM4Utils sm4 = new SM4Utils();
                sm4.secretKey = hexKey;
                sm4.hexString = true;

                //使用C#的文件解密方式
                byte[] bytes = System.IO.File.ReadAllBytes(bstrEncryptFilePath);
                // Decryption strips the padding and throws when the padding is invalid.
                // File.Create comes afterwards, so in that case no output file is written and
                // pbSuccess stays false.
                byte[] sDecryptedBytes = sm4.Decrypt_ECB(bytes);
                FileStream fsWrite = File.Create(bstrSourceFilePath);
                fsWrite.Write(sDecryptedBytes, 0, sDecryptedBytes.Length);

                fsWrite.Close();
                pbSuccess = true;
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
                Log.WriteLog("文件解密出现异常:" + e.Message);
            }
        }
        /// <summary>
        /// 错误描述
        /// </summary>
        public static void GetLastErrorDesc(out string pbstrErrorDesc)
        {
            // Read-and-clear: the message is handed out once, and a second call returns an empty
            // string until another failure.
            pbstrErrorDesc = errorMsg;
            errorMsg = "";
        }

        /// <summary>
        /// Sets the selection without the dialog. topCert is rebuilt only for a non-empty value,
        /// while an empty value makes the guarded methods refuse to run. index must match the list
        /// from the latest SelectCert, because SignFile indexes that list.
        /// </summary>
        public static void setSelectedCert(string certBase64, int index)
        {
            selectedCertBase64 = certBase64;
            selectIndex = index;
            if (!string.IsNullOrEmpty(certBase64))
            {
                topCert = new topesa.topesa.Certificate(certBase64);
            }
        }

        private static void DecryptOldFile(string bstrEncryptFilePath, string bstrSourceFilePath, string bstrEncryptedKey, out bool pbSuccess)
        {
            pbSuccess = false;
            try
            {
                //还原收到的key
                char[] rText = bstrEncryptedKey.ToCharArray();
                Array.Reverse(rText);
                byte[] keyBase64 = Convert.FromBase64String(new string(rText));
                string key = System.Text.Encoding.UTF8.GetString(keyBase64);

                Log.WriteLog("开始对文件进行解密" + bstrEncryptFilePath);
                CCertificateClass secureTool = new CCertificateClass();
                // The key text is recovered as in DecryptFile but passed as a string to the
                // SECURETOOLLib component, which reads and writes the files itself. pbSuccess only
                // means that no exception was raised.
                secureTool.DESDecryptFileEx(key, bstrEncryptFilePath, bstrSourceFilePath);
                pbSuccess = true;
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
                Log.WriteLog("文件解密出现异常:" + e.Message);
            }
        }


    }
}
