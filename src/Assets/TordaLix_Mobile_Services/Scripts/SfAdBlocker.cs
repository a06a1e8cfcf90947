/*
 * Turns Block calls into a window of _releaseTime seconds of real time. Update picks up the
 * pending flag, and each new call restarts the window. IsBlocked stays true from the call until
 * the window expires.
 */
using UnityEngine;

public class SfAdBlocker : MonoBehaviour
{
	enum enSTATE
	{
		IDLE,
		BLOCKING
	}

	[SerializeField] float _releaseTime = 50f;
	enSTATE _state;

	float _timeToRelease;
	bool _block;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch (_state)
		{
			case enSTATE.IDLE:
			{
				if (_block)
				{
					_block = false;
					ResetTimer ();
					_state = enSTATE.BLOCKING;
				}
			}
			break;

			case enSTATE.BLOCKING:
			{
				// Real time is used, so a timeScale of zero does not stall the release.
				if (Time.realtimeSinceStartup >= _timeToRelease)
				{
					_state = enSTATE.IDLE;
				}
				else if (_block)
				{
					_block = false;
					ResetTimer ();
				}
			}
			break;
		}
	}

	void ResetTimer ()
	{
		_timeToRelease = Time.realtimeSinceStartup + _releaseTime;
	}

	public void Block ()
	{
		_block = true;
	}

	public bool IsBlocked ()
	{
		return _block || _state == enSTATE.BLOCKING;
	}
}
