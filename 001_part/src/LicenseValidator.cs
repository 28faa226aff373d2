/*
 * Decides whether this installation is licensed, first from a local license file and otherwise by
 * asking a remote server. CheckLicense drives the flow: IsLocalLicenseValid reads the file beside
 * the application, and ReadLicenseFile unwraps it with RSA and Rijndael and splits its first line
 * into fields. When the local check fails, RequestRemoteLicense sends RSA-encrypted identifying
 * data in a header and decrypts the server's header reply. The single rsaProvider is shared state:
 * RequestRemoteLicense imports the stored exponent and modulus before EncryptValue uses them, then
 * loads another key for DecryptValue, so that order must be kept.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Threading;

//Decryption methods
internal sealed class LicenseValidator
{   
    //construction
    #region construction 
    private CspParameters cspParams;
    /// <summary>
    /// One provider serves both encryption and decryption, and its key is replaced during each
    /// remote request, so what it holds depends on which step ran last.
    /// </summary>
    private RSACryptoServiceProvider rsaProvider;
    private RSAParameters rsaParams;
    private DailyFileLogger logger;
    private Byte[] clientPublicKey;
    /// <summary>
    /// Upper bound for generated related host names; CheckLicense overwrites it with its
    /// maxSubDomains argument on every call.
    /// </summary>
    private int subDomainCount = 10;

    public LicenseValidator(byte[] exponentValue, byte[] modulusValue, byte[] clientPublicKeyValue, DailyFileLogger objLog = null)
    {
        // ReadLicenseFile reuses these same parameters, so both providers open the container named
        // here from the current UTC time.
        cspParams = new CspParameters();
        cspParams.KeyContainerName = DateTime.Now.ToUniversalTime().ToString();
        cspParams.ProviderType = 1;
        cspParams.KeyNumber = 1;
        rsaProvider = new RSACryptoServiceProvider(cspParams);
        rsaProvider.PersistKeyInCsp = true;
        rsaParams = new RSAParameters();
        // Only the exponent and modulus are stored here; they are imported into the provider
        // later, on each call to RequestRemoteLicense.
        rsaParams.Exponent = exponentValue;
        rsaParams.Modulus = modulusValue;
        clientPublicKey = clientPublicKeyValue;
        logger = objLog;
    }

#endregion construction

    #region private methods

    //log the message
    private void WriteLog(string log)
    {
        // Logging is optional; with no logger, every WriteLog call does nothing.
        if (logger != null)
        {
            logger.Log(log, StringTable.Get(-1177856493));
        }
    }

/// <summary>
/// Returns true if the local file checks out. Otherwise it asks the server about the host, and only
/// when the reply's first character equals the second table value does it retry with a list of
/// related host names, stopping at the first one accepted.
/// </summary>
public bool CheckLicense(string hostName, string obj, int maxSubDomains)
{
    bool found = false;
    // The request address is the host name plus a fixed suffix, while obj is both the argument of
    // the local check and the value sent to the server.
    string key = hostName + StringTable.Get(-1177867679);
    string filePath = obj;
    char entryProtectionKeyByte = 'P';
    string validValue = StringTable.Get(-1177867693);
    subDomainCount = maxSubDomains;

    // obj, not hostName, is what IsLocalLicenseValid compares against the first license field.
    found = IsLocalLicenseValid(obj);
    if (!found)
    {
        //check host keys
        string value_check = RequestRemoteLicense(filePath, key, entryProtectionKeyByte).Substring(0, 1);
        // Only the first character of the reply is compared, so any reply that starts with the
        // accepted character counts.
        if (value_check == validValue)
        {
            found = true;
        }
        else if (value_check == StringTable.Get(-1177867701))
        {
            //check sub domains
            int spotIndex = hostName.IndexOf('.', 0);
            // A host with no dot, or one that starts with a dot, skips the related-name search.
            if (spotIndex > 0)
            {
                string partADN = hostName.Substring(spotIndex + 1);
                List<string> listSubDomains = new List<string>();
                listSubDomains.Add(StringTable.Get(-1177851791));
                for (int i = 0; i < subDomainCount; i++)
                {
                    // With maxSubDomains 3 this adds names built from indexes 0, 1 and 2, so
                    // before removal the list holds subDomainCount plus one entries.
                    listSubDomains.Add(StringTable.Get(-1177867709) + i.ToString() + StringTable.Get(-1177846322) + partADN);
                }
                // Remove drops only the first entry equal to the host itself, so a name that was
                // already queried is not requested again.
                listSubDomains.Remove(hostName);
                foreach (string subADN in listSubDomains)
                {
                    key = subADN + StringTable.Get(-1177867679);
                    value_check = RequestRemoteLicense(filePath, key, entryProtectionKeyByte).Substring(0, 1);
                    if (value_check == validValue)
                    {
                        found = true;
                        break;
                    }
                }
            }
        }
    }
    return found;
}

/// <summary>
/// Reads the license file from the application directory, needs at least three tab-separated
/// fields, and returns true only when every check passes. Any exception, including a failed
/// decryption, gives false.
/// </summary>
private bool IsLocalLicenseValid(string hostName)
{
   bool isValid = false;
   try
   {
       string file_path = AppDomain.CurrentDomain.BaseDirectory + StringTable.Get(-1177867730);
       if (File.Exists(file_path))
       {
           string text = string.Empty;

           using (StreamReader f = new StreamReader(file_path))
           {
               text = f.ReadToEnd();
               f.Close();
           }
           {
               bool status = false;
               bool exp_status = false;
               bool date_status2 = false;

               List<string> lst_temp = ReadLicenseFile(text);
               if (lst_temp.Count >= 3)
               {
                   status = lst_temp[0].Length >= 16;
                   // The first field must equal the argument, ignoring case and surrounding
                   // spaces.
                   status = hostName.Equals(lst_temp[0].Trim(), StringComparison.OrdinalIgnoreCase);
                   int days = -1;
                   date_status2 = int.TryParse(lst_temp[1].Trim(), out days);
                   // The second field is a day count that must parse and lie between 1 and 67892.
                   date_status2 = days >= 1 && days <= 67892;

                   //expiration
                   System.Globalization.CultureInfo en = System.Globalization.CultureInfo.CreateSpecificCulture(StringTable.Get(-1177867760));
                   System.Globalization.DateTimeStyles styles = System.Globalization.DateTimeStyles.None;
                   DateTime today = DateTime.Parse(StringTable.Get(-1177867764), en, styles);
                   string _exp = lst_temp[2].Trim();
                   // The third field is parsed with the same culture and must lie between a fixed
                   // earliest date and now, so a date in the future fails.
                   exp_status = DateTime.TryParse(_exp, en, styles, out today);
                   exp_status = today >= DateTime.Parse(StringTable.Get(-1177867779), en, styles) && today <= DateTime.Now;
                   WriteLog(StringTable.Get(-1177867794) + (status ? StringTable.Get(-1177867701) : StringTable.Get(-1177867814)));
                   WriteLog(StringTable.Get(-1177867822) + (date_status2 ? StringTable.Get(-1177867701) : StringTable.Get(-1177867814)));
                   WriteLog(StringTable.Get(-1177867826) + (exp_status ? StringTable.Get(-1177867701) : StringTable.Get(-1177867814)));

                   if (status)
                   {
                       if (date_status2)
                       {
                           if (exp_status)
                           {
                               // The license runs for that many days from the third-field date: a
                               // date ten days ago with 30 days passes, while one forty days ago
                               // with 30 days fails.
                               isValid = (DateTime.Today <= today.AddDays(days));
                           }
                       }
                   }
               }
               else
               {
                   // With fewer than three fields the method only logs, and the result stays
                   // false.
                   WriteLog(StringTable.Get(-1177867846));
               }
           }
       }
   }
   catch
   {
       isValid = false;
   }
   return isValid;
}

/// <summary>
/// XORs the low byte of each character with the key byte. Characters above 255 lose their high byte
/// in the cast, and applying the method twice with the same key restores ASCII input.
/// </summary>
private string XorString(string aaf, char efb)
{
    string entryProtectionKey = string.Empty;
    byte keybyte = (byte)efb;
    for (int i = 0; i < aaf.Length; i++)
    {
        entryProtectionKey += (Char)((Byte)aaf[i] ^ keybyte);
    }
    return entryProtectionKey;
}

//encrypt sensetive parameters
private string EncryptValue(string value)
{
    string result = string.Empty;
    byte[] b = Encoding.ASCII.GetBytes(value);
    byte[] c = new byte[0];
    byte[] nA = Encoding.ASCII.GetBytes(StringTable.Get(-1177867850));

    // Input over 100 characters is cut into 100-character pieces, each encrypted separately with
    // PKCS#1 v1.5 padding and followed by the separator bytes. Shorter input becomes one block
    // with no separator.
    if (value.Length > 100)
    {
        //possible to encrypt 117 Byte lenght with 2048 bit key
        int qt = value.Length / 100;
        // For 250 characters, qt is 2 and rem is 50, which gives three encrypted blocks, each
        // followed by the separator, before Base64 encoding.
        int rem = value.Length - (qt * 100);
        byte[] tmp = new byte[0];

        for (int i = 0; i < qt; i++)
        {
            string e_split = value.Substring(i * 100, 100);
            tmp = rsaProvider.Encrypt(Encoding.ASCII.GetBytes(e_split), false);
            Array.Resize(ref c, tmp.Length + c.Length);
            // On the first pass the array was just resized to the block's length, so both branches
            // give offset zero.
            int startIndex = (i == 0) ? 0 : (c.Length - tmp.Length);
            Buffer.BlockCopy(tmp, 0, c, startIndex, tmp.Length);
            Array.Resize(ref c, nA.Length + c.Length);
            Buffer.BlockCopy(nA, 0, c, c.Length - nA.Length, nA.Length);
        }
        if (rem > 0)
        {
            string e_split = value.Substring(qt * 100);
            tmp = rsaProvider.Encrypt(Encoding.ASCII.GetBytes(e_split), false);
            Array.Resize(ref c, tmp.Length + c.Length);
            Buffer.BlockCopy(tmp, 0, c, c.Length - tmp.Length, tmp.Length);
            Array.Resize(ref c, nA.Length + c.Length);
            Buffer.BlockCopy(nA, 0, c, c.Length - nA.Length, nA.Length);
        }
    }
    else
    {
        // rsaProvider must already hold the imported exponent and modulus here;
        // RequestRemoteLicense imports them just before calling this method.
        c = rsaProvider.Encrypt(b, false);
    }
    result = Convert.ToBase64String(c);
    return result;
}

//decrypt sensetive parameters
private string DecryptValue(string value)
{
    string result = string.Empty;
    byte[] c = System.Convert.FromBase64String(value);
    // RSA decryption needs a private key, so this works only after RequestRemoteLicense has loaded
    // the key built from clientPublicKey.
    result = Encoding.UTF8.GetString(rsaProvider.Decrypt(c, false));
    return result;
}

#endregion private methods

#region public methods


//get Web server's response and decrypt ot into string
public string RequestRemoteLicense(string value, string urlWebservice, char key)
{
    //return string
    string Result = StringTable.Get(-1177867869);
    HttpWebResponse webResponse = null;
    string keyResponce = null;
    string value_res = string.Empty;
    string aKey = StringTable.Get(-1177867874);

    try
    {
        // The caller's host name plus suffix arrives here as urlWebservice.
        HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(urlWebservice);
        WriteLog(StringTable.Get(-1177867904) + urlWebservice);
        IWebProxy proxy = webrequest.Proxy;
        // A configured proxy gets the current user's credentials; otherwise the credentials go on
        // the request itself.
        if (proxy != null)
        {
            proxy.Credentials = CredentialCache.DefaultCredentials;
            WriteLog(StringTable.Get(-1177867916));
        }
        else
        {
            webrequest.Credentials = CredentialCache.DefaultCredentials;
            WriteLog(StringTable.Get(-1177867937));
        }
        // The timeout is 10000 milliseconds; if it expires, the exception ends in the outer catch
        // and the default Result is returned.
        webrequest.Timeout = 10000;

        //Import the public key to csp provider
        rsaProvider.ImportParameters(rsaParams);

        //get host key 
        try
        {
            keyResponce = string.Empty;
            try
            {
                AppVersionInfo hid = new AppVersionInfo();
                // If reading the host key throws, a fixed table value is sent instead.
                keyResponce = hid.GetHostKey();
            }
            catch
            {
                keyResponce = StringTable.Get(-1177867970);
            }
            // The value and host key are joined before encryption. If encryption throws, the error
            // is logged, aKey keeps its initial table value, and the request is still sent.
            aKey = EncryptValue(value + keyResponce);
        }
        catch (Exception ex)
        {
            WriteLog(StringTable.Get(-1177868030) + ex.ToString());
        }
        webrequest.Headers.Add(StringTable.Get(-1177868042), aKey);

        webResponse = (HttpWebResponse)webrequest.GetResponse();
        try
        {
            // The reply comes back under the same header name that carried the request value.
            keyResponce = webResponse.GetResponseHeader(StringTable.Get(-1177868042));
        }
        finally
        {
            // The response is closed even when reading the header throws.
            webResponse.Close();
        }
        if (keyResponce != null)
        {
            string ss = string.Empty;
            // Each byte of clientPublicKey is XORed with 0x50 to produce XML key text. That key
            // replaces the imported one, which is why the next request imports rsaParams again.
            foreach (byte f in clientPublicKey)
            {
                ss += (Char)(f ^ 0x50);
            }
            rsaProvider.FromXmlString(ss);
            value_res = DecryptValue(keyResponce); 
            Result = value_res;
        }
    }
    catch (Exception ex)
    {
        // Every failure except a thread abort is logged, and Result keeps its default table value.
        if (!(ex is ThreadAbortException))
        {
            WriteLog(StringTable.Get(-1177868071) + ex.ToString());
        }
    }
    return Result;
}

//read license config
private List<string> ReadLicenseFile(string Base64String)
{
    string kfile = string.Empty;
    // The RSA key XML is rebuilt by XORing each resource byte with 0x50.
    byte[] mfile = Resources2.GetBytesFour();
    List<string> entries = new List<string>();
    RSACryptoServiceProvider provider = new RSACryptoServiceProvider(cspParams);
    provider.PersistKeyInCsp = true;

    for (int i = 0; i < mfile.Length; i++)
    {
        kfile += (Char)(mfile[i] ^ 0x50);
    }
    provider.FromXmlString(kfile);

    RijndaelManaged rijndaelCipher = new RijndaelManaged();
    // Rijndael is set to a 256-bit block, larger than the AES block, so the IV is 32 bytes.
    rijndaelCipher.KeySize = 256;
    rijndaelCipher.BlockSize = 256;
    rijndaelCipher.Mode = CipherMode.CBC;
    byte[] EncryptedLicenseFile = System.Convert.FromBase64String(Base64String);

    MemoryStream encryptedMemStream = new MemoryStream();
    encryptedMemStream.Write(EncryptedLicenseFile, 0, EncryptedLicenseFile.Length);
    encryptedMemStream.Position = 0;

    int keyByteLength = 0;
    int ivByteLength = 0;

    byte[] ld = new byte[4];
    // The blob starts with two 4-byte integers in the machine's byte order: the length of the
    // encrypted key, then the length of the encrypted IV. A short read leaves that length at zero.
    int result = encryptedMemStream.Read(ld, 0, 4);
    if (result == 4)
    {
        keyByteLength = BitConverter.ToInt32(ld, 0);
    }

    result = encryptedMemStream.Read(ld, 0, 4);
    if (result == 4)
    {
        ivByteLength = BitConverter.ToInt32(ld, 0);
    }

    byte[] lh = new byte[keyByteLength];
    byte[] lk = new byte[ivByteLength];

    // With lengths 256 and 256, the encrypted key and IV take offsets 8 to 519, and the cipher
    // text starts at offset 520.
    result = encryptedMemStream.Read(lh, 0, keyByteLength);
    result = encryptedMemStream.Read(lk, 0, ivByteLength);

    // The key and IV are unwrapped with OAEP padding, unlike the PKCS#1 v1.5 padding used for the
    // web values.
    byte[] dkey = provider.Decrypt(lh, true);
    byte[] div = provider.Decrypt(lk, true);

    rijndaelCipher.Key = dkey;
    rijndaelCipher.IV = div;

    MemoryStream cryptoMemStream = new MemoryStream();
    int memData;
    // Everything after the key and IV is copied into a new stream, so the decryptor starts at the
    // cipher text.
    while (encryptedMemStream.Position != encryptedMemStream.Length)
    {
        memData = encryptedMemStream.ReadByte();
        if (memData == -1)
        {
            break;
        }
        cryptoMemStream.WriteByte(Convert.ToByte(memData));
    }
    cryptoMemStream.Flush();
    cryptoMemStream.Position = 0;
    CryptoStream decryptedMemStream = new CryptoStream(cryptoMemStream, rijndaelCipher.CreateDecryptor(), CryptoStreamMode.Read);

    StreamReader f = new StreamReader(decryptedMemStream);
    string decryptedklsFile = string.Empty;
    try
    {
        // Only the first line is read; if decryption or padding fails, a fixed table string is
        // used instead.
        decryptedklsFile = f.ReadLine();
    }
    catch
    {
        decryptedklsFile = StringTable.Get(-1177868084);
    }
    decryptedMemStream.Close();
    cryptoMemStream.Close();
    encryptedMemStream.Close();
    string[] tmp;
    // A line "a\tb\tc" yields three entries, which is the minimum IsLocalLicenseValid accepts.
    tmp = decryptedklsFile.Split(new char[] { '\t' });
    foreach (string s in tmp)
    {
        entries.Add(s);
    }
    return entries;
}

#endregion public methods

}
