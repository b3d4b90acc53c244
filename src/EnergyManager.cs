/*
 * Tracks a five-minute energy interval measured from a saved sync point. The remaining time is
 * derived from the wall clock on each query rather than counted per frame. Load restores the sync
 * point from PlayerPrefs when the object is constructed. Save writes it back. Update moves it
 * forward each time an interval has fully elapsed.
 */
using UnityEngine;

public class EnergyManager {

    private System.DateTime lastSyncPoint; 
	const string PREF_LAST_TIME = "LastTime";
	/// <summary>
	/// Interval length in milliseconds: 5 * 60 * 1000 = 300000, five minutes.
	/// </summary>
	CryptedInt ciTimeOfOneEnergy = new CryptedInt();
	/// <summary>
	/// Collects every AddLog line, newline separated, alongside the console output.
	/// </summary>
	private string strLog = System.String.Empty;

    public EnergyManager()
    {
        // Use this for initialization
        ciTimeOfOneEnergy.Set(5 * 60 * 1000);

        lastSyncPoint = System.DateTime.Now;

		Load();
    }
    
    // Update is called once per frame
    public void Update()
    {
		// Update also reads GameManager.Instance, so this must run after that singleton exists.
		ShopManager shopManager = GameManager.Instance.GetShopManager();
		if(shopManager == null){
			return;
		}

		// Runs only once a shop manager exists; the sync point moves to now once a full interval
		// has passed.
		if (GetTimeUntilNextEnergyInMillis() <= 0)
			lastSyncPoint = System.DateTime.Now;
    }

    // Load the time from previous play session
    public void Load()
    {
        AddLog("Energy manager : LOAD");

        // An empty string means no saved time. The value is parsed back with DateTime.Parse,
        // matching the ToString format used in Save.
        string time = PlayerPrefs.GetString(PREF_LAST_TIME);
        AddLog("Prefs Time : " + time);
        if (time.Length > 0)
        {
            lastSyncPoint = System.DateTime.Parse(time);
            Debug.Log("Energy Manager : Time Parsed"); 
        }
        else
        {
            lastSyncPoint = System.DateTime.Now;
            Debug.Log("Energy Manager : Time Created");
        }
        AddLog("LastTime : " + lastSyncPoint.ToString());
        AddLog("CurrentTime : " + System.DateTime.Now.ToString());
        Debug.Log("Energy Manager : LOAD : Time for next energy " + GetTimeUntilNextEnergyInSeconds() + " seconds");

    }
	void AddLog(string str){
		Debug.Log(str);
		strLog += str;
		strLog += "\n";
	}

    // Save the time
    public void Save()
    {
        AddLog("Energy manager : SAVE");
        PlayerPrefs.SetString(PREF_LAST_TIME, lastSyncPoint.ToString());
        AddLog("LastTime : " + lastSyncPoint.ToString());
        PlayerPrefs.Save();
        Debug.Log("Energy Manager : SAVE : Time for next energy " + GetTimeUntilNextEnergyInSeconds() + " seconds");
    }
    

    /// <summary>
    /// The result is the interval minus the time elapsed since the sync point, and it goes negative
    /// once the interval is overdue. For example, 210 seconds after the sync point it is 300000 -
    /// 210000 = 90000 ms.
    /// </summary>
    public int GetTimeUntilNextEnergyInMillis()
    {
        System.DateTime curTime = System.DateTime.Now;

        System.TimeSpan spentTime = curTime - lastSyncPoint;

        int remainingTime = ciTimeOfOneEnergy.Get() - (int)(spentTime.TotalMilliseconds);

        return remainingTime;
    }

    public float GetTimeUntilNextEnergyInSeconds()
    {
        System.DateTime curTime = System.DateTime.Now;

        System.TimeSpan spentTime = curTime - lastSyncPoint;

        int remainingTime = ciTimeOfOneEnergy.Get() - (int)(spentTime.TotalMilliseconds);

        // Uses the same difference as the millisecond version, scaled to seconds: 90000 ms gives
        // 90.0.
        return remainingTime / 1000.0f;
    }
}
