/*
 * Builds a credits or bios page from a text asset the first time it is activated, placing one
 * label per tagged line from top to bottom. Once input has stopped for two seconds, it scrolls the
 * page automatically. The layout is cached through loadingDone, and clearing that flag, as
 * DebugPanel's language coroutine does, makes the next activation rebuild it in the current
 * language. FixedUpdate scrolls through the scroll view of the UIDragScrollView found on
 * activation.
 */
using UnityEngine;


public class CreditsPanel : AboutPanel
{
	public GameObject textRoot;

	public GameObject biosHeader;
	public GameObject biosName;
	public GameObject biosTitle;
	public GameObject biosBody;

	public GameObject creditsHeader;
	public GameObject creditsTitle;
	public GameObject creditsName;
	
	public int biosHeaderOffset = 0;
	public int biosNameOffset = 0;
	public int biosTitleOffset = 0;
	public int biosBodyOffset = 0;
	public int creditsHeaderOffset = 0;
	public int creditsTitleOffset = 0;
	public int creditsNameOffset = 0;
	
	public TextAsset textToLoad;
	[HideInInspector]
	public bool loadingDone;

	public AnimationCurve scrollingSpeed = new AnimationCurve();

	private UIDragScrollView dragScrollView;
	private bool scrolling = false;
	private float lastTouchTime;

	private float currentSpeedEval = 0f;
	private bool reachedEnd = false;

	protected override void OnActivate()
	{
		base.OnActivate();
		dragScrollView = GetComponentInChildren<UIDragScrollView>();
		scrolling = false;
		lastTouchTime = Time.time;

		// Old labels are removed before the rebuild, so resetting loadingDone yields a fresh
		// layout instead of duplicates.
		if(loadingDone == false)
		{
			loadingDone = true;

			Solvino.Util.RemoveChildren(textRoot.transform);
			string allText = textToLoad.text;
			string[] allLines = allText.Split('\n');
			Vector3 currentPos = Vector3.zero;
			int tmp_spacer = 0;
            
            for (int iLine = 0; iLine < allLines.Length; iLine++)
            {
                string line = allLines[iLine];
				GameObject toInstantiate = null;

				bool needsAllCaps = true;
				int offset = 0;

				// Each line is a three-character tag followed by a localization key; the tag picks
				// the prefab and offset, and every tag except BB shows its text in upper case. A
				// line that is a bare integer moves the cursor down by that amount, and any other
				// line is skipped.
				if(line.StartsWith("BH:"))
				{
					toInstantiate = NGUITools.AddChild(textRoot, biosHeader);
					offset = biosHeaderOffset;
				}
				else if(line.StartsWith("BT:"))
				{
					toInstantiate = NGUITools.AddChild(textRoot, biosTitle);
					offset = biosTitleOffset;
				}
				else if(line.StartsWith("BN:"))
				{
					toInstantiate = NGUITools.AddChild(textRoot, biosName);
					offset = biosNameOffset;
				}
				else if(line.StartsWith("BB:"))
				{
					toInstantiate = NGUITools.AddChild(textRoot, biosBody);
					offset = biosBodyOffset;
					needsAllCaps = false;
				}
				else if(line.StartsWith("CH:"))
				{
					toInstantiate = NGUITools.AddChild(textRoot, creditsHeader);
					offset = creditsHeaderOffset;
				}
				else if(line.StartsWith("CT:"))
				{
					toInstantiate = NGUITools.AddChild(textRoot, creditsTitle);
					offset = creditsTitleOffset;
				}
				else if(line.StartsWith("CN:"))
				{
					toInstantiate = NGUITools.AddChild(textRoot, creditsName);
					offset = creditsNameOffset;
				}
				else if(int.TryParse(line, out tmp_spacer))        
				{
					currentPos.y -= tmp_spacer;
				}

                if (toInstantiate != null)
				{
					UILabel uiLabel = toInstantiate.GetComponent<UILabel>();
					if(needsAllCaps)
						uiLabel.text = Localization.Get(line.Substring(3)).ToUpper();
					else
						uiLabel.text = Localization.Get(line.Substring(3));

					// The offset is applied above and below the label. Example: with y at 0,
					// offset 10 and label height 40, the label sits at -10 and the cursor ends at
					// -60.
					currentPos.y -= offset;
					toInstantiate.transform.localPosition = currentPos;
                    currentPos.y -= uiLabel.CalculateBounds().size.y + offset;
				}
			}
        }
	}
	
	public void OnWebpageButton()
	{
		MainMenuManager.instance.OnWebpageButton();
	}

	void FixedUpdate()
	{
		// reset auto-scrolling if touching
		if(Input.touchCount > 0 || Input.GetMouseButton(0) || Input.GetMouseButton(1) || (Vector3)Input.mouseScrollDelta != Vector3.zero)
		{
			this.scrolling = false;
			this.lastTouchTime = Time.time;
			reachedEnd = false;
		}
		
		// activate auto-scrolling after 2 seconds
		if(this.scrolling == false && Time.time >= this.lastTouchTime + 2f)
		{
			this.scrolling = true;
			currentSpeedEval = 0;
		}
		
		// do auto-scrolling
		if(this.scrolling == true && reachedEnd == false)
		{
			// currentSpeedEval grows by deltaTime, so the curve is swept from 0 to 1 over one
			// second and its end value holds after that. Example: a curve value of 100 and a step
			// of 0.02 give 100 × 0.25 × 0.02, a scroll of -0.5 per step.
			currentSpeedEval = Mathf.Clamp01(currentSpeedEval + Time.deltaTime);
			float newFrameScrollDistance = scrollingSpeed.Evaluate(currentSpeedEval) * 0.25f;

			dragScrollView.scrollView.Scroll(-newFrameScrollDistance * Time.deltaTime);
			
			// A true result means the content had to be pulled back inside its bounds, which
			// counts as the end; scrolling then stays stopped until input clears reachedEnd.
			if(dragScrollView.scrollView.RestrictWithinBounds(true) == true)
			{
				reachedEnd = true;
			}
		}
	}
}
