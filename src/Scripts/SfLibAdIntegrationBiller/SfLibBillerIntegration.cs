using System;

// Abstract class to be inherited by all classes that Sparrow Frame legacy should work with.
    public abstract class SfLibBillerIntegration
    {

        // Events - Attach to this to get the result
        public event Action<enSfBillerState> onBillerReady;
        public event Action<string> onPurchaseCancelled;
        public event Action<string> onPurchaseComplete;
        public event Action<string> onPurchaseFailed;
        public event Action<string> onPurchaseRefunded;
        public event Action<bool> onTransactionsRestored;

        public enum enIntegrationState
        {
            UNINITIALIZED,
            INITIALIZING,
            INITIALIZED,
            PURCHASING,
            RESTORING,
            REFUNDING
        }

        public enum enSfBillerState
        {
            SUCCESS,
            SUCCESS_WITH_ERRORS,
            CRITICAL_ERROR
        }

        /// <summary>
        /// Goes UNINITIALIZED, then INITIALIZING, then INITIALIZED. Each purchase or restore moves
        /// it away from INITIALIZED until its On... handler sets it back.
        /// </summary>
        public enIntegrationState _state;

        public void Initialise()
        {
            // Calls made in any other state are ignored, so a second Initialise during
            // initialization does nothing.
            if (_state == enIntegrationState.UNINITIALIZED)
            {
                _state = enIntegrationState.INITIALIZING;
                // False means immediate failure. Otherwise the subclass must call OnBillerReady
                // later, or the state stays INITIALIZING and every purchase is dropped.
                if (!DoInitialise())
                {
                    OnBillerReady(enSfBillerState.CRITICAL_ERROR);
                }
            }
        }

        // Initiates a purchase using the defined purchase id
        public void InitiatePurchase(SfPurchase purchasable)
        {
            // Only one operation runs at a time. A purchase requested while busy or uninitialized
            // is dropped without any event.
            if (_state == enIntegrationState.INITIALIZED)
            {
                _state = enIntegrationState.PURCHASING;
                // A synchronous failure is reported at once, and OnPurchaseFailed returns the
                // state to INITIALIZED.
                if (!DoInitiatePurchase(purchasable))
                {
                    OnPurchaseFailed(purchasable._id);
                }
            }
        }

        public void InitiatePurchase(string purchasableId)
        {
            UnityEngine.Debug.Log("POURCHASING");
            if (_state == enIntegrationState.INITIALIZED)
            {
                _state = enIntegrationState.PURCHASING;
                if (!DoInitiatePurchase(purchasableId))
                {
                    OnPurchaseFailed(purchasableId);
                }
            }
        }

        // Restores any previous transactions
        public void RestoreTransactions()
        {
            if (_state == enIntegrationState.INITIALIZED)
            {
                _state = enIntegrationState.RESTORING;
                // A restore that cannot start reports false and returns the state to INITIALIZED.
                if (!DoRestoreTransactions())
                {
                    OnTransactionsRestored(false);
                }
            }
        }

        // Template methods

        // Dispatches the BillerReady message,  Subclasses should override but make sure to call the super method at the end
        protected virtual void OnBillerReady(enSfBillerState state)
        {
            // SUCCESS_WITH_ERRORS still counts as ready. A critical error returns to
            // UNINITIALIZED, so Initialise can be called again.
            _state = state != enSfBillerState.CRITICAL_ERROR ? enIntegrationState.INITIALIZED : enIntegrationState.UNINITIALIZED;
            if (onBillerReady != null)
            {
                onBillerReady(state);
            }
        }

        // Dispatches the PurchaseCancelled message,  Subclasses should override but make sure to call the super method at the end
        protected virtual void OnPurchaseCancelled(string purchaseId)
        {
            // The state is reset before the event is raised, so a subscriber may start the next
            // purchase from inside its handler.
            _state = enIntegrationState.INITIALIZED;
            if (onPurchaseCancelled != null)
            {
                onPurchaseCancelled(purchaseId);
            }
        }

        // Dispatches the PurchaseComplete message,  Subclasses should override but make sure to call the super method at the end
        protected virtual void OnPurchaseComplete(string purchaseId)
        {
            UnityEngine.Debug.Log("Abstract complete");
            _state = enIntegrationState.INITIALIZED;
            if (onPurchaseComplete != null)
            {
                onPurchaseComplete(purchaseId);
            }
        }

        // Dispatches the PurchaseFailed message,  Subclasses should override but make sure to call the super method at the end
        protected virtual void OnPurchaseFailed(string purchaseId)
        {
            _state = enIntegrationState.INITIALIZED;
            if (onPurchaseFailed != null)
            {
                onPurchaseFailed(purchaseId);
            }
        }

        // Dispatches the PurchaseRefunded message,  Subclasses should override but make sure to call the super method at the end
        protected virtual void OnPurchaseRefunded(string purchaseId)
        {
            _state = enIntegrationState.INITIALIZED;
            if (onPurchaseRefunded != null)
            {
                onPurchaseRefunded(purchaseId);
            }
        }

        // Dispatches the TransactionsRestored message,  Subclasses should override but make sure to call the super method at the end
        protected virtual void OnTransactionsRestored(bool success)
        {
            _state = enIntegrationState.INITIALIZED;
            if (onTransactionsRestored != null)
            {
                onTransactionsRestored(success);
            }
        }

        /// <summary>
        /// The Do... methods return false only on immediate failure. Otherwise they report their
        /// result later through the matching On... method.
        /// </summary>
        public abstract bool DoInitialise();
        public abstract bool DoInitiatePurchase(SfPurchase purchasable);
        public abstract string GetPurchasePrice(string purchaseId);
        public abstract string GetPurchaseTitle(string purchaseId);
        public abstract bool DoInitiatePurchase(string purchasableId);
        public abstract int GetPurchaseCount(SfPurchase item);
        public abstract int GetPurchaseCount(string purchasableId);
        public abstract bool DoRestoreTransactions();
    }
