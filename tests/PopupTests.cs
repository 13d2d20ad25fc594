using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PopupTests
{
	// The screen that opens the popups and names its callbacks.
	public class Caller : MonoBehaviour
	{
		public List<string> calls = new List<string>();
		void OnYes() { calls.Add("yes"); }
		void OnNo() { calls.Add("no"); }
		void OnDoneCall() { calls.Add("done"); }
		void OnVideo() { calls.Add("video"); }
	}

	static PopUpController Popups()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		return PopUpController.INSTANCE;
	}

	static string Text(string path)
	{
		return GameObject.Find("POPUPS_1280(Clone)/UIRoot/" + path).GetComponent<SpriteText>().Text;
	}

	[Fact]
	public void EachPopupsButtonsCallBackTheMethodsItsCallerNamed()
	{
		PopUpController popups = Popups();
		Caller caller = new GameObject("caller").AddComponent<Caller>();

		popups.ShowUpgradePopup();
		Assert.Equal("LITE_UPGRADE_TEXT", Text("UIUpgradeLayer/UITextBody"));
		Fresh.Tap("UIButtonLayer/UICloseBtn");

		popups.ShowInfoPopup("title", "body", caller, "OnDoneCall");
		Assert.Equal("TITLE", Text("UITextLayer/UITextTitle"));
		Assert.Equal("BODY", Text("UITextLayer/UITextBody"));
		Fresh.Tap("UIButtonLayer/UICloseBtn");

		popups.ShowYesNoPopup("t", "b", caller, "OnYes", "OnNo", 1500, true);
		Assert.Equal(" $1,500", Text("UITextLayer/UITextPrice"));
		Fresh.Tap("UIRightBtn");
		popups.ShowYesNoPopup("t", "b", caller, "OnYes", "OnNo");
		Fresh.Tap("UILeftBtn");

		popups.ShowQueryPopup("t", "b", caller, "OnYes", "OnNo", "text_yes", "text_no", "more");
		Assert.Equal("more", Text("UITextLayer/UITextBody2"));
		Fresh.Tap("UIRightBtn");

		popups.ShowConfirmPopup("t", "b", caller, "OnYes", "OnNo");
		Fresh.Tap("UILeftBtn");

		popups.ShowPurchasePopup(caller, "OnYes", "OnNo", 2500);
		Assert.Equal(" $2,500", Text("UITextTrack/UITextPrice"));
		Fresh.Tap("UIRightBtn");

		popups.ShowRewardPopup(caller, "OnVideo", "OnYes");
		Fresh.Tap("UIVideoBtn");

		Assert.Equal(new[] { "done", "yes", "no", "yes", "no", "yes", "video" }, caller.calls);
		Assert.False(popups.IsPopupActive());
		Assert.False(GameObject.Find("POPUPS_1280(Clone)/UIRoot") != null);
	}

	[Fact]
	public void QueuedPopupsShowInTurnAndBackClosesAPopup()
	{
		PopUpController popups = Popups();
		Caller caller = new GameObject("caller").AddComponent<Caller>();

		popups.AddQueuedInfoPopup("first", "1");
		popups.AddQueuedInfoPopup("second", "2");
		popups.ShowQueuedPopup(caller, "OnDoneCall");
		Assert.Equal("FIRST", Text("UITextLayer/UITextTitle"));
		Fresh.Tap("UIButtonLayer/UICloseBtn");
		Assert.Equal("SECOND", Text("UITextLayer/UITextTitle"));
		Assert.Empty(caller.calls);
		Fresh.Tap("UIButtonLayer/UICloseBtn");
		Assert.Equal(new[] { "done" }, caller.calls);

		// Back answers an info popup as done, a question as no.
		popups.ShowInfoPopup("t", "b", caller, "OnDoneCall");
		popups.OnBack();
		popups.ShowYesNoPopup("t", "b", caller, "OnYes", "OnNo");
		popups.OnBack();
		Assert.Equal(new[] { "done", "done", "no" }, caller.calls);
		Assert.False(popups.IsPopupActive());
	}
}
