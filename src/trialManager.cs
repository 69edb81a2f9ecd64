using System;
using System.Security.Cryptography;
using System.Text;
using log4net;

namespace LRDisplay
{
    /// <summary>
    /// A class that encapsulates product trial/registration
    /// </summary>
    public class trialManager
    {
        /* PRIVATE FIELDS */
        #region Private Fields

        // Registration status
        private registrationStatus registration;

        // Days remaining on trial
        private int trialDaysLeft;

        // Days that the trial runs for
        private int trialDays;

        // Start date of trial
        private DateTime trialStartDate;

        // Logging
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Private Fields

        /* PUBLIC PROPERTIES */
        #region Public Properties

        /// <summary>
        /// Gets or sets the registration status.
        /// </summary>
        /// <value>
        /// The registration status.
        /// </value>
        public registrationStatus Registration
        {
            get
            {
                return registration;
            }
            set
            {
                registration = value;
            }
        }

        /// <summary>
        /// Gets the days left on the trial.
        /// </summary>
        /// <value>The days left on trial.</value>
        public int TrialDaysLeft
        {
            get
            {
                return trialDaysLeft;
            }
        } //TrialDaysLeft

        #endregion Public Properties

        /* PUBLIC METHODS */
        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="trialManager"/> class
        /// and determines the registration status.
        /// </summary>
        public trialManager()
        {
            // Must run first, because every check below reads trialDays and trialStartDate, which
            // only this call sets.
            establishCurrentValues();

            // Determine the registration status
            if (trialDays < 0) // Product registered
            {
                registration = registrationStatus.Registered;
                return;
            } //if registered

            // Check to see whether time being wound back
            if (DateTime.Now < trialStartDate)
            {
                log.Error("Current date less than trial start date so trial now deemed expired");
                registration = registrationStatus.Expired;
                return;
            } //if time being wound back

            // TimeSpan.Days counts only whole days, so 9 days 23 hours still counts as 9.
            TimeSpan diff = DateTime.Now - trialStartDate;
            // The check is strictly greater, so day trialDays itself is still allowed. With 10
            // trial days, 10 elapsed days gives Trial with 0 days left, and 11 gives Expired.
            if (diff.Days > trialDays)
            {
                registration = registrationStatus.Expired;
            } //if expired
            else
            {
                // trialDaysLeft is set only on this path, so it stays 0 when the state is
                // Registered or Expired.
                trialDaysLeft = trialDays - diff.Days;
                registration = registrationStatus.Trial;
            } //else still in trial

        } //trialManager(constructor)

        /// <summary>
        /// Tries to register the program.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="registeredName">Name of the registered user.</param>
        /// <param name="purchaseId">The purchase id.</param>
        /// <param name="runningNo">The running no.</param>
        /// <returns>True if the key is valid</returns>
        public bool registerProgram(string key, string registeredName, string purchaseId, string runningNo)
        {
            /* KEY FORMAT IS 
             * 1. MD5 hash of string pointing to PURCHASEID followed by CUSTOMERNAME followed by RUNNINGNUMBER
             * - ALL COMBINED (yes - we know it could be crackable but we're not trying for the bomb proof solution here people)
             */
            try
            {
                // Determine whether the composition of the key provided on registration
                // Is a valid part of the string passed in to this method
                UTF8Encoding encoding = new UTF8Encoding();

                // Compute the hash of the fixed data. 
                byte[] hashInput = encoding.GetBytes(purchaseId + "REGISTRATION_SALT_1" + registeredName.Trim() + "REGISTRATION_SALT_2" + runningNo);
                // The MD5 digest is 16 bytes, so a matching key is a 24-character Base64 string
                // ending in "==".
                MD5 md5Hasher = new MD5CryptoServiceProvider();             
                byte[] hashOut = md5Hasher.ComputeHash(hashInput);

                // This is an exact, case-sensitive match, so surrounding whitespace in the key
                // makes it fail. Only the name is trimmed before hashing.
                if (key == Convert.ToBase64String(hashOut))
                {
                    // Product key is successfully activated
                    Properties.Settings.Default.regName = registeredName.Trim();
                    Properties.Settings.Default.purchaseID = purchaseId;
                    Properties.Settings.Default.runningNo = runningNo;
                    // establishCurrentValues reads the value 24000 as the registered marker, so it
                    // must match the constant there.
                    Properties.Settings.Default.balloonTipTiming = 24000;
                    // This must be set before setValues so the encrypted record stores the
                    // registered value -1.
                    trialDays = -1;
                    setValues();

                    log.Info("Product registration for " + Properties.Settings.Default.regName + " completed successfully");
                    registration = registrationStatus.Registered;
                    return true;
                }//The hashes match

                // A wrong key leaves settings and registration unchanged.
                log.Info("Invalid registration details provided");
                return false;
            } // try
            catch (Exception ex)
            {
                log.Error("Exception whilst registering the program. Registered Name = " + registeredName 
                    + " PurchaseId = " + purchaseId + " Running no = " + runningNo, ex);
                // The exception is rethrown after logging, so the caller sees the failure and
                // settings may be partly assigned but not saved.
                throw;
            } // catch
        } // registerProgram

        #endregion Public Methods

        /* PRIVATE METHODS */
        #region Private Methods

        /// <summary>
        /// This should be the first thing that is called from the constructor. 
        /// This determines all of the values that are needed to ascertain 
        /// how the program should run. 
        /// </summary>
        private void establishCurrentValues()
        {
            // The settings fields hold trial state under unrelated names. The meanings are listed
            // in the block below, and other methods in this class depend on them.
            try
            {
                /* 
                 * 1 - BALLOON FILLER HOLDS ENCRYPTED STRING THAT REPRESENTS - NUMBER OF TRIAL DAYS & DATE INSTALLED
                 * 2 - RESOLUTION HOLDS THE NUMBER OF DAYS SINCE THE TRIAL STARTED
                 * 3 - BALLOONTIPTIMING HOLDS INTEGER VALUE OF 24000 IF PROGRAM IS REGISTERED
                 */

                // If the database was last used today then the stored values are reused
                if (Properties.Settings.Default.databaseLastUsed.Date == DateTime.Now.Date)
                {
                    if (Properties.Settings.Default.balloonTipTiming == 24000)
                    {
                        // It is a registered product
                        trialStartDate = DateTime.Now.Date;
                        trialDays = -1;
                    }//registered
                    else
                    {
                        // The start date is rebuilt as midnight today minus the stored elapsed
                        // days. For example, Resolution 3 gives a start three days before today.
                        trialStartDate = DateTime.Now.Date.AddDays(-Properties.Settings.Default.Resolution);
                        trialDays = 10;
                    } //not registered
                } //session time == installed time
                else
                {
                    // Otherwise the encrypted record is the source of truth and Resolution is
                    // recalculated from it.
                    switch (Properties.Settings.Default.balloonFiller)
                    {
                        // This stored value starts a new trial from now and overwrites it with a
                        // real encrypted record.
                        case "546nl34wDfhFnJHh78(8Bjhbv7DS8ykhj67hLUIH65j": //Fresh trial starts today
                            trialDays = 10;
                            trialStartDate = DateTime.Now;
                            Properties.Settings.Default.Resolution = 0;
                            this.setValues();
                            break;
                        // An empty setting leaves the start date in 1900 and saves nothing, so the
                        // constructor then finds the trial expired.
                        case "": //Default : first time run
                            trialDays = 10;
                            trialStartDate = DateTime.Parse("1900-01-01");
                            break;
                        default:
                            try
                            {
                                RALVORIA.Security.Crypto crypto = new RALVORIA.Security.Crypto();
                                string decrypt = crypto.Decrypt(Properties.Settings.Default.balloonFiller);
                                // The decrypted text is "days&date", the same format setValues
                                // writes. A missing '&' makes the index throw
                                // IndexOutOfRangeException, which is rethrown.
                                string[] tempString = decrypt.Split('&');
                                trialDays = Convert.ToInt32(tempString[0]);
                                trialStartDate = Convert.ToDateTime(tempString[1]);
                                // Resolution is stored so that later runs on the same day can skip
                                // decryption.
                                Properties.Settings.Default.Resolution = (DateTime.Now.Date - trialStartDate.Date).Days;
                                Properties.Settings.Default.Save();
                            } //try
                            catch (Exception e)
                            {
                                // If the record cannot be decrypted or parsed, an expired state
                                // with a 1900 start is written and the process exits, so startup
                                // goes no further.
                                if(e is System.Security.Cryptography.CryptographicException)
                                {
                                    log.Error("Cryptographic exception thrown while decrypting trial data - Tampering may have occurred");
                                    trialDays = 10;
                                    trialStartDate = DateTime.Parse("1900-01-01");
                                    this.setValues();
                                    Environment.Exit(0);
                                }
                                else if(e is System.FormatException)
                                {
                                    log.Error("Cryptographic exception thrown while decrypting trial data - Tampering may have occurred");
                                    trialDays = 10;
                                    trialStartDate = DateTime.Parse("1900-01-01");
                                    this.setValues();
                                    Environment.Exit(0);
                                }
                                // Any other exception type reaches the outer catch and is logged
                                // again.
                                throw;
                            } // catch
                            break;
                    } //switch
                } //session time != installed time
            } // try 
            catch (Exception ex)
            {
                log.Error("Exception occurred while establishing current trial values", ex);
                throw;
            } // catch
        } //establishCurrentValues(method)

        /// <summary>
        /// Sets the current values based on the trial days and start date
        /// </summary>
        private void setValues()
        {
            try
            {
                // Store trial data as an encrypted string
                RALVORIA.Security.Crypto crypto = new RALVORIA.Security.Crypto();
                // DateTime.ToString uses the current culture, and Convert.ToDateTime above parses
                // with the current culture too, so both must run under the same culture settings.
                Properties.Settings.Default.balloonFiller = crypto.Encrypt(trialDays.ToString() + "&" + trialStartDate.ToString());
                // Save persists every pending settings change, including the registration fields
                // assigned beforehand.
                Properties.Settings.Default.Save();
            }
            catch (Exception crE)
            {
                log.Error("Exception whilst setting crypto key", crE);
                throw;
            } // catch
        } // setValues()

        #endregion Private Methods
    } //class
}//namespace
