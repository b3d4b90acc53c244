/*
 * Forwards game events to Unity Analytics custom events. Error and design events also go to
 * GameAnalytics. Every method is static and needs no instance.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class AnalyticsLogic {

	public AnalyticsLogic () {

	}
	public static void NewBusinessEvent(string currency, int AmoutInCents, string itemType, string itemId)
	{
	}

	public static void NewResourceEvent(string item, int amount)
	{
	}

	public static void NewProgressionEvent(string completemapdata, bool bFail = false)
	{
		string sCustomEventName = "ProgressionEvent";
		var parameters = new Dictionary<string, object>{ { "mapdata", completemapdata } , {"fail", bFail}};
		Analytics.CustomEvent(sCustomEventName, parameters);
	}

	/// <summary>
	/// Both services receive the enum name: GameAnalytics at Error severity, and Unity as the
	/// "error" parameter of an "ErrorEvent".
	/// </summary>
	public static void NewErrorEvent(TypeDefine.eERRORS eError)
	{
		GameAnalyticsSDK.GameAnalytics.NewErrorEvent (GameAnalyticsSDK.GAErrorSeverity.Error, eError.ToString ());

		string sCustomEventName = "ErrorEvent";
		var parameters = new Dictionary<string, object>{ { "error", eError.ToString() } };
		Analytics.CustomEvent(sCustomEventName, parameters);
	}

	public static void NewDesignEvent(string eventName, float fValue = -1f)
	{
		string sCustomEventName = "DesignEvent";
		Dictionary<string, object> parameters;

		// A negative value, including the default -1, means there is no value; GameAnalytics then
		// receives 0 and the Unity event leaves out "value", while 0 itself counts as a real
		// value.
		if (fValue >= 0) {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent (eventName, fValue);
			// Unity receives the value in its string form, not as a number.
			parameters = new Dictionary<string, object>{ { "name", eventName }, {"value", fValue.ToString()} };
		} 
		else {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent (eventName, 0f);
			parameters = new Dictionary<string, object>{ { "name", eventName } };
		}
		Analytics.CustomEvent(sCustomEventName, parameters);
	}
}
