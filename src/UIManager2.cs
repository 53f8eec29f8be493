using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the UI pages and the popup stack. Pages and popups are the UIPage and UIPopup objects
/// among its children, at any depth, found by object name. A page gets OnExit/OnExit{Name} when
/// left and OnEnter/OnEnter{Name} when entered; a popup gets OnShow and OnHide, and every change
/// of the stack is broadcast as OnShowOrRemovePopup over this hierarchy.
/// </summary>
public class UIManager2 : Manager<UIManager2>
{
	// Input routing layer; popups that take the input set it, and reset it to 0 when closed.
	public int inputLayer = 0;

	private Dictionary<string, UIPage> pages;
	private Dictionary<string, UIPopup> popups;
	private List<UIPopup> popupStack = new List<UIPopup>();

	private UIPage activePage = null;
	private string activePageName = null;

	public UIPage ActivePage
	{
		get { return activePage; }
	}

	public string ActivePageName
	{
		get { return activePageName; }
	}

	/// <summary>
	/// The top of the popup stack, or null when no popup is shown.
	/// </summary>
	public UIPopup FrontPopup
	{
		get { return popupStack.Count > 0 ? popupStack[popupStack.Count - 1] : null; }
	}

	void Awake()
	{
		pages = new Dictionary<string, UIPage>();
		popups = new Dictionary<string, UIPopup>();
		Collect(transform);
	}

	/// <summary>
	/// Walks every child, inactive ones included, since pages and popups wait hidden.
	/// </summary>
	private void Collect(Transform parent)
	{
		foreach (Transform child in parent)
		{
			UIPage page = child.GetComponent<UIPage>();
			if (page != null)
			{
				pages[child.name] = page;
			}

			UIPopup popup = child.GetComponent<UIPopup>();
			if (popup != null)
			{
				popups[child.name] = popup;
			}

			Collect(child);
		}
	}

	void Start()
	{
		// Everything starts hidden, except a page or popup already shown before this Start.
		foreach (UIPage page in pages.Values)
		{
			if (page != activePage)
			{
				page.gameObject.SetActive(false);
			}
		}

		foreach (UIPopup popup in popups.Values)
		{
			if (!popupStack.Contains(popup))
			{
				popup.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Leaves the active page and enters the named one. ActivePage and ActivePageName change
	/// before OnEnter is sent, so handlers of that message already see the new page.
	/// </summary>
	public void GoToPage(string pageName)
	{
		UIPage page;
		if (!pages.TryGetValue(pageName, out page))
		{
			Debug.LogError("UIManager2: no page named " + pageName);
			return;
		}

		UIPage oldPage = activePage;
		if (oldPage != null)
		{
			oldPage.SendMessage("OnExit", oldPage, SendMessageOptions.DontRequireReceiver);
			oldPage.SendMessage("OnExit" + oldPage.name, oldPage, SendMessageOptions.DontRequireReceiver);
			oldPage.gameObject.SetActive(false);
		}

		activePage = page;
		activePageName = pageName;

		page.gameObject.SetActive(true);
		page.SendMessage("OnEnter", page, SendMessageOptions.DontRequireReceiver);
		page.SendMessage("OnEnter" + pageName, page, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Shows the named popup on top of the stack; a popup already in the stack moves to the top.
	/// A popup that pauses the game pauses the master time once it is on top.
	/// </summary>
	public void PushPopup(string popupName)
	{
		UIPopup popup;
		if (!popups.TryGetValue(popupName, out popup))
		{
			Debug.LogError("UIManager2: no popup named " + popupName);
			return;
		}

		popupStack.Remove(popup);
		popupStack.Add(popup);

		popup.gameObject.SetActive(true);
		popup.SendMessage("OnShow", popup, SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("OnShowOrRemovePopup", popup, SendMessageOptions.DontRequireReceiver);

		if (popup.pausesGame && TimeManager.Instance != null)
		{
			TimeManager.Instance.Pause();
		}
	}

	/// <summary>
	/// Hides the top popup. Nothing happens on an empty stack.
	/// </summary>
	public void PopPopup()
	{
		if (popupStack.Count == 0)
		{
			return;
		}

		HideFrontPopup();
		ResumeWhenNoPausingPopup();
	}

	/// <summary>
	/// Hides every popup, from the top down.
	/// </summary>
	public void ClearPopups()
	{
		while (popupStack.Count > 0)
		{
			HideFrontPopup();
		}

		ResumeWhenNoPausingPopup();
	}

	public bool IsPopupInStack(string popupName)
	{
		return FindInStack(popupName) >= 0;
	}

	/// <summary>
	/// Moves the named popup to the top of the stack. False when it is not in the stack.
	/// </summary>
	public bool BringPopupToFront(string popupName)
	{
		int index = FindInStack(popupName);
		if (index < 0)
		{
			return false;
		}

		UIPopup popup = popupStack[index];
		popupStack.RemoveAt(index);
		popupStack.Add(popup);
		return true;
	}

	private int FindInStack(string popupName)
	{
		for (int i = 0; i < popupStack.Count; i++)
		{
			if (popupStack[i].name == popupName)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Takes the top popup off the stack and hides it. OnHide is sent while the popup is still
	/// active, since inactive objects get no messages.
	/// </summary>
	private void HideFrontPopup()
	{
		UIPopup popup = FrontPopup;
		popupStack.RemoveAt(popupStack.Count - 1);
		popup.SendMessage("OnHide", popup, SendMessageOptions.DontRequireReceiver);
		popup.gameObject.SetActive(false);
		BroadcastMessage("OnShowOrRemovePopup", popup, SendMessageOptions.DontRequireReceiver);
	}

	private void ResumeWhenNoPausingPopup()
	{
		if (TimeManager.Instance == null)
		{
			return;
		}

		foreach (UIPopup popup in popupStack)
		{
			if (popup.pausesGame)
			{
				return;
			}
		}

		TimeManager.Instance.Resume();
	}
}
