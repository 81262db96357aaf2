/*
 * Registers and renews a product license with a remote ELS service, and keeps local license state
 * in an HKLM registry subkey and in an encrypted license file under the install path. GetLicense
 * handles first registration from a master license key. It decodes and checks the key, collects
 * machine data, encrypts a request under a fresh session key and calls ELSConnector. It then
 * decrypts, parses, signature-checks and stores the returned license, or falls back to a grace
 * period. ValidateLicense reloads the stored file on later runs, checks expiry and uses the
 * license's call-home phases to decide whether a renewal is due; CallHome runs the same request
 * cycle with method Renew when it is. Registry values named time, LicenseKey, elstime and
 * CallhomeSuccess carry state between calls, and mails to the admin user report each state change.
 */
using System;
using System.Management;
using System.Collections;
using System.Net;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.Lib;
using System.Net.Sockets;
using System.IO;
using Microsoft.Win32;
using System.Xml;
using System.Reflection;
using System.Configuration;
using System.Text;

namespace QuaviRa
{
    /// <summary>
    /// Implementation of IMinonexLicenseManager  interface
    /// </summary>
    public class NewLicenseManager : IMinonexLicenseManager
    {
        #region __("To be translated in Common Resource File")
        /// <summary>
        /// Returns its argument unchanged, so message IDs and English texts passed through it reach
        /// ResponseMessage and the mails exactly as written.
        /// </summary>
        public static string _(string str)
        {
            return str;
        }
        #endregion

        #region local variables
        /// <summary>
        /// Whole seconds since 1970-01-01 UTC of the latest request built by DataToEncrypt. The
        /// same value is copied into the license's EncryptionTime, and each new request overwrites
        /// it.
        /// </summary>
        int UTCTIme = 0;
        #endregion

        #region CTOR

        /// <summary>
        /// Does no setup. UTCTIme is the only instance state; everything else lives in the
        /// registry, the license file and the License object passed to each method.
        /// </summary>
        public NewLicenseManager()
        {
        }

        #endregion

        #region License Methods

        /// <summary>
        /// To get license object
        /// </summary>
        /// <param name="licenseObj"></param>
        public void GetLicense(ref License licenseObj)
        {

            // Only a License whose CallhomeMethod is Register is processed; any other value leaves
            // the object untouched. Every failure inside lands in the catch below, including the
            // exception thrown for an unexpected response code. That catch maps only three
            // exception types to response codes; for any other exception, ResponseCode keeps
            // whatever value the connector left.
            try
            {

                if (licenseObj.CallhomeMethod == "Register")
                {
                    // The master key is Base32 text decoded with 5 padding bits and then decrypted
                    // by MLKDecryptor. In the resulting bytes, index 4 is checked by
                    // ValidateKeyValues, index 5 becomes DomainCount and index 6 becomes
                    // GracePeriod in days.
                    IMinonexEncoderDecoder b32 = new Base32Decoder();
                    b32.PaddingBits = 5;
                    byte[] encodedData = b32.DecodeData(licenseObj.MasterLicenseKey);
                    IMinonexCryptography masterKeyDecryption = new MLKDecryptor();
                    byte[] keyValues = masterKeyDecryption.DecryptData(encodedData);
                    LocalLog.Info("In GetLicesne - Valid License key", "");
                    // Rejects the key before any machine data is gathered or any network call is
                    // made. It throws InValidMLKException, which the catch turns into response
                    // code 1 and an invalid-key mail.
                    ValidateKeyValues(keyValues);
                    licenseObj.GracePeriod = keyValues[6];
                    licenseObj.DomainCount = keyValues[5].ToString(); ;
                    // Fills the FQDN, host name, IP, MAC, OS and version fields that DataToEncrypt
                    // places into the request. It throws when the registry lacks the server values
                    // or when the MAC cannot be found.
                    GetClientData(ref licenseObj);
                    // A new symmetric session key is made for this request, and the same
                    // symmetricCrypto instance must later decrypt the response that comes back
                    // under it. The session key travels encrypted by LicenseEncryptorDecryptor.
                    // Both blobs are Base64 encoded into ClientData and SessionKey for the
                    // connector.
                    IMinonexCryptography symmetricCrypto = new SymmetricEncryptionDecryption();
                    byte[] dataEncrypted = symmetricCrypto.EncryptData(DataToEncrypt(licenseObj));
                    byte[] sessionKey = symmetricCrypto.ILDKey;
                    LicenseEncryptorDecryptor licenseCrypto = new LicenseEncryptorDecryptor();
                    byte[] encryptedKey = licenseCrypto.EncryptData(sessionKey);
                    IMinonexEncoderDecoder base64 = new Base64EncoderDecoder();
                    string clientDataEncoded = base64.EncodeData(dataEncrypted);
                    string sessionKeyEncoded = base64.EncodeData(encryptedKey);
                    licenseObj.ClientData = clientDataEncoded;
                    licenseObj.SessionKey = sessionKeyEncoded;
                    ELSConnector elsConnector = new ELSConnector();
                    string dataAfterDecryption = string.Empty;
                    string plainTextLicense = string.Empty;
                    LocalLog.Info("Sending Request to ELS server to get new license-----", "");
                    // ELSConnector sends ClientData and SessionKey and reports back through the
                    // License: ResponseData when an answer arrived, a ResponseCode such as 2
                    // otherwise, or an exception such as ELSTimeOutException handled in the catch.
                    elsConnector.CallHome(licenseObj);
                    LocalLog.Info("Got Message from ELS -----", "");
                    if (licenseObj.ResponseData != null)
                    {
                        // The response is decoded in two layers. The outer layer is decrypted with
                        // the session key and holds timeStampUE and productLicense.
                        // RowLicenseParser then replaces ResponseData with the productLicense
                        // text, which is itself Base64 of data encrypted by
                        // LicenseEncryptorDecryptor.
                        string responseString = (string)licenseObj.ResponseData;
                        byte[] decodedData = base64.DecodeData(responseString);
                        byte[] dataDecrypted = symmetricCrypto.DecryptData(decodedData);
                        dataAfterDecryption = System.Text.Encoding.UTF8.GetString(dataDecrypted);
                        RowLicenseParser(dataAfterDecryption, licenseObj);
                        // Saves the inner license blob, still encrypted, to
                        // winlicensing\quaviRa.enc under the install path, overwriting any earlier
                        // file. ValidateLicense reads this file on later runs.
                        StreamWriter testing = new StreamWriter(Path.Combine(GetLicensePath(), "winlicensing", "quaviRa.enc"), false);
                        testing.Write(licenseObj.ResponseData.ToString());
                        testing.Close();
                        testing = null;
                        // Decrypting the inner blob yields the license XML. LicenseParser reads
                        // from it the dates, product, domain limit, call-home phases and
                        // LicenseSignature.
                        byte[] value0 = licenseCrypto.DecryptData(base64.DecodeData(licenseObj.ResponseData.ToString()));
                        plainTextLicense = System.Text.Encoding.UTF8.GetString(value0);
                        LicenseParser(plainTextLicense, licenseObj);
                        // The signature text from the license is passed to SignatureValidator
                        // together with the outer decrypted response bytes. Any exception raised
                        // here sends control to the catch and skips the registry clean-up and the
                        // success mail below.
                        SignatureValidator sg = new SignatureValidator();
                        sg.ResponseData = dataDecrypted;
                        sg.DecryptData(System.Text.Encoding.UTF8.GetBytes(licenseObj.LicenseSignature));
                        LocalLog.Log("All the data from els is valid.......and Got license successfully", "");
                        // After a verified license, the master key and any grace-period start are
                        // removed from the registry. ResponseCode then becomes -200, the value
                        // every success path in this class sets. CallhomeSuccess is created if it
                        // was absent, so later checks see a working connection.
                        DeleteMLKKey();
                        licenseObj.ResponseCode = -200;
                        if (LastCallHomeFailed())
                        {
                            CreateSuccessCallBackKey();
                        }
                        SendRegistrationMail(licenseObj);
                    }
                    else
                    {
                        // Response code 2 from the connector means no license came back, so the
                        // product enters or stays in a grace period. The start mail goes out only
                        // while no time value exists, and CreateGracePeriod records that time only
                        // once. IsProductInGracePeriod then derives the days left from it.
                        if (licenseObj.ResponseCode == 2)
                        {
                            licenseObj.ResponseCode = 2;
                            DeleteSuccessCallBackKey();
                            if (!IsGracePeriodCreated())
                            {
                                SendGracePeriodStartMail(licenseObj);
                            }
                            CreateGracePeriod();
                            IsProductInGracePeriod(ref licenseObj);
                            LocalLog.Log("Not Able to communicated to ELS ---- ", "");

                        }
                        else
                        {
                            // Any other code is treated as bad data. The exception thrown here
                            // reaches the catch below but matches none of the handled types, so
                            // only logging and flag deletion happen, and ResponseCode keeps the
                            // connector's value.
                            LocalLog.Log("Problem getting data" + licenseObj.ResponseCode, "");
                            throw new Exception("Problem with data");
                        }

                    }

                }

            }
            catch (Exception oEx)
            {

                #region CATCH THE EXCEPTION NOT ABLE TO CALL ELS OR BAD INPUT
                // The success flag is removed on every caught failure, so the next successful call
                // is seen as a reestablished connection.
                LocalLog.Log("Problem In Register Call -------  Not able to ELS or internal error", oEx.Message);
                DeleteSuccessCallBackKey();
                // A timeout is handled the same way as response code 2: the grace period is
                // started once, then the days left are computed.
                if (oEx is ELSTimeOutException)
                {
                    licenseObj.ResponseCode = 2;
                    DeleteSuccessCallBackKey();
                    if (!IsGracePeriodCreated())
                    {
                        SendGracePeriodStartMail(licenseObj);
                    }
                    CreateGracePeriod();
                    IsProductInGracePeriod(ref licenseObj);
                    LocalLog.Log("Not Able to communicated to ELS ---- ", "");
                }
                // An invalid key from ValidateKeyValues gives code 1 and sends a mail that lists
                // the key.
                if (oEx is InValidMLKException)
                {
                    SendLicenseKeyInvalidMail(licenseObj);
                    licenseObj.ResponseCode = 1;
                    licenseObj.ResponseMessage = _("MSGID_9035A07");
                    LocalLog.Log("Supplied MLK is not valid", "");
                }
                // Raised by _getRegistryKeyValues when the server values cannot be read. It is
                // reported as code 2 with its own message, and no grace period is started.
                if (oEx is InValidLicenseDataException)
                {
                    licenseObj.ResponseCode = 2;
                    licenseObj.ResponseMessage = _("MSGID_3AC41E84");
                    LocalLog.Log("Data Curropted", "");

                }

                #endregion

            }

        }


        /// <summary>
        /// Reloads the stored license file, verifies it and decides whether a renewal is due, so it
        /// depends on a file written by an earlier successful GetLicense or CallHome. Any failure
        /// ends in code 1 with a renew message: a missing file, a decode or parse error, a
        /// signature exception, or a missing phase entry in IsTimeToCall. Success sets -200.
        /// </summary>
        public void ValidateLicense(ref License licObj)
        {

            try
            {
                StreamReader testing = new StreamReader(Path.Combine(GetLicensePath(), "winlicensing", "quaviRa.enc"));
                string text = testing.ReadToEnd();
                testing.Close();
                // The stored blob is kept in ResponseData because a renewal request built by
                // DataToEncrypt embeds it inside productLicense.
                licObj.ResponseData = text;
                Base64EncoderDecoder b64 = new Base64EncoderDecoder();
                LicenseEncryptorDecryptor lee = new LicenseEncryptorDecryptor();
                byte[] data = lee.DecryptData(b64.DecodeData(text));
                string plainTextLicenseData = System.Text.Encoding.UTF8.GetString(data);
                LicenseParser(plainTextLicenseData, licObj);
                SignatureValidator sg = new SignatureValidator();
                sg.ResponseData = data;
                sg.DecryptData(System.Text.Encoding.UTF8.GetBytes(licObj.LicenseSignature));
                // ExpiryDate was written by LicenseParser with DateTime.ToString, and here it is
                // parsed back with the same current culture and compared with UtcNow. On expiry,
                // the stored elstime is cleared, IsExpired is set and a mail is sent. This branch
                // runs on each validation for as long as the license stays expired.
                if (isLicenseExpired(licObj.ExpiryDate))
                {
                    DeleteFailedTime();
                    licObj.IsExpired = true;
                    licObj.ResponseMessage = _("MSGID_2F0T87B");//"License Expired."
                    SendLicenseExpiryMail(licObj);
                }
                // The renewal schedule is checked only for unexpired licenses. For an expired
                // license, IsCallTime keeps whatever value the object already had.
                if (!licObj.IsExpired)
                {
                    IsTimeToCall(licObj);
                }
                licObj.ResponseCode = -200;
            }
            catch (Exception ex)
            {
                LocalLog.Log("License data is not valid-----" + ex.Message, "");
                licObj.ResponseMessage = _("License data not valid. Renew license.");
                licObj.ResponseCode = 1;
            }
        }

        /// <summary>
        /// Removes the elstime value that FailedTime reads. An absent value is skipped, and any
        /// error, including a missing subkey, is only logged.
        /// </summary>
        private void DeleteFailedTime()
        {
            try
            {
                RegistryKey rkTime = null;
                rkTime = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                if (rkTime.GetValue("elstime") != null)
                {
                    rkTime.DeleteValue("elstime");
                }
                rkTime.Close();
                rkTime = null;

            }
            catch (Exception graceException)
            {
                LocalLog.Log("Error while writting graceperiod time", graceException.Message);
            }

        }


        /// <summary>
        /// Send the client message to the ELS and get the data from els this is only used in renewal call
        /// </summary>
        /// <param name="licObj"></param>
        /// <returns>Boolean</returns>
        public bool CallHome(ref License licObj)
        {
            // Runs ValidateLicense first, which refreshes the License from the stored file and
            // sets IsCallTime. Without a due call time, the method returns false without
            // contacting the server. Only IsCallTime is checked here, not the validation's
            // ResponseCode.
            ValidateLicense(ref licObj);
            if (licObj.IsCallTime)
            {
                //this is to make call to els
                licObj.CallhomeMethod = "Renew"; // set method to renew this is for only renwal call
                // With method Renew, DataToEncrypt appends the stored license that ValidateLicense
                // put in ResponseData. So client data must be gathered and the payload built
                // before ResponseData is cleared below.
                GetClientData(ref licObj);
                // this is to get encrypted data to send to els server
                IMinonexCryptography symmetricCrypto = new SymmetricEncryptionDecryption();
                byte[] dataEncrypted = symmetricCrypto.EncryptData(DataToEncrypt(licObj));
                byte[] sessionKey = symmetricCrypto.ILDKey;
                LicenseEncryptorDecryptor lee = new LicenseEncryptorDecryptor();
                byte[] encryptedKey = lee.EncryptData(sessionKey);
                IMinonexEncoderDecoder base64 = new Base64EncoderDecoder();
                string clientDataEncoded = base64.EncodeData(dataEncrypted);
                string sessionKeyEncoded = base64.EncodeData(encryptedKey);
                licObj.ClientData = clientDataEncoded;
                licObj.SessionKey = sessionKeyEncoded;
                ELSConnector elsConnector = new ELSConnector();
                string dataAfterDecryption = string.Empty;
                string plainTextLicense = string.Empty;
                LocalLog.Log("Calling  ELS Server--------------------------", "");
                // Cleared only after the payload is built, so a non-null value after the connector
                // call can only be the server's answer and not the stored license text.
                licObj.ResponseData = null;
                elsConnector.CallHome(licObj);
                if (licObj.ResponseData != null)
                {
                    LocalLog.Log("Called Successfully Server", "");
                    // Same two-layer decoding as in registration: the outer layer with this
                    // session key, the inner layer with LicenseEncryptorDecryptor. The new blob
                    // then replaces the stored file.
                    string responseString = licObj.ResponseData.ToString();
                    byte[] decodedData = base64.DecodeData(responseString);
                    byte[] dataDecrypted = symmetricCrypto.DecryptData(decodedData);
                    dataAfterDecryption = System.Text.Encoding.UTF8.GetString(dataDecrypted);
                    RowLicenseParser(dataAfterDecryption, licObj);
                    StreamWriter testing = new StreamWriter(Path.Combine(GetLicensePath(), "winlicensing", "quaviRa.enc"), false);
                    testing.Write(licObj.ResponseData.ToString(), false);
                    testing.Close();
                    byte[] value0 = lee.DecryptData(base64.DecodeData(licObj.ResponseData.ToString()));
                    plainTextLicense = System.Text.Encoding.UTF8.GetString(value0);
                    LicenseParser(plainTextLicense, licObj);
                    SignatureValidator sg = new SignatureValidator();
                    sg.ResponseData = dataDecrypted;
                    sg.DecryptData(System.Text.Encoding.UTF8.GetBytes(licObj.LicenseSignature));
                    licObj.ResponseCode = -200;
                    LocalLog.Log("Done the calling and filed saved successfully--------------------------", "");
                    // The success mail is sent only when CallhomeSuccess was absent, that is,
                    // after a failed call or before any success was recorded; the flag is then
                    // set.
                    if (LastCallHomeFailed())
                    {
                        CreateSuccessCallBackKey();
                        SendCallbackSuccessMail(licObj);
                    }
                    return true;
                }
                else
                {
                    // A call with no response data sends the failure mail, using the FailedTime
                    // set by IsTimeToCall, and clears the success flag so the next success sends
                    // the success mail. Exceptions from the connector or from decoding are not
                    // caught in this method and reach the caller.
                    SendCallbackFailedMail(licObj);
                    DeleteSuccessCallBackKey();
                    LocalLog.Log("Problem while calling ELS------------","");
                    return false;
                }
            }
            return false;
        }


        /// <summary>
        /// To check whether call to ELS is required or not
        /// To retrieve master license key from registry 
        /// 
        /// </summary>
        /// <returns></returns>
        public string IsRegisterCall()
        {
            // Returns the stored master key text, or null when no LicenseKey value exists, as is
            // the case after DeleteMLKKey runs on a successful registration. If the subkey itself
            // is missing, OpenSubKey returns null and the next line throws.
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", false);
            string licenseKeyValue = (string)registryKey.GetValue("LicenseKey"); ;
            registryKey.Close();
            if (licenseKeyValue != null)
            {
                return licenseKeyValue;
            }
            return null;
        }

        /// <summary>
        /// To save license object
        /// </summary>
        /// <param name="licenseObj"></param>
        public void SetLicense(ref License licenseObj)
        {
        }


        /// <summary>
        /// Decodes a master key locally, without contacting the server and without the flag check
        /// in ValidateKeyValues. It returns a fresh License describing the key and, when a grace
        /// period is running, its dates and status. Any decode or read failure gives code 1 and an
        /// invalid-key mail.
        /// </summary>
        public License GetMLKDecryptor(string masterLicenseKey)
        {
            License licenseObj = new License();

            try
            {
                IMinonexEncoderDecoder b32 = new Base32Decoder();
                b32.PaddingBits = 5;
                byte[] encodedData = b32.DecodeData(masterLicenseKey);
                IMinonexCryptography masterKeyDecryption = new MLKDecryptor();
                byte[] keyValues = masterKeyDecryption.DecryptData(encodedData);
                licenseObj.DomainCount = Convert.ToString(keyValues[5]);
                // Product is set only when byte 4 equals EPW exactly. For example, 0x01 gives EPW,
                // while 0x03 passes ValidateKeyValues but leaves Product unset here.
                if (keyValues[4] == (byte)MasterLicensevalue.EPW)
                {
                    licenseObj.Product = "EPW";
                }
                licenseObj.GracePeriod = keyValues[6];
                licenseObj.ProductVersion = GetProductVersion();
                // The time value is the grace-period start that CreateGracePeriod writes as text
                // holding seconds since 1970. Example: time 86400 with GracePeriod 7 gives
                // activation 1/2/1970 and expiry 1/9/1970. Once more than 7 whole days have
                // passed, the status becomes Inactive and the end-of-grace mail is sent; exactly 7
                // days does not trigger this.
                string activationTime = GetActivationTime();
                if (activationTime != null)
                {
                    TimeSpan t = TimeSpan.FromSeconds(Convert.ToDouble(activationTime));
                    DateTime current = new DateTime(1970, 1, 1);
                    DateTime startDate = current.Add(t);
                    licenseObj.LicenseActivationDate = startDate.Month + "/" + startDate.Day + "/" + startDate.Year;
                    DateTime endDate = startDate.AddDays(licenseObj.GracePeriod);
                    licenseObj.LicenseExpiryDate = endDate.Month + "/" + endDate.Day + "/" + endDate.Year;
                    DateTime presentDate = DateTime.Now;
                    if (presentDate.Subtract(startDate).Days > licenseObj.GracePeriod)
                    {
                        licenseObj.ProductStatus = "Inactive";
                        SendEndGracePeriodMail(licenseObj);
                        licenseObj.ResponseMessage = _("MSGID_2F0F97B");
                    }
                }
                licenseObj.ResponseCode = -200;
                return licenseObj;
            }
            catch (Exception)
            {
                licenseObj.ResponseCode = 1;
                licenseObj.ResponseMessage = _("MSGID_9035A07");
                SendLicenseKeyInvalidMail(licenseObj);
                return licenseObj;
            }
        }

        #endregion

        #region helper methods
        /// <summary>
        /// This method parses the license data from ELS in XML format
        /// and sets all information on the license object
        /// </summary>
        private void LicenseParser(string dataToParse, License responseLicObj)
        {

            // The license text has sibling top-level elements (licenseDetail and signature), so it
            // is wrapped in a response element to form one XML document. XmlResolver is set to
            // null so that no external resources are fetched during loading.
            string wrapdataToParse = dataToParse.Insert(0, "<response>");
            string finalData = wrapdataToParse.Insert(wrapdataToParse.Length, "</response>");
            Hashtable timeKeys = new Hashtable();
            XmlDocument oDoc = new XmlDocument();
            oDoc.XmlResolver = null;
            oDoc.LoadXml(finalData);
            foreach (XmlNode oRoot in oDoc.ChildNodes)
            {
                //Root Node
                foreach (XmlNode child in oRoot.ChildNodes) //license Node
                {
                    // Only licenseDetail and signature children are read, and other elements are
                    // ignored. Values are copied as text, except createDate and expiryDate, which
                    // arrive as seconds since 1970.
                    if (child.Name == "licenseDetail")
                    {
                        foreach (XmlNode licinfo in child.ChildNodes) //License Node
                        {
                            if (licinfo.Name == "state")//Setting the status of the product active/inactive
                            {
                                responseLicObj.ProductStatus = licinfo.InnerText;
                            }

                            if (licinfo.Name == "createDate")
                            {
                                // Stores the date in two forms: M/D/YYYY in LicenseActivationDate
                                // for display, and DateTime.ToString in ActivationDate, which
                                // IsTimeToCall and the expiryDate branch parse back. Example:
                                // createDate 0 gives 1/1/1970.
                                DateTime dat = GetDateTime(Convert.ToInt32(licinfo.InnerText));
                                responseLicObj.LicenseActivationDate = dat.Month + "/" + dat.Day + "/" + dat.Year;
                                responseLicObj.ActivationDate = dat.ToString();
                            }
                            if (licinfo.Name == "features")
                            {
                                foreach (XmlNode featuresinfo in licinfo.ChildNodes)
                                {
                                    if (featuresinfo.Name == "domainLimit")
                                    {
                                        responseLicObj.DomainCount = featuresinfo.InnerText;
                                    }
                                }
                            }
                            if (licinfo.Name == "productCode")
                            {
                                responseLicObj.Product = licinfo.InnerText;
                            }
                            if (licinfo.Name == "stateMSGID")
                            {
                                responseLicObj.ResponseMessage = licinfo.InnerText;
                            }
                            if (licinfo.Name == "version")
                            {
                                responseLicObj.ProductVersion = licinfo.InnerText;
                            }
                            if (licinfo.Name == "expiryDate")
                            {
                                DateTime dat1 = GetDateTime(Convert.ToInt32(licinfo.InnerText));
                                responseLicObj.LicenseExpiryDate = dat1.Month + "/" + dat1.Day + "/" + dat1.Year;
                                responseLicObj.ExpiryDate = dat1.ToString();
                                // ExpiryDays is computed from ActivationDate, so createDate must
                                // come before expiryDate in the document; otherwise the
                                // ActivationDate the object already held is used. Example:
                                // createDate 0 and expiryDate 31536000 give 1/1/1971 and
                                // ExpiryDays 365.
                                TimeSpan ts = dat1.Subtract(Convert.ToDateTime(responseLicObj.ActivationDate));
                                responseLicObj.ExpiryDays = ts.Days;
                            }
                            if (licinfo.Name == "masterLicense")
                            {
                                responseLicObj.MasterLicenseKey = licinfo.InnerText;
                            }
                            if (licinfo.Name == "phase1CallHome")
                            {
                                // Each call-home phase supplies period and frequency attributes,
                                // which IsTimeToCall later reads as hours. A missing attribute
                                // throws, and a repeated phase element throws because
                                // Hashtable.Add rejects duplicate keys.
                                XmlAttributeCollection attributeCollection = licinfo.Attributes;
                                timeKeys.Add("period1", attributeCollection["period"].InnerText);
                                timeKeys.Add("frequency1", attributeCollection["frequency"].InnerText);


                            }
                            if (licinfo.Name == "phase2CallHome")
                            {
                                XmlAttributeCollection attributeCollection = licinfo.Attributes;
                                timeKeys.Add("period2", attributeCollection["period"].InnerText);
                                timeKeys.Add("frequency2", attributeCollection["frequency"].InnerText);


                            }
                            if (licinfo.Name == "phase3CallHome")
                            {
                                XmlAttributeCollection attributeCollection = licinfo.Attributes;
                                timeKeys.Add("period3", attributeCollection["period"].InnerText);
                                timeKeys.Add("frequency3", attributeCollection["frequency"].InnerText);
                            }
                            if (licinfo.Name == "phase4CallHome")
                            {
                                XmlAttributeCollection attributeCollection = licinfo.Attributes;
                                timeKeys.Add("period4", attributeCollection["period"].InnerText);
                                timeKeys.Add("frequency4", attributeCollection["frequency"].InnerText);
                            }

                        }//License Node
                        // PhaseTable is replaced only when a licenseDetail element is present.
                        // IsTimeToCall expects every period and frequency entry it reads to be in
                        // this table.
                        responseLicObj.PhaseTable = timeKeys;


                    }
                    if (child.Name == "signature")
                    {
                        //set signaturestring
                        responseLicObj.LicenseSignature = child.InnerText;
                    }

                }//License Node
            }
        }

        /// <summary>
        /// Fills the grace-period fields from the registry time value; when no time value exists,
        /// the object is left unchanged. MasterLicenseKey is copied from the registry as well. Days
        /// count as whole days since the stored start. Example with GracePeriod 7: a start 3 days
        /// ago gives GracePeriodTime 4; 7 days ago gives 0 without the over flag; 8 days ago gives
        /// -1 with isGracePeriodTimeOver true. Errors are only logged.
        /// </summary>
        public void IsProductInGracePeriod(ref License licenseObj)
        {

            try
            {
                //To Check that either the product in funtioning mode or server can't connect ELS
                RegistryKey rkTime = null;
                rkTime = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                string timeValue = (string)rkTime.GetValue("time");
                string Keyvalue = (string)rkTime.GetValue("LicenseKey");
                rkTime.Close();
                rkTime = null;
                if (timeValue != null)
                {
                    //retriewing time
                    TimeSpan t = TimeSpan.FromSeconds(Convert.ToDouble(timeValue));
                    DateTime current = new DateTime(1970, 1, 1);
                    DateTime oStartDate = current.Add(t);
                    //we need present date here
                    TimeSpan ts = DateTime.Now.Subtract(oStartDate);
                    licenseObj.MasterLicenseKey = Keyvalue;
                    if (ts.Days == 0)
                    {
                        licenseObj.GracePeriodTime = licenseObj.GracePeriod;
                    }
                    else
                    {
                        licenseObj.GracePeriodTime = licenseObj.GracePeriod - ts.Days;
                    }
                    if (ts.Days > licenseObj.GracePeriod)
                    {
                        licenseObj.isGracePeriodTimeOver = true;
                    }
                    licenseObj.IsGracePeriod = true;
                }

            }
            catch
            {
                LocalLog.Log("Error in Product In grace period method", "");


            }
        }

        /// <summary>
        ///  To check whether license is expired or not
        /// </summary>
        /// <returns>True : license is expired</returns>
        /// <returns>False : license is not expired</returns>
        private bool isLicenseExpired(string expiryDate)
        {
            // Now or past counts as expired, so an expiry equal to UtcNow returns true. The string
            // is parsed with the current culture, has no time zone of its own, and is compared
            // directly with UtcNow.
            DateTime expiryDateUTC = Convert.ToDateTime(expiryDate);
            if (expiryDateUTC > DateTime.UtcNow)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// to parse response for minonex license info packet
        /// </summary>
        /// <param name="dataToparse"></param>
        private void RowLicenseParser(string dataToparse, License licesenObj)
        {
            // Reads the outer response that was decrypted with the session key. timeStampUE
            // becomes EncryptionTime and productLicense replaces ResponseData. Without a
            // productLicense element, ResponseData keeps its previous value, and the callers pass
            // that value on to the inner decryption.
            string wrapData = dataToparse.Insert(0, "<response>");
            string finalData = wrapData.Insert(wrapData.Length, "</response>");
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(finalData);
            foreach (XmlNode oRoot in doc.ChildNodes)
            {
                //Root Node
                foreach (XmlNode licenseNode in oRoot)
                {
                    if (licenseNode.Name == "timeStampUE")
                    {
                        licesenObj.EncryptionTime = Convert.ToInt32(licenseNode.InnerText);
                    }
                    if (licenseNode.Name == "productLicense")
                    {
                        licesenObj.ResponseData = licenseNode.InnerText;
                    }
                }
            }
        }

        #endregion

        #region Data Collection Methods

        /// <summary>
        /// To get data on the machine
        /// </summary>
        public void GetClientData(ref License licenseObj)
        {
            // HostName is the first label of the registry FQDN; for example, host.example.local
            // gives host, and an FQDN without dots is used whole. The MAC is looked up by the
            // registry IP, so that IP must appear in ipconfig output. Product is overwritten with
            // a fixed name string, replacing any value parsed from a license.
            Hashtable ht = _getRegistryKeyValues();
            licenseObj.FQDN = ht["ServerFQDN"].ToString();
            char[] delimiterChar1 = { '.' };
            string[] splittedFQDN = licenseObj.FQDN.Split(delimiterChar1);
            licenseObj.HostName = splittedFQDN[0];
            licenseObj.IPAddress = ht["ServerIP"].ToString();
            licenseObj.MACAddress = _getNetworkCardMACAddress(licenseObj.IPAddress);;
            string[] osInfo = _getOSOnMachine();
            licenseObj.OperatingSystem = osInfo[0];
            licenseObj.Product = "Minonex Pro for Windows";
            licenseObj.ProductVersion = GetProductVersion();
            licenseObj.OsVersion = osInfo[1];

        }
        /// <summary>
        /// Validates the keyValues Mask 
        /// </summary>
        /// <param name="keyValues"></param>
        private void ValidateKeyValues(byte[] keyValues)
        {

            // Only the lowest bit of byte 4 is tested: 0x01 or 0x03 pass, while 0x00 or 0x02 throw
            // InValidMLKException. No other byte is checked here, and an array shorter than five
            // bytes throws IndexOutOfRangeException instead.
            int value1 = 1 & keyValues[4];
            if (1 != (value1))
            {
                LocalLog.Log("Invalid License Key", "");
                throw new InValidMLKException("Invalid MLK");
            }
        }

        /// <summary>
        /// Builds the plain request XML that the callers encrypt with the session key. The
        /// timestamp is seconds since 1970 UTC, rounded by Convert.ToInt32 and stored in both
        /// UTCTIme and EncryptionTime. Convert.ToInt32 throws OverflowException once the count
        /// passes Int32.MaxValue.
        /// </summary>
        private byte[] DataToEncrypt(License inputObject)
        {
            TimeSpan ts;
            DateTime currentTime = DateTime.UtcNow;
            ts = currentTime.Subtract(new DateTime(1970, 1, 1));
            UTCTIme = Convert.ToInt32(ts.TotalSeconds);
            inputObject.EncryptionTime = UTCTIme;
            string StringUTCTime = UTCTIme.ToString();
            // featureCode is always sent empty, and domains comes from ActualDomainCount, not from
            // the DomainCount taken from the key.
            string rawData = "<data><method>" + inputObject.CallhomeMethod + "</method>"
                                    + "<productName>" + inputObject.Product + "</productName>"
                                    + "<productVersion>" + inputObject.ProductVersion + "</productVersion>"
                                    + "<serverOS>" + inputObject.OperatingSystem + "</serverOS>"
                                    + "<serverOSVersion>" + inputObject.OsVersion + "</serverOSVersion>"
                                    + "<timeStampUE>" + UTCTIme + "</timeStampUE>"
                                    + "<MACAddress>" + inputObject.MACAddress + "</MACAddress>"
                                    + "<ipAddress>" + inputObject.IPAddress + "</ipAddress>"
                                    + "<FQDN>" + inputObject.FQDN + "</FQDN>"
                                    + "<featureCode>" + "" + "</featureCode>"
                                    + "<domains>" + inputObject.ActualDomainCount + "</domains>"
                                    + "<masterLicense>" + inputObject.MasterLicenseKey + "</masterLicense>";
            // Only a Renew request carries the stored license, wrapped in a license element with
            // version 3.0 inside productLicense; a Register request ends after masterLicense.
            if (inputObject.CallhomeMethod == "Renew")
            {
                rawData = rawData + "<productLicense>" + "<license version=\"3.0\">"
                                + inputObject.ResponseData + "</license></productLicense>" + "</data>";

            }
            else
            {
                rawData = rawData + "</data>";
            }
            // whole data is ready to encrypt
            byte[] toSend = System.Text.Encoding.UTF8.GetBytes(rawData);
            return toSend;
        }

        /// <summary>
        /// To set a "key" value for "value"
        /// </summary>
        /// <param name="key"></param>
        /// <param name="keyValue"></param>

        private void _setRegistryKeyValue(string key, string keyValue)
        {
            // Writes one string value into the shared subkey. Every error is swallowed, and the
            // key is closed in finally when it was opened.
            RegistryKey VPSReg = null;
            try
            {
                VPSReg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                VPSReg.SetValue(key, keyValue);
            }
            catch (Exception)
            {

            }
            finally
            {
                if (VPSReg != null)
                {
                    VPSReg.Close();
                    VPSReg = null;
                }
            }
        }

        /// <summary>
        /// To get the server registry key values
        /// </summary>
        /// <returns></returns>
        private Hashtable _getRegistryKeyValues()
        {
            // Returns a table with ServerFQDN and ServerIP, where either may be null if the value
            // is absent; GetClientData then calls ToString on both. A read failure is rethrown as
            // InValidLicenseDataException, which GetLicense maps to code 2.
            RegistryKey VPSReg = null;
            try
            {
                VPSReg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance");
                string serverIP = (string)VPSReg.GetValue("ServerIP");
                string FQDN = (string)VPSReg.GetValue("ServerFQDN");
                Hashtable registryValue = new Hashtable();
                registryValue.Add("ServerFQDN", FQDN);
                registryValue.Add("ServerIP", serverIP);
                return registryValue;
            }
            catch (Exception regKeyValuesExp)
            {
                LocalLog.Log("Error while getting client data", regKeyValuesExp.Message);
                throw new InValidLicenseDataException("Not able to get client data");
            }
            finally
            {
                VPSReg.Close();
                VPSReg = null;
            }
        }

        /// <summary>
        /// To retrieve the MAC address
        /// </summary>
        /// <param name="IpAddress"></param>
        /// <returns></returns>
        private string _getNetworkCardMACAddress(string IpAddress)
        {
            // Takes the MAC from ipconfig /all text. It finds the adapter's IP, takes the last
            // Physical Address label before it, cuts that slice at DHCP Enabled and splits it on
            // dots and colons. Piece 10 is expected to be the address that follows the label's dot
            // leaders and colon, so the result depends on ipconfig's exact layout. If the IP is
            // not found, Substring throws, and the failure becomes MACAddressRetrievalException.
            string MACAddress = null;
            try
            {
                string networkAdapter = Minonex.Lib.Backend.Util.Run("Ipconfig", "/all", "", null, 200);

                int ipIndex = networkAdapter.IndexOf(IpAddress);
                string trimPortion = networkAdapter.Substring(0, ipIndex);
                LocalLog.Log("After parse");
                int macindex = trimPortion.LastIndexOf("Physical Address");
                string macpoertion = networkAdapter.Substring(macindex, ipIndex - macindex);
                int dhcpEnableindex = macpoertion.IndexOf("DHCP Enabled");
                macpoertion = macpoertion.Substring(0, dhcpEnableindex);
                char[] charSep = {'.', ':'};
                string[] macPortion = macpoertion.Trim().Split(charSep);
                LocalLog.Log(macPortion[10].Trim());
                MACAddress = macPortion[10].Trim();
            }
            catch (Exception macException)
            {
                LocalLog.Log("Problem In NetworkAdapter", new object[] { macException.Message, "Not Able to get NetworkAdapter" });
                throw new MACAddressRetrievalException("Failed To retrieve MAC Address");
            }
            return MACAddress;
        }
        /// <summary>
        /// Used WMI
        /// </summary>
        /// <returns>string[0] OS Name and string[1] OS Version</returns>
        private string[] _getOSOnMachine()
        {

            string[] osStuff = new string[2];


            // Queries WMI Win32_OperatingSystem for Caption and Version. With several instances
            // the last one wins, and with none both entries stay null.
            ManagementClass oOs = new ManagementClass("Win32_OperatingSystem");

            ManagementObjectCollection oObject = oOs.GetInstances();

            foreach (ManagementObject info in oObject)
            {
                #region parseWMI Output

                osStuff[0] = info["Caption"].ToString();
                osStuff[1] = info["Version"].ToString();

                #endregion
            }

            return osStuff;
        }


        /// <summary>
        /// To get the host name
        /// </summary>
        /// <returns>Server Host Name</returns>
        private string _getHostName()
        {
            // Returns the DNS host name of the local machine, whereas GetClientData derives
            // HostName from the registry FQDN.
            string hostName = Dns.GetHostName();
            return hostName;
        }

        #endregion
        /// <summary>
        /// This method makes the list of CallTime and returns it
        /// </summary>
        /// <param name="period"></param>
        /// <param name="frequency"></param>
        /// <param name="start"></param>
        /// <param name="callhomelist"></param>
        private void CreateCallhomeList(int period, int frequency, DateTime start, ref ArrayList callhomelist)
        {
            // Appends call times every frequency hours after start, for period / frequency steps
            // using integer division. Example: period 24 and frequency 6 add start+6h, +12h, +18h
            // and +24h, while period 10 and frequency 4 add only +4h and +8h. Frequency 0 throws
            // DivideByZeroException. DateTime is a value type, so advancing start does not move
            // the caller's date.
            int iterations = period / frequency;
            for (int i = 0; i < iterations; i++)
            {
                start = start.AddHours(frequency);
                callhomelist.Add(start);
            }


        }

        /// <summary>
        ///  To check if now is the time for    call home or not.
        /// </summary>
        private void IsTimeToCall(License licenseObj)
        {
            // Builds one schedule list from the four phases, starting from the license's
            // ActivationDate. Phase 1 counts from that date, and the later phases count from the
            // activation date plus period1 hours. Example: activation at midnight with period1 24
            // and frequency1 12 gives noon and the next midnight for phase 1.
            DateTime StartDate = Convert.ToDateTime(licenseObj.ActivationDate);
            ArrayList callhomelist = new ArrayList();
            CreateCallhomeList(Convert.ToInt32(licenseObj.PhaseTable["period1"].ToString()), Convert.ToInt32(licenseObj.PhaseTable["frequency1"].ToString()), StartDate, ref callhomelist);
            DateTime start = StartDate.AddHours(Convert.ToInt32(licenseObj.PhaseTable["period1"].ToString()));
            CreateCallhomeList(Convert.ToInt32(licenseObj.PhaseTable["period2"].ToString()), Convert.ToInt32(licenseObj.PhaseTable["frequency2"].ToString()), start, ref callhomelist);
            DateTime start1 = StartDate.AddHours(Convert.ToInt32(licenseObj.PhaseTable["period1"].ToString()));
            CreateCallhomeList(Convert.ToInt32(licenseObj.PhaseTable["period3"].ToString()), Convert.ToInt32(licenseObj.PhaseTable["frequency3"].ToString()), start1, ref callhomelist);
            DateTime start2 = StartDate.AddHours(Convert.ToInt32(licenseObj.PhaseTable["period1"].ToString()));
            CreateCallhomeList(Convert.ToInt32(licenseObj.PhaseTable["period4"].ToString()), Convert.ToInt32(licenseObj.PhaseTable["frequency3"].ToString()), start2, ref callhomelist);
            // The chosen call time is the last entry, in list order, that lies before UtcNow. If
            // no entry has passed yet, the method returns and IsCallTime stays unchanged.
            DateTime currentTime = DateTime.UtcNow;
            string timeStamp = FailedTime();
            string calltime = "";
            for (int i = 0; i < callhomelist.Count; i++)
            {
                if (currentTime > (DateTime)callhomelist[i])
                {
                    calltime = callhomelist[i].ToString();
                }
            }
            if (calltime == "")
            {

                return; // its not time to call


            }
            // With no stored elstime, the chosen time triggers a call; otherwise only a chosen
            // time later than the stored one does. Both strings are parsed with the current
            // culture. FailedTime on the License is set to the chosen time, and the call-home
            // mails later show it.
            if (timeStamp == null)
            {
                licenseObj.IsCallTime = true;
                licenseObj.FailedTime = calltime;

            }
            else
            {
                if (Convert.ToDateTime(timeStamp) < Convert.ToDateTime(calltime))
                {
                    licenseObj.IsCallTime = true;
                    licenseObj.FailedTime = calltime;
                }

            }

        }
        /// <summary>
        /// returns the datetime
        /// </summary>
        /// <param name="totalSeconds"></param>
        /// <returns></returns>
        private DateTime GetDateTime(int totalSeconds)
        {
            // Converts seconds since 1970-01-01 to a DateTime of unspecified kind; for example,
            // 86400 gives 1970-01-02 00:00. Negative input gives dates before 1970.
            TimeSpan t = TimeSpan.FromSeconds(totalSeconds);
            DateTime current = new DateTime(1970, 1, 1);
            DateTime date = current.Add(t);
            return date;

        }

        /// <summary>
        /// To retrieve the path of the license folder
        /// </summary>
        /// <returns></returns>
        private string GetLicensePath()
        {
            // Returns the InstallPath registry value, null when that value is absent, or empty
            // text on any error. With empty text, the callers' Path.Combine gives a path relative
            // to the working directory; with null, Path.Combine throws.
            try
            {
                RegistryKey reg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", false);
                string path = (string)reg.GetValue("InstallPath");
                reg.Close();
                return path;
            }
            catch (Exception)
            {
                return "";
            }
        }
        #region Registry Key Methods
        /// <summary>
        /// To delete the masterlicensekey when succesfully registered
        /// </summary>
        private void DeleteMLKKey()
        {
            // Runs after a verified registration. Removing LicenseKey makes IsRegisterCall return
            // null. Removing time makes IsGracePeriodCreated return false, so a later failure
            // starts a fresh grace period. Errors are only logged.
            try
            {
                RegistryKey regGrace = null;
                regGrace = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                if (regGrace.GetValue("LicenseKey") != null)
                {
                    regGrace.DeleteValue("LicenseKey");
                }
                if (regGrace.GetValue("time") != null)
                {
                    regGrace.DeleteValue("time");
                }
                regGrace.Close();
                regGrace = null;
            }
            catch (Exception e)
            {
                LocalLog.Log("Error in deleting License Key info", e.Message);
            }
        }

        /// <summary>
        /// To Create grace period
        /// </summary>
        private void CreateGracePeriod()
        {
            // Records the grace-period start only when no time value exists, so repeated failures
            // keep the first start. The value is seconds since 1970 from the local clock, as a
            // double; SetValue stores it as text, which GetActivationTime and
            // IsProductInGracePeriod read back as a string and parse.
            try
            {
                RegistryKey regGrace = null;
                regGrace = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                if (regGrace.GetValue("time") == null)
                {
                    TimeSpan t = DateTime.Now.Subtract(new DateTime(1970, 1, 1));
                    regGrace.SetValue("time", t.TotalSeconds);
                }
                regGrace.Close();
                regGrace = null;
            }
            catch (Exception graceException)
            {
                LocalLog.Log("Error while writting graceperiod time", graceException.Message);
            }

        }

        /// <summary>
        /// To get the product version
        /// </summary>
        /// <returns>version succeessfull operation</returns>
        private string GetProductVersion()
        {
            try
            {
                string dllPath = Path.Combine(GetLicensePath(), "cp", "admin", "bin", "cp.dll");
                Assembly assembly = Assembly.LoadFrom(dllPath);
                string version = assembly.GetName().Version.ToString();
                int currentPos = version.LastIndexOf(".");
                return version.Substring(0, currentPos);
            }
            catch (Exception vpsEx)
            {
                LocalLog.Log("problem retrieving dll version" + vpsEx.Message, "");
                return _("problem retrieving dll version");
            }
        }

        /// <summary>
        /// to get the activation time
        /// </summary>
        /// <returns>activation time</returns>
        private string GetActivationTime()
        {

            // Returns the grace-period start text, or null when none has been recorded;
            // GetMLKDecryptor skips its date logic when this is null.
            RegistryKey rkTime = null;
            rkTime = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance");
            string timeValue = (string)rkTime.GetValue("time");
            rkTime.Close();
            rkTime = null;
            return timeValue;

        }

        private string FailedTime()
        {
            //Retriewing time
            RegistryKey rkTime = null;
            // Returns the stored elstime text, or null when absent. IsTimeToCall parses it as a
            // date and compares it with the scheduled call times.
            rkTime = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance");
            string timeValue = (string)rkTime.GetValue("elstime");
            rkTime.Close();
            rkTime = null;
            return timeValue;
        }


        #endregion

        #region Mail Methods 
        /// <summary>
        /// All the mail methods follow one pattern. They refresh machine data, build a login link
        /// from ServerFQDN, look up the admin address and full name, and send only when the address
        /// is non-empty. Any exception is logged and dropped, so mail problems are not raised to
        /// the license flow that called them.
        /// </summary>
        private void SendRegistrationMail(License objLicense)
        {

            SendMail sendMailObj = null;
            string sendTo = "";
            string subject = "";
            string toaddress = "";
            string body = "";
            string LoginURL = "";
            string name = "";
            try
            {
                LocalLog.Log("Sending License Registration Mail");
                GetClientData(ref objLicense);

                RegistryKey objReg = null;
                objReg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                // Both the login link and the display part of the recipient come from the registry
                // ServerFQDN. The registration date shown is ActivationDate as LicenseParser set
                // it.
                LoginURL = "https://" + objReg.GetValue("ServerFQDN");

                this.GetUserInfoForMail(ref toaddress, ref name);

                if (!toaddress.Equals(""))
                {
                    sendTo = objReg.GetValue("ServerFQDN") + "<" + toaddress + ">";
                    subject = String.Format("Minonex Pro on {0} successfully registered with Minonex License Server",
                                            objLicense.IPAddress);
                    body = String.Format("Dear {0}", name);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += String.Format("Thank you for installing Minonex Pro for Windows. The Minonex Pro for Windows {0} installation on the server {1} has been successfully registered with Minonex License Server.", objLicense.ProductVersion, objLicense.IPAddress);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += "Details of the installation are as follows:";
                    body = body + Environment.NewLine + Environment.NewLine;
                    body = body + "Server name:" + objLicense.HostName;
                    body += Environment.NewLine;
                    body = body + "Server IP:" + objLicense.IPAddress;
                    body += Environment.NewLine;
                    body = body + "Server MAC address:" + objLicense.MACAddress;
                    body += Environment.NewLine;
                    body = body + "Date of registration: " + objLicense.ActivationDate;
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += "To log in to the control panel, use the following link:";
                    body += Environment.NewLine;
                    body += LoginURL;
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += "To provide feedback, report defects, or submit new feature requests, visit our online feedback system at: http://www.vendor.example/about/feedback.asp";
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += "To contact Minonex technical support, visit our support site at: http://onlinesupport.vendor.example";
                    string encodingType = GetEncodingTypeForSendmail();
                    sendMailObj = new SendMail(sendTo, toaddress, subject, body, encodingType);
                    sendMailObj.Send();
                }
            }
            catch
            {
                LocalLog.Log("Error While Sending License Registration Mail");

            }
        }

        private string GetEncodingTypeForSendmail()
        {
            // Reads the Settings row for ouid 1 from the local configuration database, over a
            // Windows-authenticated connection to the server named after this machine. It parses
            // the row into an EDictionary and returns its encodingType entry. Any failure returns
            // empty text, which is then passed to SendMail as the encoding.
            System.Data.SqlClient.SqlConnection oCon = null;
            EDictionary settings = new EDictionary();
            string encodingType = "";

            try
            {

                oCon = new System.Data.SqlClient.SqlConnection(String.Format("Connect Timeout=90;Data Source={0};Initial Catalog=Minonex_WVH_Configuration;Trusted_Connection=Yes", System.Environment.MachineName));
                oCon.Open();

                System.Data.SqlClient.SqlCommand oCmd = new System.Data.SqlClient.SqlCommand();
                oCmd.Connection = oCon;

                oCmd.CommandText = "select data from OUconfig where Name='Settings' and Category = 'None' and ouid=1";

                object dataStr = oCmd.ExecuteScalar().ToString();
                settings = new EDictionary((string)dataStr);

                encodingType = ((string)settings["encodingType"]);

                oCon.Close();
            }
            catch (Exception ex)
            {
                LocalLog.Log("Problem in User Info" + ex.Message);

            }
            finally
            {
                if (oCon.State == System.Data.ConnectionState.Open)
                {
                    oCon.Close();
                }
            }
            return encodingType;
        }
        /// <summary>
        /// Reports ActivationDate and ExpiryDate as parsed from the stored license. ValidateLicense
        /// calls it each time an expired license is validated.
        /// </summary>
        private void SendLicenseExpiryMail(License objLicense)
        {

            SendMail sendMailObj = null;
            string sendTo = "";
            string subject = "";
            string toaddress = "";
            string body = "";
            string LoginURL = "";
            string name = "";
            try
            {
                LocalLog.Log("Sending License Expiry Mail");
                GetClientData(ref objLicense);

                RegistryKey objReg = null;
                objReg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                LoginURL = "https://" + objReg.GetValue("ServerFQDN");

                GetUserInfoForMail(ref toaddress, ref name);

                if (!toaddress.Equals(""))
                {
                    sendTo = objReg.GetValue("ServerFQDN") + "<" + toaddress + ">";
                    subject = String.Format("Minonex Pro on {0} deactivated: license expired",
                                            objLicense.IPAddress);
                    body = String.Format("Dear {0}", name);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += String.Format("The Minonex Pro for Windows {0} installation on the server {1} has been deactivated because the license has expired.", objLicense.ProductVersion, objLicense.IPAddress);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += "Details of the installation are as follows:";
                    body = body + Environment.NewLine + Environment.NewLine;
                    body = body + "Server name:" + objLicense.HostName;
                    body += Environment.NewLine;
                    body = body + "Server IP:" + objLicense.IPAddress;
                    body += Environment.NewLine;
                    body = body + "Server MAC address:" + objLicense.MACAddress;
                    body += Environment.NewLine;
                    body += String.Format("Date of registration: {0}", objLicense.ActivationDate);
                    body += Environment.NewLine;
                    body += String.Format("License expired on: {0}", objLicense.ExpiryDate);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += String.Format("To reactivate the product, go to {0}, login with administrator credentials, and register the product with a valid license key.", LoginURL);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += String.Format("You can renew your license through {0} or through your company’s liaison to Minonex.", "https://buy.vendor.example");

                    string encodingType = GetEncodingTypeForSendmail();
                    sendMailObj = new SendMail(sendTo, toaddress, subject, body, encodingType);
                    sendMailObj.Send();
                }
            }
            catch
            {
                LocalLog.Log("Error While Sending License Expiry Mail");

            }
        }

        /// <summary>
        /// Called only while no grace-period start has been recorded. The grace range in the body
        /// starts at ActivationDate when that is non-empty and otherwise at UtcNow, and it ends
        /// GracePeriod days later.
        /// </summary>
        private void SendGracePeriodStartMail(License objLicense)
        {

            SendMail sendMailObj = null;
            string sendTo = "";
            string subject = "";
            string toaddress = "";
            string body = "";
            string LoginURL = "";
            string name = "";
            try
            {
                LocalLog.Log("Sending Grace Period Start Mail");
                GetClientData(ref objLicense);

                RegistryKey objReg = null;
                objReg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                LoginURL = "https://" + objReg.GetValue("ServerFQDN");

                GetUserInfoForMail(ref toaddress, ref name);

                if (!toaddress.Equals(""))
                {
                    sendTo = objReg.GetValue("ServerFQDN") + "<" + toaddress + ">";
                    subject = String.Format("Minonex Pro on {0} failed to register: activated for a 7 day grace period",
                                            objLicense.IPAddress);
                    body = String.Format("Dear {0}", name);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += String.Format("The Minonex Pro for Windows {0} installation on the server {1} failed to contact Minonex License Server for registration. The product has been activated for a grace period of 7 days. During this period, the product will continue to try to contact Minonex License Server. At the end of the grace period, the product will be deactivated if it has not been able to contact Minonex License Server.", objLicense.ProductVersion, objLicense.IPAddress);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += "Details of the installation are as follows:";
                    body = body + Environment.NewLine + Environment.NewLine;
                    body = body + "Server name:" + objLicense.HostName;
                    body += Environment.NewLine;
                    body = body + "Server IP:" + objLicense.IPAddress;
                    body += Environment.NewLine;
                    body = body + "Server MAC address:" + objLicense.MACAddress;
                    body += Environment.NewLine;
                    // ActivationDate must parse as a date here. For example, 1/2/1970 with
                    // GracePeriod 7 shows a range ending 1/9/1970; a parse failure drops the whole
                    // mail through the catch.
                    if (!objLicense.ActivationDate.ToString().Equals(""))
                    {
                        if (!objLicense.GracePeriod.ToString().Equals(""))
                        {
                            body = body + String.Format("Date of registration: Not registered. Product on grace period from {0} to {1}.", objLicense.ActivationDate.ToString(), DateTime.Parse(objLicense.ActivationDate).AddDays(objLicense.GracePeriod).ToString());
                            body = body + Environment.NewLine + Environment.NewLine;
                        }
                    }
                    else
                    {
                        body = body + String.Format("Date of registration: Not registered. Product on grace period from {0} to {1}.", DateTime.UtcNow.ToString(), DateTime.UtcNow.AddDays(objLicense.GracePeriod).ToString());
                        body = body + Environment.NewLine + Environment.NewLine;

                    }
                    body += String.Format("To ensure that the product is not deactivated, ensure that the server can access Minonex License Server through the Internet. To register the product manually, go to {0}, login with administrator credentials, and register the product with a valid license key.", LoginURL);

                    string encodingType = GetEncodingTypeForSendmail();
                    sendMailObj = new SendMail(sendTo, toaddress, subject, body, encodingType);
                    sendMailObj.Send();
                }
            }
            catch (Exception ex)
            {
                LocalLog.Log("Error While Sending Grace Start Mail");
            }
        }

        /// <summary>
        /// Called from GetMLKDecryptor once more than GracePeriod whole days have passed since the
        /// recorded start. The body builds the grace range from ActivationDate and shows ExpiryDate
        /// as the deactivation date.
        /// </summary>
        private void SendEndGracePeriodMail(License objLicense)
        {

            SendMail sendMailObj = null;
            string sendTo = "";
            string subject = "";
            string toaddress = "";
            string body = "";
            string LoginURL = "";
            string name = "";
            try
            {
                LocalLog.Log("Sending Grace Period End Mail");
                GetClientData(ref objLicense);

                RegistryKey objReg = null;
                objReg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                LoginURL = "https://" + objReg.GetValue("ServerFQDN");

                GetUserInfoForMail(ref toaddress, ref name);

                if (!toaddress.Equals(""))
                {
                    sendTo = objReg.GetValue("ServerFQDN") + "<" + toaddress + ">";
                    subject = String.Format("Minonex Pro on {0} deactivated: grace period over",
                                            objLicense.IPAddress);
                    body = String.Format("Dear {0}", name);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += String.Format("The Minonex Pro for Windows {0} installation on the server {1} has been deactivated because the license key was rejected by Minonex License Server for registration and the 7-day grace period has now expired.", objLicense.ProductVersion, objLicense.IPAddress);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += "Details of the installation are as follows:";
                    body = body + Environment.NewLine + Environment.NewLine;
                    body = body + "Server name:" + objLicense.HostName;
                    body += Environment.NewLine;
                    body = body + "Server IP:" + objLicense.IPAddress;
                    body += Environment.NewLine;
                    body = body + "Server MAC address:" + objLicense.MACAddress;
                    body += Environment.NewLine;
                    if (!objLicense.ActivationDate.ToString().Equals(""))
                    {
                        if (!objLicense.GracePeriod.ToString().Equals(""))
                        {
                            body = body + String.Format("Date of registration: Not registered. Product on grace period from {0} to {1}.", objLicense.ActivationDate.ToString(), DateTime.Parse(objLicense.ActivationDate).AddDays(objLicense.GracePeriod).ToString());
                            body += Environment.NewLine;
                        }
                    }
                    else
                    {
                        body += "Date of registration:";
                        body += Environment.NewLine;
                    }
                    body = body + "Date of deactivation:" + objLicense.ExpiryDate;
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += String.Format("To reactivate the product, ensure that the server can access Minonex License Server through the Internet, then go to {0}, login with administrator credentials, and register the product with a valid license key.", LoginURL);

                    string encodingType = GetEncodingTypeForSendmail();
                    sendMailObj = new SendMail(sendTo, toaddress, subject, body, encodingType);
                    sendMailObj.Send();
                }
            }
            catch
            {
                LocalLog.Log("Error While Sending Grace Period End Mail");

            }
        }

        /// <summary>
        /// Puts MasterLicenseKey in the body. Called from GetLicense on InValidMLKException and
        /// from GetMLKDecryptor on any decode failure.
        /// </summary>
        private void SendLicenseKeyInvalidMail(License objLicense)
        {

            SendMail sendMailObj = null;
            string sendTo = "";
            string subject = "";
            string toaddress = "";
            string body = "";
            string LoginURL = "";
            string name = "";
            try
            {
                LocalLog.Log("Sending License Key Invalid Mail");
                GetClientData(ref objLicense);

                RegistryKey objReg = null;
                objReg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                LoginURL = "https://" + objReg.GetValue("ServerFQDN");

                GetUserInfoForMail(ref toaddress, ref name);

                if (!toaddress.Equals(""))
                {
                    sendTo = objReg.GetValue("ServerFQDN") + "<" + toaddress + ">";
                    subject = String.Format("Minonex Pro on {0} deactivated: license key rejected",
                                            objLicense.IPAddress);
                    body = String.Format("Dear {0}", name);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += String.Format("The Minonex Pro for Windows {0} installation on the server {1} has been deactivated because the license key was rejected by Minonex License Server.", objLicense.ProductVersion, objLicense.IPAddress);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += "Details of the installation are as follows:";
                    body = body + Environment.NewLine + Environment.NewLine;
                    body = body + "Server name:" + objLicense.HostName;
                    body += Environment.NewLine;
                    body = body + "Server IP:" + objLicense.IPAddress;
                    body += Environment.NewLine;
                    body = body + "Server MAC address:" + objLicense.MACAddress;
                    body += Environment.NewLine;
                    body = body + "Date of Registration:" + objLicense.ActivationDate;
                    body += Environment.NewLine;
                    body = body + "License Key:" + objLicense.MasterLicenseKey;
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += "This might happen if the license key is invalid or has been blocked by Minonex License Server. To resolve the issue, contact Minonex or the reseller from whom you have purchased this license.";
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += String.Format("To reactivate the product, go to {0}, login with administrator credentials, and register the product with a valid license key.", LoginURL);

                    string encodingType = GetEncodingTypeForSendmail();
                    sendMailObj = new SendMail(sendTo, toaddress, subject, body, encodingType);
                    sendMailObj.Send();
                }
            }
            catch
            {
                LocalLog.Log("Error While Sending License Key Invalid Mail");

            }
        }

        /// <summary>
        /// The recipient uses the FQDN field filled by GetClientData instead of a registry read.
        /// The time shown is the FailedTime set by IsTimeToCall, and Convert.ToDateTime turns a
        /// null FailedTime into DateTime.MinValue.
        /// </summary>
        private void SendCallbackFailedMail(License objLicense)
        {

            SendMail sendMailObj = null;
            string sendTo = "";
            string subject = "";
            string toaddress = "";
            string body = "";
            string name = "";
            try
            {
                LocalLog.Log("Sending Callhome Failed Mail");
                GetClientData(ref objLicense);

                GetUserInfoForMail(ref toaddress, ref name);

                if (!toaddress.Equals(""))
                {
                    sendTo = objLicense.FQDN + "<" + toaddress + ">";
                    subject = String.Format("Minonex Pro on {0} failed to contact the license server in an attempt to call-home",
                                            objLicense.IPAddress);
                    body = String.Format("Dear {0}", name);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += String.Format("The Minonex Pro for Windows {0} installation on the server {1} was unable to contact Minonex License Server for the periodic call-home operation.", objLicense.ProductVersion, objLicense.IPAddress);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += "Details of the installation are as follows:";
                    body = body + Environment.NewLine + Environment.NewLine;
                    body = body + "Server name:" + objLicense.HostName;
                    body += Environment.NewLine;
                    body = body + "Server IP:" + objLicense.IPAddress;
                    body += Environment.NewLine;
                    body = body + "Server MAC address:" + objLicense.MACAddress;
                    body += Environment.NewLine;
                    body += String.Format("Date of registration: {0}", objLicense.ActivationDate);
                    body += Environment.NewLine;
                    body += String.Format("Last failed call-home on: {0}", Convert.ToDateTime(objLicense.FailedTime).ToString());
                    string encodingType = GetEncodingTypeForSendmail();
                    sendMailObj = new SendMail(sendTo, toaddress, subject, body, encodingType);
                    sendMailObj.Send();
                }
            }
            catch
            {
                LocalLog.Log("Error While Sending Callhome Failed Mail");

            }
        }

        /// <summary>
        /// Same layout as the failure mail, sent after the first success following a cleared flag;
        /// its time line also comes from FailedTime.
        /// </summary>
        private void SendCallbackSuccessMail(License objLicense)
        {

            SendMail sendMailObj = null;
            string sendTo = "";
            string subject = "";
            string toaddress = "";
            string body = "";
            string name = "";
            try
            {
                LocalLog.Log("Sending License Callhome Successfull Mail");
                GetClientData(ref objLicense);

                GetUserInfoForMail(ref toaddress, ref name);

                if (!toaddress.Equals(""))
                {
                    sendTo = objLicense.FQDN + "<" + toaddress + ">";
                    subject = String.Format("Minonex Pro on {0} reestablished connection with Minonex License Server",
                                            objLicense.IPAddress);
                    body = String.Format("Dear {0}", name);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += String.Format("The Minonex Pro for Windows {0} installation on the server {1} was able to connect to Minonex License Server for the periodic call-home operation.", objLicense.ProductVersion, objLicense.IPAddress);
                    body = body + Environment.NewLine + Environment.NewLine;
                    body += "Details of the installation are as follows:";
                    body = body + Environment.NewLine + Environment.NewLine;
                    body = body + "Server name:" + objLicense.HostName;
                    body += Environment.NewLine;
                    body = body + "Server IP:" + objLicense.IPAddress;
                    body += Environment.NewLine;
                    body = body + "Server MAC address:" + objLicense.MACAddress;
                    body += Environment.NewLine;
                    body += String.Format("Date of registration: {0}", objLicense.ActivationDate);
                    body += Environment.NewLine;
                    body += String.Format("Last failed call-home on: {0}", Convert.ToDateTime(objLicense.FailedTime).ToString());
                    string encodingType = GetEncodingTypeForSendmail();
                    sendMailObj = new SendMail(sendTo, toaddress, subject, body, encodingType);
                    sendMailObj.Send();
                }
            }
            catch
            {
                LocalLog.Log("Error While Sending Callhome Successfull Mail");

            }
        }
        /// <summary>
        /// To delete the call home success flag
        /// </summary>
        private void DeleteSuccessCallBackKey()
        {
            // Removes the CallhomeSuccess flag after a failed or timed-out call, so
            // LastCallHomeFailed reports true until the next success recreates it.
            try
            {
                RegistryKey regGrace = null;
                regGrace = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                if (regGrace.GetValue("CallhomeSuccess") != null)
                {
                    regGrace.DeleteValue("CallhomeSuccess");
                }
                regGrace.Close();
                regGrace = null;
            }
            catch (Exception e)
            {
                LocalLog.Log("Error in deleting CallHome Success Flag", e.Message);
            }
        }

        /// <summary>
        /// Sets CallhomeSuccess to 1 if it is absent; elsewhere only the flag's presence is
        /// checked, never its value.
        /// </summary>
        private void CreateSuccessCallBackKey()
        {
            try
            {
                RegistryKey regGrace = null;
                regGrace = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                if (regGrace.GetValue("CallhomeSuccess") == null)
                {
                    regGrace.SetValue("CallhomeSuccess", "1");
                }
                regGrace.Close();
                regGrace = null;
            }
            catch (Exception graceException)
            {
                LocalLog.Log("Error while writing CallHome Success Flag", graceException.Message);
            }
        }

        /// <summary>
        /// True when the flag is absent, which includes a fresh install before any success, and
        /// also when the registry read fails.
        /// </summary>
        private bool LastCallHomeFailed()
        {
            try
            {
                RegistryKey regGrace = null;
                regGrace = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                if (regGrace.GetValue("CallhomeSuccess") == null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception vpsEx)
            {
                LocalLog.Log("Error while retrieving graceperiod time", vpsEx.Message);
                return true;
            }
        }


        /// <summary>
        /// True when a time value exists. A read failure also returns true, which suppresses the
        /// grace-start mail in its callers.
        /// </summary>
        private bool IsGracePeriodCreated()
        {
            //To Check that either the product in funtioning mode or server can't connect ELS
            try
            {
                RegistryKey regGrace = null;
                regGrace = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                if (regGrace.GetValue("time") == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception vpsEx)
            {
                LocalLog.Log("Error while retrieving graceperiod time", vpsEx.Message);
                return true;
            }
        }

        /// <summary>
        /// Fills the email and full name of the user named admin from the configuration database.
        /// If the email query fails, both ref values keep the empty text the callers passed, and
        /// those callers then skip sending. If only the name query fails, the mail still goes out
        /// with an empty name.
        /// </summary>
        private void GetUserInfoForMail(ref string toaddress, ref string name)
        {
            #region Retrieve Information from DataBase
            System.Data.SqlClient.SqlConnection oCon = null;

            try
            {
                oCon = new System.Data.SqlClient.SqlConnection(String.Format("Connect Timeout=90;Data Source={0};Initial Catalog=Minonex_WVH_Configuration;Trusted_Connection=Yes", System.Environment.MachineName));
                oCon.Open();

                System.Data.SqlClient.SqlCommand oCmd = new System.Data.SqlClient.SqlCommand();
                oCmd.Connection = oCon;

                oCmd.CommandText = "select email from \"User\" where username = 'admin'";
                toaddress = oCmd.ExecuteScalar().ToString();

                oCmd.CommandText = "select fullname from \"User\" where username = 'admin'";
                name = oCmd.ExecuteScalar().ToString();
                oCon.Close();
            }
            catch (Exception ex)
            {
                LocalLog.Log("Problem in User Info" + ex.Message);

            }
            finally
            {
                if (oCon.State == System.Data.ConnectionState.Open)
                {
                    oCon.Close();
                }
            }
            #endregion
        }
        #endregion

        #region Enum
        /// <summary>
        /// Value that GetMLKDecryptor compares with byte 4 of the decoded master key to set
        /// Product.
        /// </summary>
        public enum MasterLicensevalue
        {
            EPW = 0X01
        }
        #endregion
    }
}
