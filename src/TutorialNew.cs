/*
 * Runs a step-by-step tutorial dialogue and a separate pulsing tutorial message. ShowMessage
 * starts a sequence of strings on the right or left panel and appends a localized "continue" hint
 * chosen by input type. Each Confirm press in Update calls RequestMessage, which advances to the
 * next string through a change animation or ends the sequence. The shared flag showed gates input
 * between steps, and the camera's dialogueOffset stays on while a sequence runs. SetHandPosition
 * places a pointer hand, and ShowTutorialMessage/HideTutorialMessage drive the message's
 * "pingPong" animator flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialNew : MonoBehaviour
{
	public Text tutorialText;
	public Text tutorialTextLeft;
	public Transform Hand;
	/// <summary>
	/// Names of Animation clips played for the right panel; the next line holds the left-panel
	/// clips.
	/// </summary>
	public string show = "tutorial_show", change = "tutorial_change", hide = "tutorial_hide";
	public string showLeft = "tutorial_showLeft", changeLeft = "tutorial_changeLeft", hideLeft = "tutorial_hideLeft";

	public Text tutMessageText;
	Animator tutMessageAnim;
	
	ScriptManager Manager;

	/// <summary>
	/// Strings of the running sequence; replaced only when ShowMessage gets a non-empty array.
	/// </summary>
	string[] strs;

	/// <summary>
	/// When false, Confirm presses cannot advance; only RequestMessage(true) can.
	/// </summary>
	bool canClose = true;

	Animation animator;

	int index = 0;

	CameraController _cc;
	CameraController CC
	{
		get
		{
			// Lazy lookup; the Unity null check also catches a camera controller that has been
			// destroyed.
			if (!_cc)
			{
				_cc = FindObjectOfType<CameraController>();
			}
			return _cc;
		}
		set { _cc = value; }
	}

	void Awake()
	{
		animator = GetComponent<Animation>();	
		CC = FindObjectOfType<CameraController>();
		Manager = FindObjectOfType<ScriptManager>();
		tutMessageAnim = tutMessageText.GetComponent<Animator>();
	}

	bool right = true;
	/// <summary>
	/// True while a step is on screen and may be advanced; false during the 10-frame text swap and
	/// after the sequence ends.
	/// </summary>
	bool showed = false;

	public void ShowMessage(string[] strs, bool canClose = true, bool right = true)
	{
		// An empty array changes nothing but canClose, so any running sequence keeps its strings
		// and index.
		if (strs.Length != 0)
		{
			showed = true;
			this.right = right;
			index = 0;

			string hint = "";

			if (canClose)
			{
				if (GameManager.Instance.inputType == GameManager.InputTypes.PC)
					hint = FileBasedPrefs.GetInt("lang", 0) == 0 ? ("\n\n<color=white> -press E to continue- </color>") : ("\n\n<color=white> -нажмите E чтобы продолжить- </color>");
				else if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD)
					hint = FileBasedPrefs.GetInt("lang", 0) == 0 ? ("\n\n<color=white> -press A to continue- </color>") : ("\n\n<color=white> -нажмите A чтобы продолжить- </color>");
				else
					hint = FileBasedPrefs.GetInt("lang", 0) == 0 ? ("\n\n<color=white> -press to continue- </color>") : ("\n\n<color=white> -нажмите чтобы продолжить- </color>");
			}
			else if (right)
			{
				if (GameManager.Instance.inputType == GameManager.InputTypes.PC)
					hint = FileBasedPrefs.GetInt("lang", 0) == 0 ? ("\n\n<color=white> -press TAB to continue- </color>") : ("\n\n<color=white> -нажмите TAB чтобы продолжить- </color>");
				else if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD)
					hint = (FileBasedPrefs.GetInt("lang", 0) == 0 ? "\n\n<color=white> -press BACK to continue- </color>" : "\n\n<color=white> -нажмите BACK чтобы продолжить- </color>");
			}

			if (right)
			{
				animator.Play(show);
				tutorialText.text = strs[index] + hint;
			} else
			{
				print(showLeft);
				animator.Play(showLeft);
				tutorialTextLeft.text = strs[index] + hint;
			}
			CC.dialogueOffset = true;
			this.strs = strs;
		}
		this.canClose = canClose;
	}

	public void ShowTutorialMessage(string s, float delay = 1.8f)
	{
		tutMessageText.text = s;
		// The text is set at once, but the animation flag is set only after delay seconds.
		Invoke("ShowTutorialMessageInvoke", delay);
	}

	void ShowTutorialMessageInvoke() {
		tutMessageAnim.SetBool("pingPong", true);
	}

	public void HideTutorialMessage()
	{
		tutMessageAnim.SetBool("pingPong", false);
	}


	public void Update()
	{
		if (showed)
		{
			if (KeyBinding.Instance.playerActions.Confirm.WasPressed)
				RequestMessage();
		}
	}



	public void RequestMessage(bool closeAnyway = false)
	{
		// closeAnyway bypasses canClose but not showed, so it cannot advance during a text swap or
		// after the end.
		if (!showed || (!canClose && !closeAnyway))
			return;
		
		index++;
		// Example with three strings: presses move index to 1, then 2, then 3; at 3 the test fails
		// and the sequence hides and ends the tutorial.
		if (strs.Length > index)
		{
			animator.Play(right ? change : changeLeft);
			StartCoroutine(ChangeTextCoroutine());
		} else
		{
			animator.Play(right ? hide : hideLeft);
			Manager.EndOfTutorial();
			CC.dialogueOffset = false;
		}

		// Cleared on both branches; ChangeTextCoroutine sets it again, so presses during its wait
		// are ignored.
		showed = false;
	}

	/// <summary>
	/// Position is given in a 1280x800 reference space and scaled to the game window's size; for
	/// example, (640,400) in a 1920x1080 window becomes (960,540). Rotate adds to the existing
	/// rotation and does not replace it.
	/// </summary>
	public void SetHandPosition(Vector2 position, Vector3 angle)
	{
		position.x /= 1280f;
		position.y /= 800f;
		
		position.x *= Screen.width;
		position.y *= Screen.height;
		
		// Writes localPosition, so the scaled point is relative to the hand's parent.
		Hand.GetComponent<RectTransform>().localPosition = position;
		Hand.GetComponent<RectTransform>().Rotate(angle);
	}

	System.Collections.IEnumerator ChangeTextCoroutine()
	{
		// Waits 10 frames, presumably to match the change clip, before writing the next string.
		for (int i = 0; i < 10;i++)
			yield return null;

		showed = true;

		string hint = "";
		// Here the hint is added only when canClose is true.
		if (canClose)
		{
			if (GameManager.Instance.inputType == GameManager.InputTypes.PC)
				hint = FileBasedPrefs.GetInt("lang", 0) == 0 ? ("\n\n<color=white> -press E to continue- </color>") : ("\n\n<color=white> -нажмите E чтобы продолжить- </color>");
			else if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD)
				hint = FileBasedPrefs.GetInt("lang", 0) == 0 ? ("\n\n<color=white> -press A to continue- </color>") : ("\n\n<color=white> -нажмите A чтобы продолжить- </color>");
			else
				hint = FileBasedPrefs.GetInt("lang", 0) == 0 ? ("\n\n<color=white> -press to continue- </color>") : ("\n\n<color=white> -нажмите чтобы продолжить- </color>");
		}

		if (right)
			tutorialText.text = strs[index] + (canClose ? hint : "");

		else
			tutorialTextLeft.text = strs[index] + (canClose ? hint : "");
	}
}
