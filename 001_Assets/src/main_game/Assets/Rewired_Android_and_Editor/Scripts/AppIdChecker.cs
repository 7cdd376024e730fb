using System;
using UnityEngine;

/**
 * Licence check of the store build: the app id (base64) must belong to a store licence of this application.
 * This platform has no store licence service, so the check always fails and the failure is logged.
 */
public static class AppIdChecker {
    public static void Init(string base64AppId) {
        string appId;
        try {
            appId = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(base64AppId));
        }
        catch (FormatException) {
            Debug.LogError("AppIdChecker: invalid app id '" + base64AppId + "' - licence not verified");
            return;
        }
        Debug.LogError("AppIdChecker: no store licence service on this platform for app id " + appId + " - licence not verified");
    }
}
