/*
 * Asks one shared instance finder to close background processes for major version 22 and then 21,
 * and reports whether either call succeeded.
 */
using System;
using QfmCommon.Utilities;

namespace QfmExternalCommunication
{
    public static class QBInstanceFinderHelper
    {
        #region Constants
        #endregion

        #region Member Variables
        /// <summary>
        /// Created once with the class and reused by every call.
        /// </summary>
        private static QBInstanceFinder.InstanceFinderUtilClass _versionFinder = new QBInstanceFinder.InstanceFinderUtilClass();

        #endregion

        #region Public Methods

        public static bool CloseQuickStartProcess()
        {
            bool result = false;

            // Each version has its own try block, so an exception for version 22 is logged and the
            // version 21 call still runs.
            try
            {
                // Version 22 is Blaze
                QfmLogger.LogMessage("Making QuickStart Shutdown call for version 22 processes");
                uint qsResult = _versionFinder.CloseQBInBackground(22);
                // Only a return code of 1 counts as success; any other value leaves result
                // unchanged and logs nothing.
                if (qsResult == 1)
                {
                    result = true;
                    QfmLogger.LogMessage("QuickStart Blaze Shutdown call succeeded");
                }
            }
            catch (Exception ex)
            {
                QfmLogger.LogException(ex);
            }

            try
            {
                // Version 21 is Emerald
                QfmLogger.LogMessage("Making QuickStart Shutdown call for version 21 processes");
                uint qsResult2 = _versionFinder.CloseQBInBackground(21);
                if (qsResult2 == 1)
                {
                    // Result is only ever set to true, so the method returns false only when both
                    // calls fail or throw.
                    result = true;
                    QfmLogger.LogMessage("QuickStart Emerald Shutdown call succeeded");
                }
            }
            catch (Exception ex)
            {
                QfmLogger.LogException(ex);
            }

            return result;
        }

        #endregion
    }
}
