/*
 * Caches its Renderer and TextMesh, either of which may be null, and registers with UI_Mission so
 * that its static calls reach this item by type.
 */
using UnityEngine;

public class UI_Mission_Item : MonoBehaviour {
  public eUIMissionItem type;
  [HideInInspector]
  public Renderer _renderer;
  [HideInInspector]
  public TextMesh _textMesh;

  private void Awake(){
    this._renderer    = GetComponent<Renderer>();
    this._textMesh    = GetComponent<TextMesh>();
    UI_Mission.Register(this);
  }
}
