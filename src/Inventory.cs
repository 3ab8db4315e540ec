/*
 * Acts as the in-game UI switchboard on one MonoBehaviour. It reads keyboard, XboxController and
 * moga input each Update and opens or closes the inventory, the station panels (chest, craft
 * table, furnace, cauldron, anvil, coloring block, pet storage), the books, the stores and other
 * windows by toggling GameObjects. Most Show methods either call KillGUI first, which hides every
 * window, the HUD and the quick slot bar and stops the player motor, or set up the inventory
 * layout directly; GameMode reverses this and relocks the cursor. isWindowOpen is the shared test
 * that input handling and the diamond windows use to decide whether play can resume. On start, a
 * coroutine measures how many quick slots fit and destroys the rest, and a coupon flow posts a
 * digit code to a web service and awards diamonds from its JSON reply.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using MiniJSON;

public class Inventory : MonoBehaviour
{
	/// <summary>
	/// Passed to LevelLoadFade when leaving for the menu.
	/// </summary>
	public GameObject progressBar;
	public TouchControl control;

	public CharacterMotor motor;

	public GameObject rightJoystick;
	public GameObject leftJoystick;

	public GameObject mainSettingsButton;
	public GameObject controlPage;

	public GameObject invChest;
	public GameObject invFurnace;
	public GameObject invCauldron;
	public GameObject invAnvil;
	public GameObject invColoringBlock;

	public GameObject invPlayerTool;
	public GameObject invPlayerTabs;
	public GameObject invPlayerSlots;
	public GameObject invCrafting;

	public GameObject invCraftPlayer;
	public GameObject invCraftTable;

	public GameObject invPetInventory;
	public GameObject invPetStorage;

	public GameObject invInventory;

	public GameObject invItemStore;
	
	public GameObject radar;

	public GameObject teleportList;
	public GameObject worldList;
	public GameObject bedList;

	public GameObject mogaWindow;
	public GameObject pictureWindow;

	public GameObject purchaseDiamondWindow;
	public GameObject moreDiamondWindow;
	public GameObject purchaseItemWindow;
	public VerifyPurchase verifyPurchaseWindow;

	public GameObject hud;
	public GameObject quickSlotBar;
	
	/// <summary>
	/// Indexed by clickButton, and Update sends fixed indexes: 0 for Screenshot, 1 for Settings
	/// when no window is open, 2 for Skill Points, 3 for Quests and 4 for Fly, so the array order
	/// set in the scene must match.
	/// </summary>
	public GameObject[] functionButtons = new GameObject[]{};

	public GameObject HUDController;
	
	public GameObject craftTableStorage;
	public GameObject coloringStorage;

	public Camera guiCamera;
	public UICamera guiCameraScript;

	public GameObject inventorySlotOpen;
	public GameObject inventorySlotClosed;
	public GameObject inventoryGameObject;
	public GameObject statsGameObject;
	public GameObject playerStatisticGameObject;
	public GameObject fortunaWheelPanel;
	public GameObject fortunaWheelObject;
	public GameObject giftWindow;
	public GameObject questGameObject;
	public GameObject questNPCGameObject;
	public GameObject achieveGameObject;
	public Camera settingsCamera;
	public UICamera settingsCameraScript;
	
	public GameObject petNameWindow;
	public UILabel petNameTitle;
	public UILabel petNameWindowLabel;
	public UILabel petNameInvLabel;
	public UIButtonMessage petNameMessage;
	public UIButtonMessage bedNameMessage;
	public UIButtonMessage couponMessage;
	
	public MogaManager moga;

	/// <summary>
	/// AdjustQuickSlotCount reads the first five entries and removes indexes from the unlocked
	/// count up to ten, so the list is expected to hold ten slots at start.
	/// </summary>
	public List<GameObject> quickSlots;
	public GameObject quickSlotModifier;
	public QuickSlotStorage quickSlotStorage;
	/// <summary>
	/// Index into quickSlots of the slot cycled by SetQuickSlot; reset to 0 once the slot count is
	/// trimmed.
	/// </summary>
	private int currentQuickSlot = 0;
	/// <summary>
	/// False until the first quick slot step after a reset, so that first step selects the current
	/// slot instead of moving away from it.
	/// </summary>
	private bool currentQuickSlotActive = false;
	public UITable quickslotTable;
	/// <summary>
	/// Mirrors the enabled state last pushed to each slot's UIAutoButtonKey; ToggleQuickslot
	/// touches the components only when the requested state differs from this.
	/// </summary>
	private bool quickSlotsEnabled = true;
	
	public GameObject UseButton;
	public GameObject SummonButton;
	public GameObject PetRevivalButton;
	public GameObject BowButton;
	public GameObject GunButton;
	public GameObject UseClockButton;
	
	public GameObject UnmountButton;
	public GameObject JumpButton;

	/// <summary>
	/// Static, so it gates Update on every Inventory instance; while it is false, Update reads no
	/// keyboard or controller command.
	/// </summary>
	public static bool allowInput = true;

	/// <summary>
	/// Chest opened by ShowChest; GameMode sends it CloseChest and clears the reference.
	/// </summary>
	private GameObject currentChest;
	
	/// <summary>
	/// Set by GameMode and KillGUI. The next Update only clears it and reads no input, so a button
	/// release that closed or swapped a window is not also acted on as a new command.
	/// </summary>
	private bool didClose = false;
	
	// Pagination properties.
	public GameObject[] invTabs; // Container objects for different tabs of items.
	private int invTabIndex = 0; // Index of current active tab.
	
	/// <summary>
	/// While a furnace, cauldron, anvil or coloring panel is open, those panels force the item
	/// store hidden, so GameMode and KillGUI restore the store from this value; with no such panel
	/// open, they record the store's current visibility into it instead.
	/// </summary>
	private bool storeOpened = false; // Used for adding back swapping state for store visibility.

	// Book menu
	public GameObject recipeBookGo;
	public GameObject creativeBookGo;
	public GameObject storeItemsGo;

	public GameObject storeNPC;
	
	public GameObject recipeBookIcon;
	public GameObject coloringIndexIcon;
	public GameObject creativeBookIcon;
	public RecipeBookManager recipeBookManager;
	public UICheckbox recipeBookStandard;
	public UICheckbox recipeBookFurnace;
	public UICheckbox recipeBookCauldron;
	public UICheckbox recipeBookAnvil;
	public UICheckbox recipeBookColoring;
	
	public GameObject dieGameObject;
	public GameObject rewardedDiePanel;
	public UILabel nonRewardedDieLabel;
	public GameObject nonRewardedDiePanel;
	
	public UILabel couponCode;
	private string couponCodeText;

	public MessageWindowModifier messageWindow;
	
	/// <summary>
	/// Enabled only in Drag mode by Rotation.
	/// </summary>
	public TouchLook[] touchLook;
	/// <summary>
	/// Moved by FixedUpdate to preview the tilt reading while the control page is shown.
	/// </summary>
	public GameObject tiltDot;
	
	/// <summary>
	/// Assigned in Start, not Awake, so it is still null for code that reads it during any object's
	/// Awake.
	/// </summary>
	public static Inventory Instance;
	
	/// <summary>
	/// Shows the jump button and left joystick and, unless a window counted by isWindowOpen is
	/// already active, hides and locks the custom cursor for play, then starts the quick slot
	/// layout pass.
	/// </summary>
	private void Awake()
	{
		this.JumpButton.SetActive(true);
		this.leftJoystick.SetActive(true);
		if (!this.isWindowOpen())
		{
			UICustomCursor.current.Visible = false;
			UICustomCursor.current.Locked = true;
		}
		this.StartCoroutine(this.AdjustQuickSlotCount());
	}
	
	/// <summary>
	/// Measures how many quick slots fit beside quickSlotModifier, keeps that many and destroys the
	/// rest. Each of the first five slots adds its horizontal overlap with the modifier's bounds,
	/// counted in half-widths: 2 when fully inside, and a value clamped to 0 to 2 when it hangs
	/// over either edge. Slot 0 also adds its gap from the modifier's left edge. Example: four
	/// slots fully inside, with slot 0 starting half a half-width in, give 8.5; minus 1.4 is 7.1,
	/// so 7 slots are kept.
	/// </summary>
	private System.Collections.IEnumerator AdjustQuickSlotCount()
	{
		// Disable to reset UI layout.
		foreach (GameObject slot in this.quickSlots)
		{
			slot.SetActive(false);
		}
		yield return new WaitForEndOfFrame(); // We have to wait for the UI to adjust.
		
		// Enable and check.
		foreach (GameObject slot in this.quickSlots)
		{
			slot.SetActive(true);
		}
		Vector3 pos = this.quickSlotModifier.transform.localPosition;
		// Places the modifier at a fixed left offset scaled by UITransform.Ratio before its bounds
		// are read, so the measurement follows the current UI scale.
		this.quickSlotModifier.transform.localPosition = new Vector3(-37.5f * UITransform.Ratio, pos.y, pos.z);
		Bounds b1 = this.quickSlotModifier.collider.bounds;
		float unlockX = 0;
		for (int x = 0; x < 5; ++x)
		{
			GameObject slot = this.quickSlots[x];
			Bounds b0 = slot.collider.bounds;
			float extent = b0.extents.x*2;
			extent *= 0.95f; // Ignore the small bounds that don't clear part of the next slot - this is really a fudge factor.
			// Only slots within one slot width (less the 5 percent fudge) of the modifier on
			// either side contribute at all.
			if (b0.min.x > b1.min.x-extent)
			{
				if (b0.max.x < b1.max.x+extent)
				{
					if (b0.min.x < b1.min.x)
					{
						// The slot starts left of the modifier, so only the part from the
						// modifier's left edge to the slot's right edge counts, capped at a whole
						// slot (2 half-widths).
						unlockX += Mathf.Clamp((b0.max.x - b1.min.x)/b0.extents.x, 0.0f, 2.0f);
					}
					else if (b0.max.x > b1.max.x)
					{
						unlockX += Mathf.Clamp((b1.max.x - b0.min.x)/b0.extents.x, 0.0f, 2.0f);
					}
					else
					{
						if (slot == this.quickSlots[0])
						{
							// Only slot 0 adds the empty space before it, so leading space is
							// counted once.
							unlockX += (b0.min.x - b1.min.x)/b0.extents.x;
						}
						unlockX += 2;
					}
				}
			}
		}
		// The 1.4 offset rounds partial overlap down, and the result is clamped to 4 through 10
		// slots. An unlockX of 10 gives floor(8.6) = 8; an unlockX of 5 gives floor(3.6) = 3,
		// which is raised to 4.
		int unlocked = Mathf.Clamp(Mathf.FloorToInt(unlockX - 1.4f), 4, 10);
		int count = this.quickSlots.Count-1;
		// Surplus slots are hidden first, so the table's Reposition lays out only the kept ones.
		for (int x = count; x >= unlocked; --x)
		{
			this.quickSlots[x].SetActive(false);
		}
		
		this.currentQuickSlot = 0;
		this.currentQuickSlotActive = false;
		// quickSlotsEnabled starts true, so this call disables every slot's UIAutoButtonKey until
		// a window enables the slots again.
		this.ToggleQuickslot(false);
		
		this.quickSlotStorage.unlocked = unlocked;
		this.quickslotTable.Reposition();
		// The table and the modifier are destroyed right after one last Reposition, which fixes
		// the bar's layout; nothing else in this class repositions it.
		UnityEngine.Object.DestroyImmediate(this.quickslotTable);
		UnityEngine.Object.DestroyImmediate(this.quickSlotModifier);
		
		yield return new WaitForEndOfFrame(); // A little extra to allow for table shutting down.
		
		for (int x = count; x >= unlocked; --x)
		{
			UnityEngine.Object.DestroyImmediate(this.quickSlots[x]);
		}
		// Drops the entries whose objects were destroyed, which assumes the list held ten slots;
		// when unlocked is 10, nothing is removed.
		if (unlocked < 10)
		{
			this.quickSlots.RemoveRange(unlocked, 10-unlocked);
		}
		
		foreach (GameObject slot in this.quickSlots)
		{
			// Icons are turned on only after the layout is final; each kept slot must carry a
			// UIQuickStorageSlot.
			slot.GetComponent<UIQuickStorageSlot>().icon.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Forwards a click to functionButtons[index]. It is ignored while the pet name window is open,
	/// for indexes at or past the array length and for null entries; callers here pass 0 to 4.
	/// </summary>
	private void clickButton(int index)
	{
		if (index < this.functionButtons.Length && this.petNameWindow.activeInHierarchy == false && this.functionButtons[index] != null)
		{
			this.functionButtons[index].SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Sends OnLeftClick to a quick slot, with the same pet-name-window guard as clickButton.
	/// </summary>
	private void clickSlot(int index)
	{
		if (index < this.quickSlots.Count && this.petNameWindow.activeInHierarchy == false)
		{
			this.quickSlots[index].SendMessage("OnLeftClick", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// True when any listed panel is active in the hierarchy. Panels not listed, such as the verify
	/// purchase window or storeItemsGo, do not count, so Update still runs the in-game branch while
	/// only those are shown.
	/// </summary>
	public bool isWindowOpen()
	{
		return this.inventoryGameObject.activeInHierarchy ||
				this.statsGameObject.activeInHierarchy ||
				this.questNPCGameObject.activeInHierarchy ||
				this.questGameObject.activeInHierarchy ||
				this.achieveGameObject.activeInHierarchy ||
				this.dieGameObject.activeInHierarchy ||
				this.settingsCamera.gameObject.activeInHierarchy ||
				this.petNameWindow.activeInHierarchy ||
				this.bedList.activeInHierarchy ||
				this.teleportList.activeInHierarchy ||
				this.creativeBookGo.activeInHierarchy ||
				this.recipeBookGo.activeInHierarchy ||
				this.mogaWindow.activeInHierarchy ||
				this.pictureWindow.activeInHierarchy ||
				this.purchaseDiamondWindow.activeInHierarchy ||
				this.moreDiamondWindow.activeInHierarchy ||
				this.purchaseItemWindow.activeInHierarchy ||
				this.playerStatisticGameObject.activeInHierarchy ||
				this.fortunaWheelPanel.activeInHierarchy ||
				this.giftWindow.activeInHierarchy ||
				this.messageWindow.gameObject.activeInHierarchy ||
				this.storeNPC.activeInHierarchy;
	}
	
	/// <summary>
	/// Slots without a UIAutoButtonKey are skipped.
	/// </summary>
	private void ToggleQuickslot(bool enable)
	{
		if (this.quickSlotsEnabled != enable)
		{
			this.quickSlotsEnabled = enable;
			foreach (GameObject slot in this.quickSlots)
			{
				UIAutoButtonKey autokey = slot.GetComponent<UIAutoButtonKey>();
				if (autokey != null)
				{
					autokey.enabled = enable;
				}
			}
		}
	}
	
	/// <summary>
	/// Reads all menu and action input once per frame in a fixed priority: tab cycling inside the
	/// inventory, then Settings or Exit, then Inventory, then in-game actions only when no window
	/// is open. The branches are chained with else-if, so one frame handles at most one of these
	/// commands. &amp;&amp; binds tighter than ||, so each moga code counts only when its version
	/// test also holds.
	/// </summary>
	private void Update()
	{
		// Nothing is read while the death panel is shown or input is blocked; didClose stays set
		// in that case and is cleared on the first frame where input can be read.
		if (this.dieGameObject.activeInHierarchy || !allowInput)
		{
			return;
		}
		if (this.didClose)
		{
			this.didClose = false;
		}
		else
		{
			if (this.inventoryGameObject.activeInHierarchy)
			{
				// Inside the inventory, the previous and next buttons change tabs instead of quick
				// slots, wrapping at both ends: with 3 tabs, stepping back from 0 lands on 2.
				if (XboxController.GetButtonUp(XboxController.Button.LB) || this.moga.GetButtonUp(102) && this.moga.version == 1 || Input.GetButtonUp("Quick Slot Prev"))
				{
					this.invTabIndex--;
					if (this.invTabIndex < 0)
					{
						this.invTabIndex = this.invTabs.Length - 1;
					}
					// Send a signal to the new tab to reveal itself.
					this.invTabs[this.invTabIndex].SendMessage("OnClick");
					
					// Returning here keeps the same press from also reaching the settings and
					// inventory checks below.
					return;
				}
				if (XboxController.GetButtonUp(XboxController.Button.RB) || this.moga.GetButtonUp(103) && this.moga.version == 1 || Input.GetButtonUp("Quick Slot Next"))
				{
					this.invTabIndex++;
					if (this.invTabIndex >= this.invTabs.Length)
					{
						this.invTabIndex = 0;
					}
					// Send a signal to the new tab to reveal itself.
					this.invTabs[this.invTabIndex].SendMessage("OnClick");
					
					return;
				}
			}
			// Settings or Exit closes the topmost closable thing: a More Diamond window over the
			// inventory, then a Purchase Diamond window, otherwise every window. With nothing
			// open, it presses function button 1.
			if (Input.GetButtonUp("Settings") || Input.GetButtonUp("Exit") || XboxController.GetButtonUp(XboxController.Button.Start) || XboxController.GetButtonUp(XboxController.Button.Back) || moga.GetButtonUp(108) || moga.GetButtonUp(97))
			{
				if (this.isWindowOpen())
				{
					if (this.inventoryGameObject.activeInHierarchy)
					{
						if (this.moreDiamondWindow.activeInHierarchy)
						{
							ShowMoreDiamond();
						}
						else if(UIItemSlot.draggedItem == null)
						{
							this.didClose = true;
							GameMode();
						}
					}
					else if (this.purchaseDiamondWindow.activeInHierarchy)
					{
						ShowPurchaseDiamond();
					}
					else
					{
						this.didClose = true;
						GameMode();
					}
				}
				else
				{
					this.clickButton(1);
				}
			}
			else if (Input.GetButtonUp("Inventory") || XboxController.GetButtonUp(XboxController.Button.A) || XboxController.GetButtonUp(XboxController.Button.X) || XboxController.GetButtonUp(XboxController.Button.Y) ||
				this.moga.GetButtonUp(109) || this.moga.GetButtonUp(106))
			{
				// Inventory opens the inventory from play, or closes it when it is already open,
				// since ShowInventory toggles; it does nothing while another window is shown.
				if (isWindowOpen() == false || this.inventoryGameObject.activeInHierarchy)
				{
					ShowInventory();
				}
			}
			else if (isWindowOpen() == false)
			{
				if (Input.GetButtonUp("Use Radar"))
				{
					this.radar.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				}
				else if (Input.GetButtonUp("Screenshot"))
				{
					this.clickButton(0);
				}
				else if (Input.GetButtonUp("Skill Points"))
				{
					this.clickButton(2);
				}
				else if (Input.GetButtonUp("Quests"))
				{
					this.clickButton(3);
				}
				else if (Input.GetButtonUp("UseSandClock"))
				{
					this.UseClockButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				}
				else if (XboxController.GetButtonUp(XboxController.Button.LB) || this.moga.GetButtonUp(102) && this.moga.version == 1 || Input.GetButtonUp("Quick Slot Prev"))
				{
					// XBox
					this.SetQuickSlot(-1);
				}
				else if (XboxController.GetButtonUp(XboxController.Button.RB) || this.moga.GetButtonUp(103) && this.moga.version == 1 || Input.GetButtonUp("Quick Slot Next"))
				{
					// XBox
					this.SetQuickSlot(1);
				}
				else
				{
					// Fire is read only while the cursor is locked for play, and on the press
					// rather than the release. The bow button takes priority over the gun when
					// both are active, and the frame ends after the shot.
					if (UICustomCursor.current.Locked)
					{
						if (Input.GetButtonDown("Fire1") || XboxController.TriggerRightDown || (this.moga.GetButtonDown(105) && this.moga.version == 1) || (this.moga.GetButtonDown(103) && this.moga.version == 0))
						{
							if (this.BowButton.activeInHierarchy)
							{							
								this.BowButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
							}
							else if (this.GunButton.activeInHierarchy)
							{							
								this.GunButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
							}
							return;
						}
					}
					
					// D-pad releases map to the same function buttons as the keyboard: down is 2,
					// left 3, up 0; right opens the diamond purchase window.
					if (XboxController.DPadDownUp || this.moga.GetButtonUp(20) && this.moga.version == 1)
					{
						this.clickButton(2);
					}
					else if (XboxController.DPadLeftUp || this.moga.GetButtonUp(21) && this.moga.version == 1)
					{
						this.clickButton(3);
					}
					else if (XboxController.DPadUpUp || this.moga.GetButtonUp(19) && this.moga.version == 1)
					{
						this.clickButton(0);
					}
					else if (XboxController.DPadRightUp || this.moga.GetButtonUp(22) && this.moga.version == 1)
					{
						this.ShowPurchaseDiamond();
					}
					else if (Input.GetButtonUp("Use") || XboxController.GetButtonUp(XboxController.Button.B) || this.moga.GetButtonUp(99))
					{
						// Use is sent to every one of the four context buttons that is active, so
						// more than one may fire on a single press.
						if (this.UseButton.activeInHierarchy)
						{
							this.UseButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
						}
						if (this.SummonButton.activeInHierarchy)
						{
							this.SummonButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
						}
						if (this.PetRevivalButton.activeInHierarchy)
						{
							this.PetRevivalButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
						}
						if (this.UseClockButton.activeInHierarchy)
						{
							this.UseClockButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
						}
					}
					else if (Input.GetButtonUp("Unmount") || XboxController.GetButtonUp(XboxController.Button.Back) || this.moga.GetButtonUp(97))
					{
						this.UnmountButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
					}
					else if (Input.GetButtonUp("Fly") || XboxController.GetButtonUp(XboxController.Button.RightStick) || this.moga.GetButtonUp(100))
					{
						this.clickButton(4);
					}
				}
			}
		}
	}
	
	private void OnJump(bool pressed)
	{
		motor.SetInputJump(pressed);
	}

	/// <summary>
	/// Disabling the CharacterMotor is how every menu here freezes the player; within this class,
	/// only GameMode re-enables it.
	/// </summary>
	public void KillPlayerController()
	{
		this.motor.enabled = false;
	}

	public void ActivatePlayerController()
	{
		this.motor.enabled = true;
	}
	
	/// <summary>
	/// The first call after a reset highlights the current slot without moving; later calls step by
	/// dir and wrap, so with 6 slots, -1 from 0 gives 5. The chosen slot is clicked only if its
	/// UIEquip reports it is not equipped, so every quick slot must carry a UIEquip.
	/// </summary>
	private void SetQuickSlot(int dir)
	{
		if (this.currentQuickSlotActive)
		{
			UICamera.Highlight(this.quickSlots[this.currentQuickSlot], false);
			this.currentQuickSlot += dir;
			if (this.currentQuickSlot < 0)
			{
				this.currentQuickSlot += this.quickSlots.Count;
			}
			else if (this.currentQuickSlot >= this.quickSlots.Count)
			{
				this.currentQuickSlot = 0;
			}
		}
		
		UICamera.Highlight(this.quickSlots[this.currentQuickSlot], true);
		
		UIEquip equip = this.quickSlots[this.currentQuickSlot].GetComponent<UIEquip>();
		if (!equip.IsEquipped())
		{
			this.clickSlot(this.currentQuickSlot);
		}
		this.currentQuickSlotActive = true;
	}
	
	private void ToggleInventory(bool open)
	{
		// Clears controller highlights before swapping the open and closed slot indicators.
		UICamera.ClearHighlights();
		this.inventorySlotOpen.SetActive(open);
		this.inventorySlotClosed.SetActive(!open);
	}
	
	/// <summary>
	/// Toggles: if the inventory is already active, it hands over to GameMode. The player motor is
	/// stopped before that check, and GameMode re-enables it. On opening, it shows the player's
	/// tool, tabs and personal crafting grid and hides every station and pet panel; the item grid
	/// is shown only while the item store is hidden.
	/// </summary>
	private void ShowInventory()
	{
		KillPlayerController();
		
		if (this.inventoryGameObject.activeSelf == false)
		{
			Analytics.LogEvent("Show Inventory");
			this.hud.SetActive(false);
			this.quickSlotBar.SetActive(true);
			this.ToggleQuickslot(true);
			this.inventoryGameObject.SetActive(true);
			UICustomCursor.current.Locked = false;
			this.ToggleInventory(true);
		}
		else
		{
			GameMode();
			return;
		}

		invChest.SetActive(false);

		invPlayerTool.SetActive(true);
		
		invPlayerTabs.SetActive(true);
		invCraftPlayer.SetActive(true);
		invCraftTable.SetActive(false);
		invFurnace.SetActive(false);
		invCauldron.SetActive(false);
		invAnvil.SetActive(false);
		invColoringBlock.SetActive(false);
		invPetInventory.SetActive(false);
		
		this.invInventory.SetActive(!invItemStore.activeSelf);
	}
	
	private void ShowHUDMenu()
	{
		UICustomCursor.current.Locked = false;
		KillPlayerController();
	}
	
	/// <summary>
	/// Unlike the other views, this one hides the player tool and tabs and always shows the item
	/// grid; the chest object is remembered so GameMode can close it.
	/// </summary>
	private void ShowChest(GameObject chest)
	{
		this.ToggleQuickslot(true);
		this.ToggleInventory(true);
		
		this.currentChest = chest;
		
		KillPlayerController();
		
		Analytics.LogEvent("Show Chest");
		this.hud.SetActive(false);
		this.quickSlotBar.SetActive(true);
		this.inventoryGameObject.SetActive(true);
		this.invPlayerTabs.SetActive(false);
		this.invCraftPlayer.SetActive(false);
		this.invCraftTable.SetActive(false);
		this.invFurnace.SetActive(false);
		this.invCauldron.SetActive(false);
		this.invAnvil.SetActive(false);
		this.invColoringBlock.SetActive(false);
		this.invChest.SetActive(true);
		this.invPetInventory.SetActive(false);

		this.invPlayerTool.SetActive(false);
		
		this.invInventory.SetActive(true);
		UICustomCursor.current.Locked = false;
	}
	
	private void ShowCraft(BlockHit block)
	{
		this.ToggleQuickslot(true);
		this.ToggleInventory(true);
		
		KillPlayerController();
		
		Analytics.LogEvent("Show Craft");
		
		// The craft table's stored grid is requested by the block's world location, sent by
		// message before the panel appears.
		this.craftTableStorage.SendMessage("LoadData", block.location);
		
		this.hud.SetActive(false);
		this.quickSlotBar.SetActive(true);
		this.inventoryGameObject.SetActive(true);
		this.invPlayerTabs.SetActive(true);
		this.invCraftPlayer.SetActive(false);
		this.invChest.SetActive(false);
		this.invCraftTable.SetActive(true);
		this.invFurnace.SetActive(false);
		this.invCauldron.SetActive(false);
		this.invAnvil.SetActive(false);
		this.invColoringBlock.SetActive(false);
		this.invPetInventory.SetActive(false);

		this.invPlayerTool.SetActive(true);
		
		this.invInventory.SetActive(!invItemStore.activeSelf);
		UICustomCursor.current.Locked = false;
	}
	
	private void ShowFurnace(BlockHit block)
	{
		this.ToggleQuickslot(true);
		this.ToggleInventory(true);
		
		KillPlayerController();
		
		Analytics.LogEvent("Show Furnace");
		
		// The static location fields on CraftingOutputSlotSpeedUp and Notify hold a single
		// location, the one from the station opened last.
		CraftingOutputSlotSpeedUp.location = block.location;
		Notify.location = block.location;
	
		this.hud.SetActive(false);
		this.quickSlotBar.SetActive(true);
		this.inventoryGameObject.SetActive(true);
		this.invPlayerTabs.SetActive(false);
		this.invPlayerSlots.SetActive(false);
		this.invCraftPlayer.SetActive(false);
		this.invCraftTable.SetActive(false);
		this.invFurnace.SetActive(true);
		this.invCauldron.SetActive(false);
		this.invAnvil.SetActive(false);
		this.invColoringBlock.SetActive(false);
		this.invChest.SetActive(false);
		this.invPetInventory.SetActive(false);

		this.invPlayerTool.SetActive(true);

		this.invInventory.SetActive(true);
		this.invCrafting.SetActive(true);
		// The item store is forced hidden here; GameMode or KillGUI restore it from storeOpened
		// when this panel closes.
		this.invItemStore.SetActive(false);
		UICustomCursor.current.Locked = false;
	}
	
	private void ShowCauldron(BlockHit block)
	{
		this.ToggleQuickslot(true);
		this.ToggleInventory(true);
		
		KillPlayerController();
		
		Analytics.LogEvent("Show Cauldron");
		
		CraftingOutputSlotSpeedUp.location = block.location;
		Notify.location = block.location;
	
		this.hud.SetActive(false);
		this.quickSlotBar.SetActive(true);
		this.inventoryGameObject.SetActive(true);
		this.invPlayerTabs.SetActive(false);
		this.invPlayerSlots.SetActive(false);
		this.invCraftPlayer.SetActive(false);
		this.invCraftTable.SetActive(false);
		this.invFurnace.SetActive(false);
		this.invCauldron.SetActive(true);
		this.invAnvil.SetActive(false);
		this.invColoringBlock.SetActive(false);
		this.invChest.SetActive(false);
		this.invPetInventory.SetActive(false);

		this.invPlayerTool.SetActive(true);

		this.invInventory.SetActive(true);
		this.invCrafting.SetActive(true);
		this.invItemStore.SetActive(false);
		UICustomCursor.current.Locked = false;
	}
	
	private void ShowAnvil(BlockHit block)
	{
		this.ToggleQuickslot(true);
		this.ToggleInventory(true);
		
		KillPlayerController();
		
		Analytics.LogEvent("Show Anvil");
		
		// The anvil writes RepairSlot.location instead of the crafting output's location.
		RepairSlot.location = block.location;
		Notify.location = block.location;
	
		this.hud.SetActive(false);
		this.quickSlotBar.SetActive(true);
		this.inventoryGameObject.SetActive(true);
		this.invPlayerTabs.SetActive(false);
		this.invPlayerSlots.SetActive(false);
		this.invCraftPlayer.SetActive(false);
		this.invCraftTable.SetActive(false);
		this.invFurnace.SetActive(false);
		this.invCauldron.SetActive(false);
		this.invAnvil.SetActive(true);
		this.invColoringBlock.SetActive(false);
		this.invChest.SetActive(false);
		this.invPetInventory.SetActive(false);

		this.invPlayerTool.SetActive(true);

		this.invInventory.SetActive(true);
		this.invCrafting.SetActive(true);
		this.invItemStore.SetActive(false);
		UICustomCursor.current.Locked = false;
	}
	
	private void ShowColoringBlock(BlockHit block)
	{
		this.ToggleQuickslot(true);
		this.ToggleInventory(true);

		KillPlayerController();

		Analytics.LogEvent("Show Coloring Block");

		// Coloring storage is loaded by location like the craft table. Its index icon replaces the
		// recipe and creative book icons until GameMode or KillGUI swap them back.
		this.coloringStorage.SendMessage("LoadData", block.location);
		this.hud.SetActive(false);
		this.quickSlotBar.SetActive(true);
		this.inventoryGameObject.SetActive(true);
		this.invPlayerTabs.SetActive(false);
		this.invPlayerSlots.SetActive(false);
		this.invCraftPlayer.SetActive(false);
		this.invCraftTable.SetActive(false);
		this.invFurnace.SetActive(false);
		this.invCauldron.SetActive(false);
		this.invAnvil.SetActive(false);
		this.invColoringBlock.SetActive(true);
		this.invChest.SetActive(false);
		this.invPetInventory.SetActive(false);

		this.invPlayerTool.SetActive(true);

		this.invInventory.SetActive(true);
		this.invCrafting.SetActive(true);
		this.invItemStore.SetActive(false);

		this.coloringIndexIcon.SetActive(true);

		if (this.recipeBookIcon != null)
		{
			this.recipeBookIcon.SetActive(false);
		}
		if (this.creativeBookIcon != null)
		{
			this.creativeBookIcon.SetActive(false);
		}
		UICustomCursor.current.Locked = false;
	}
	
	/// <summary>
	/// The panel methods below share one pattern: KillGUI hides everything and frees the cursor,
	/// then one panel is activated, and GameMode returns to play.
	/// </summary>
	public void ShowQuestPanelNPC()
	{
		KillGUI();
		this.questNPCGameObject.SetActive(true);
	}
	
	public void ShowQuestPanel()
	{
		KillGUI();
		this.questGameObject.SetActive(true);
	}
	
	public void ShowAchievePanel()
	{
		KillGUI();
		this.achieveGameObject.SetActive(true);
	}
	
	private void ShowStatsPanel()
	{
		KillGUI();
		Analytics.LogEvent("Show Stats");
		this.statsGameObject.SetActive(true);
		// CollectStats goes only to components on this GameObject and is skipped silently when
		// none of them handles it.
		SendMessage("CollectStats", SendMessageOptions.DontRequireReceiver);
	}
	
	private void ShowPlayerStatisticPanel()
	{
		KillGUI();
		Analytics.LogEvent("Show Playerstats");
		this.playerStatisticGameObject.SetActive(true);
	}
	
	private void ShowFortunaWheelPanel()
	{
		KillGUI();
		Analytics.LogEvent("Show Fortuna Wheel");
		this.fortunaWheelPanel.SetActive(true);
		this.fortunaWheelObject.SetActive(true);
	}
	
	private void ShowGiftPanel()
	{
		KillGUI();
		Analytics.LogEvent("Show Gift");
		this.giftWindow.SetActive(true);
	}
	
	private void ShowCreativeBook()
	{
		KillGUI();
		creativeBookGo.SetActive(true);
		Analytics.LogEvent("Show Creative");
	}
	
	private void ShowItemsStore()
	{
		if (!this.storeItemsGo.activeSelf)
			this.storeItemsGo.SetActive(true);
	}
	
	private void CloseItemsStore()
	{
		if (this.storeItemsGo.activeSelf)
			this.storeItemsGo.SetActive(false);
	}
	
	public void ShowStoreNPC()
	{
		KillGUI();
		this.storeNPC.SetActive(true);
		Analytics.LogEvent("Show NPC Store");
	}
	
	/// <summary>
	/// The active station panel is read before KillGUI, which hides those panels, so the matching
	/// tab can be picked: the player or table grid selects 0, furnace 1, cauldron 2, anvil 3,
	/// coloring 4. With no station open, no tab is checked and recipeBookManager.Set is not called.
	/// If the book is already open, KillGUI is skipped and only the view changes.
	/// </summary>
	private void InitRecipeBook()
	{
		this.recipeBookStandard.isChecked = false;
		this.recipeBookFurnace.isChecked = false;
		this.recipeBookCauldron.isChecked = false;
		this.recipeBookAnvil.isChecked = false;
		this.recipeBookColoring.isChecked = false;
		
		if (this.invCraftPlayer.activeInHierarchy || this.invCraftTable.activeInHierarchy)
		{
			this.recipeBookStandard.isChecked = true;
			ShowRecipeBookStandard();
		}
		else if (this.invFurnace.activeInHierarchy)
		{
			this.recipeBookFurnace.isChecked = true;
			ShowRecipeBookFurnace();
		}
		else if (this.invCauldron.activeInHierarchy)
		{
			this.recipeBookCauldron.isChecked = true;
			ShowRecipeBookCauldron();
		}
		else if (this.invAnvil.activeInHierarchy)
		{
			this.recipeBookAnvil.isChecked = true;
			ShowRecipeBookAnvil();
		}
		else if (this.invColoringBlock.activeInHierarchy)
		{
			this.recipeBookColoring.isChecked = true;
			ShowRecipeBookColoring();
		}
		
		if (!this.recipeBookGo.activeInHierarchy)
		{
			KillGUI();
			this.recipeBookGo.SetActive(true);
		}
	}
	
	private void ShowRecipeBookStandard()
	{
		recipeBookManager.Set(0);
		Analytics.LogEvent("Show Recipe Book");
	}

	private void ShowRecipeBookFurnace()
	{
		recipeBookManager.Set(1);
		Analytics.LogEvent("Show Furnace Recipe Book");
	}
	
	private void ShowRecipeBookCauldron()
	{
		recipeBookManager.Set(2);
		Analytics.LogEvent("Show Cauldron Recipe Book");
	}
	
	private void ShowRecipeBookAnvil()
	{
		recipeBookManager.Set(3);
		Analytics.LogEvent("Show Anvil Recipe Book");
	}
	
	private void ShowRecipeBookColoring()
	{
		recipeBookManager.Set(4);
		Analytics.LogEvent("Show Coloring Table Recipe Book");
	}
	
	private void CloseRecipeBook()
	{
		GameMode();
	}
	
	private void MainSettings()
	{
		KillGUI();
		this.settingsCamera.gameObject.SetActive(true);
		this.mainSettingsButton.SetActive(true);
		Analytics.LogEvent("Show Settings");
	}
	
	/// <summary>
	/// Both list methods also show teleportList; isWindowOpen checks teleportList and bedList but
	/// not worldList.
	/// </summary>
	public void ShowWorldList()
	{
		KillGUI();
		this.worldList.SetActive(true);
		this.teleportList.SetActive(true);
		Analytics.LogEvent("Show World teleport");
	}
	
	public void ShowBedList()
	{
		KillGUI();
		this.bedList.SetActive(true);
		this.teleportList.SetActive(true);
		Analytics.LogEvent("Show Bed teleport");
	}
	
	public void ShowMogaWindow()
	{
		this.StartCoroutine(this._ShowMogaWindow());
	}
	
	/// <summary>
	/// Waits one second before clearing the UI and showing the window.
	/// </summary>
	private System.Collections.IEnumerator _ShowMogaWindow()
	{
		yield return new WaitForSeconds(1.0f);
		KillGUI();
		this.mogaWindow.SetActive(true);
	}
	
	/// <summary>
	/// An empty or null msg falls back to the default text. While dieGameObject is active, Update
	/// ignores all input until GameMode hides it.
	/// </summary>
	private void DiePanel(string msg)
	{
		KillGUI();
		
		bool rewarded = false;
		if (rewarded)
		{
			rewardedDiePanel.SetActive(true);
		}
		else
		{
			this.nonRewardedDieLabel.text = (string.IsNullOrEmpty(msg) ? T.UI("You DIED!!!") : msg);
			this.nonRewardedDiePanel.SetActive(true);
		}
		this.dieGameObject.SetActive(true);
		FadeDie.DoFade(Color.black, 2);
	}

	public void ShowPicture()
	{
		KillGUI();
		this.pictureWindow.SetActive(true);
		Analytics.LogEvent("Show Picture");
	}

	/// <summary>
	/// Toggles. Opening from the inventory first resets the open/closed slot indicator, then
	/// KillGUI hides the rest. Closing resumes play only if no other listed window remains;
	/// otherwise that window stays up.
	/// </summary>
	public void ShowPurchaseDiamond()
	{
		if (!this.purchaseDiamondWindow.activeInHierarchy)
		{
			if (this.inventoryGameObject.activeInHierarchy)
			{
				this.ToggleInventory(false);
			}
			KillGUI();
			this.purchaseDiamondWindow.SetActive(true);
			Analytics.LogEvent("Show Purchase Diamond");
		}
		else
		{
			this.purchaseDiamondWindow.SetActive(false);
			if (!this.isWindowOpen())
			{
				this.guiCamera.gameObject.SetActive(true);
				GameMode();
			}
		}
	}
	
	/// <summary>
	/// Opens over whatever is showing, without KillGUI. The GUI camera object is turned off only
	/// when nothing else was open, and the cursor is unlocked first. Closing re-enables the camera
	/// and resumes play only when no listed window remains.
	/// </summary>
	public void ShowMoreDiamond()
	{
		if (!this.moreDiamondWindow.activeInHierarchy)
		{
			KillPlayerController();
			if (!this.isWindowOpen())
			{
				UICustomCursor.current.Locked = false;
				this.guiCamera.gameObject.SetActive(false);
			}
			this.moreDiamondWindow.SetActive(true);
			Analytics.LogEvent("Show More Diamond");
		}
		else
		{
			this.moreDiamondWindow.SetActive(false);
			if (!this.isWindowOpen())
			{
				this.guiCamera.gameObject.SetActive(true);
				GameMode();
			}
		}
	}
	
	/// <summary>
	/// Opens over the current UI without KillGUI, and isWindowOpen does not count this window.
	/// </summary>
	public void ShowVerifyPurchase(GameObject reference, InvGameItem offerItem, InvGameItem askItem, string desc)
	{
		UIAutoButtonKey.currentDefault = null;
		this.verifyPurchaseWindow.gameObject.SetActive(true);
		this.verifyPurchaseWindow.Activate(reference, offerItem, askItem, desc);
	}
	
	public void ShowVerifyPurchase(ItemExperiment experiment, string desc)
	{
		// A null experiment opens nothing.
		if (experiment != null)
		{
			this.ShowVerifyPurchase(experiment.gameObject, experiment.OfferItem, experiment.AskItem, desc);
		}
	}
	
	public void CloseVerifyPurchase()
	{
		this.verifyPurchaseWindow.gameObject.SetActive(false);
	}
	
	public void ShowPurchaseItem(string sku)
	{
		KillGUI();
		this.purchaseItemWindow.SetActive(true);
		Analytics.LogEvent("Show Purchase Item");
	}
	
	/// <summary>
	/// Bed naming, pet naming and coupon entry all reuse petNameWindow; exactly one of the three
	/// UIButtonMessage components is enabled in each case, which selects the message the window
	/// sends.
	/// </summary>
	public void ShowBedNamePanel()
	{
		KillGUI();
		this.petNameTitle.text = T.UI("Enter spawn point name");
		this.petNameWindowLabel.text = T.ItemNames("Bed");
		this.bedNameMessage.enabled = true;
		this.petNameMessage.enabled = false;
		this.couponMessage.enabled = false;
		this.petNameWindow.SetActive(true);
		Analytics.LogEvent("Show Bed Name");
	}
	
	public void ShowPetNamePanel()
	{
		KillGUI();
		this.petNameTitle.text = T.UI("Please enter pet name");
		this.petNameWindowLabel.text = PetNames.GetPetName(PetNames.current);
		this.bedNameMessage.enabled = false;
		this.petNameMessage.enabled = true;
		this.couponMessage.enabled = false;
		this.petNameWindow.SetActive(true);
		Analytics.LogEvent("Show Pet Name");
	}

	// Show a special variation of inventory dedicated to editing the currently active pet's inventory - separate from the overworld inventory entirely.
	public void ShowPetInventoryDialog(ItemStorage storage)
	{
		this.ToggleQuickslot(true);
		UICamera.ClearHighlights();
		this.ToggleInventory(true);
		
		KillPlayerController();
		
		Analytics.LogEvent("Show Pet Inventory");
		
		this.hud.SetActive(false);
		this.quickSlotBar.SetActive(true);
		this.inventoryGameObject.SetActive(true);
		this.invPlayerTabs.SetActive(false);
		this.invPlayerTool.SetActive(false);
		this.invCraftPlayer.SetActive(false);
		this.invFurnace.SetActive(false);
		this.invChest.SetActive(false);
		this.invCraftTable.SetActive(false);
		this.invCauldron.SetActive(false);
		this.invAnvil.SetActive(false);
		this.invColoringBlock.SetActive(false);
		this.invInventory.SetActive(true);
		
		// The storage binding, locked rows and experiment names are rebuilt only when a different
		// storage is passed. storage must be an InventoryStorage, and the experiment must have at
		// least three variants, which are named from the storage name: a storage named Spot gives
		// Spot Inventory Row 2 through Row 4.
		UIItemStorage uistorage = this.invPetStorage.GetComponent<UIItemStorage>();
		if (uistorage.storage != storage)
		{
			uistorage.storage = storage;
			uistorage.Refresh();
			this.invPetStorage.GetComponent<StorageLockedRows>().storage = storage as InventoryStorage;
			
			ABTestingStorageExperiment experiment = this.invPetStorage.GetComponent<ABTestingStorageExperiment>();
			string petName = (storage as InventoryStorage).storageName;
			experiment.variant[0].variantName = petName + " Inventory Row 2";
			experiment.variant[1].variantName = petName + " Inventory Row 3";
			experiment.variant[2].variantName = petName + " Inventory Row 4";
		}
		this.invPetInventory.SetActive(true);
		
		UICustomCursor.current.Locked = false;
	}
	
	public void ShowRedeemCoupon()
	{
		this.KillGUI();
		this.petNameTitle.text = T.UI("Enter Coupon Code");
		this.petNameWindowLabel.text = string.Empty;
		this.bedNameMessage.enabled = false;
		this.petNameMessage.enabled = false;
		this.couponMessage.enabled = true;
		this.petNameWindow.SetActive(true);
	}
	
	/// <summary>
	/// Keeps only characters that char.IsNumber accepts and groups them in threes with hyphens, so
	/// the input 12a3456 7 becomes 123-456-7. Play is restored before validation, and nothing is
	/// sent when no digits remain.
	/// </summary>
	public void RedeemCoupon()
	{
		StringBuilder text = new StringBuilder();
		int count = 0;
		foreach (char c in this.couponCode.text)
		{
			if (char.IsNumber(c))
			{
				if (count > 0 && count%3 == 0)
				{
					text.Append('-');
				}
				++count;
				text.Append(c);
			}
		}
		this.couponCodeText = text.ToString();
		GameMode();
		if (!string.IsNullOrEmpty(this.couponCodeText))
		{
			this.StartCoroutine(this.ValidateCoupon());
		}
	}
	
	/// <summary>
	/// Posts to the redeem endpoint; passing a one-byte body makes WWW send a POST. When a reply
	/// arrives, the UI is cleared and the body is parsed as a JSON object. A positive amount is
	/// awarded and confirmed with an OK button that calls GameMode. An empty body, a non-object
	/// reply, a missing key or an amount of zero or less shows CouponFailure.
	/// </summary>
	private System.Collections.IEnumerator ValidateCoupon()
	{
		string url = "https://www.game-service.example/api/diamond/" + this.couponCodeText + "/redeem";
		Debug.Log("COUPON: url = " + url);
		
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Accept"] = "application/json";
		headers["Content-Type"] = "application/json";
		
		WWW www = new WWW(url, new byte[]{0}, headers);
		
		yield return www;
		
		this.KillGUI();
		
		string str = www.text;
		
		Debug.Log("COUPON: " + str);
		
		if (!string.IsNullOrEmpty(str))
		{
			Dictionary<string, object> table = Json.Deserialize(www.text) as Dictionary<string, object>;
			// MiniJSON yields numbers as long or double; Convert.ToInt32 rounds a double and
			// throws on values outside the int range.
			int amount = table != null && table.ContainsKey("amount") ? Convert.ToInt32(table["amount"]) : 0;
			Debug.Log("COUPON: Award " + amount + " Diamonds");
			
			if (amount > 0)
			{
				DiamondManager.Award(amount);
				
				this.messageWindow.accept.visible = false;
				this.messageWindow.cancel.visible = false;
				this.messageWindow.ok.visible = true;
				this.messageWindow.ok.text = "Ok";
				this.messageWindow.ok.target = this.gameObject;
				this.messageWindow.ok.function = "GameMode";
				this.messageWindow.message = "Awarded " + amount + " Diamonds!";
				this.messageWindow.gameObject.SetActive(true);
			}
			else
			{
				CouponFailure();
			}
		}
		else
		{
			CouponFailure();
		}
	}
	
	/// <summary>
	/// The accept button is labelled Cancel and returns to play through GameMode; the cancel button
	/// is labelled Get More and opens the diamond purchase window.
	/// </summary>
	private void CouponFailure()
	{
		this.messageWindow.accept.visible = true;
		this.messageWindow.accept.text = T.UI("Cancel");
		this.messageWindow.accept.target = this.gameObject;
		this.messageWindow.accept.function = "GameMode";
		this.messageWindow.cancel.visible = true;
		this.messageWindow.cancel.text = T.UI("Get More");
		this.messageWindow.cancel.target = this.gameObject;
		this.messageWindow.cancel.function = "ShowPurchaseDiamond";
		this.messageWindow.ok.visible = false;
		this.messageWindow.message = T.UI("Coupon already redeemed.\n\nWould you like to purchase more Diamonds?");
		this.messageWindow.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Leaves every window and returns to play. It hides all panels, closes any open chest,
	/// re-enables the motor, GUI camera, HUD and quick slot bar, disables the quick slot keys, and
	/// hides and locks the cursor. It also sets didClose, so the next Update reads no input.
	/// </summary>
	public void GameMode()
	{
		// This must run before the station panels are hidden below, because it checks which of
		// them are active.
		if (this.invFurnace.activeSelf || this.invCauldron.activeSelf || this.invAnvil.activeSelf || this.invColoringBlock.activeSelf)
		{
			this.invItemStore.SetActive(storeOpened);
		} else {
			this.storeOpened = this.invItemStore.activeSelf;
		}
		
		mogaWindow.SetActive(false);
		pictureWindow.SetActive(false);
		creativeBookGo.SetActive(false);
		recipeBookGo.SetActive(false);
		petNameWindow.SetActive(false);
		inventoryGameObject.SetActive(false);
		questGameObject.SetActive(false);
		questNPCGameObject.SetActive(false);
		achieveGameObject.SetActive(false);
		statsGameObject.SetActive(false);
		settingsCamera.gameObject.SetActive(false);
		dieGameObject.SetActive(false);
		mainSettingsButton.SetActive(false);
		teleportList.SetActive(false);
		worldList.SetActive(false);
		bedList.SetActive(false);
		playerStatisticGameObject.SetActive(false);
		fortunaWheelPanel.SetActive(false);
		fortunaWheelObject.SetActive(false);
		giftWindow.SetActive(false);
		pictureWindow.SetActive(false);
		purchaseDiamondWindow.SetActive(false);
		moreDiamondWindow.SetActive(false);
		purchaseItemWindow.SetActive(false);
		verifyPurchaseWindow.gameObject.SetActive(false);
		invFurnace.SetActive(false);
		invCauldron.SetActive(false);
		invAnvil.SetActive(false);
		invColoringBlock.SetActive(false);
		coloringIndexIcon.SetActive(false);
		invPetInventory.SetActive(false);
		storeNPC.SetActive(false);

		if (this.recipeBookIcon != null)
		{
			this.recipeBookIcon.SetActive(true);
		}
		if (this.creativeBookIcon != null)
		{
			this.creativeBookIcon.SetActive(true);
		}
		messageWindow.gameObject.SetActive(false);
		this.didClose = true;
		
		ActivatePlayerController();
		guiCamera.gameObject.SetActive(true);
		guiCamera.enabled = true;
		guiCameraScript.enabled = true;
		hud.SetActive(true);
		quickSlotBar.SetActive(true);
		if (this.currentChest != null)
		{
			this.currentChest.SendMessage("CloseChest");
			this.currentChest = null;
		}
		// The touch HUD and left joystick come back only when no controller is present; KillGUI
		// always hides the joystick.
		if (!ControllerCheck.hasController)
		{
			this.HUDController.SendMessage("ShowHud", SendMessageOptions.DontRequireReceiver);
			this.leftJoystick.SetActive(true);
		}
		this.ToggleQuickslot(false);
		this.ToggleInventory(false);
		UICustomCursor.current.Visible = false;
		UICustomCursor.current.Locked = true;
	}
	
	/// <summary>
	/// Clears all windows like GameMode but leaves play stopped: the HUD and quick slot bar are
	/// hidden, the GUI camera and its UICamera script are disabled, the motor is off and the cursor
	/// is unlocked, ready for the caller to show one window. Unlike GameMode, it does not close the
	/// current chest or change whether the GUI camera object is active.
	/// </summary>
	public void KillGUI()
	{
		if (this.invFurnace.activeSelf || this.invCauldron.activeSelf || this.invAnvil.activeSelf || this.invColoringBlock.activeSelf)
		{
			this.invItemStore.SetActive(storeOpened);
		} else {
			this.storeOpened = this.invItemStore.activeSelf;
		}
		
		KillPlayerController();
		this.hud.SetActive(false);
		this.quickSlotBar.SetActive(false);
		this.mogaWindow.SetActive(false);
		this.pictureWindow.SetActive(false);
		this.creativeBookGo.SetActive(false);
		this.recipeBookGo.SetActive(false);
		this.guiCamera.enabled = false;
		this.guiCameraScript.enabled = false;
		this.petNameWindow.SetActive(false);
		this.inventoryGameObject.SetActive(false);
		this.questGameObject.SetActive(false);
		this.questNPCGameObject.SetActive(false);
		this.achieveGameObject.SetActive(false);
		this.statsGameObject.SetActive(false);
		this.settingsCamera.gameObject.SetActive(false);
		this.dieGameObject.SetActive(false);
		this.mainSettingsButton.SetActive(false);
		this.teleportList.SetActive(false);
		this.worldList.SetActive(false);
		this.bedList.SetActive(false);
		this.playerStatisticGameObject.SetActive(false);
		this.fortunaWheelPanel.SetActive(false);
		this.fortunaWheelObject.SetActive(false);
		this.giftWindow.SetActive(false);
		this.pictureWindow.SetActive(false);
		this.purchaseDiamondWindow.SetActive(false);
		this.moreDiamondWindow.SetActive(false);
		this.purchaseItemWindow.SetActive(false);
		this.verifyPurchaseWindow.gameObject.SetActive(false);
		this.invFurnace.SetActive(false);
		this.invCauldron.SetActive(false);
		this.invAnvil.SetActive(false);
		this.invColoringBlock.SetActive(false);
		this.coloringIndexIcon.SetActive(false);
		this.invPetInventory.SetActive(false);
		this.storeNPC.SetActive(false);
		if (this.recipeBookIcon != null)
		{
			this.recipeBookIcon.SetActive(true);
		}
		if (this.creativeBookIcon != null)
		{
			this.creativeBookIcon.SetActive(true);
		}
		this.messageWindow.gameObject.SetActive(false);
		if (this.leftJoystick != null)
		{
			this.leftJoystick.SetActive(false);
		}
		UICustomCursor.current.Locked = false;
		this.didClose = true;
	}
	
	/// <summary>
	/// Switches look control between drag, on-screen joystick and device tilt; after a known type
	/// exactly one of them is on, and an unknown type changes nothing.
	/// </summary>
	public void Rotation(string type)
	{
		if (type == "Drag")
		{
			foreach (TouchLook look in this.touchLook)
			{
				look.enabled = true;
			}
			control.tiltRotation = false;
			control.joyRotation = false;
			this.rightJoystick.SetActive(false);
		}
		else if (type == "Joy")
		{
			this.rightJoystick.SetActive(true);
			foreach (TouchLook look in this.touchLook)
			{
				look.enabled = false;
			}
			control.tiltRotation = false;
			control.joyRotation = true;
		}
		else if (type == "Tilt")
		{
			control.joyRotation = false;
			foreach (TouchLook look in this.touchLook)
			{
				look.enabled = false;
			}
			control.tiltRotation = true;
			this.rightJoystick.SetActive(false);
		}
	}
	
	/// <summary>
	/// Stores the current reading as the zero point that FixedUpdate subtracts.
	/// </summary>
	private void CalibrateTilt()
	{
		control.tilt.calibrate = GetCurrentAcceleration();
	}
	
	private void ExitToMenuWithoutSaving()
	{
		this.StartCoroutine(MenuNotSavingExit());
	}
	
	private void ExitToMenu()
	{
		this.StartCoroutine(MenuExit());
	}
	
	private void ExitToDesctop()
	{
		this.StartCoroutine(Exit());
	}
	
	/// <summary>
	/// Returns to play before saving: broadcasts SaveCharacterData down the object tagged Player,
	/// then saves CharPrefs.
	/// </summary>
	private void Save()
	{
		GameMode();
		GameObject.FindWithTag("Player").BroadcastMessage("SaveCharacterData");
		CharPrefs.Current().Save();
	}
	
	/// <summary>
	/// Three exit paths: this one skips saving, MenuExit saves and then loads Menu, and Exit saves
	/// and then ends the process. Each hides the UI and waits first, one second for the menu paths
	/// and two seconds for Exit.
	/// </summary>
	private System.Collections.IEnumerator MenuNotSavingExit()
	{
		KillGUI();
		yield return new WaitForSeconds(1.0f);
		LevelLoadFade.FadeAndLoadLevel("Menu", Color.black, 2F, 2f, this.progressBar);
	}
	
	private System.Collections.IEnumerator MenuExit()
	{
		GameObject.FindWithTag("Player").BroadcastMessage("SaveCharacterData");
		CharPrefs.Current().Save();
		KillGUI();
		yield return new WaitForSeconds(1.0f);
		LevelLoadFade.FadeAndLoadLevel("Menu", Color.black, 2F, 2f, this.progressBar);
	}
	
	private System.Collections.IEnumerator Exit()
	{
		GameObject.FindWithTag("Player").BroadcastMessage("SaveCharacterData");
		CharPrefs.Current().Save();
		KillGUI();
		yield return new WaitForSeconds(2.0f);
		System.Diagnostics.Process.GetCurrentProcess().Kill();
	}

	/// <summary>
	/// These six handlers only log and open a fixed store URL.
	/// </summary>
	private void RateApp()
	{
		Debug.Log("Sending to Google Play for light", this);
		Application.OpenURL("market://details?id=YOUR_LITE_APP_ID");
	}
	
	private void ByFull()
	{
		Debug.Log("Sending to Google Play for buy", this);
		Application.OpenURL("market://details?id=YOUR_FULL_APP_ID");
	}
	
	private void RateAppAmazon()
	{
		Debug.Log("Sending to Amazon for light", this);
		Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=YOUR_LITE_APP_ID");
	}
	
	private void ByFullAmazon()
	{
		Debug.Log("Sending to Amazon for buy", this);
		Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=YOUR_FULL_APP_ID");
	}
	
	private void RateAppApple()
	{
		Debug.Log("Sending to Apple for light", this);
		Application.OpenURL( "itms-apps://itunes.com/apps/YOUR_LITE_APP_ID" );
	}
	
	private void ByFullApple()
	{
		Debug.Log("Sending to Apple for buy", this);
		Application.OpenURL( "itms-apps://itunes.com/apps/YOUR_FULL_APP_ID" );
	}
	
	/// <summary>
	/// On desktop, editor and web platforms, tilt is simulated from the cursor: x = cursor.y /
	/// screen height, y = 1 - cursor.x / screen width, z = 0, so the screen centre reads (0.5, 0.5,
	/// 0). Other platforms use the device accelerometer.
	/// </summary>
	private Vector3 GetCurrentAcceleration()
	{
		if (Application.platform == RuntimePlatform.FlashPlayer || Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.NaCl || 
			Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer || 
		    Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsEditor || 
		    Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
		{
			Vector2 cursor = UICustomCursor.current.Position;
			return new Vector3(cursor.y / Screen.height, 1.0f - (cursor.x / Screen.width));
		}
		else
		{
			return Input.acceleration;
		}
	}

	/// <summary>
	/// Only while the control settings page is shown, moves tiltDot to preview tilt: the drift from
	/// the calibrated point is multiplied by sensitivity, z is dropped, the length is capped at 1,
	/// and the result is scaled by 100 with the axes swapped. Drift (0.3, 0.4) puts the dot at
	/// (-40, 30); drift (1.2, 1.6) is normalized to (0.6, 0.8) and lands at (-80, 60).
	/// </summary>
	private void FixedUpdate()
	{
		if (this.controlPage == null)
		{
			return;
		}
		
		if (this.controlPage.activeInHierarchy)
		{
			Vector3 tiltDrift = (this.GetCurrentAcceleration() - control.tilt.calibrate) * control.tilt.sensitivity;
			tiltDrift.z = 0;
			
			if (tiltDrift.sqrMagnitude > 1.0f)
			{
				tiltDrift.Normalize();
			}
			
			Vector3 newPos = new Vector3(-tiltDrift.y * 100, tiltDrift.x * 100, this.tiltDot.transform.localPosition.z);
			this.tiltDot.transform.localPosition = newPos;
		}
	}
	
	/// <summary>
	/// Runs as a coroutine after Awake: it publishes Instance, clears the UI selection and waits a
	/// frame before hiding the inventory. It then requires a scene object tagged DiamondMineDrop
	/// with an ItemDropLoot component, which is assigned to Digger.dropChance.
	/// </summary>
	private System.Collections.IEnumerator Start()
	{
		Instance = this;
		
		UICamera.selectedObject = null;
		yield return new WaitForEndOfFrame(); // Cannot show inventory until full initialize occurs.

		this.inventoryGameObject.SetActive(false);

		Digger.dropChance = GameObject.FindWithTag("DiamondMineDrop").GetComponent<ItemDropLoot>(); // Need access to this early, need local access for speed.
	}
}
