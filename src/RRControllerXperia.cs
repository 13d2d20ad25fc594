/*
 * Reads a slide-out gamepad on supported phones and reports it as an input controller. The
 * constructor detects the phone model, caches the Android activity and its configuration, and
 * builds the map from game actions to key codes. Each frame, Update reads navigationHidden from
 * that cached configuration to switch the controller on or off. It then turns key releases into
 * navigation, confirm, cancel, start and menu events. The mKeypadVisible flag set in Update also
 * decides IsAvailable and HasActivity.
 */
using UnityEngine;
using System.Collections.Generic;

using static RRInput;


public class RRControllerXperia : RRControllerBase
{
	bool mKeypadVisible;
	int mSonyEricssonDevice;
	AndroidJavaObject mCurrentConfig;
	AndroidJavaObject mActivity;

	bool			mFocusState									= true;
	
	Dictionary<eKey, List<KeyCode>> mKeyCodeMap			= new Dictionary<eKey, List<KeyCode>>();

	public RRControllerXperia()
	{
		// Because && binds tighter than ||, a model string containing "Sony Ericsson" and "R800"
		// matches, and so does any model containing "Z1i" on its own.
		if(SystemInfo.deviceModel.Contains("Sony Ericsson") && SystemInfo.deviceModel.Contains("R800") || SystemInfo.deviceModel.Contains("Z1i"))
		{
			PlayerPrefsExt.SetInt("SonyEricssonDevice", 1);
			mSonyEricssonDevice = 1;
			Debug.Log("This is SonyEricssonDevice!");
		}
		else
		{
			PlayerPrefsExt.SetInt("SonyEricssonDevice", 0);
			mSonyEricssonDevice = 0;
		}

		using (AndroidJavaClass AJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
		{
			mActivity = AJC.GetStatic<AndroidJavaObject>("currentActivity");
			
			mCurrentConfig = mActivity.Call<AndroidJavaObject>("getResources").Call<AndroidJavaObject>("getConfiguration");
		}

		mFocusState = mActivity.Call<bool>("hasWindowFocus");

		Debug.Log("Secondary touch: " + AndroidInput.secondaryTouchEnabled + " Width: " + AndroidInput.secondaryTouchWidth + " Height: " + AndroidInput.secondaryTouchHeight);

		// An action fires if any key in its list does. Actions with no entry here make the
		// dictionary indexer in GetKey, GetKeyDown and GetKeyUp throw KeyNotFoundException, so
		// callers must pass only mapped actions.
		mKeyCodeMap[eKey.Action0]	= new List<KeyCode>{KeyCode.JoystickButton0, KeyCode.RightShift}; 
		mKeyCodeMap[eKey.Action1]	= new List<KeyCode>{KeyCode.JoystickButton1, KeyCode.LeftShift}; 
		mKeyCodeMap[eKey.Action2]	= new List<KeyCode>{KeyCode.JoystickButton2}; 
		mKeyCodeMap[eKey.Action3]	= new List<KeyCode>{KeyCode.JoystickButton3}; 
		
		mKeyCodeMap[eKey.Action4]	= new List<KeyCode>{KeyCode.Return}; 
		mKeyCodeMap[eKey.Action5]	= new List<KeyCode>{KeyCode.LeftArrow}; 
		mKeyCodeMap[eKey.Action6]	= new List<KeyCode>{KeyCode.RightArrow}; 
		mKeyCodeMap[eKey.Action8]	= new List<KeyCode>{KeyCode.UpArrow}; 
		mKeyCodeMap[eKey.Action9]	= new List<KeyCode>{KeyCode.DownArrow}; 
		
		mKeyCodeMap[eKey.Action12]	= new List<KeyCode>{KeyCode.Menu}; 
		mKeyCodeMap[eKey.Action13]	= new List<KeyCode>{KeyCode.Escape}; 
	}
	
	public override string Name					()	{ return Type().ToString();}
	public override bool IsAvailable			()	{ return mKeypadVisible;}
	
	public override bool IsUIDependant			()	{ return false;}
	public override eControllerType Type		()	{ return eControllerType.Xperia; }
	
	public override bool GetKey					(eKey nKey)			
	{ 
		foreach(KeyCode mapped_key in mKeyCodeMap[nKey])
		{
			if(Input.GetKey(mapped_key))
				return true;
		}
		return false;
		
	}
	public override bool GetKeyDown				(eKey nKey)			
	{ 
		foreach(KeyCode mapped_key in mKeyCodeMap[nKey])
		{
			if(Input.GetKeyDown(mapped_key))
				return true;
		}
		return false;
		
	}
	public override bool GetKeyUp				(eKey nKey)			
	{ 	
		foreach(KeyCode mapped_key in mKeyCodeMap[nKey])
		{
			if(Input.GetKeyUp(mapped_key))
				return true;
		}
		return false;
		
	}

	public override bool HasActivity			() 
	{ 
		// This needs the keypad to be out, while HasKeyActivity counts any key at all.
		return Input.anyKey && mKeypadVisible;
	}

	public override bool HasKeyActivity			() 
	{ 
		return Input.anyKey;
	}

	public override void Update()
	{
		// Back is checked before the model test, so it works on every phone.
		if(Input.GetKeyUp(KeyCode.Escape))
			OnDeviceBack();
		
		// On other models mKeypadVisible is never set, so IsAvailable stays false.
		if(mSonyEricssonDevice == 0)
		{
			return;
		}

		if(mActivity != null)
		{
			int navigationHidden = 0;

			if(mSonyEricssonDevice == 1)
			{
				navigationHidden = mCurrentConfig.Get<int>("navigationHidden");
				
				if(navigationHidden == 1)
				{
					navigationHidden = 1;
				}
			}
			else
			{
				return;
			}

			// In Android's Configuration, 1 means navigation is shown (keypad slid out) and 2
			// means hidden. The checks against the previous flag make the switch calls run once
			// per slide, not every frame.
			if(navigationHidden == 1)
			{
				if(!mKeypadVisible)
				{
					RRInput.Instance.SetController(eControllerType.Xperia);
					// Touch stays blocked until the keypad is shut again (value 2).
					RRInput.Instance.TouchBlocked = true;
					OnActive();
					Debug.Log("Activating " + Type().ToString());
				}

				mKeypadVisible = true;

			}
			else if(navigationHidden == 2)
			{
				if(mKeypadVisible)
				{
					OnInactive();
					RRInput.Instance.TouchBlocked = false;
					RRInput.Instance.SetAnotherController(eControllerType.Xperia);
					Debug.Log("DeActivating " + Type().ToString());
				}
				mKeypadVisible = false;
			}
			else if(navigationHidden == 0)
			{
				mKeypadVisible = false;
			}
			else
			{
				mKeypadVisible = false;
			}

			// Events fire when a key is released. Several can fire in the same frame.
			if(mKeypadVisible)
			{
				if(GetKeyUp(eKey.Action5))
					OnNavigationChange(eInputNavigation.Left);
				if(GetKeyUp(eKey.Action6))
					OnNavigationChange(eInputNavigation.Right);
				if(GetKeyUp(eKey.Action8))
					OnNavigationChange(eInputNavigation.Up);
				if(GetKeyUp(eKey.Action9))
					OnNavigationChange(eInputNavigation.Down);
				if(GetKeyUp(eKey.Action0))
					OnOk();
				if(GetKeyUp(eKey.Action1))
					OnCancel();
				if(GetKeyUp(eKey.Action4))
					OnStart();

				if(GetKeyUp(eKey.Action12))
					OnDeviceMenu();
			}
		}
	}

	private void AdjustTimeScale(float timeScale)
	{
		// Time.timeScale is global and scales all time-based updates in the game.
		Time.timeScale = timeScale;
	}
}
