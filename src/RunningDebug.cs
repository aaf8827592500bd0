/*
 * Debug input handlers that parse a typed number as the length, strength or offline-earnings level
 * and store it through LevelCostIncomeManager. Each one then re-enters the main screen so costs,
 * values and button states refresh.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RunningDebug : MonoBehaviour
{
	public InputField lengthIF;
	public InputField strengthIF;
	public InputField offlineEarnIF;
	
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void onInputLength(string length)
    {
	    // Empty input is ignored, but Int32.Parse throws FormatException on non-numeric text.
	    if (string.IsNullOrEmpty(length))
	    {
		    return;
	    }
	    int l = Int32.Parse(length);
	    LevelCostIncomeManager.Instance.setLengthLevel(l);
	    // Going through ChangeScreen reruns CheckMainButtons and UpdateTexts for the new level.
	    ScreensManager.Instance.ChangeScreen(Screens.MAIN);
    }

    public void onInputStrength(string length)
    {
	    if (string.IsNullOrEmpty(length))
	    {
		    return;
	    }
	    int l = Int32.Parse(length);
	    LevelCostIncomeManager.Instance.setStrengthLevel(l);
	    ScreensManager.Instance.ChangeScreen(Screens.MAIN);
    }

    public void onInputOfflineEarn(string length)
    {
	    if (string.IsNullOrEmpty(length))
	    {
		    return;
	    }
	    int l = Int32.Parse(length);
	    LevelCostIncomeManager.Instance.setOffflineEarnLevel(l);
	    ScreensManager.Instance.ChangeScreen(Screens.MAIN);
    }
}
