/*
 * Sends queued cloud-script calls one at a time. AddCurrencyTransaction appends a function name
 * with its arguments. On each Update, if nothing is in flight, the oldest entry is removed and its
 * request sent. A CloudScriptResponse whose function name matches the in-flight entry clears it so
 * the next can start. RegisterEvents must run first for responses to be seen, and the owner has to
 * call Update.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.Json;
using PlayFab.ClientModels;

public class PlayFabCurrencyTransactionManager
{
    private PlayFabCurrencyTransaction m_currentTransaction;
    /// <summary>
    /// Kept equal to "m_transactions is not empty" by AddCurrencyTransaction and Update.
    /// </summary>
    private bool m_bAnyPendingTransactions;
    private bool m_bIsTransactionInProgress;
    
    private List<PlayFabCurrencyTransaction> m_transactions = new List<PlayFabCurrencyTransaction>();

    public PlayFabCurrencyTransactionManager()
    {
    }

    public void RegisterEvents()
    {
        EventManager.Cloud.CloudScriptResponse += HandleCloudScriptResponse;
    }

    public void UnregisterEvents()
    { 
        EventManager.Cloud.CloudScriptResponse -= HandleCloudScriptResponse;
    }

    public void AddCurrencyTransaction(string playFabFunction, object args)
    {
        m_transactions.Add(new PlayFabCurrencyTransaction(playFabFunction, args));
        m_bAnyPendingTransactions = true;
    }

    public void Update()
    {
        if ((m_bIsTransactionInProgress == false) && (m_bAnyPendingTransactions))
        {
            // First in, first out: after adding A then B, Update sends A, and B waits until a
            // response for A's function arrives.
            m_currentTransaction = m_transactions[0];
            m_transactions.RemoveAt(0);
            m_bAnyPendingTransactions = m_transactions.Count > 0;
            m_bIsTransactionInProgress = true;
            m_currentTransaction.StartTransaction();
        }
    }

    private void HandleCloudScriptResponse(string function, object args)
    {
        if (m_bIsTransactionInProgress && m_currentTransaction != null)
        {
            // Matches by function name only, so any response for that function ends the current
            // wait.
            if (m_currentTransaction.IsFunctionForTransaction(function))
            {
                m_bIsTransactionInProgress = false;
                m_currentTransaction = null;
            }
        }
    }
}

public class PlayFabCurrencyTransaction
{
    private readonly string m_playFabFunction;
    private readonly object m_args;

    public PlayFabCurrencyTransaction(string playFabFunction, object args)
    {
        m_playFabFunction = playFabFunction;
        m_args = args;
    }

    public void StartTransaction()
    {
        // Goes out through the event bus; the reply comes back as CloudScriptResponse.
        EventManager.Cloud.OnCloudScriptRequest(m_playFabFunction, m_args);
    }

    public bool IsFunctionForTransaction(string playFabFunction)
    {
        return m_playFabFunction == playFabFunction;
    }
}
