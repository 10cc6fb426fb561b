/*
 * Shows the thief's on-screen text: action prompts, timed hints, the paused label, the fail screen
 * and the escape summary. Nearly every change of visibility goes through the HandleGUIFade
 * coroutine, which fades alpha and disables a text once it reaches zero. The static hint counters
 * and WillShowHints live outside any instance. Once HideHints has cleared WillShowHints, a later
 * Start skips the delayed hint sequence.
 */
using UnityEngine;
using System.Collections;

public class ThiefGUI : MonoBehaviour {
	//*****************************************************************
	// public properties
	//*****************************************************************
	public static int ChecklistHints  = 0;
	public static int InteractHints   = 0;
	public static int TorchHints      = 0;
	/// <summary>
	/// Cleared by HideHints. Start checks it before running the delayed hint sequence.
	/// </summary>
	public static bool WillShowHints  = true;

	//*****************************************************************
	// private variables
	//*****************************************************************
	private static ThiefGUI g_instance;

	[SerializeField]
	private GUIText _actionText;
	[SerializeField]
	private GUIText _checklistHint;
	[SerializeField]
	private GUIText _interactHint;
	[SerializeField]
	private GUIText _moveHint;
	[SerializeField]
	private GUIText _runHint;
	[SerializeField]
	private GUIText _torchHint;
	[SerializeField]
	private GUIText _pausedText;
	[SerializeField]
	private GUITextSequencer _escapeSequence;
	[SerializeField]
	private GUIText _failedMessage;
	[SerializeField]
	private GUIText _lootResultText;
	[SerializeField]
	private GUIText _escapeTimeText;
	[SerializeField]
	private GUIText _failedText;
	[SerializeField]
	private GUIText _retryText;
	[SerializeField]
	private float _showHintDelay = 5.0f;
	[SerializeField]
	private float _fadeSpeed     = 2.0f;

	//*****************************************************************
	// properties
	//*****************************************************************
	public static ThiefGUI Instance {
		get {
			return g_instance;
		}
	}

	public bool showingChecklistHint {
		get {
			return _checklistHint && _checklistHint.enabled;
		}
	}

	public bool showingInteractHint {
		get {
			return _interactHint && _interactHint.enabled;
		}
	}

	public bool showingMoveHint {
		get {
			return _moveHint && _moveHint.enabled;
		}
	}

	public void SetActionText(string text) {
		_actionText.text    = text;
		_actionText.enabled = true;
	}

	public void ClearActionText() {
		_actionText.enabled = false;
	}

	public bool showingTorchHint {
		get {
			// Unlike the other hint properties, this one does not check the reference for null.
			return _torchHint.enabled;
		}
	}

	public void ShowTorchHint() {
		StartCoroutine(HandleGUIFade(_torchHint, 1.0f));
	}

	public void HideTorchHint() {
		if (! _torchHint.enabled) {
			return;
		}
		StartCoroutine(HandleGUIFade(_torchHint, 0.0f));
	}

	public void ShowChecklistHint() {
		StartCoroutine(HandleGUIFade(_checklistHint, 1.0f));
	}

	public void HideChecklistHint() {
		if (! _checklistHint.enabled) {
			return;
		}
		StartCoroutine(HandleGUIFade(_checklistHint, 0.0f));
	}

	public void ShowInteractHint() {
		if (_interactHint.enabled) {
            return;
        }
		// Counts only hints actually started, since an already visible hint returns above.
		InteractHints++;
		StartCoroutine(HandleGUIFade(_interactHint, 1.0f));
	}

	public void HideInteractHint() {
		if (! _interactHint.enabled) {
			return;
		}
		StartCoroutine(HandleGUIFade(_interactHint, 0.0f));
	}

	public void ShowMoveHint() {
		// The run hint is faded with the move hint, but only the move hint's state decides whether
		// to act.
		if (_moveHint.enabled) {
			return;
		}
		StartCoroutine(HandleGUIFade(_moveHint, 1.0f));
		StartCoroutine(HandleGUIFade(_runHint, 1.0f));
	}

	public void HideMoveHint() {
		if (! _moveHint.enabled) {
			return;
		}
		StartCoroutine(HandleGUIFade(_moveHint, 0.0f));
		StartCoroutine(HandleGUIFade(_runHint, 0.0f));
	}

	public void ShowPaused() {
		StartCoroutine(HandleGUIFade(_pausedText, 1.0f));
		ShowHints();
		ClearActionText();
	}

	public void HidePaused() {
		StartCoroutine(HandleGUIFade(_pausedText, 0.0f));
		HideHints();
	}

	public void ShowHints() {
		ShowChecklistHint();
		ShowInteractHint();
		ShowMoveHint();
		ShowTorchHint();
	}

	public void HideHints() {
		// Clearing this flag stops later Start calls from scheduling the automatic hints.
		WillShowHints = false;
		HideChecklistHint();
		HideInteractHint();
		HideMoveHint();
		HideTorchHint();
	}

	public void ShowFailed(string message) {
		HideHints();
		ClearActionText();

		StartCoroutine(HandleGUIFade(_failedText, 1.0f));
		if (_retryText) {
			_retryText.text = "Press 'Space' to Retry";
			StartCoroutine(HandleGUIFade(_retryText, 1.0f));
		}

		if (_failedMessage && !string.IsNullOrEmpty(message)) {
			_failedMessage.text = message;
			StartCoroutine(HandleGUIFade(_failedMessage, 1.0f));
		}
	}

	public void ShowEscape(float time, ThiefController thief) {
		HideHints();
		ClearActionText();

		_retryText.text = "Press 'Space' play again";
		StartCoroutine(HandleGUIFade(_retryText, 1.0f));

		float totalStolen = 0.0f;
		// Only positive totals are added. The sum is truncated to whole dollars, so 1234.7 plus 50
		// shows "with $1284 of loot".
		if (thief.totalStolenCost > 0.0f) {
			totalStolen += thief.totalStolenCost;
		}
		if (thief.totalMoneyStolen > 0.0f) {
			totalStolen += thief.totalMoneyStolen;
		}

		_lootResultText.text = "with $" + string.Format("{0} of loot", (int) totalStolen);

		// Example: 125.4 seconds gives 2 minutes and 5 seconds.
		int minutes = Mathf.FloorToInt(time / 60);
		int seconds = Mathf.FloorToInt(time % 60.0f);        
		_escapeTimeText.text = string.Format("{0} minutes {1} seconds", minutes, seconds);

		_escapeSequence.Play();
	}

	/// <summary>
	/// A disabled text starts at alpha 0 and is enabled before fading. Alpha smooth-damps with a
	/// 0.2-second smooth time until within 0.01 of the target. A target of 0 then disables the
	/// text, and any other target is snapped to exactly.
	/// </summary>
	IEnumerator HandleGUIFade(GUIText text, float targetAlpha) {
		float direction = targetAlpha < text.color.a ? -1 : 1;

		if (! text.enabled) {
			text.color = new Color(text.color.r, text.color.g, text.color.b, 0.0f);
			text.enabled = true;
		}

		float currentAlpha = text.color.a;
		float amount       = _fadeSpeed * Time.deltaTime * direction;

		float velocity = 0.0f;
		while (Mathf.Abs(currentAlpha - targetAlpha) > 0.01f) { 
			currentAlpha = Mathf.SmoothDamp(currentAlpha, targetAlpha, ref velocity, 0.2f);
			text.color = new Color(text.color.r, text.color.g, text.color.b, currentAlpha);
			yield return new WaitForEndOfFrame();
		}

		if (targetAlpha == 0.0f) {
			text.enabled = false;
		}
		else {
			text.color   = new Color(text.color.r, text.color.g, text.color.b, targetAlpha);
		}
		yield return null;
	}
	//*****************************************************************
	// functions
	//*****************************************************************
	void Awake() {
		if (g_instance) {
			throw new UnityException("ThiefGUI already exists in scene!");
		}
		g_instance = this;

		// Texts start disabled so that their first fade begins from alpha 0.
		_actionText.enabled   = false;
		_pausedText.enabled   = false;
		_failedText.enabled   = false;
		_failedMessage.enabled   = false;
		_retryText.enabled    = false;

		_checklistHint.enabled = false;
		_torchHint.enabled     = false;
		_interactHint.enabled  = false;
		_moveHint.enabled      = false;
		_runHint.enabled       = false;
	}

	/// <summary>
	/// After the delay, the move hint shows and stays while visible. Once it is hidden, the
	/// checklist and torch hints follow, unless the game is paused by then.
	/// </summary>
	IEnumerator HandleShowHints() {
		yield return new WaitForSeconds(_showHintDelay);

        ShowMoveHint();
        while (_moveHint.enabled && !_pausedText.enabled) {
            yield return new WaitForEndOfFrame();
        }

        if (! _pausedText.enabled) {
            ShowChecklistHint();
            ShowTorchHint();            
        }
   
		yield return null;
	}

	void Start() {
		if (WillShowHints) {
			StartCoroutine(HandleShowHints());
		}
	}
}
