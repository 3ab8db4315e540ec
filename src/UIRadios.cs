/*
 * Builds a grid of radio options at runtime, creating one prefab instance per option and
 * connecting its label, checkbox and radio event back to this component. Choices arrive through
 * OnRadio, which stores the value and forwards it by SendMessage to an optional receiver. After
 * layout, each option's button key is linked to its grid neighbours for directional navigation.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIRadios : MonoBehaviour {
	[System.Serializable]
	public class Option {
		public string name;
		public bool translate;
		public string value;
		[HideInInspector]
		public UICheckbox checkbox;
	}
	public GameObject prefab;
	public List<Option> options = new List<Option>();
	public string selection { 
		get {
			return value;
		}
		// Only options whose checkbox already exists are checked, so before Init runs this just
		// stores the value.
		set {
			this.value = value;
			foreach (Option p in options) {
				if (p.value==value && p.checkbox!=null)
					p.checkbox.isChecked = true;
			}
		}
	}
	
	public string value;
	public GameObject eventReceiver;
	public string functionName;
	
	public int padding = 30;
	public int cpacing = 30;
	public int colums = 1;
	private int rows;
	
	public UIAutoButtonKey defaultKey;
	
	// Automation
	private List<UIAutoButtonKey> slotKeys = new List<UIAutoButtonKey>();
	
	
	
	void ClearChildren() {
		Helper.DestroyChildren(gameObject);
	}
	
	void Start () {
		Init ();
	}

		
	void Init() {
		ClearChildren();
		
		int x = 0;
		int y = 0;
		int col = 1;
		foreach (Option p in options) {
			GameObject go = (GameObject)Instantiate(prefab);
			go.transform.parent = transform;
			// Columns advance to the right and rows go downward.
			go.transform.localPosition = new Vector3(x,-y,0);
			go.transform.localScale = new Vector3(1,1,1);
			go.transform.localRotation= Quaternion.identity;
			
			// Wraps after the last column. With colums=2, the first item moves x right; the second
			// resets x, moves down a row, and sets col to 0, which the later col++ turns back into
			// 1.
			if (colums > col) {
				x += cpacing;
			} else if (colums == col) {
				x = 0;
				y += padding;
				col = 0;
			}
			
				
			
			
			
			UILabel l = go.GetComponentInChildren<UILabel>();
			l.text = p.name;
			l.translate = p.translate;
			
			UICheckbox c = go.GetComponentInChildren<UICheckbox>();
			c.radioButtonRoot = transform;
			p.checkbox = c;
			c.startsChecked = (p.value == value);
			
			UIRadioEvent o = go.GetComponentInChildren<UIRadioEvent>();
			o.eventReceiver = gameObject;
			o.functionName = "OnRadio";
			o.value = p.value;
			col++;
			slotKeys.Add(go.GetComponent<UIAutoButtonKey>());
		}
		
		// Ceiling division, so a partly filled last row still counts: 5 options in 2 columns give
		// 3 rows.
		rows = (slotKeys.Count + colums - 1)/colums;
		for (int i = 0; i<colums; i++) {
			for (int j = 0; j<rows; j++) {
				// Row-major order, matching the order the options were laid out.
				int index = i + j*colums;
				if (index < slotKeys.Count) {
					UIAutoButtonKey key = slotKeys[index];
					
					key.rightTarget = GetIndex(i+1,j);
					key.leftTarget= GetIndex(i-1,j);
					key.upTarget= GetIndex(i,j-1);
					key.downTarget= GetIndex(i,j+1);
					if (defaultKey != null)
						key.cancelTarget = defaultKey.gameObject;
			
				}
			}
		}
	}
	
	UIAutoButtonKey GetIndex(int x, int y) {
		
		// Returns null outside the grid or past the last option in a short final row, leaving that
		// direction without a target.
		if (x < 0 || x>=colums || y <0 || y >= rows)
			return null;
		
		if (x + y*colums >= slotKeys.Count)
			return null;
		
		return slotKeys[x + y*colums];
	}
	
	void OnRadio(string value) {
		this.value = value;
		
		if (eventReceiver!=null) {
			eventReceiver.SendMessage(functionName,value,SendMessageOptions.DontRequireReceiver);
		}
	}
}
