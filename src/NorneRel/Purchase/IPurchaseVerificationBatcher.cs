/*
 * Declares a service that queues purchase verification requests to a backend and raises events per
 * verification and when a batch finishes.
 */
using System;

namespace NorneRel.Purchase {

    public interface IPurchaseVerificationBatcher {

        event Action<string> VerificationComplete;
        event Action<string> VerificationFailed;

        event Action BatchingComplete;


        void Init (IBackendHandler backendHandler);


        void AddPurchaseTransaction (string url, string productId, string verificationBody, IWWW2_HttpMethod httpMethod, string[] args = null);
    }

}
