using UnityEngine;

//===========================================================================
//	TimeKeeper is a simple time keeping system.
//  Call Stopwatch() or Timer() with a TimeVariables instance and read its public "time" string. Alternatively, you can access the actual seconds, minutes, hours and days seperately.
//  It keeps track of days, hours, minutes and seconds, and loops each correctly.
//  Stopwatch() counts up, Timer() counts down. You can ignore the Time.timeScale and adjust the speed with a multiplier.
//===========================================================================


[System.Serializable]
public class TimeVariables
{
    public string time;							//	Human readable time
    [HideInInspector] public string secondsS;	//	Human readable seconds for the time variable (zero-padded: 05/09/30/56/etc)
    [HideInInspector] public string minutesS;	//	Human readable minutes for the time variable (see above)
    [HideInInspector] public string hoursS;		//	Human readable hours for the time variable (see above)
    [HideInInspector] public string daysS;		//	Human readable days for the time variable (see above)
    public float secondsF;						//	Seconds as a float, counted with Time.deltaTime
    public float minutesF;
    public float hoursF;
    public float daysF;
    public float trueTime;                      //	Total time in seconds (float)
    public int seconds;							//	As above (secondsF) - but integers. Easier for ordinary human use.
    public int minutes;							//	Same as previous variable, but for minutes
    public int hours;							//	Same as previous variable, but for hours
    public int days;							//	Same as previous variable, but for days
    public int trueTimeInt;						//	Total time in seconds (int). Floors secondsF when added - making sure that trueTimeInt is never ahead of trueTime

    /// <summary>
    /// Unscaled delta keeps the clock running while Time.timeScale is 0, such as during a pause.
    /// </summary>
    public bool ignoreTimeScale;				//	Use unscaled delta time
    /// <summary>
    /// A value of 2 makes one real second count as two.
    /// </summary>
    public float timeMultiplier = 1.0F;			//	Scales how fast the time runs
}

/// <summary>
/// Holds no state of its own; every counter lives in the TimeVariables passed in, so one TimeKeeper
/// can drive several clocks. Each call adds one frame's delta, so call it once per frame.
/// </summary>
public class TimeKeeper : MonoBehaviour
{

	public TimeKeeper ()
	{
    }

	/// <summary>
	/// Counts up: seconds carry into minutes at 60, minutes into hours at 60, and hours into days
	/// at 24.
	/// </summary>
	public void Stopwatch (TimeVariables tv)
	{
		//	This bit keeps track of time
		if (tv.ignoreTimeScale)
            tv.secondsF += Time.unscaledDeltaTime * tv.timeMultiplier;
		else
            tv.secondsF += Time.deltaTime * tv.timeMultiplier;

        //===========================================================================
        if (tv.secondsF >= 60)
        {
            // Carry: a full minute is counted and the float seconds start again from zero.
            tv.minutes++;
            tv.secondsF = 0;
        }

        if (tv.minutes >= 60)
        {
            tv.hours++;
            tv.minutes = 0;
        }

        if (tv.hours >= 24)
        {
            tv.days++;
            tv.hours = 0;
        }
        //===========================================================================

        tv.seconds = (int)tv.secondsF;
        // Values under 10 get a leading zero, so 5 becomes "05"; 10 and above print as they are.
        if (tv.seconds < 10)
            tv.secondsS = "0" + tv.seconds;
		else
            tv.secondsS = tv.seconds.ToString();

        if (tv.minutes < 10)
            tv.minutesS = "0" + tv.minutes;
		else
            tv.minutesS = tv.minutes.ToString();

        if (tv.hours < 10)
            tv.hoursS = "0" + tv.hours;
		else
            tv.hoursS = tv.hours.ToString();

        if (tv.days < 10)
            tv.daysS = "0" + tv.days;
		else
            tv.daysS = tv.days.ToString();

        tv.trueTime = tv.secondsF + (tv.minutes * 60) + (tv.hours * 3600) + (tv.days * 86400);
        // Only the seconds part is floored, so 2 minutes and 5.7 seconds gives trueTime 125.7 and
        // trueTimeInt 125.
        tv.trueTimeInt =  (int)tv.secondsF + (tv.minutes * 60) + (tv.hours * 3600) + (tv.days * 86400);

        // The label grows with the largest nonzero unit: 00:05, then 02:05, then 01:02:05, then
        // 03:01:02:05.
        tv.time = "00:" + tv.secondsS;

        if (tv.minutes > 0)
            tv.time = tv.minutesS + ":" + tv.secondsS;

        if (tv.hours > 0)
            tv.time = tv.hoursS + ":" + tv.minutesS + ":" + tv.secondsS;

        if (tv.days > 0)
            tv.time = tv.daysS + ":" + tv.hoursS + ":" + tv.minutesS + ":" + tv.secondsS;

    }

    /// <summary>
    /// Counts down from values preset in tv, and only while some unit is above zero; otherwise the
    /// label is fixed at 00:00.
    /// </summary>
    public void Timer (TimeVariables tv)
    {
        if (tv.secondsF > 0 || tv.minutes > 0 || tv.hours > 0 || tv.days > 0)
        {
            if (tv.ignoreTimeScale)
                tv.secondsF -= Time.unscaledDeltaTime * tv.timeMultiplier;
            else
                tv.secondsF -= Time.deltaTime * tv.timeMultiplier;

            //===========================================================================
            // Borrowing comes before the label is written, so the label shows the new values.
            if (tv.secondsF < 0 && tv.minutes > 0)
            {
                // Borrow: when the seconds run out and minutes remain, one minute becomes a fresh
                // 60 seconds.
                tv.minutes--;
                tv.secondsF += 60;                  // Keeps what this frame ran past zero
            }

            if (tv.minutes <= 0 && tv.hours > 0)
            {
                // Borrow from hours when the minutes run out.
                tv.hours--;
                tv.minutes = 60;
            }

            if (tv.hours <= 0 && tv.days > 0)
            {
                // Borrow from days when the hours run out.
                tv.days--;
                tv.hours = 24;
            }
            //===========================================================================

            // The cast truncates toward zero, so a secondsF slightly below zero on the last frame
            // still shows 00.
            tv.seconds = (int) tv.secondsF;
            if (tv.seconds < 10)
                tv.secondsS = "0" + tv.seconds;
            else
                tv.secondsS = tv.seconds.ToString ();

            if (tv.minutes < 10)
                tv.minutesS = "0" + tv.minutes;
            else
                tv.minutesS = tv.minutes.ToString ();

            if (tv.hours < 10)
                tv.hoursS = "0" + tv.hours;
            else
                tv.hoursS = tv.hours.ToString ();

            if (tv.days < 10)
                tv.daysS = "0" + tv.days;
            else
                tv.daysS = tv.days.ToString ();

            tv.trueTime = tv.secondsF + (tv.minutes * 60) + (tv.hours * 3600) + (tv.days * 86400);
            tv.trueTimeInt = (int)tv.secondsF + (tv.minutes * 60) + (tv.hours * 3600) + (tv.days * 86400);

            tv.time = "00:" + tv.secondsS;

            if (tv.minutes > 0)
                tv.time = tv.minutesS + ":" + tv.secondsS;

            if (tv.hours > 0)
                tv.time = tv.hoursS + ":" + tv.minutesS + ":" + tv.secondsS;

            if (tv.days > 0)
                tv.time = tv.daysS + ":" + tv.hoursS + ":" + tv.minutesS + ":" + tv.secondsS;
        }
        else
            tv.time = "00:00";
    }
}
