/*
 * Keeps a static registry of HUD items and lets game code update every item of one eUIMissionItem
 * type at once: text, visibility, shader progress, colours and blinking. Items register themselves
 * in Awake. Destroyed items compare equal to null, so they are skipped and their slots are reused.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_Mission : MonoBehaviour {
	private static List<UI_Mission_Item> items;
	
	
	public static void Register(UI_Mission_Item item){
		if(items == null)  items = new List<UI_Mission_Item>();

        int count = items.Count;
        // Scans from the end for a slot whose item was destroyed and reuses it before appending.
        while (--count>=0)
		{
			if(items[count] == null)
			{
				items[count]=item;
				return;
			}
		}
		
		items.Add(item);
	}
	
	public static void UpdateText(eUIMissionItem type, int ammo, bool hideParentIfAmmoZero = true, bool emptyTextIfZero = false){
		if(items == null) return;
		
		foreach(UI_Mission_Item item in items){
			if(item!=null)
				if(item.type==type){
					// With the defaults, ammo 0 hides the parent and the text stays "0"; with
					// emptyTextIfZero the text becomes empty.
					item.transform.parent.gameObject.SetActive(ammo > 0 || !hideParentIfAmmoZero);
					item._textMesh.text=emptyTextIfZero && ammo == 0? string.Empty : ammo.ToString();
				}
		}
	}
	
	public static void UpdateTemperature(eUIMissionItem type, float temp, bool hideIfTempZero = false){
		if(items == null) return;

		foreach(UI_Mission_Item item in items){
			if(item!=null){
				if(item.type==type){
                    if (hideIfTempZero){
                        // Hides the item only when the flag is set; anything at or below 0.001
                        // counts as zero.
                        item.gameObject.SetActive((temp > 0.001f) ? true : false);
                    }
					// The shader progress is clamped to 0..1, so for example 1.4 gives 1.
					item._renderer.material.SetFloat("_progress", Mathf.Clamp(temp,0,1));
				}
			}
		}
	}
	
	public static void ChangeColor(eUIMissionItem type, Color color){
		if(items == null) return;

		foreach(UI_Mission_Item item in items){
			if(item!=null){
				if(item.type==type){
					// Using material rather than sharedMaterial gives each renderer its own
					// material instance, so only these items change.
					item._renderer.material.SetColor("_Color", color);
				}
			}
		}
	}

    public static void ChangeColor2(eUIMissionItem type, Color color){
        if (items == null) return;

        foreach (UI_Mission_Item item in items){
            if (item != null){
                if (item.type == type){
                    item._renderer.material.SetColor("_Color2", color);
                }
            }
        }
    }
	
	public static void Hide(eUIMissionItem type){
		Show(type, false);
	}

    public static void Show(eUIMissionItem type, bool visible = true){
		if (items == null)return;

		foreach(UI_Mission_Item item in items){
			if (item != null){
				if (item.type == type){
					item.gameObject.SetActive(visible);
				}
			}
		}
	}

    public static void SetTextColor(Color color){
      if (items == null) return;

      // Applies to every item with a text mesh, whatever its type.
      for (int i = 0; i < items.Count; i++){
        UI_Mission_Item item = items[i];
        if (item != null && item._textMesh != null){
          item._textMesh.color = color;
        }
      }
    }
    
    public static void Blink(eUIMissionItem type, bool blink){
		if(items == null) return;
		
		foreach(UI_Mission_Item item in items){
			if(item != null){
				if(item.type == type){
					// Passing true includes inactive children, so hidden items can still be set.
					MUI_effect_Blink blinkComp = item.gameObject.GetComponentInChildren<MUI_effect_Blink>(true);
					if(blinkComp != null){
						blinkComp.SetBlink(blink);
					}
				}
			}
		}
	}
}
