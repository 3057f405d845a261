/*
 * Asks the server once whether purchase validation is enabled and keeps the answer in static
 * flags. m_isReady turns true after either a reply or a network error, so callers wait for it
 * before reading UsePurchaseValidation. A network error leaves validation off.
 */
using UnityEngine;
using wfHttps;

namespace TELNELIN
{
    public class PurchaseValidationFlag
    {
        // Information
        private static bool m_useValidation = false;
        public static bool UsePurchaseValidation { get { return m_useValidation; } }
        private static bool m_networkFailure;
        public static bool m_isReady = false;

        // Display reason
        public static string GetValidationError()
        {
            // Network failure is checked first, because a failure also leaves validation off.
            if (m_networkFailure)
            {
                return "system failure";
            }
            else if (!m_useValidation)
            {
                return "system disabled";
            }
            else
            {
                return "none";
            }
        }
        
        // API Get Packet
        public static void Initialize()
        {
            // Sent without the gateway header, unlike the other requests.
            TELNELINGateway.instance.purchaseValidationFlagApi.getserverpurchasevalidation("enabled", RecieveEnabledFlag, NetWorkError, null, null);
        }
        private static void RecieveEnabledFlag(TELNELIN.Model.ServerPurchaseValidation flag)
        {
            m_useValidation = flag.enabled;
            m_networkFailure = false;
            m_isReady = true;
        }
        private static void NetWorkError(wfHttpsException ex)
        {
            m_useValidation = false;
            m_networkFailure = true;
            m_isReady = true;
        }
    }
}
