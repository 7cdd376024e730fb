/*
 * Adds gamepad navigation to a UI window. It keeps one selected control inside its own hierarchy,
 * draws a selection frame over it, moves the selection by direction input and sends a click
 * message to it on the configured action. Every enabled window registers in a static list, and
 * only the one with the smallest z position reacts to input. Update turns input into repeated
 * direction steps, then either keeps a scroller moving, adjusts a selected slider, moves the
 * selection through GetNextControlFromDir, or starts scrolling when no control lies that way.
 * LateUpdate fires the click, and SetSelection is the only place where the selection changes,
 * along with its frame, keyboard focus and action icon.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System;

/// <summary>
/// Must sit on the window's root object, because controls are collected only from this GameObject's
/// descendants and SelectObject rejects anything outside them.
/// </summary>
public class ControllerSelectionWindow : MonoBehaviour {
	/// <summary>
	/// Padding added to the half-extents of TextMesh bounds, scaled by MUI_data.scale, so a frame
	/// around text is not tight on the glyphs.
	/// </summary>
	const float extendTextX=0.08f;
	const float extendTextY=0.05f;
	/// <summary>
	/// Padding added to the full size of the selection frame, also scaled by MUI_data.scale.
	/// </summary>
	const float extendSelection=0.05f;
	/// <summary>
	/// Margin added to the half-extents before a scroller is asked to make the selection visible,
	/// so the selection stops a little inside the viewport edge.
	/// </summary>
	const float extendEnsureVisible=0.3f;
	/// <summary>
	/// Hysteresis for the analog selection vector: its magnitude must reach 0.1 to count as
	/// pressed, but it stays pressed until it drops under 0.05. The 0.1 value is also reused below
	/// as a small distance threshold.
	/// </summary>
	const float axisPressedMargin=0.1f;
	const float axisReleasedMargin=0.05f;
	/// <summary>
	/// Slider value change per second at full deflection, in unscaled time.
	/// </summary>
	const float sliderSpeed=0.75f;
	/// <summary>
	/// Auto-repeat for a held direction: the second step waits more than 0.5 s, and later steps
	/// wait more than 0.2 s (see Update).
	/// </summary>
	const float selDirRepeatFirstTime=0.5f;
	const float selDirRepeatNextTime=0.2f;

	/// <summary>
	/// Candidates whose direction deviates from the input by more than this many degrees are
	/// skipped in GetNextControlFromDir.
	/// </summary>
	public int selectNextAngleMargin=60;
	/// <summary>
	/// Weight of distance against angle in the next-control score (angle + distance * this). With
	/// 20, a control 1 unit away at 10 degrees scores 30 and beats one 0.5 away at 25 degrees,
	/// which scores 35.
	/// </summary>
	public int selectNextPriorDistanceMul=20;
	/// <summary>
	/// Scroll offset per second at full input, used for scrollers and for map panning.
	/// </summary>
	public const float scrollerSpeed=10.0f;
	public const float cameraSpeedX=90.0f;
	public const float cameraSpeedY=90.0f;
	public const float cameraSpeedZoom=2.0f;

	/// <summary>
	/// Used by GetFirstSelectControl when it is selectable; otherwise the topmost control is
	/// chosen.
	/// </summary>
	public GameObject defaultFirstSelected;
	/// <summary>
	/// When set, GetNextControlFromDir snaps the input direction to its dominant axis before
	/// searching.
	/// </summary>
	public bool selectDirOnlyRightAngles;
	/// <summary>
	/// Fallback clipped scroller for Update when no scroller is found above the selection or in the
	/// window.
	/// </summary>
	public MUI_ClippedScroll scrollClippedScroll;

	/// <summary>
	/// Lets InitOnAwake run once, even when SelectObject or SetSelection call it before Awake.
	/// </summary>
	bool awakeCalled=false;
	bool haveJoystickUI=false;
	GameObject selectionFrame;
	/// <summary>
	/// Records which prefab (map or normal) the cached selectionFrame came from, so the frame is
	/// re-instantiated when spaceMap differs.
	/// </summary>
	bool selectionFrameSpaceMap=false;
	/// <summary>
	/// Prefab scale, kept so LateUpdate can undo the parent scaling on fleet icons.
	/// </summary>
	Vector3 selFrameOrgScale;
	GameObject selectionActionIcon;
	GameObject selected;
	/// <summary>
	/// Unscaled time of the last SetSelection call; OnEnable clears the selection only if it was
	/// not set at that same instant.
	/// </summary>
	float setSelectionLastTime;
	/// <summary>
	/// Reused buffer refilled by GetSelectableControls; callers read it right after filling it.
	/// </summary>
	List<GameObject> selControls=new List<GameObject>();
	Vector2 scrollingDir=Vector2.zero;
	/// <summary>
	/// True while the analog vector is held past the press threshold; this drives the release
	/// hysteresis.
	/// </summary>
	bool selectionVectorPressed;
	/// <summary>
	/// Unscaled time of the last accepted direction step; 0 means no direction is held.
	/// </summary>
	float selDirLastTime=0;
	/// <summary>
	/// Number of accepted steps in the current hold; it sets the repeat delay and decides when a
	/// slider takes over horizontal input.
	/// </summary>
	int selDirCnt=0;
	/// <summary>
	/// Set once a hold has moved the selection, so the same hold does not then adjust a slider it
	/// lands on.
	/// </summary>
	bool changedSelectionFromCurrSelDir=false;
	/// <summary>
	/// Direction deferred while a slider is selected; it is applied on release if the stick was
	/// only tapped.
	/// </summary>
	Vector2 selDirNextAfterRelease;
	ControllerInput.eAction uiClickAction=ControllerInput.eAction.UI_Action_OK;

	/// <summary>
	/// Becomes true once SelectFirstControl has run after enabling; OnChangedContents repairs the
	/// selection only after that.
	/// </summary>
	bool afterSelectedFirstControl=false;
	/// <summary>
	/// Overrides defaultFirstSelected for one GetFirstSelectControl call and is then cleared.
	/// </summary>
	GameObject oneTimeFirstSelected;
	/// <summary>
	/// Scroller driven by a held direction; Update keeps scrolling it until that direction is
	/// released or reversed.
	/// </summary>
	MUI_Scroll scrollingScroller;
	MUI_ClippedScroll scrollingClippedScroll;
	/// <summary>
	/// True if scrolling was started by the analog vector, so Update reads that vector's axis
	/// instead of the digital holds.
	/// </summary>
	bool scrollingInputType=false;

	bool showActionIconOnSelection;
	/// <summary>
	/// Optional hook that is asked first for the next control; a null result falls back to the
	/// built-in search.
	/// </summary>
	Func<GameObject, Vector2, GameObject> callbackNextControlFromDir;
	/// <summary>
	/// spaceMap turns bounds into points and enables map-specific rules; spaceGalaxyMap also lets
	/// the selection vector pan the map.
	/// </summary>
	bool spaceMap,spaceGalaxyMap;

	/// <summary>
	/// Frame number in which LateUpdate must not fire the click action, compared against
	/// Time.frameCount.
	/// </summary>
	static int ignoreActionClickInThisFrame=0;

	void Awake() {
		InitOnAwake();
	}

	/// <summary>
	/// A GalaxyMap component also implies spaceMap.
	/// </summary>
	void InitOnAwake() {
		if (awakeCalled) {return;}
		awakeCalled=true;
		if (this.gameObject.GetComponent<SpaceMapInitializer>()!=null) {spaceMap=true;}
		if (this.gameObject.GetComponent<GalaxyMap>()!=null) {spaceMap=true;spaceGalaxyMap=true;}
		haveJoystickUI=ControllerInput.HaveUIInputFromJoystick();
	}

 	void Start() {
	}

	/// <summary>
	/// Clears any old selection unless SetSelection already ran at the current unscaled time, so a
	/// selection made just before enabling survives.
	/// </summary>
	void OnEnable() {
		RegisterActiveWindow();
		afterSelectedFirstControl=false;
		if (Time.unscaledTime > setSelectionLastTime) {SetSelection(null);}
		haveJoystickUI=ControllerInput.HaveUIInputFromJoystick();
		if (haveJoystickUI) {
			// The coroutine picks the first control two frames later, so controls activated in the
			// meantime are included.
			StartCoroutine(SelectFirstControlYielded());
		}
	}

	/// <summary>
	/// Resets the selection and all held-direction and scrolling state, so a re-enabled window
	/// starts fresh.
	/// </summary>
	void OnDisable() {
		SetSelection(null);
		selectionVectorPressed=false;
		selDirLastTime=0;
		selDirCnt=0;
		scrollingScroller=null;
		scrollingClippedScroll=null;
		UnregisterActiveWindow();
	}

	void OnDestroy() {
		UnregisterActiveWindow();
	}

	/// <summary>
	/// Every enabled window; the focus window is the one with the smallest z position.
	/// </summary>
	static List<ControllerSelectionWindow> activeWindows=new List<ControllerSelectionWindow>();

	/// <summary>
	/// Returns the registered window with the lowest world z. On a tie the earlier registered
	/// window wins, and the result is null when none is registered.
	/// </summary>
	public static ControllerSelectionWindow GetFocusWindow() {
		float farest=float.MaxValue;
		ControllerSelectionWindow focusWindow=null;
		for (int window=0;window<activeWindows.Count;window++) {
			if (activeWindows[window].transform.position.z < farest) {
				farest=activeWindows[window].transform.position.z;
				focusWindow=activeWindows[window];
			}
		}
		return focusWindow;
	}

	/// <summary>
	/// Rejects inactive objects, selectables flagged off, hidden renderers (unless the selectable
	/// allows them), disabled colliders and disabled click effects. It then accepts only objects
	/// that carry one of the listed interactive components, so a plain object is never selectable.
	/// </summary>
	public static bool IsSelectableObject(GameObject go) {
		if (!go.activeInHierarchy) {return false;}
		ControllerSelectable targetSelectable=go.GetComponent<ControllerSelectable>();
		if (targetSelectable!=null) {
			if (targetSelectable.disableSelection || targetSelectable.IsDisabledIfColliderVisible()) {return false;}
		}
		Renderer targetRenderer=go.GetComponent<Renderer>();
		if (targetRenderer!=null && !targetRenderer.enabled) {
			if (targetSelectable==null || !targetSelectable.IsEnabledIfRendererDisabled()) {return false;}
		}
		Collider targetCollider=go.GetComponent<Collider>();
		if (targetCollider!=null && !targetCollider.enabled) {
			// Children that a clipped scroller has clipped out still count, so navigation can
			// reach them and SetSelection can scroll them into view.
			MUI_ClippedScroll clippedScroll=go.GetComponentInParent<MUI_ClippedScroll>();
			if (clippedScroll==null || !clippedScroll.IsClippedOutChild(go)) {
				return false;
			}
		}
		MUI_click_Effect effect=go.GetComponent<MUI_click_Effect>();
		if (effect!=null && !effect.IsEnabled()) {
			return false;
		}
		if (targetSelectable!=null || effect!=null || go.GetComponent<MUI_Checkbox>() || go.GetComponent<CloudSave_Checkbox>() || go.GetComponent<MUI_InputText>() || go.GetComponent<MUI_Slider>() || go.GetComponent<MUI_SliderVertical>() || go.GetComponent<MUI_click_OpenUrl>()) {
			return true;
		}
		return false;
	}

	public Bounds GetBounds(GameObject go,bool forEnsureVisible) {
		// On space maps every control becomes a zero-size box at its position, so distance and
		// angle work on points.
		if (spaceMap) {return new Bounds(go.transform.position,Vector3.zero);}
		return GetGraphicBounds(go,forEnsureVisible);
	}

	/// <summary>
	/// Starts from a zero box at the object's position and grows it over every child renderer,
	/// skipping listed excluded sub-objects and the icon sub-object, with padding for text. With
	/// forEnsureVisible, the extra renderers listed on the selectable are added too. Because the
	/// box starts at the pivot, the pivot always lies inside the result.
	/// </summary>
	public static Bounds GetGraphicBounds(GameObject go,bool forEnsureVisible) {
		ControllerSelectable targetSelectable=go.GetComponent<ControllerSelectable>();
		Bounds bounds=new Bounds(go.transform.position,Vector3.zero);
		foreach (Renderer child in go.GetComponentsInChildren<Renderer>()) {
			if (targetSelectable!=null && targetSelectable.excludeSubobjectsFromBounds!=null && targetSelectable.excludeSubobjectsFromBounds.Length!=0) {
				bool skipping=false;
				for (int i=0;i<targetSelectable.excludeSubobjectsFromBounds.Length;i++) {
					if (targetSelectable.excludeSubobjectsFromBounds[i]==child.gameObject) {skipping=true;break;}
				}
				if (skipping) {continue;}
			}
			if (targetSelectable!=null && child.gameObject==targetSelectable.GetIconSubobject()) {continue;}
			Bounds childBounds=child.bounds;
			if (go.GetComponent<TextMesh>()!=null) {childBounds.extents+=new Vector3(extendTextX*MUI_data.scale,extendTextY*MUI_data.scale,0);}
			bounds.Encapsulate(childBounds);
		}
		if (forEnsureVisible && targetSelectable!=null && targetSelectable.includeObjectsInVisibilityBounds!=null) {
			for (int i=0;i<targetSelectable.includeObjectsInVisibilityBounds.Length;i++) {
				if (targetSelectable.includeObjectsInVisibilityBounds[i]==null) {continue;}
				Renderer targetRenderer=targetSelectable.includeObjectsInVisibilityBounds[i].GetComponent<Renderer>();
				if (targetRenderer==null) {continue;}
				Bounds targetBounds=targetRenderer.bounds;
				if (go.GetComponent<TextMesh>()!=null) {targetBounds.extents+=new Vector3(extendTextX*MUI_data.scale,extendTextY*MUI_data.scale,0);}
				bounds.Encapsulate(targetBounds);
			}
		}
		// The center's z is set to 0 so 2D distance and angle comparisons ignore depth.
		Vector3 ctr=bounds.center;ctr.z=0;bounds.center=ctr;
		return bounds;
	}

	public static void IgnoreActionClickInThisFrame() {
		// LateUpdate skips the click only while Time.frameCount still equals this frame.
		ignoreActionClickInThisFrame=Time.frameCount;
	}

	public bool IsFocusWindow() {
		if (this==GetFocusWindow()) {return true;}
		return false;
	}

	/// <summary>
	/// Once a first selection has happened, an invalid selection is replaced, and if nothing is
	/// selected the first control is chosen.
	/// </summary>
	public void OnChangedContents() {
		if (!haveJoystickUI) {return;}
		if (afterSelectedFirstControl) {
			UpdateSelectedValid();
			if (selected==null) {
				SelectFirstControl();
			}
		}
	}

	/// <summary>
	/// Null clears the selection; a non-null object is ignored unless it is selectable and lies
	/// under this window.
	/// </summary>
	public void SelectObject(GameObject go) {
		InitOnAwake();
		if (!haveJoystickUI) {return;}
		if (go!=null) {
			if (!IsSelectableObject(go) || !go.transform.IsChildOf(this.gameObject.transform)) {return;}
		}
		SetSelection(go);
	}

	public GameObject GetSelectedObject() {
		return selected;
	}

	public void OneTimeChangeDefaultFirstSelected(GameObject go) {
		oneTimeFirstSelected=go;
	}

	/// <summary>
	/// Makes the current selection the one picked the next time a first control is chosen, for
	/// example after the coroutine in OnEnable.
	/// </summary>
	public void OneTimeChangeCurrentAsDefaultFirstSelected() {
		oneTimeFirstSelected=selected;
	}

	public void SetDefaultFirstSelected(GameObject gameObject) {
		defaultFirstSelected=gameObject;
	}

	public void SetCallbackNextControlFromDir(Func<GameObject, Vector2, GameObject>callback) {
		callbackNextControlFromDir=callback;
	}

	/// <summary>
	/// Picks the selectable control whose bounds center is furthest from the current selection's;
	/// nothing changes if the furthest one is the selection itself.
	/// </summary>
	public void SelectFurthermostControl() {
		if (selected==null) {
			return;
		}
		GetSelectableControls();
		Bounds selectedBounds=GetBounds(selected,false);
		GameObject furthest=selControls.OrderByDescending(control=>Vector2.Distance(GetBounds(control,false).center,selectedBounds.center)).First();
		if (furthest!=null && furthest!=selected) {
			SetSelection(furthest);
		}
	}

	public void SetUIClickAction(ControllerInput.eAction action) {
		uiClickAction=action;
	}

	public void SetShowActionIconOnSelection(bool on) {
		showActionIconOnSelection=on;
	}

	/// <summary>
	/// Clears the selection if it is no longer selectable, or if the frame is still shown with
	/// nothing selected; it does not pick a replacement.
	/// </summary>
	public void ClearInalidSelection() {
		if ((selected!=null && !IsSelectableObject(selected)) || (selectionFrame!=null && selectionFrame.activeSelf && selected==null)) {
			SelectObject(null);
		}
	}

	/// <summary>
	/// Same test as ClearInalidSelection, but forces a new first selection instead.
	/// </summary>
	void UpdateSelectedValid() {
		if ((selected!=null && !IsSelectableObject(selected)) || (selectionFrame!=null && selectionFrame.activeSelf && selected==null)) {
			SelectFirstControl(true);
		}
	}

	void Update () {
		bool pressed=false;
		Vector2 selDir=Vector2.zero;
		Vector2 selDirRaw=Vector2.zero;
		if (ControllerInput.HaveAttachedJoystick()) {
			if (ControllerInput.GetUIActionOK() || ControllerInput.GetUIActionCancel() || ControllerInput.GetUIActionContext1() || ControllerInput.GetUIActionContext2() || ControllerInput.GetUIActionPrev() || ControllerInput.GetUIActionNext()) {
			}
			// Digital holds take priority over the analog vector and give unit directions; pressed
			// marks analog input so that later scrolling reads the same source.
			if (ControllerInput.GetUISelectionHoldLeft()) {
				selDir=Vector2.left;
				pressed=false;
			} else if (ControllerInput.GetUISelectionHoldRight()) {
				selDir=Vector2.right;
				pressed=false;
			} else 	if (ControllerInput.GetUISelectionHoldUp()) {
				selDir=Vector2.up;
				pressed=false;
			} else 	if (ControllerInput.GetUISelectionHoldDown()) {
				selDir=Vector2.down;
				pressed=false;
			} else {
				Vector2 rawVector=ControllerInput.GetUISelectionVector();
				float mag=rawVector.magnitude;
				// Example: the vector must reach 0.1 to start; once pressed, a magnitude of 0.07
				// keeps it pressed, while 0.04 releases it.
				if (mag>=axisPressedMargin || (selectionVectorPressed && mag>=axisReleasedMargin)) {
					selDir=rawVector;pressed=true;selectionVectorPressed=true;
				} else {
					selectionVectorPressed=false;
				}
			}
			if (selDir!=Vector2.zero) {
				// selDirRaw keeps the held direction every frame, while selDir is zeroed between
				// repeat steps, so the code below can tell holding apart from stepping.
				selDirRaw=selDir;
				// Holding from t=0 steps at 0, just after 0.5, just after 0.7, just after 0.9, and
				// so on.
				if (selDirLastTime==0 || Time.unscaledTime-selDirLastTime > (selDirCnt<=1?selDirRepeatFirstTime:selDirRepeatNextTime)) {
					selDirLastTime=Time.unscaledTime;
					selDirCnt++;
				} else {
					selDir=Vector2.zero;
				}
			} else {
				// On release the repeat state resets, so the next press steps at once.
				selDirLastTime=0;
				if (selDirCnt>0) {selDirCnt=0;}
				changedSelectionFromCurrSelDir=false;
			}
		}
		{
			// Switching to or from joystick input selects the first control or clears the
			// selection.
			bool newHaveJoystickUI=ControllerInput.HaveUIInputFromJoystick();
			if (newHaveJoystickUI!=haveJoystickUI) {
				haveJoystickUI=newHaveJoystickUI;
				if (haveJoystickUI) {SelectFirstControl();} else {SetSelection(null);}
			}
		}
		UpdateSelectedValid();

		// Windows without focus or without joystick input drop all held state, so they do not
		// resume a stale scroll or repeat when they regain focus.
		if (!haveJoystickUI || !IsFocusWindow()) {
			selectionVectorPressed=false;
			scrollingScroller=null;
			scrollingClippedScroll=null;
			selDirLastTime=0;
			selDirCnt=0;
			changedSelectionFromCurrSelDir=false;
			return;
		}

		// Drops scrollers that were hidden or have nothing left to scroll.
		if (scrollingScroller!=null && !scrollingScroller.gameObject.activeInHierarchy) {scrollingScroller=null;}
		if (scrollingClippedScroll!=null) {
			if (!scrollingClippedScroll.gameObject.activeInHierarchy || !scrollingClippedScroll.HaveClippedContents()) {scrollingClippedScroll=null;}
		}
		// While scrolling, the held direction drives the scroller instead of moving the selection,
		// on the axis that started the scroll.
		if (scrollingScroller!=null || scrollingClippedScroll!=null) {
			float scrDirVal=0;
			if (Mathf.Abs(scrollingDir.x)>Mathf.Abs(scrollingDir.y)) {
				if (scrollingInputType) {scrDirVal=ControllerInput.GetUISelectionVector().x;}
				else {
					if (ControllerInput.GetUISelectionHoldLeft()) {scrDirVal=-1;}
					else if (ControllerInput.GetUISelectionHoldRight()) {scrDirVal=1;}
				}
				// Releasing or reversing along that axis ends scrolling. Otherwise the offset is
				// -input * 10 per second, for example -0.16 in a 16 ms frame at full right input.
				if ((scrollingDir.x>0 && scrDirVal<=0) || (scrollingDir.x<0 && scrDirVal>=0)) {
					scrollingScroller=null;
					scrollingClippedScroll=null;
				} else if (scrollingScroller!=null) {
					scrollingScroller.ScrollOffset(-scrDirVal*Time.unscaledDeltaTime*scrollerSpeed,0);
				} else if (scrollingClippedScroll!=null) {
					scrollingClippedScroll.ScrollOffset(-scrDirVal*Time.unscaledDeltaTime*scrollerSpeed,0);
				}
			} else {
				if (scrollingInputType) {scrDirVal=ControllerInput.GetUISelectionVector().y;}
				else {
					if (ControllerInput.GetUISelectionHoldUp()) {scrDirVal=1;}
					else if (ControllerInput.GetUISelectionHoldDown()) {scrDirVal=-1;}
				}
				if ((scrollingDir.y>0 && scrDirVal<=0) || (scrollingDir.y<0 && scrDirVal>=0)) {
					scrollingScroller=null;
					scrollingClippedScroll=null;
				} else if (scrollingScroller!=null) {
					scrollingScroller.ScrollOffset(0,-scrDirVal*Time.unscaledDeltaTime*scrollerSpeed);
				} else if (scrollingClippedScroll!=null) {
					scrollingClippedScroll.ScrollOffset(0,-scrDirVal*Time.unscaledDeltaTime*scrollerSpeed);
				}
			}
		} else {
			MUI_Slider selSlider=null;
			GameObject nextSelControl=null;
			if (selected!=null) {
				selSlider=selected.GetComponent<MUI_Slider>();
				// A selected slider shares horizontal input with navigation; this applies only
				// until a hold has moved the selection.
				if (selSlider!=null && !changedSelectionFromCurrSelDir) { //次のコントロールがあればスライダーの調整を先送りする処理
					// Looks for a neighbor in the held direction, or in the deferred direction
					// after release.
					if (selDirRaw!=Vector2.zero || selDirNextAfterRelease!=Vector2.zero) {
						if (selected!=null) {nextSelControl=GetNextControlFromDir(selDirRaw!=Vector2.zero?selDirRaw:selDirNextAfterRelease);}
						else {nextSelControl=GetFirstSelectControl();}
					}
					// With no neighbor, or once the hold has repeated past its first step,
					// horizontal input adjusts the slider instead of navigating. For example, full
					// right for 0.1 s adds 0.075.
					if (nextSelControl==null || selDirCnt>1) { //次の選択肢なし
						if (Mathf.Abs(selDir.x)>Mathf.Abs(selDir.y)) {selDir=Vector2.zero;}
						float slideDir=0;
						if (ControllerInput.GetUISelectionHoldLeft()) {slideDir=-1;}
						else if (ControllerInput.GetUISelectionHoldRight()) {slideDir=1;}
						else {
							Vector2 moveVec=ControllerInput.GetUISelectionVector();
							if (Mathf.Abs(moveVec.x)>Mathf.Abs(moveVec.y)) {slideDir=moveVec.x;}
						}
						if (slideDir!=0) {
							selSlider.SetVal(selSlider.GetVal()+slideDir*Time.unscaledDeltaTime*sliderSpeed);
							selDirNextAfterRelease=Vector2.zero;
						}
					} else { //次の選択肢あり
						if (nextSelControl!=null) {
							// The first press is only remembered, and a horizontal step is
							// cancelled. A release before the repeat applies the remembered
							// direction, so a tap moves the selection while a longer hold adjusts
							// the slider.
							if (selDirRaw!=Vector2.zero && selDirNextAfterRelease==Vector2.zero) {
								selDirNextAfterRelease=selDir;
								if (Mathf.Abs(selDir.x)>Mathf.Abs(selDir.y)) {selDir=Vector2.zero;}
							} else if (selDirRaw==Vector2.zero && selDirNextAfterRelease!=Vector2.zero) {
								selDir=selDirNextAfterRelease;
								selDirNextAfterRelease=Vector2.zero;
							}
						}
					}
				}
			}

			// A direction step moves to the neighbor, or to the first control when nothing is
			// selected.
			if (selDir!=Vector2.zero) {
				if (selected!=null) {
					nextSelControl=GetNextControlFromDir(selDir);
				} else {
					nextSelControl=GetFirstSelectControl();
				}
				if (nextSelControl!=null) {
					SetSelection(nextSelControl);
					selDirNextAfterRelease=Vector2.zero;
					changedSelectionFromCurrSelDir=true;
				} else if (!spaceMap) {
					if (Mathf.Abs(selDir.x)>Mathf.Abs(selDir.y)) {selDir.y=0;}
					else {selDir.x=0;}
					MUI_Scroll scroll=null;
					MUI_ClippedScroll clippedScroll=null;
					if (selected!=null) {
						scroll=selected.GetComponentInParent<MUI_Scroll>();
						clippedScroll=selected.GetComponentInParent<MUI_ClippedScroll>();
					} else {
						scroll=this.gameObject.GetComponentInChildren<MUI_Scroll>();
						clippedScroll=this.gameObject.GetComponentInChildren<MUI_ClippedScroll>();
					}
					if (scroll==null && clippedScroll==null) {clippedScroll=scrollClippedScroll;}
					bool scrollingStarted=false;
					if (scroll!=null && scroll.gameObject.activeInHierarchy) {
						if (selDir.y!=0 ? scroll.size.y>0 : scroll.size.x>0) {
							scrollingScroller=scroll;
							scrollingDir=selDir;
							scrollingInputType=pressed;
							scrollingStarted=true;
						}
					}
					if (!scrollingStarted && clippedScroll!=null && clippedScroll.gameObject.activeInHierarchy) {
						if (selDir.y!=0 ? clippedScroll.HaveClippedContentsY() : clippedScroll.HaveClippedContentsX()) {
							scrollingClippedScroll=clippedScroll;
							scrollingDir=selDir;
							scrollingInputType=pressed;
						}
					}
				}
			}
		}

		// On maps a scroller in the window pans by the camera vector; on the galaxy map the
		// selection vector comes first, and the camera vector is used only when it is zero.
		if (spaceMap) {
			MUI_Scroll sc=this.gameObject.GetComponentInChildren<MUI_Scroll>();
			if (sc!=null) {
				Vector2 cameraSelDir;
				if (spaceGalaxyMap) {
					cameraSelDir=ControllerInput.GetUISelectionVector();
					if (cameraSelDir==Vector2.zero) {cameraSelDir=ControllerInput.GetUIBaseCameraVector();}
				} else {
					cameraSelDir=ControllerInput.GetUIBaseCameraVector();
				}
				if (cameraSelDir!=Vector2.zero) {
					sc.ScrollOffset(-cameraSelDir.x*Time.unscaledDeltaTime*scrollerSpeed,-cameraSelDir.y*Time.unscaledDeltaTime*scrollerSpeed);
				}
			}
		}
	}

	void LateUpdate() {
		// Clicks only in the focus window, not in a frame marked by IgnoreActionClickInThisFrame,
		// and never on sliders. The shared lastActionClickTime must be older than now and is then
		// set to now, so only one click gets through per instant across windows.
		if (ignoreActionClickInThisFrame!=Time.frameCount && haveJoystickUI && IsFocusWindow() && selected!=null && Time.unscaledTime>ControllerSelectable.lastActionClickTime && ControllerInput.GetUIActionDown(uiClickAction) && selected.GetComponent<MUI_Slider>()==null) {
			ControllerSelectable.lastActionClickTime=Time.unscaledTime;
			if (selected.GetComponent<MUI_InputText>()!=null) {
				selected.SendMessage("ControllerClick");
			} else {
				selected.SendMessage("Click");
			}
		}
		// Rescales a frame under a FleetIcon by the inverse product of the parents' x scales,
		// keeping the prefab size. For example, parents scaled 2 and 2 give a frame scale of 1/4.
		if (spaceMap && selectionFrame!=null && selectionFrame.transform.parent!=null && selectionFrame.GetComponentInParent<FleetIcon>()!=null) {
			float totalScale=1;
			for (Transform parent=selectionFrame.transform.parent;parent;parent=parent.parent) {
				totalScale*=parent.localScale.x;
			}
			Vector3 scale=selectionFrame.transform.localScale;
			scale.x=selFrameOrgScale.x*1/totalScale;
			scale.y=selFrameOrgScale.y*1/totalScale;
			selectionFrame.transform.localScale=scale;
		}
	}

	/// <summary>
	/// Adds this window only once, so repeated OnEnable calls do not duplicate it.
	/// </summary>
	void RegisterActiveWindow() {
		for (int window=0;window<activeWindows.Count;window++) {
			if (activeWindows[window]==this) {
				return;
			}
		}
		activeWindows.Add(this);
	}

	void UnregisterActiveWindow() {
		for (int window=0;window<activeWindows.Count;window++) {
			if (activeWindows[window]==this) {
				activeWindows.RemoveAt(window);
				break;
			}
		}
	}

	/// <summary>
	/// Waits two frames and selects only if joystick input is still active then.
	/// </summary>
	IEnumerator SelectFirstControlYielded() {
		yield return null;
		yield return null;
		if (haveJoystickUI) {
			SelectFirstControl();
		}
	}

	/// <summary>
	/// Tries the one-time override first (used only if selectable), then defaultFirstSelected, then
	/// the selectable control with the highest world y. A tie keeps the first control found
	/// depth-first; the result is null if there are none.
	/// </summary>
	GameObject GetFirstSelectControl() {
		if (oneTimeFirstSelected!=null && IsSelectableObject(oneTimeFirstSelected)) {
			GameObject go=oneTimeFirstSelected;
			oneTimeFirstSelected=null;
			return go;
		}
		if (defaultFirstSelected!=null && IsSelectableObject(defaultFirstSelected)) {
			return defaultFirstSelected;
		}
		GetSelectableControls();
		float highest=float.MinValue;
		GameObject highestGameObject=null;
		for (int iiModule=0;iiModule<selControls.Count;iiModule++) {
			if (selControls[iiModule].transform.position.y > highest) {
				highest=selControls[iiModule].transform.position.y;
				highestGameObject=selControls[iiModule];
			}
		}
		return highestGameObject;
	}

	/// <summary>
	/// Without force an existing selection is kept; either way the flag is set so OnChangedContents
	/// starts repairing the selection.
	/// </summary>
	public void SelectFirstControl(bool force=false) {
		if (selected!=null && !force) {
			afterSelectedFirstControl=true;
			return;
		}
		SetSelection(GetFirstSelectControl());
		afterSelectedFirstControl=true;
	}

	List<GameObject> GetSelectableControls() {
		selControls.Clear();
		FillSelectableControls(selControls,this.gameObject);
		return selControls;
	}

	/// <summary>
	/// Stops at any inactive object, so nothing below an inactive child is collected, in
	/// depth-first order.
	/// </summary>
	void FillSelectableControls(List<GameObject>controls,GameObject go) {
		if (!go.activeSelf) {return;}
		if (IsSelectableObject(go)) {
			controls.Add(go);
		}
		for (int j=0;j<go.transform.childCount ;j++) {
			FillSelectableControls(controls,go.transform.GetChild(j).gameObject);
		}
	}

	/// <summary>
	/// Accepts null at any time, but a non-null object only in joystick mode. It tears down the old
	/// selection (custom frame off, keyboard input off unless it is inside an on-screen keyboard,
	/// shared frame and icon hidden), then sets up the new one and scrolls it into view.
	/// </summary>
	void SetSelection(GameObject go) {
		InitOnAwake();
		if (go!=null && !haveJoystickUI) {return;}

		setSelectionLastTime=Time.unscaledTime;

		ControllerSelectable controllerSelectable;
		MUI_InputText inputText;

		if (selected!=null) {
			controllerSelectable=selected.GetComponent<ControllerSelectable>();
			if (controllerSelectable!=null && controllerSelectable.customSelection) { //customSelection
				controllerSelectable.customSelection.SetActive(false);
			}
			inputText=selected.GetComponent<MUI_InputText>();
			if (inputText!=null && selected.GetComponentInParent<MUI_ScreenKeyboard>()==null) {
				inputText.SetKeyboardInputActive(false);
			}
			selected=null;
			if (selectionFrame!=null) {selectionFrame.SetActive(false);}
			if (selectionActionIcon!=null) {selectionActionIcon.SetActive(false);}
		}
		selected=go;
		if (selected==null) {return;}

		inputText=selected.GetComponent<MUI_InputText>();
		if (inputText!=null) {
			// Text fields take keyboard focus on selection only on desktop or in the editor.
			if ((!Platform.mobile && !Platform.console) || Platform.editor) {
				inputText.SetKeyboardInputActive(true);
			}
		}

		GameObject selFrame;
		Bounds selBounds=GetBounds(selected,false);
		controllerSelectable=selected.GetComponent<ControllerSelectable>();
		// A selectable with its own customSelection object uses it instead of the shared frame.
		if (controllerSelectable!=null && controllerSelectable.customSelection) { //customSelection
			controllerSelectable.customSelection.SetActive(true);
			Renderer selectionRenderer=controllerSelectable.customSelection.GetComponent<Renderer>();
			if (selectionRenderer!=null) {
				selectionRenderer.enabled=true;
			}
			selFrame=controllerSelectable.customSelection;
		} else {
			// The shared frame is recreated when it sits inside a clipped scroller but the new
			// selection does not.
			if (selectionFrame!=null && selectionFrame.GetComponentInParent<MUI_ClippedScroll>()!=null && selected.transform.GetComponentInParent<MUI_ClippedScroll>()==null) {
				Destroy(selectionFrame);selectionFrame=null;
			}
			if (selectionFrame==null || selectionFrameSpaceMap!=spaceMap) {
				selectionFrameSpaceMap=spaceMap;
				selectionFrame=Instantiate((GameObject)Resources.Load(spaceMap?"INPUT/MapSelection":"INPUT/Selection"));
				selFrameOrgScale=selectionFrame.transform.localScale;
				selectionFrame.SetActive(false);
			}
			// Detached before scaling so that localScale equals world size. Off maps, bounds of 1
			// by 0.4 at scale 1 give a frame of 1.05 by 0.45.
			selectionFrame.transform.parent=null;
			if (!spaceMap) {selectionFrame.transform.localScale=selBounds.extents*2+new Vector3(extendSelection*MUI_data.scale,extendSelection*MUI_data.scale,extendSelection*MUI_data.scale);}
			selectionFrame.SetActive(true);
			Renderer rdrSelectionFrame=selectionFrame.GetComponent<Renderer>();
			if (rdrSelectionFrame!=null) {
				rdrSelectionFrame.enabled=true;
			}
			selectionFrame.SendMessage("Calculate");
			// Parented to the selection so it follows it, and centered on the bounds. It snaps to
			// the pivot when the bounds center lies within about 0.32 of it, and z -0.1 moves it
			// toward the lower z that GetFocusWindow treats as the front.
			selectionFrame.transform.parent=selected.transform;
			Vector3 selectionFrameCenter=selectionFrame.transform.parent.InverseTransformPoint(selBounds.center);
			if (new Vector2(selBounds.center.x-selected.transform.position.x, selBounds.center.y-selected.transform.position.y).sqrMagnitude<axisPressedMargin) {
				selectionFrameCenter=Vector3.zero;
			}
			selectionFrameCenter.z=-0.1f;
			selectionFrame.transform.localPosition=selectionFrameCenter;
			selFrame=selectionFrame;
			// Tells the clipped scroller its contents changed, since the frame is now inside it.
			MUI_ClippedScroll clippedScroll=selectionFrame.GetComponentInParent<MUI_ClippedScroll>();
			if (clippedScroll!=null) {
				clippedScroll.ContentsChanged();
			}
		}

		// Creates or reuses the action icon next to the frame, on the selectable's chosen side or
		// on the right by default; a null result hides the old icon.
		if (showActionIconOnSelection) {
			GameObject createdIcon=ControllerSelectable.CreateActionIcon(selFrame,uiClickAction, (controllerSelectable != null && controllerSelectable.iconLocation != ControllerSelectable.eIconLocation.Default) ? controllerSelectable.iconLocation : ControllerSelectable.eIconLocation.Right, selectionActionIcon,true,selDirRepeatNextTime);
			if (createdIcon!=null) {
				selectionActionIcon=createdIcon;
			} else if (selectionActionIcon!=null) {
				selectionActionIcon.SetActive(false);
			}
		}

		// Scrolls the selection into view using its visibility bounds widened by the margin; on
		// maps only the point is used.
		MUI_Scroll sc=selected.GetComponentInParent<MUI_Scroll>();
		if (sc!=null) {
			selBounds=GetBounds(selected,true);
			if (!spaceMap) {selBounds.extents+=new Vector3(extendEnsureVisible, extendEnsureVisible, extendEnsureVisible)*MUI_data.scale;}
			sc.EnsureVisible(selBounds.min,1);
			if (!spaceMap) {sc.EnsureVisible(selBounds.max,0);}
		}
		MUI_ClippedScroll csc=selected.GetComponentInParent<MUI_ClippedScroll>();
		if (csc!=null) {
			selBounds=GetBounds(selected,true);
			if (!spaceMap) {selBounds.extents+=new Vector3(extendEnsureVisible, extendEnsureVisible, extendEnsureVisible)*MUI_data.scale;}
			csc.EnsureVisible(selBounds.min);
			if (!spaceMap) {csc.EnsureVisible(selBounds.max);}
		}
	}

	/// <summary>
	/// Asks the callback first, then explicit ControllerNextSelection links in the dominant
	/// direction, then searches all selectable controls. The search skips the selection and any
	/// target blocked for that direction, and picks the lowest score of angle plus weighted
	/// distance.
	/// </summary>
	GameObject GetNextControlFromDir(Vector2 selDir) {
		if (selected==null) {return null;}
		if (selectDirOnlyRightAngles) {
			if (Mathf.Abs(selDir.x)>Mathf.Abs(selDir.y)) {selDir.y=0;}
			else {selDir.x=0;}
		}
		GameObject go=null;
		if (callbackNextControlFromDir!=null) {
			go=callbackNextControlFromDir(selected,selDir);
			if (go!=null) {return go;}
		}
		ControllerNextSelection[] ctrNext=selected.GetComponents<ControllerNextSelection>();
		if (ctrNext!=null) {
			foreach (ControllerNextSelection nextSelection in ctrNext) {
				if (Mathf.Abs(selDir.x)>Mathf.Abs(selDir.y)) {
					if (selDir.x>0) {if (nextSelection.right!=null && nextSelection.right.activeInHierarchy && IsSelectableObject(nextSelection.right)) {return nextSelection.right;}}
					else {if (nextSelection.left!=null && nextSelection.left.activeInHierarchy && IsSelectableObject(nextSelection.left)) {return nextSelection.left;}}
				} else {
					if (selDir.y>0) {if (nextSelection.top!=null && nextSelection.top.activeInHierarchy && IsSelectableObject(nextSelection.top)) {return nextSelection.top;}}
					else {if (nextSelection.bottom!=null && nextSelection.bottom.activeInHierarchy && IsSelectableObject(nextSelection.bottom)) {return nextSelection.bottom;}}
				}
			}
		}
		ControllerNextBlockedSelection[] ctrBlock=selected.GetComponents<ControllerNextBlockedSelection>();
		GetSelectableControls();
		float minValue=float.MaxValue;
		MUI_Scroll selfScroll=selected.GetComponentInParent<MUI_Scroll>();
		MUI_ClippedScroll selfClippedScroll=selected.GetComponentInParent<MUI_ClippedScroll>();
		Bounds selBounds=GetBounds(selected,false);
		for (int iiModule=0;iiModule<selControls.Count;iiModule++) {
			if (selControls[iiModule]==selected) {continue;}
			if (ctrBlock!=null) {
				bool skip=false;
				foreach (ControllerNextBlockedSelection blockedSelection in ctrBlock) {
					if (Mathf.Abs(selDir.x)>Mathf.Abs(selDir.y)) {
						if (selDir.x > 0) {
							if (blockedSelection.right==selControls[iiModule]) {skip=true;break;}
						} else {
							if (blockedSelection.left==selControls[iiModule]) {skip=true;break;}
						}
					} else {
						if (selDir.y > 0) {
							if (blockedSelection.top==selControls[iiModule]) {skip=true;break;}
						} else {
							if (blockedSelection.bottom==selControls[iiModule]) {skip=true;break;}
						}
					}
				}
				if (skip) {continue;}
			}
			Bounds targetBounds=GetBounds(selControls[iiModule],false);
			// The angle is measured twice: from the selection's center to the target's nearest
			// point, and from the selection's nearest point to the target's center. This lets wide
			// controls be reached off-axis, and a candidate is dropped only when both angles
			// exceed the margin.
			Vector3 targetPos=spaceMap?targetBounds.center:targetBounds.ClosestPoint(selBounds.center);
			float angle1=Vector2.Angle(selDir,(targetPos-selBounds.center).normalized);
			Vector3 screenPos=spaceMap?selBounds.center:selBounds.ClosestPoint(targetBounds.center);
			float angle2=Vector2.Angle(selDir,(targetBounds.center-screenPos).normalized);
			if (Mathf.Min(angle1,angle2)>selectNextAngleMargin) {continue;}
			bool overlap=false;
			// When a shown fleet or quest path runs from the selection to this candidate, it gets
			// a small fixed distance of 0.1, which strongly favors it.
			if (spaceMap) {
				if (FleetMapPath.instance!=null && FleetMapPath.instance.GetComponent<Renderer>().enabled && FleetMapPath.instance.start!=null && ((screenPos-FleetMapPath.instance.start.position).magnitude<axisPressedMargin && FleetMapPath.instance.destination!=null && (targetPos-FleetMapPath.instance.destination.position).magnitude<axisPressedMargin) || (QuestMapPath.instance!=null && QuestMapPath.instance.GetComponent<Renderer>().enabled && QuestMapPath.instance.start!=null && ((screenPos-QuestMapPath.instance.start.position).magnitude<axisPressedMargin && QuestMapPath.instance.destination!=null && (targetPos-QuestMapPath.instance.destination.position).magnitude<axisPressedMargin))) {
					overlap=true;
				}
			}
			// Example off maps: an angle of 10 and a target 0.25 away give a score of 10 + 0.25 *
			// 20 = 15.
			float sqrDistance=(angle1<angle2)?(overlap?axisPressedMargin:(spaceMap?(selBounds.center-targetPos).sqrMagnitude:selBounds.SqrDistance(targetPos))):(overlap?axisPressedMargin:(spaceMap?(targetBounds.center-screenPos).sqrMagnitude:targetBounds.SqrDistance(screenPos)));
			float priorMargin=((angle1<angle2)?angle1:angle2)+Mathf.Sqrt(sqrDistance)*selectNextPriorDistanceMul;
			// On maps, candidates closer than about 0.14 are skipped, so objects stacked at one
			// spot are not chosen.
			if (spaceMap && sqrDistance<0.02f) {continue;}
			// Leaving the selection's scroller adds a huge penalty, so at ordinary distances a
			// qualifying control inside the same scroller wins.
			if (selfScroll!=null && !selControls[iiModule].transform.IsChildOf(selfScroll.transform)) {priorMargin+=1000000;}
			if (selfClippedScroll!=null && !selControls[iiModule].transform.IsChildOf(selfClippedScroll.transform)) {priorMargin+=1000000;}
			if (priorMargin<minValue) {
				minValue=priorMargin;
				go=selControls[iiModule];
			}
		}
		return go;
	}
}
