using System;

public class Timer
{
	// Indicates whether the timer must call Start() once again when it'll be updated or not.
	public bool Enabled { get; private set; }

	public float Interval;

	public bool AutoReset;

	public bool AutoDestroy;

	protected float timer;

	//Event occurs when the Start() method is called. This event is only called if Enabled = true.
	public event Action Started;

	//Occurs when the Update(dt) method is called. This event is only called if Enabled = true.
	public event Action<float> Updating;

	//Occurs when the Update(dt) method is called and the current timer value is greater than Interval.
	public event Action Elapsed;

	public Timer(float intervalValue, bool autoPlay)
	{
		this.Interval = intervalValue;
		this.Enabled = autoPlay;
	}

	///<summary>
	///Called when a timer must be updated. It's automatically called by the TimerManager class.
	///</summary>
	///<param name="deltaTime">The DeltaTime variable of the game.</param>
	///<returns>Returns false if this timer must be removed (only if the AutoDestroy property is set to true); otherwise true.</returns>
	public virtual bool Update(float deltaTime)
	{	
		this.timer += deltaTime;
		// Updating gets the elapsed share of Interval, capped at 1.
		var progress = this.timer / this.Interval;
		if (progress > 1)
		{
			progress = 1;
		}
		// Nothing here checks Enabled, so the count and Updating run whenever Update is called.
		Updating.Raise(progress);
		// Enabled is cleared before Elapsed fires, so a handler that calls Restart leaves the
		// timer running.
		if (this.timer > this.Interval)
		{
			this.Enabled = false;
			Elapsed.Raise();
		}
		// If not restarted and neither flag is set, the timer stays over Interval, and Elapsed
		// fires again on every later Update.
		if (!this.Enabled)
		{
			if (AutoReset)
			{
				Restart();
			}
			else if (AutoDestroy)
			{
				// False tells the caller to drop this timer.
				return false;
			}
		}
		return true;
	}

	///<summary>
	///Calls the Started event and enables the timer.
	///</summary>
	public void Start()
	{	
		this.Enabled = true;
		Started.Raise();
	}

	///<summary>
	///Resets the timer, calls Start().
	///</summary>
	public void Restart()
	{	
		// Only Restart zeroes the count. Start alone keeps the elapsed time.
		this.timer = 0;
		Start();
	}

	///<summary>
	///Stops the timer.
	///</summary>
	public void Stop()
	{	
		this.Enabled = false;
	}
}
