/*
 * Reports purchases and lost-match milestones to the Tenjin SDK, and keeps small counters in
 * PlayerPrefs. Awake and OnApplicationPause connect the SDK at start and on resume. ValidateRecipt
 * unpacks a Unity IAP receipt and sends it once per payload. DeathMilstones counts lost matches
 * and sends an event at the 10th and the 50th. TrimMoneyString reduces a formatted price to digits
 * with a single decimal separator.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using System;

public class TenjinHandler : MonoBehaviour
{
    public static TenjinHandler instance;

    private const string gpgPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    private const string tenjinID = "YOUR_TENJIN_API_KEY";

    /// <summary>
    /// Keeps the first instance as the static one and removes the component of any later one;
    /// Connect runs in either case.
    /// </summary>
    void Awake()
    {
        if (!instance)
        {
            instance = this;
        } else { 
            Destroy(this);
        }

        BaseTenjin tenjin = Tenjin.getInstance(tenjinID);

        tenjin.Connect();

    }

    public static void ValidateRecipt(Product _product)
    {
        decimal price = _product.metadata.localizedPrice;
        
        string isoCurrencyCode = _product.metadata.isoCurrencyCode;
        string productId = _product.definition.id;

        // The receipt is a JSON object whose Payload string is itself JSON holding json and
        // signature fields, so it is decoded twice.
        Dictionary<string, object> receiptData = (Dictionary<string, object>)MiniJson.JsonDecode(_product.receipt);
  
        if (receiptData != null)
        {
            string publicKey = (string)receiptData["Store"];
            string purchaseData = (string) receiptData["Payload"];    

            double res;

            res = decimal.ToDouble(price);

            Dictionary<string, object> receiptDetails = (Dictionary<string, object>)MiniJson.JsonDecode((string)purchaseData);

            string innerJson     = (string)receiptDetails["json"];
            string dataSignature = (string)receiptDetails["signature"];

            // The payload string is the PlayerPrefs key, so a payload already marked 1 is not sent
            // again; it is marked after every call, whether it was sent now or earlier.
            int validated = PlayerPrefs.GetInt(purchaseData);
            if (validated != 1)
            {
                BaseTenjin tenjin = Tenjin.getInstance(tenjinID);

                tenjin.Transaction(productId, isoCurrencyCode, 1, res, null, innerJson, dataSignature);
            }

            PlayerPrefs.SetInt(purchaseData, 1);
            PlayerPrefs.Save();
        }
        else
        {
            Debug.LogError("Could not validate purchase, '" + _product.receipt + "' gave null JSON");
        }
    }

    private void CheckForRepeatPurchase()
    {
        
        // The counter stops growing at 4: a stored 3 becomes 4, and later reads return early.
        int reps = PlayerPrefs.GetInt("af_repeatPurchase");

        if (reps > 3)
        {
            return;
        }

        PlayerPrefs.SetInt("af_repeatPurchase", reps + 1);

        if (reps + 1 == 2)
        {
            Dictionary<string, string> purchasEvent = new Dictionary<string, string>();
        }
    
    }

    public static void DeathMilstones()
    {
        // The count caps at 52: a stored 51 becomes 52, after which calls return before reaching
        // the SDK.
        int dies = PlayerPrefs.GetInt("af_dies");

        if (dies > 51)
        {
            return;
        }

        
        int plus = dies + 1;
        PlayerPrefs.SetInt("af_dies", plus);

        BaseTenjin tenjin = Tenjin.getInstance(tenjinID);

        switch (plus)
        {
            case 10:
                tenjin.SendEvent("Death_10");
                break;
            case 50:
                tenjin.SendEvent("Death_50");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// pauseStatus is false when the app resumes, so the SDK reconnects on each return to the
    /// foreground.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            BaseTenjin tenjin = Tenjin.getInstance(tenjinID);

            tenjin.Connect();

        }
    }

    public string TrimMoneyString(string val)
    {
        //just normalize the , to dots for all calculations;

        if (val.Contains(","))
        {
            val = val.Replace(',', '.');
        }

        char[] charArray = val.ToCharArray();
        string sanitizedString = string.Empty;
        int count = charArray.Length;

        //keep only digits and punctuation
        for (int i = 0; i < count; i++)
        {
            char c = charArray[i];

            if (Char.IsDigit(c) || Char.IsPunctuation(c))
            {
                sanitizedString = sanitizedString + c;
            }
        }

        // This pass keeps a separator only when exactly two characters follow it. For example,
        // "$1,234.56" becomes "1.234.56" after the first pass, since the dollar sign is a symbol
        // and not punctuation. Here it becomes "1234.56", because only the dot at index 5 of 8 is
        // kept.
        char[] charArrayNew = sanitizedString.ToCharArray();
        sanitizedString = string.Empty;
        count = charArrayNew.Length;

        //Remove Extra commas and dots
        for (int i = 0; i < count; i++)
        {
            char c = charArrayNew[i];
            
            if (Char.IsPunctuation(c))
            {
                if (i + 3 == count)
                {
                    sanitizedString = sanitizedString + c;
                }
            } else
            {
                sanitizedString = sanitizedString + c;
            }
        }

        return sanitizedString;
    }
}
