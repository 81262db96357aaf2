/*
 * Runs one license call-home. It counts the site rows in the local configuration database and
 * stores that count on a new License object. It then either registers or renews through
 * NewLicenseManager, depending on whether a register ID comes back. The license object is passed
 * by reference, so the manager can fill in the response message that is logged afterwards.
 * Failures are logged, not thrown.
 */
using System;
using QuaviRa;
using Minonex.WVH;
using Minonex.Lib;
using System.Data;
using System.Data.SqlClient;

namespace ZennoRo
{
	class CallHomeScheduler
	{
        #region Declaration
        private const string c_dbname = "Minonex_WVH_Configuration";
        private string _dbserver = string.Empty;

        #endregion

        #region Main Method
        [STAThread()]
        static void Main(string[] args)
        {
            CallHomeScheduler LicenseScheduler = new CallHomeScheduler();
            LicenseScheduler.MakeCallHome();
        }

        #endregion
        #region MakeCallHome
        public void MakeCallHome()
        {
            string registerID;
            try
            {
                LicenseManager = new NewLicenseManager();
                // A non-null result becomes the master license key for a registration, and null
                // leads to the renewal call instead.
                registerID = LicenseManager.IsRegisterCall();
                licenseObj = new License();
                // The count is set before the branch, so both the register and the renew request
                // carry it.
                licenseObj.ActualDomainCount = GetDomainCount();
                if (registerID != null)
                {
                    licenseObj.MasterLicenseKey = registerID;
                    licenseObj.CallhomeMethod = "Register";
                    LicenseManager.GetLicense(ref licenseObj);
                    LocalLog.Log("Called ELS Server to Get New License from CronJob" + licenseObj.ResponseMessage, "");
                }
                else
                {
                    LicenseManager.CallHome(ref licenseObj);
                    LocalLog.Log("Called ELS Server to Get ReNew License from CronJob" + licenseObj.ResponseMessage);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the process still ends normally when the license
                // request fails.
                LocalLog.Log("Failed to Get License" + ex.Message, "");
            }

        }

        #endregion
        #region GetDomainCount
        /// <summary>
        /// Returns the number of Ou rows whose type is 'site' as text, so three such rows give "3".
        /// </summary>
        public string  GetDomainCount()
        {
            SqlConnection SqlConn = null;
            string DomainCount = string.Empty;
            try
            {

                // create the sql connection
                SqlConn = new SqlConnection(ConnectionString);
                SqlConn.Open();

                SqlCommand SqlComm = new SqlCommand();

                SqlComm.Connection = SqlConn;
                SqlComm.CommandText = "select Count(ouId) from Ou where type = 'site'" ;
                DomainCount = (SqlComm.ExecuteScalar()).ToString();

                // close the conn
                SqlConn.Close();

                return DomainCount;

            }
            catch (Exception ex)
            {
                LocalLog.Log("Problem in getting domain count" + ex.Message);

                // On any error the count is reported as "0" instead of passing the exception on.
                return "0";
            }
            finally
            {
                // Closes the connection if an exception left it open.
                if (SqlConn.State == ConnectionState.Open)
                {
                    SqlConn.Close();
                }
            }
        }

        protected string ConnectionString
        {
            get
            {
                // Uses Windows integrated security and a 90-second connect timeout against the
                // fixed configuration catalog.
                return string.Format("Connect Timeout=90;Data Source={0};Initial Catalog={1};Trusted_Connection=Yes", DBServer, c_dbname);
            }
        }
        protected string DBServer
        {
            get
            {
                // Every read resets the server name to the local machine name.
                _dbserver = System.Environment.MachineName;
                return _dbserver;
            }
            set
            {
                _dbserver = value;
            }
        }


        #endregion

        private NewLicenseManager LicenseManager=null;
		private License licenseObj=null;

    }
}
