using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of every menu panel. MainMenuManager shows and hides panels through Activate and
/// Deactivate; subclasses react in the OnActivate, OnDeactivate and OnBackButton hooks.
/// </summary>
public class BasePanel : MonoBehaviour
{
	/// <summary>
	/// Always-active panels are never hidden by ShowPanel and also receive the back button while
	/// another panel is current.
	/// </summary>
	public bool alwaysActive;
	
	/// <summary>
	/// The panel's NGUI panels. Filled from the children in Awake when none are set, because the
	/// manager reads them right after Activate, before Start has run.
	/// </summary>
	public List<UIPanel> panels = new List<UIPanel>();
	
	/// <summary>
	/// Who receives the back button is decided once per press, so a panel that a back handler
	/// shows or uncovers in the same frame does not handle that press again. The manager that
	/// decided is kept, so a reloaded menu decides afresh.
	/// </summary>
	static MainMenuManager backPressManager;
	static BasePanel backPressPopup;
	static BasePanel backPressCurrent;
	
	/// <summary>
	/// Each fade gets a number; a running fade stops when a newer one starts.
	/// </summary>
	int fadeNumber = 0;
	
	protected virtual void Awake()
	{
		if(panels.Count == 0)
		{
			panels.AddRange(GetComponentsInChildren<UIPanel>(true));
		}
	}
	
	protected virtual void Start()
	{
	}
	
	/// <summary>
	/// Escape goes to the pop-up when there is one; otherwise to the current panel and to every
	/// always-active panel.
	/// </summary>
	protected virtual void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape) == false)
		{
			backPressManager = null;
			return;
		}
		
		if(backPressManager != MainMenuManager.instance)
		{
			backPressManager = MainMenuManager.instance;
			backPressPopup = MainMenuManager.instance.currentPopupPanel;
			backPressCurrent = MainMenuManager.instance.currentPanel;
		}
		
		if(backPressPopup != null ? backPressPopup == this : (backPressCurrent == this || alwaysActive))
		{
			OnBackButton();
		}
	}
	
	public void Activate()
	{
		OnActivate();
	}
	
	public void Deactivate()
	{
		OnDeactivate();
	}
	
	public virtual void Refresh()
	{
	}
	
	protected virtual void OnActivate()
	{
	}
	
	protected virtual void OnDeactivate()
	{
	}
	
	protected virtual void OnBackButton()
	{
	}
	
	/// <summary>
	/// Fades the alpha of every panel in panels to 1 or 0 over in_duration seconds. It does not
	/// hold the caller: the fade runs on its own.
	/// </summary>
	public void FadePanel(bool in_fadeIn, float in_duration = 0.5f)
	{
		++fadeNumber;
		
		if(gameObject.activeInHierarchy)
		{
			StartCoroutine(Fade(in_fadeIn ? 1f : 0f, in_duration, fadeNumber));
		}
		else
		{
			SetPanelsAlpha(in_fadeIn ? 1f : 0f, float.MaxValue);
		}
	}
	
	IEnumerator Fade(float in_targetAlpha, float in_duration, int in_fadeNumber)
	{
		// MoveTowards by dt/duration per frame, so a fade that starts half way takes half as long.
		while(in_fadeNumber == fadeNumber && SetPanelsAlpha(in_targetAlpha, in_duration > 0f ? Time.deltaTime / in_duration : float.MaxValue) == false)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Moves each panel's alpha toward in_targetAlpha by at most in_maxStep and tells whether all
	/// of them have reached it.
	/// </summary>
	bool SetPanelsAlpha(float in_targetAlpha, float in_maxStep)
	{
		bool done = true;
		foreach(UIPanel panel in panels)
		{
			if(panel != null)
			{
				panel.alpha = Mathf.MoveTowards(panel.alpha, in_targetAlpha, in_maxStep);
				done &= panel.alpha == in_targetAlpha;
			}
		}
		return done;
	}
	
	protected void PlaySound_Click()
	{
		MasterAudio.PlaySound("UI_Click");
	}
	
	protected void PlaySound_Back()
	{
		MasterAudio.PlaySound("UI_Back");
	}
}
