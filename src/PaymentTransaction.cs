// The store's record of a payment: its id and the receipt that the account server checks.
using System.Collections.Generic;
using EvbeDor;

public class PaymentTransaction
{
    public string transactionIdentifier;
    public string transactionReceipt;

    public PaymentTransaction(Dictionary<string, object> dictionary)
    {
        DictionaryExtended info = new DictionaryExtended(dictionary);
        transactionIdentifier = info.Get<string>("transactionIdentifier");
        transactionReceipt = info.Get<string>("transactionReceipt");
    }

    public Dictionary<string, object> ToDict()
    {
        Dictionary<string, object> result = new Dictionary<string, object>();
        result.Add("transactionIdentifier", transactionIdentifier);
        result.Add("transactionReceipt", transactionReceipt);
        return result;
    }
}
