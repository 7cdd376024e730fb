using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// per day one time reward
/// one account - one reward per day
/// 
/// claim reward:
/// save actual reward date
/// add reward
/// save data
/// 
/// update:
/// saved reward date == today ? do nothing
/// grow reward if inactive
/// </summary>
public class DailyReward : MonoBehaviour
{
    public eTutorial requiredTutorial;
    public GameObject buttonActive;

    public TextMesh[] currentDayTexts;   //! update days this month texts
    public TextMesh textRewardTitle;     //! translated text to show when claiming
    public TextMesh textRewardValue;     //! translated text with reward value - TextMesh-Replacement
    public TextMesh textRewardDescription; //! translated text with reward description - TextMesh-Replacement
    public GameObject buttonClaimReward; //! show only if reward can be claimed

    protected bool updateAfterCloseWindow;

    static int initialReward = 5;
    static int initialReward_paid = 10;
    static int rewardPerMission = 2;

    protected static int currRewardSum = 0;
    protected static System.DateTime currRewardDate = System.DateTime.MinValue;

    protected static DailyReward instance;

    private void Awake()
    {
        instance = this;
    }
    private void OnDestroy()
    {
        instance = null;
    }

    // Start is called before the first frame update
    void Start()
    {
        UpdateReward();
    }

    public static int GetInitialReward()
    {
        if (Platform.paidGame)
            return initialReward_paid;
        return initialReward;
    }

    public static int GetRewardPerMission()
    {
        return rewardPerMission;
    }

    /// <summary>
    /// give reward growth
    /// </summary>
    public static void FinishedMission()
    {
        if (currRewardSum <= 0)
            return;

        currRewardSum += GetRewardPerMission();
        ObscuredPrefs.SetString("DailyReward_CurrDate", currRewardDate.ToString("s"));
        ObscuredPrefs.SetInt("DailyReward_CurrSum", currRewardSum);
        ObscuredPrefs.Save();
    }

    //! returns true if daily button was visible
    public static bool IsButtonVisible()
    {
        if (instance != null &&
            instance.buttonActive.activeSelf)
            return true;
        return false;
    }

    // returns actual date
    static System.DateTime DateNow()
    {
        return System.DateTime.Now;
    }

    void UpdateReward()
    {
        int i;

        // update days this month
        for (i = 0; i < currentDayTexts.Length; i++)
            if (currentDayTexts[i])
                currentDayTexts[i].text = DateNow().Day.ToString();

        // daily reward requires finished tutorial
        if (Tutorial.GetStep() < (int)requiredTutorial)
        {
            if (buttonActive)
                buttonActive.SetActive(false);
            // use this, it will get initialized once tutorial got done
            currRewardDate = System.DateTime.Now;
            currRewardSum = 0;
            return;
        }

        // timedifference
        // > 0 - saved date is in past
        bool canClaimReward = false;
        if (ObscuredPrefs.HasKey("DailyRewardDate"))
        {
            System.DateTime lastRewardDate;
            if (System.DateTime.TryParse(ObscuredPrefs.GetString("DailyRewardDate"), out lastRewardDate) &&
                ((DateNow() - lastRewardDate).Days > 0 ||
                currRewardSum > 0))
            {
                canClaimReward = true;

                // if loading a game while reward window is displayed
                // test for restore from ObscuredPrefs
                if (currRewardSum == 0)
                {
                    if (ObscuredPrefs.HasKey("DailyReward_CurrDate") &&
                        System.DateTime.Parse(ObscuredPrefs.GetString("DailyReward_CurrDate")).Date == System.DateTime.Now.Date)
                        currRewardSum = ObscuredPrefs.GetInt("DailyReward_CurrSum");
                    else
                        currRewardSum = GetInitialReward();

                    currRewardDate = System.DateTime.Now;
                }
            }
        }
        else
        {
            // use this, if user loads game first time
            currRewardDate = System.DateTime.Now;
            currRewardSum = 0;
            SaveCurrRewardDate();
        }

        // everythings done
        if (buttonActive != null)
            buttonActive.SetActive(canClaimReward);

        if (textRewardTitle != null)
        {
            textRewardTitle.text = Trl.Get(canClaimReward ? "tDailyRewardReceivedText" : "tDailyRewardWindowTitle");

            if (textRewardTitle.gameObject.activeInHierarchy)
                textRewardTitle.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
        }

        if (textRewardValue != null)
        {
            textRewardValue.text = Trl.GetFormat("tBankButtonValue", currRewardSum.ToString());

            if (textRewardValue.gameObject.activeInHierarchy)
                textRewardValue.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
        }

        if (textRewardDescription != null)
        {
            if (canClaimReward)
                textRewardDescription.text = Trl.GetFormat("tDailyRewardActiveInfo", GetInitialReward().ToString(), GetRewardPerMission().ToString(), currRewardSum.ToString());
            else
                textRewardDescription.text = Trl.GetFormat("tDailyRewardInactiveInfo", GetInitialReward().ToString(), GetRewardPerMission().ToString());

            if (textRewardDescription.gameObject.activeInHierarchy)
                textRewardDescription.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
        }

        if (buttonClaimReward != null)
            buttonClaimReward.SetActive(canClaimReward);
    }

    [ContextMenu("Activate now")]
    public static void DevTestResetTimer()
    {
        System.DateTime date = DateNow();
        date = new System.DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
        date = date.AddDays(-1);
        ObscuredPrefs.SetString("DailyRewardDate", date.ToString("s"));
        ObscuredPrefs.Save();
    }
    
    //! (re-)save actual reward date
    //!
    //! called every time a reward is claimed
    //! called if no reward date is saved and today's date is used instead (once)
    void SaveCurrRewardDate()
    {
        System.DateTime saveDate = currRewardDate;
        saveDate = new System.DateTime(saveDate.Year, saveDate.Month, saveDate.Day, 0, 0, 0);
        ObscuredPrefs.SetString("DailyRewardDate", saveDate.ToString("s"));
#if UNITY_EDITOR
        // DevMenu: Reset daily reward
        ObscuredPrefs.SetString("DailyRewardDate_Claimed", currRewardDate.ToString("s"));
#endif
        ObscuredPrefs.DeleteKey("DailyReward_CurrSum");
        ObscuredPrefs.DeleteKey("DailyReward_CurrDate");
        ObscuredPrefs.Save();
    }

    //! add reward to local and server data
    //! save date
    //!
    //! ! dailyreward is updated after close of window
    //! if i updated now, it would disable the button (not good for player)
    void OnClaimDailyReward()
    {
        SaveCurrRewardDate();

        var tempReward = currRewardSum;
        // add reward
        GoldManager.Add(currRewardSum);

        // less saves at this point
        DevLog.Log("Game: OnClaimDailyReward->Save");
        Player.Save();

        // reset reward
        currRewardSum = 0;
        currRewardDate = System.DateTime.MinValue;

        //! set "claimed" state
        buttonClaimReward.SetActive(false);

        if (textRewardDescription != null)
        {
            textRewardDescription.text = Trl.GetFormat("tDailyRewardReceivedReward", GetInitialReward().ToString(), GetRewardPerMission().ToString(), tempReward.ToString());

            if (textRewardDescription.gameObject.activeInHierarchy)
                textRewardDescription.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
        }

        updateAfterCloseWindow = true;
    }

    //! when reward window is closed
    void OnCloseDailyRewardWindow()
    {
        if (updateAfterCloseWindow)
        {
            updateAfterCloseWindow = false;
            UpdateReward();
        }
    }
}
