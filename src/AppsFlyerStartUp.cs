using System.Collections.Generic;
using UnityEngine;

public class AppsFlyerStartUp : MonoBehaviour
{

    private bool tokenSent;

    // Use this for initialization
    void Start()
    {
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
        // Callbacks are delivered to the GameObject named AppsFlyerTrackerCallbacks.
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
    }

    public string getAppsFlyerId()
    {
        string appsFlyerId = AppsFlyer.getAppsFlyerId();
        return appsFlyerId;
    }
    /// <summary>
    /// Currency, revenue and quantity are fixed here, so every call reports one unit at 0.99 USD
    /// whatever was bought. Values are passed as strings.
    /// </summary>
    public void purchase()
    {
        Dictionary<string, string> purchaseEvent = new Dictionary<string, string>();
        /* you can modify the af_revenue value to get the correct total converted revenue in your currency,
         * The af_currency values should be provided using the ISO 4217 format.
         * http://en.wikipedia.org/wiki/ISO_4217
         */
        purchaseEvent.Add(AFInAppEvents.CURRENCY, "USD");
        purchaseEvent.Add(AFInAppEvents.REVENUE, "0.99");
        purchaseEvent.Add(AFInAppEvents.QUANTITY, "1");
        /* Mandatory - dictionary expects a pair of AFInAppEvents and an event value */
        AppsFlyer.trackRichEvent(AFInAppEvents.PURCHASE, purchaseEvent);
    }




}
